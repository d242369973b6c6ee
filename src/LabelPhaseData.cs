/*
 * Holds one set of label text settings (font, size, style, alignment, overflow, effect, gradient
 * and spacing) as a Unity-serializable object, and Clone returns a field-by-field copy of it.
 */
using System;
using UnityEngine;

[Serializable]
public class LabelPhaseData : ICloneable
{
	public Font mTrueTypeFont;
	[SerializeField]
	public UIFont mFont;
	public int mFontSize = 16;
	public FontStyle mFontStyle;
	public NGUIText.Alignment mAlignment;
	public bool mEncoding = true;
	public int mMaxLineCount;
	public UILabel.Overflow mOverflow;
	public UILabel.Crispness keepCrispWhenShrunk = UILabel.Crispness.OnDesktop;
	public NGUIText.SymbolStyle mSymbols;
	public UILabel.Effect mEffectStyle;
	/// <summary>
	/// Effects default to a black color offset by one unit on each axis.
	/// </summary>
	public Color mEffectColor = Color.black;
	public Vector2 mEffectDistance = Vector2.one;
	public float mGeometryScalingFactor;
	public bool mApplyGradient;
	public Color mGradientTop = Color.white;
	/// <summary>
	/// Defaults to light grey, below the white top color.
	/// </summary>
	public Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);
	public int mSpacingX;
	public int mSpacingY;
	public UIFontAlias Alias;

	#region IClonable implementation
	public object Clone()
	{
		// The copy is shallow: the Font and UIFont references are shared with this instance, while
		// colors, vectors, enums and numbers are copied by value.
		var obj = new LabelPhaseData
		{
			mTrueTypeFont = this.mTrueTypeFont,
			mFont = this.mFont,
			mFontSize = this.mFontSize,
			mFontStyle = this.mFontStyle,
			mAlignment = this.mAlignment,
			mEncoding = this.mEncoding,
			mMaxLineCount = this.mMaxLineCount,
			mOverflow = this.mOverflow,
			keepCrispWhenShrunk = this.keepCrispWhenShrunk,
			mSymbols = this.mSymbols,
			mEffectStyle = this.mEffectStyle,
			mEffectColor = this.mEffectColor,
			mEffectDistance = this.mEffectDistance,
			mGeometryScalingFactor = this.mGeometryScalingFactor,
			mApplyGradient = this.mApplyGradient,
			mGradientTop = this.mGradientTop,
			mGradientBottom = this.mGradientBottom,
			mSpacingX = this.mSpacingX,
			mSpacingY = this.mSpacingY,
			Alias = this.Alias
		};
		return obj;
	}
	#endregion
}
