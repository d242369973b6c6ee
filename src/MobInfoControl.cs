using UnityEngine;

/// <summary>
/// The tappable area over a mob's name in a task description (UI.SynchronizeKeywordCollisions
/// places it); a tap tells about the mob.
/// </summary>
public class MobInfoControl : UICollisionControl
{
	public int MobID = -1;

	/// <summary>Covers the keyword the offset data describes, at the given depth.</summary>
	public void Configure(BaseTaskData.OffsetData offsetData, int depth)
	{
		MobID = offsetData.MobID;
		ActualDepth = depth;
		UI.RepositionXY(this, offsetData.Position.x, offsetData.Position.y);
		UI.ResizeBoxCollider(BoxCollision, offsetData.Size.x, offsetData.Size.y);
	}

	public override void onClick()
	{
		if (!Visible || MobID < 0)
		{
			return;
		}
		base.onClick();
		UI.ShowSimpleMessageBox(Locale.Instance.Get("MobsInfo/" + MobIdentifiers.S.GetValue(MobID)));
	}
}
