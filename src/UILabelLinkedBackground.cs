/*
 * Keeps a background sprite sized to its label, also in the editor. Awake records how much wider
 * the background is than the printed text and subscribes to the label's text changes; each change
 * then resizes the background by that margin and refreshes an attached 2D collider.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class UILabelLinkedBackground : MonoBehaviour
{
    public UILabel Label;
    public UISprite Background;
    private BoxCollider2D blockingCollision;
    private float defaultBackgroundWidth;

    private void Awake()
    {
        if (this.Label != null)
        {
            this.Label.OnTextChanged = (Action) (() => this.onTextChanged());
            // The margin is taken from the prefab layout. A background of 120 around text printed
            // 80 wide stores 40.
            this.defaultBackgroundWidth = (float) this.Background.width - this.Label.printedSize.x;
        }
        this.blockingCollision = this.GetComponent<BoxCollider2D>();
    }

    private void onTextChanged()
    {
        int backgroundWidth = Mathf.RoundToInt(this.defaultBackgroundWidth + this.Label.printedSize.x);
        // The width is rounded up to an even number: a margin of 40 plus text 57.4 wide gives 97,
        // which becomes 98.
        if ((backgroundWidth & 1) == 1)
            ++backgroundWidth;
        this.Background.width = backgroundWidth;
        // The collider is refreshed only when one exists and the object is active.
        if (this.blockingCollision == null || !NGUITools.GetActive((MonoBehaviour) this))
            return;
        NGUITools.UpdateWidgetCollider(this.blockingCollision, true);
    }
}
