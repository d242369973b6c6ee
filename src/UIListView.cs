using UnityEngine;

/// <summary>
/// Where a UIList shows its items: Rows rows of ItemHeight, each a copy of ItemPrefab, clipped by
/// the Panel, with a scroll bar.
/// </summary>
public class UIListView : UIControl
{
	public GameObject ItemPrefab;
	public UIPanel Panel;
	public UIListScrollBar ScrollBar;
	public int Rows = 5;
	public float ItemHeight = 100f;
}
