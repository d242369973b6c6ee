/*
 * Sizes the Fade sprite to UIRoot's active width and height on Awake and again on every UICamera
 * screen resize, unsubscribing on destroy. AddToScene creates it under the first UICamera's
 * object.
 */
using UnityEngine;

public class UIFade : MonoBehaviour {
	
	public UISprite Fade;
	
	public static UIFade AddToScene() {
		return UI.AddUIObject<UIFade>( UICamera.list[0].CachedGameObject, "UI/Global/UIFade" );
	}
	
	private void Awake() {
		Fade.width = UIRoot.Root.activeWidth;
		Fade.height = UIRoot.Root.activeHeight;

		UICamera.onScreenResize += onScreenResize;

	}
	
	private void OnDestroy() {
		UICamera.onScreenResize -= onScreenResize;
	}
	
	private void onScreenResize() {
		Fade.width = UIRoot.Root.activeWidth;
		Fade.height = UIRoot.Root.activeHeight;		
	}
}
