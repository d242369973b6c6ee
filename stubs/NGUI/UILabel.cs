// Stand-in for NGUI's UILabel: holds its text, font size and colours, measures text plainly, draws nothing.
using System;
using System.Text.RegularExpressions;
using UnityEngine;

public class UILabel : UIWidget
{
	public enum Crispness
	{
		Never,
		OnDesktop,
		Always,
	}

	public enum Effect
	{
		None,
		Shadow,
		Outline,
	}

	public enum Overflow
	{
		ShrinkContent,
		ClampContent,
		ResizeFreely,
		ResizeHeight,
	}

	static readonly Regex colorTags = new Regex(@"\[(?:[0-9A-Fa-f]{6}|[0-9A-Fa-f]{8}|-)\]");

	[SerializeField] string mText = "";
	[SerializeField] int mFontSize = 16;
	[SerializeField] Color mEffectColor = Color.black;

	/// <summary>Called after the text changes: the game's own addition to NGUI.</summary>
	public Action OnTextChanged;

	/// <summary>
	/// The font alias that the label's phases use: the game's own addition to NGUI. Its class
	/// (UIFontAlias) is the game's, so the stand-in holds it untyped.
	/// </summary>
	public object Alias;

	public string text
	{
		get { return mText; }
		set
		{
			string newText = value ?? "";
			if (newText == mText)
				return;
			mText = newText;
			if (OnTextChanged != null)
				OnTextChanged();
		}
	}

	public int fontSize { get { return mFontSize; } set { mFontSize = value; } }

	public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }

	/// <summary>
	/// The size the text takes, plainly: each character (colour tags left out) half the font size
	/// wide, each line the font size high.
	/// </summary>
	public Vector2 printedSize
	{
		get
		{
			if (string.IsNullOrEmpty(mText))
				return Vector2.zero;
			string[] lines = colorTags.Replace(mText, "").Split('\n');
			int longest = 0;
			foreach (string line in lines)
				longest = Math.Max(longest, line.Length);
			return new Vector2(longest * mFontSize * 0.5f, lines.Length * mFontSize);
		}
	}
}
