/*
 * Holds one serializable set of NGUI sprite settings, covering atlas, sprite name, color, type,
 * flip, fill and per-edge modes, and can copy itself field by field.
 */
using UnityEngine;
using System;

[Serializable]
public class SpritePhaseData : System.ICloneable
{
	public UIAtlas mAtlas;
	public string mSpriteName = "dummy";
	public Color mPhaseColor = Color.white;
	public UISprite.Type mType = UISprite.Type.Simple;
	public UISprite.Flip mFlip = UISprite.Flip.Nothing;
	public UISprite.FillDirection mFillDirection = UISprite.FillDirection.Radial360;
	/// <summary>
	/// The attribute only limits the Inspector slider to 0..1; values assigned from code are not
	/// clamped.
	/// </summary>
	[Range(0f, 1f)]
	public float mFillAmount = 1f;
	public bool mInvert = false;
	/// <summary>
	/// These five fields set the center and each edge separately, all starting as Sliced.
	/// </summary>
	public UISprite.AdvancedType centerType = UISprite.AdvancedType.Sliced;
	public UISprite.AdvancedType leftType = UISprite.AdvancedType.Sliced;
	public UISprite.AdvancedType rightType = UISprite.AdvancedType.Sliced;
	public UISprite.AdvancedType bottomType = UISprite.AdvancedType.Sliced;
	public UISprite.AdvancedType topType = UISprite.AdvancedType.Sliced;

	public object Clone()
	{
		// Every field is copied by plain assignment, so both objects point to the same atlas
		// instance.
		return new SpritePhaseData()
		{
			mAtlas = this.mAtlas,
			mSpriteName = this.mSpriteName,
			mPhaseColor = this.mPhaseColor,
			mType = this.mType,
			mFlip = this.mFlip,
			mFillDirection = this.mFillDirection,
			mFillAmount = this.mFillAmount,
			mInvert = this.mInvert,
			centerType = this.centerType,
			leftType = this.leftType,
			rightType = this.rightType,
			bottomType = this.bottomType,
			topType = this.topType
		};
	}
}
