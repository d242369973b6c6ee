using UnityEngine;

/// <summary>
/// An artifact lying in the world; its item is the artifact's description.
/// </summary>
public class ArtifactPickup : PickupObject
{
	private int artId = -1;

	public int ArtId
	{
		get { return artId; }
		set
		{
			artId = value;
			SetItemData(ArtifactsDescriptions.S.GetItemByID(value));
		}
	}

	public override void TryToPickItem()
	{
		GameClient.player.PickupArtifact(artId, onPickedUp);
	}

	private void onPickedUp(ItemsStorage.AdditionStatus status)
	{
		if (status != ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE)
			Destroy(CachedGameObject);
	}
}
