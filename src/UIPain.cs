/*
 * A full-screen tinted overlay, sized to the UI root's active size and resized whenever the screen
 * changes. FadeIn optionally loads a mask texture from the HUD folder, applies the color, shows
 * the overlay and starts a fade. The fade then unloads and hides the texture and raises OnFaded.
 */
using UnityEngine;
using System.Collections;

public class UIPain : CachedMonoBehaviour
{
	public System.Action<UIPain> OnFaded;


	private UITexture PainTexture;



	private void Awake()
	{
		PainTexture		= CachedGameObject.GetComponent<UITexture>();

		// The handler is removed again in OnDestroy.
		UICamera.onScreenResize += onScreenResize;

		onScreenResize();
	}

	private void OnDestroy()
	{
		UITexturesManager.Unload(PainTexture);

		UICamera.onScreenResize -= onScreenResize;
	}


	public void FadeIn(Color color, float fadeLength, string maskTextureName)
	{
		if (maskTextureName != null && maskTextureName.Length > 0)
		{
			UI.LoadDynamicTexture(PainTexture, "/HUD/" + maskTextureName);
		}
		else
		{
			UITexturesManager.Unload(PainTexture);
		}

		PainTexture.color	= color;
		PainTexture.Visible	= true;

		StartCoroutine(DoFade(fadeLength));
	}


	private IEnumerator DoFade(float fadeLength)
	{
		setAlpha(0);
		float time = 0;
		
		// Each step adds 0.05 to time, sets alpha to 1 - time/fadeLength (clamped), and waits 0.05
		// s. For fadeLength 0.2 this gives about 0.75, 0.5, 0.25 and then 0. If fadeLength is 0 or
		// less, the loop does not run and the overlay is hidden at once.
		while (time < fadeLength)
		{
			time += 0.05f;
			setAlpha(Mathf.InverseLerp(fadeLength, 0, time));
			yield return new WaitForSeconds(0.05f);
		}

		UITexturesManager.Unload(PainTexture);
		PainTexture.Visible = false;

		if (OnFaded != null)
		{
			OnFaded(this);
		}
	}

	private void setAlpha(float alpha)
	{
		Color color		= PainTexture.color;
		color.a			= alpha;
		PainTexture.color = color;
	}

	private void onScreenResize()
	{
		PainTexture.width	= UIRoot.Root.activeWidth;
		PainTexture.height	= UIRoot.Root.activeHeight;
	}
}
