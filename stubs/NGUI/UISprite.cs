// Stand-in for NGUI's UISprite: holds its sprite name, type, fill and phase; draws nothing.
using UnityEngine;

public class UISprite : UIWidget
{
	public enum Type
	{
		Simple,
		Sliced,
		Tiled,
		Filled,
		Advanced,
	}

	public enum AdvancedType
	{
		Invisible,
		Sliced,
		Tiled,
	}

	public enum FillDirection
	{
		Horizontal,
		Vertical,
		Radial90,
		Radial180,
		Radial360,
	}

	public enum Flip
	{
		Nothing,
		Horizontally,
		Vertically,
		Both,
	}

	[SerializeField] string mSpriteName = "";
	[SerializeField] Type mType = Type.Simple;
	[SerializeField] float mFillAmount = 1f;
	[SerializeField] int mPhase;

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

	public Type type { get { return mType; } set { mType = value; } }

	/// <summary>How much of a filled sprite shows, 0 to 1.</summary>
	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }

	/// <summary>
	/// The sprite's look by index: the game's own addition to NGUI. The looks themselves
	/// (SpritePhaseData, the game's class) are authored art, absent here, so only the index is held.
	/// </summary>
	public int Phase { get { return mPhase; } set { mPhase = value; } }
}
