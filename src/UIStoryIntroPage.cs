using System;

/// <summary>
/// One page of a map's story intro (UIStoryIntroData.Pages). It is authored data that no code
/// reads yet.
/// </summary>
[Serializable]
public class UIStoryIntroPage
{
}
