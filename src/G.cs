using UnityEngine;

/// <summary>
/// The map scene's world holder: the cameras and view surfaces the game reaches through it, the
/// parent of spawned objects, the helper points used to fit constructions to the ground, and the
/// observer mode's tint of the view.
/// </summary>
public class G : MonoBehaviour
{
	public static G S { get; private set; }

	public Camera ViewPortCamera;
	/// <summary>The surface the main camera's view is drawn on.</summary>
	public MeshRenderer ViewRenderedTextureMeshRenderer;
	/// <summary>The camera of the screen displacement effect, on only while mobs are near.</summary>
	public Camera DisplaceCamera;
	public bool IsDisplacementAllowed;

	/// <summary>The parent of every object spawned into the world.</summary>
	public Transform ObjectsRoot;

	public Transform PlaceholderBackLeftPoint;
	public Transform PlaceholderBackRightPoint;
	public Transform PlaceholderFrontLeftPoint;
	public Transform PlaceholderFrontRightPoint;

	/// <summary>The view's tint at full observer mode.</summary>
	public Color ObserverModeColor = new Color(1f, 0.35f, 0.35f, 1f);

	private void Awake()
	{
		S = this;
	}

	private void OnDestroy()
	{
		if (S == this)
		{
			S = null;
		}
	}

	public Transform GetObjectParent(GameObject go)
	{
		return ObjectsRoot;
	}

	public void OnObserverModeChanged()
	{
		SetObserverModeFactor(FPSPlayer.IsObserverMode ? 1f : 0f);
	}

	/// <summary>
	/// Tints the view by the observer mode's strength, 0 (none) to 1 (full).
	/// </summary>
	public void SetObserverModeFactor(float factor)
	{
		ViewRenderedTextureMeshRenderer.material.color = Color.Lerp(Color.white, ObserverModeColor, factor);
	}
}
