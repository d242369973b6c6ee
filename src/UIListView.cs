using UnityEngine;

/// <summary>
/// Where a UIList shows its items: Rows rows of ItemHeight, each a copy of ItemPrefab, clipped by
/// the Panel, with a scroll bar; a drag on it scrolls.
/// </summary>
public class UIListView : UIControl
{
	public GameObject ItemPrefab;
	public UIPanel Panel;
	public UIListScrollBar ScrollBar;
	public int Rows = 5;
	public float ItemHeight = 100f;

	/// <summary>Told of a drag on the view: its list scrolls by the drag's height.</summary>
	public System.Action<Vector2> OnDragged;

	public override void onDrag(GameObject draggedObject, Vector2 delta)
	{
		if (OnDragged != null)
		{
			OnDragged(delta);
		}
	}
}
