/*
 * Controls an on-screen indicator made of an arrow sprite, a background, a circle, an optional
 * dynamic texture and an optional collider. Visible toggles all of them together. Rotate places
 * the arrow on a circle around the position recorded in Awake, and ScaleContents resizes sliced
 * sprites, the texture and the collider. OnDestroy hands the dynamic texture back to the texture
 * manager.
 */
using UnityEngine;

public class UIIndicator : CachedMonoBehaviour
{
  public UISprite ArrowIndicator;
  public UISprite Background;
  public UISprite Circle;
  public UITexture DynamicTexture;
  public UICollisionControl CollisionControl;
  /// <summary>
  /// Starts true, so the first assignment of true does nothing; the child widgets keep their prefab
  /// state until the value actually changes.
  /// </summary>
  private bool bVisible = true;

  public Vector2 DefaultArrowIndicatorPosition { get; private set; }

  public bool Visible
  {
    get
    {
      return this.bVisible;
    }
    set
    {
      if (this.bVisible == value)
        return;
      this.bVisible = value;
      this.ArrowIndicator.Visible = this.bVisible;
      this.Background.Visible = this.bVisible;
      this.Circle.Visible = this.bVisible;
      // The texture is shown only when one has been loaded, so an empty texture slot stays hidden.
      this.DynamicTexture.Visible = this.bVisible && this.DynamicTexture.mainTexture != null;
      if (this.CollisionControl == null)
        return;
      this.CollisionControl.BoxCollision.enabled = this.bVisible;
    }
  }

  private void Awake()
  {
    // The starting arrow position is the centre for Rotate, so later moves never add up on top of
    // each other.
    this.DefaultArrowIndicatorPosition = new Vector2(this.ArrowIndicator.cachedTransform.localPosition.x, this.ArrowIndicator.cachedTransform.localPosition.y);
  }

  private void OnDestroy()
  {
    if (this.DynamicTexture == null)
      return;
    UITexturesManager.Unload(this.DynamicTexture);
  }

  public void ScaleContents(float widthScaleFactor, float heightScaleFactor)
  {
    this.scaleSprite(this.ArrowIndicator, widthScaleFactor, heightScaleFactor);
    this.scaleSprite(this.Background, widthScaleFactor, heightScaleFactor);
    this.scaleSprite(this.Circle, widthScaleFactor, heightScaleFactor);
    UI.ScaleWidget((UIWidget) this.DynamicTexture, widthScaleFactor, heightScaleFactor);
    if (this.CollisionControl == null || this.CollisionControl.BoxCollision == null)
      return;
    Vector2 size = this.CollisionControl.BoxCollision.size;
    size.x *= widthScaleFactor;
    size.y *= heightScaleFactor;
    this.CollisionControl.BoxCollision.size = size;
  }

  /// <summary>
  /// Only sliced sprites are resized; other sprite types keep their size.
  /// </summary>
  private void scaleSprite(UISprite sprite, float widthScaleFactor, float heightScaleFactor)
  {
    if (sprite.type != UISprite.Type.Sliced)
      return;
    UI.ScaleWidget((UIWidget) sprite, widthScaleFactor, heightScaleFactor);
  }

  /// <summary>
  /// The angle is in degrees and measured from straight up: 0 puts the arrow radius units above its
  /// default position, and 90 with radius 10 puts it 10 units to the right.
  /// </summary>
  public void Rotate(float angle, float radius)
  {
    float x = this.DefaultArrowIndicatorPosition.x + radius * Mathf.Sin(angle * Mathf.Deg2Rad);
    float y = this.DefaultArrowIndicatorPosition.y + radius * Mathf.Cos(angle * Mathf.Deg2Rad);
    UI.RepositionXY((UIWidget) this.ArrowIndicator, x, y);
  }
}
