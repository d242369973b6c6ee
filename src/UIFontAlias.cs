using UnityEngine;

/// <summary>
/// A named stand-in for a font that label phases (LabelPhaseData.Alias) refer to, so the font
/// itself can be swapped in one place. No code reads it; it is authored data.
/// </summary>
public class UIFontAlias : MonoBehaviour
{
}
