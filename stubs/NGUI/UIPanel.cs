// Stand-in for NGUI's UIPanel: holds the alpha and depth of the widgets under it; draws nothing.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth;

	public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

	public int depth { get { return mDepth; } set { mDepth = value; } }

	/// <summary>The clipping rectangle: centre (x, y), size (z, w). Nothing is clipped here; the value is only held.</summary>
	public Vector4 baseClipRegion;

	/// <summary>How far the clipped edges fade. Only held.</summary>
	public Vector2 clipSoftness;

	public GameObject cachedGameObject { get { return gameObject; } }
}
