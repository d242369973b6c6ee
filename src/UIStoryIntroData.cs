/*
 * Holds a story intro's map type, pages and sound fade duration, and also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIStoryIntroData : CachedMonoBehaviour
{
	#region Variables
	public MapTypes MapType;
	public UIStoryIntroPage[] Pages;
	public float SoundsFadeDuration;
	#endregion
}
