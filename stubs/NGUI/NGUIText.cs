// Stand-in for NGUI's NGUIText: the colour tags the game writes into label text, and the text settings' enums.
using UnityEngine;

public static class NGUIText
{
	public enum Alignment
	{
		Automatic,
		Left,
		Center,
		Right,
		Justified,
	}

	public enum SymbolStyle
	{
		None,
		Normal,
		Colored,
	}

	/// <summary>A colour as the six hex digits of a colour tag ("FF0000" for red; alpha left out).</summary>
	public static string EncodeColor(Color c)
	{
		return ToByte(c.r).ToString("X2") + ToByte(c.g).ToString("X2") + ToByte(c.b).ToString("X2");
	}

	static int ToByte(float channel)
	{
		return Mathf.RoundToInt(Mathf.Clamp01(channel) * 255f);
	}
}
