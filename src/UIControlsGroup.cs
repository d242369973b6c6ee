/*
 * Lays out the visible child controls of this object in a grid of rows, in an order given by their
 * transform order. Each call can rebuild the cached control list, counts the visible ones, and
 * takes one cell size from the last visible control's 2D box collider. It then derives a row width
 * and starting x from the alignment and places each control, wrapping rows as needed. Hidden
 * controls keep their place in the list but get no cell.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Custom/ControlsGroup")]
[ExecuteInEditMode]
public class UIControlsGroup : UIWidgetContainer
{
	public enum Alignment
	{
		CENTER = 0,
		LEFT = 1,
		RIGHT = 2
	}
	
	public enum VerticalAlignment
	{
		TOP = 0,
		BOTTOM = 1
	}

	public bool IsHorizontal = true;
	public int Rows = 1;
    public int Columns = -1;
    public Vector2 Padding = Vector2.zero;
	public Alignment alignment;
	public VerticalAlignment verticalAlignment;

    protected float xStart = 0f;
    protected float dx = 0f;

    private BetterList<UIControl> controlsList = new BetterList<UIControl>();

	/// <summary>
	/// Lays out the visible child UIControls in a grid. The cached list is rebuilt only when
	/// bUpdateControlsList is true (the default), so pass false only when no child was added or
	/// removed.
	/// </summary>
	public void Reposition(bool bUpdateControlsList = true)
	{
		if(bUpdateControlsList)
		{
            controlsList.Clear();
			// Only direct children are scanned; nested controls are not laid out.
			for(int i = 0; i < CachedTransform.childCount; i++)
			{
                Transform childTransform = CachedTransform.GetChild(i);

                UIControl control = childTransform.GetComponent<UIControl>();
                if (control != null)
                {
                    controlsList.Add(control);
                }
			}
		}

        // Calculate number of visible controls
        int lastVisIndex = 0;   // index of last visible control
        // If nothing is visible, lastVisIndex stays 0, so the first control's size is still used.
        int visibles = 0;
        for (int i = 0; i < controlsList.size; i++)
        {
            if (controlsList.buffer[i].Visible)
            {
                visibles += 1;
                lastVisIndex = i;
            }
        }

        // nCol is one less than the number of cells per row. For example, Rows = 2 with 5 visible
        // controls gives ceil(5 / 2) - 1 = 2, so three per row; with Rows = 1 all visible controls
        // share one row.
        int nCol = Rows > 1 ? Mathf.CeilToInt(1f * visibles / Rows) - 1 : visibles - 1;
        // Every cell is given the same size, so differently sized children will overlap or leave
        // gaps.
        Vector2 size = (controlsList.size > 0 && controlsList.buffer[lastVisIndex].BoxCollision != null) ?
            controlsList.buffer[lastVisIndex].BoxCollision.size : Vector2.zero;

        dx = size.x;
        switch (alignment)
        {
            case Alignment.CENTER:
                // Centering example: three visible cells 100 wide with Padding.x 10 give nCol 2
                // and xStart = -round(0.5 * (300 + 20)) = -160, so the controls land at -160, -50
                // and 60.
                xStart = IsHorizontal ? -Mathf.Round(0.5f*((nCol + 1)*dx + nCol*Padding.x)) : 0f;
                break;
            case Alignment.LEFT:
                xStart = IsHorizontal ? 0f : Mathf.Round(dx*0.5f);
                break;
            case Alignment.RIGHT:
                xStart = IsHorizontal ? -Mathf.Round(dx) : -Mathf.Round(dx*0.5f);
                break;
        }
        float x = xStart;

        float y = 0f;   // there's no center alignment for yAxis because height of control is unknown
        int newRowCounter = 0;
        int newRowMaxCounter = nCol;
        // In horizontal mode a Columns value other than -1 sets the row length in place of the one
        // derived from Rows.
        if (IsHorizontal && Columns != -1)
        {
            newRowMaxCounter = Columns - 1;
        }
		for(int i = 0; i < controlsList.size; i++)
		{
            UIControl control = controlsList.buffer[i];
            if (!control.Visible) continue;

            UI.RepositionXY(control, x, y, false);

            // In vertical mode every control starts a new row, which stacks them in one column;
            // otherwise a row wraps once it holds newRowMaxCounter + 1 controls.
            if (newRowCounter >= newRowMaxCounter || !IsHorizontal)
            {
                newRowCounter = 0;
                // TOP grows rows downward (negative y), BOTTOM grows them upward.
                y += verticalAlignment == VerticalAlignment.TOP ? -size.y - Padding.y : +size.y + Padding.y;
                x = xStart;
            }
            else
            {
                // Right alignment fills each row leftward from xStart.
                x += alignment == Alignment.RIGHT ? -size.x - Padding.x : +size.x + Padding.x;
                newRowCounter += 1;
            }
        }
	}
}
