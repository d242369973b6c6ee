/// <summary>
/// Shows one recipe ingredient as a texture between a prefix and a postfix label, with Visible
/// toggling those three widgets and the collider together, and the texture handed to
/// UITexturesManager.Unload when the control is destroyed.
/// </summary>
public class UIIngredientInfo : UIControl
{
  public UITexture DynamicTexture;
  public UILabel PrefixLabel;
  public UILabel PostfixLabel;

  public override bool Visible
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
      this.DynamicTexture.Visible = this.bVisible;
      this.PrefixLabel.Visible = this.bVisible;
      this.PostfixLabel.Visible = this.bVisible;
      this.BoxCollision.enabled = this.bVisible;
      this.onVisibilityChange();
    }
  }

  protected override void Awake()
  {
  }

  protected override void OnDestroy()
  {
    if (this.DynamicTexture == null)
      return;
    UITexturesManager.Unload(this.DynamicTexture);
  }
}
