/*
 * Holds a set of named AnimationCurve fields on one component, shared through a lazily loaded
 * static Instance. The first read of Instance loads the component from the Resources prefab at
 * UI/Global/AnimationCurves and caches it, and later reads return the cached object. The fields
 * are public and serialized, so callers get the curves saved on that prefab. The initializers
 * below are only the values a freshly added component starts with.
 */
using UnityEngine;

public class UIAnimationCurves : MonoBehaviour {
	
	/// <summary>
	/// Cache for Instance. It stays null until the first successful load, and Unity's overloaded
	/// null check also treats a destroyed object as null, which triggers a reload.
	/// </summary>
	private static UIAnimationCurves instance = null;
	public static UIAnimationCurves Instance { get {
		if( instance == null ) {
			// Resources.Load returns the component on the prefab asset itself, not a copy placed
			// in a scene. If the path or component is missing it returns null, so Instance is null
			// and the load is tried again on every access.
			instance = Resources.Load<UIAnimationCurves>( "UI/Global/AnimationCurves" );
		}
		return instance;
	} }
	
	/// <summary>
	/// Each default curve has keys (time 0, value 0) and (time 1, value 1), with slope 1 leaving
	/// the first key and entering the second. That makes the Hermite segment a straight line:
	/// Evaluate(0.25) gives 0.25 and Evaluate(0.5) gives 0.5. The first key's in-tangent and the
	/// last key's out-tangent lie outside the segment and do not change these values.
	/// </summary>
	public AnimationCurve UIListScrollingCurve = new AnimationCurve( 
		new Keyframe( 0.0f, 0.0f, 0.0f,   1.0f ), 
		new Keyframe( 1.0f, 1.0f, 1.0f, 0.0f ) 
	);
	
	public AnimationCurve UIListScrolBarFadingCurve = new AnimationCurve( 
		new Keyframe( 0.0f, 0.0f, 0.0f,   1.0f ), 
		new Keyframe( 1.0f, 1.0f, 1.0f, 0.0f ) 
	);
	
	public AnimationCurve UIWindowAlphaFadingCurve = new AnimationCurve( 
		new Keyframe( 0.0f, 0.0f, 0.0f,   1.0f ), 
		new Keyframe( 1.0f, 1.0f, 1.0f, 0.0f ) 
	);
	
	public AnimationCurve UIWindowScaleCurve = new AnimationCurve( 
		new Keyframe( 0.0f, 0.0f, 0.0f,   1.0f ), 
		new Keyframe( 1.0f, 1.0f, 1.0f, 0.0f ) 
	);
	
	public AnimationCurve UIWindowHorizontalTransitionCurve = new AnimationCurve( 
		new Keyframe( 0.0f, 0.0f, 0.0f,   1.0f ), 
		new Keyframe( 1.0f, 1.0f, 1.0f, 0.0f ) 
	);
	
	public AnimationCurve UIWindowVerticalTransitionCurve = new AnimationCurve( 
		new Keyframe( 0.0f, 0.0f, 0.0f,   1.0f ), 
		new Keyframe( 1.0f, 1.0f, 1.0f, 0.0f ) 
	);
	
	public AnimationCurve UIArtifactIndicationCurve = new AnimationCurve( 
		new Keyframe( 0.0f, 0.0f, 0.0f,   1.0f ), 
		new Keyframe( 1.0f, 1.0f, 1.0f, 0.0f ) 
	);
	
	public AnimationCurve UICrosshairAnimationCurve = new AnimationCurve( 
		new Keyframe( 0.0f, 0.0f, 0.0f,   1.0f ), 
		new Keyframe( 1.0f, 1.0f, 1.0f, 0.0f ) 
	);
	
	public AnimationCurve UIProgressBarCurve = new AnimationCurve( 
		new Keyframe( 0.0f, 0.0f, 0.0f,   1.0f ), 
		new Keyframe( 1.0f, 1.0f, 1.0f, 0.0f ) 
	);
	
	public AnimationCurve ThreeDimensionalTextAnimationCurve = new AnimationCurve( 
		new Keyframe( 0.0f, 0.0f, 0.0f,   1.0f ), 
		new Keyframe( 1.0f, 1.0f, 1.0f, 0.0f ) 
	);
	
	public AnimationCurve StatusBarIconAlphaAnimation = new AnimationCurve( 
		new Keyframe( 0.0f, 0.0f, 0.0f,   1.0f ), 
		new Keyframe( 1.0f, 1.0f, 1.0f, 0.0f ) 
	);
	
	public AnimationCurve ShopPurchaseAnimationCurve = new AnimationCurve( 
		new Keyframe( 0.0f, 0.0f, 0.0f,   1.0f ), 
		new Keyframe( 1.0f, 1.0f, 1.0f, 0.0f ) 
	);
	
	public AnimationCurve HUDHealthCriticalChangeCurve = new AnimationCurve( 
		new Keyframe( 0.0f, 0.0f, 0.0f,   1.0f ), 
		new Keyframe( 1.0f, 1.0f, 1.0f, 0.0f ) 
	);
	
	public AnimationCurve HUDMoraleCriticalChangeCurve = new AnimationCurve( 
		new Keyframe( 0.0f, 0.0f, 0.0f,   1.0f ), 
		new Keyframe( 1.0f, 1.0f, 1.0f, 0.0f ) 
	);
	
	public AnimationCurve HUDSatiationCriticalChangeCurve = new AnimationCurve( 
		new Keyframe( 0.0f, 0.0f, 0.0f,   1.0f ), 
		new Keyframe( 1.0f, 1.0f, 1.0f, 0.0f ) 
	);
	
	public AnimationCurve HUDInventoryButtonCurve = new AnimationCurve( 
		new Keyframe( 0.0f, 0.0f, 0.0f,   1.0f ), 
		new Keyframe( 1.0f, 1.0f, 1.0f, 0.0f ) 
	);
	
	public AnimationCurve HUDLogButtonCurve = new AnimationCurve( 
		new Keyframe( 0.0f, 0.0f, 0.0f,   1.0f ), 
		new Keyframe( 1.0f, 1.0f, 1.0f, 0.0f ) 
	);
	
	public AnimationCurve HUDRecipesButtonCurve = new AnimationCurve( 
		new Keyframe( 0.0f, 0.0f, 0.0f,   1.0f ), 
		new Keyframe( 1.0f, 1.0f, 1.0f, 0.0f ) 
	);
	
	public AnimationCurve HUDTasksButtonCurve = new AnimationCurve( 
		new Keyframe( 0.0f, 0.0f, 0.0f,   1.0f ), 
		new Keyframe( 1.0f, 1.0f, 1.0f, 0.0f ) 
	);
	
	public AnimationCurve HUDPopupMessageCurve = new AnimationCurve( 
		new Keyframe( 0.0f, 0.0f, 0.0f,   1.0f ), 
		new Keyframe( 1.0f, 1.0f, 1.0f, 0.0f ) 
	);	
	
	public AnimationCurve HUDTimeIndicatorCurve = new AnimationCurve( 
		new Keyframe( 0.0f, 0.0f, 0.0f,   1.0f ), 
		new Keyframe( 1.0f, 1.0f, 1.0f, 0.0f ) 
	);	
	
	public AnimationCurve HUDConstructionPopupMessageCurve = new AnimationCurve( 
		new Keyframe( 0.0f, 0.0f, 0.0f,   1.0f ), 
		new Keyframe( 1.0f, 1.0f, 1.0f, 0.0f ) 
	);	
	
	public AnimationCurve HUDRangedMobIndicatorFadeCurve = new AnimationCurve( 
		new Keyframe( 0.0f, 0.0f, 0.0f,   1.0f ), 
		new Keyframe( 1.0f, 1.0f, 1.0f, 0.0f ) 
	);	
	
	public AnimationCurve HUDDamageMarksFadeCurve = new AnimationCurve( 
		new Keyframe( 0.0f, 0.0f, 0.0f,   1.0f ), 
		new Keyframe( 1.0f, 1.0f, 1.0f, 0.0f ) 
	);	
	
	public AnimationCurve BlackoutEffectFadeCurve = new AnimationCurve( 
		new Keyframe( 0.0f, 0.0f, 0.0f,   1.0f ), 
		new Keyframe( 1.0f, 1.0f, 1.0f, 0.0f ) 
	);

	/// <summary>
	/// Like every other field here, this default is replaced by whatever curve is serialized on the
	/// loaded prefab, so editing an initializer changes nothing for an existing asset.
	/// </summary>
	public AnimationCurve CrosshairPositionCurve = new AnimationCurve( 
		new Keyframe( 0.0f, 0.0f, 0.0f,   1.0f ), 
		new Keyframe( 1.0f, 1.0f, 1.0f, 0.0f ) 
	);
}
