// Stand-in for NGUI's UIWidget: holds a widget's size, pivot, colour, alpha and depth; draws nothing.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot
	{
		TopLeft,
		Top,
		TopRight,
		Left,
		Center,
		Right,
		BottomLeft,
		Bottom,
		BottomRight,
	}

	[SerializeField] Color mColor = Color.white;
	[SerializeField] Pivot mPivot = Pivot.Center;
	[SerializeField] int mWidth = 100;
	[SerializeField] int mHeight = 100;
	[SerializeField] int mDepth;

	public Color color { get { return mColor; } set { mColor = value; } }

	/// <summary>The colour's alpha.</summary>
	public float alpha { get { return mColor.a; } set { mColor.a = value; } }

	public int depth { get { return mDepth; } set { mDepth = value; } }

	public int width { get { return mWidth; } set { mWidth = value; } }

	public int height { get { return mHeight; } set { mHeight = value; } }

	public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

	/// <summary>The panel the widget belongs to: the nearest UIPanel on its object or above it.</summary>
	public UIPanel panel { get { return GetComponentInParent<UIPanel>(); } }

	public Transform cachedTransform { get { return transform; } }

	public GameObject cachedGameObject { get { return gameObject; } }

	/// <summary>
	/// Whether the widget is shown: the game's own addition to NGUI. A hidden widget is a disabled
	/// one (the stand-in keeps one state for both, so a hidden label is not on the screen).
	/// </summary>
	public bool Visible { get { return enabled; } set { enabled = value; } }

	/// <summary>Where the pivot sits in the widget's rectangle: (0, 0) bottom left, (1, 1) top right.</summary>
	internal static Vector2 PivotOffset(Pivot pivot)
	{
		switch (pivot)
		{
			case Pivot.TopLeft: return new Vector2(0f, 1f);
			case Pivot.Top: return new Vector2(0.5f, 1f);
			case Pivot.TopRight: return new Vector2(1f, 1f);
			case Pivot.Left: return new Vector2(0f, 0.5f);
			case Pivot.Right: return new Vector2(1f, 0.5f);
			case Pivot.BottomLeft: return new Vector2(0f, 0f);
			case Pivot.Bottom: return new Vector2(0.5f, 0f);
			case Pivot.BottomRight: return new Vector2(1f, 0f);
			default: return new Vector2(0.5f, 0.5f);
		}
	}
}
