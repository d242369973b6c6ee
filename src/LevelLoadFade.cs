using System.Collections;
using UnityEngine;

/// <summary>
/// A full-screen colour over the view: it covers the screen, fades out to show the scene, or
/// fades in and loads a level. FadeColor's alpha is how much of the view it hides. It runs on
/// real time, so it also works while the game is paused.
/// </summary>
public class LevelLoadFade : MonoBehaviour
{
	public Color FadeColor = Color.clear;

	/// <summary>
	/// Covers the screen with the colour at once.
	/// </summary>
	public void ClearScreen(Color color)
	{
		StopAllCoroutines();
		color.a = 1f;
		FadeColor = color;
	}

	/// <summary>
	/// Uncovers the view over duration seconds, then removes the fade.
	/// </summary>
	public void FadeIn(float duration)
	{
		StopAllCoroutines();
		StartCoroutine(fadeInAndDestroy(duration));
	}

	/// <summary>
	/// Covers the screen with the colour over fadeLength seconds, then loads levelName (the
	/// current level when empty). With bFadeInAfterLoad the fade outlives the load and uncovers
	/// the new level; with bKeepFaded the screen stays covered and nothing loads, until FadeIn or
	/// LoadLevel.
	/// </summary>
	public void FadeAndLoadLevel(Color color, float fadeLength, bool bFadeInAfterLoad = true, string levelName = "", bool bKeepFaded = false)
	{
		StopAllCoroutines();
		color.a = FadeColor.a;
		FadeColor = color;
		StartCoroutine(fadeAndLoad(fadeLength, bFadeInAfterLoad, levelName, bKeepFaded));
	}

	/// <summary>
	/// Loads the level now; the fade goes with the old scene.
	/// </summary>
	public void LoadLevel(string levelName)
	{
		StopAllCoroutines();
		Application.LoadLevel(levelName);
	}

	private IEnumerator fadeAndLoad(float fadeLength, bool bFadeInAfterLoad, string levelName, bool bKeepFaded)
	{
		yield return StartCoroutine(fadeTo(1f, fadeLength));
		if (bKeepFaded)
		{
			yield break;
		}

		if (bFadeInAfterLoad)
		{
			DontDestroyOnLoad(gameObject);
		}
		Application.LoadLevel(string.IsNullOrEmpty(levelName) ? Application.loadedLevelName : levelName);
		if (bFadeInAfterLoad)
		{
			// The level is built at the end of this frame.
			yield return null;
			yield return StartCoroutine(fadeInAndDestroy(fadeLength));
		}
	}

	private IEnumerator fadeInAndDestroy(float duration)
	{
		yield return StartCoroutine(fadeTo(0f, duration));
		Destroy(gameObject);
	}

	private IEnumerator fadeTo(float targetAlpha, float duration)
	{
		float startAlpha = FadeColor.a;
		float startTime = Time.realtimeSinceStartup;
		float elapsed = 0f;
		while (elapsed < duration)
		{
			FadeColor.a = Mathf.Lerp(startAlpha, targetAlpha, elapsed / duration);
			yield return null;
			elapsed = Time.realtimeSinceStartup - startTime;
		}
		FadeColor.a = targetAlpha;
	}
}
