/*
 * Provides a check button for an ingredient slot that cannot be clicked. It shows the icon of the
 * item whose ID is stored in ItemID, looked up in shop items first and then in artifact
 * descriptions.
 */
using UnityEngine;

public class UIIngredientSlotButton : UICheckButton
{
  /// <summary>
  /// -1 or any negative value marks an empty slot: Refresh then clears the icon.
  /// </summary>
  public int ItemID = -1;

  protected override void Awake()
  {
    base.Awake();
    this.IsClickable = false;
    this.DynamicIconSubFolder = "Items";
  }

  public void Refresh()
  {
    Item ingredientItem = (Item) null;
    if (this.ItemID >= 0)
    {
      ingredientItem = ShopsManager.S.GetAnyShopItem(this.ItemID);
      if (ingredientItem == null)
        ingredientItem = ArtifactsDescriptions.S.GetItemByID(this.ItemID);
    }
    // A null icon is used both when no item is found and when the item's icon name is empty.
    this.DynamicIcon = ingredientItem == null || ingredientItem.IconName.Length <= 0 ? (string) null : ingredientItem.IconName;
  }

  public override void onDrag(GameObject draggedObject, Vector2 delta)
  {
    if (this.ItemID < 0)
      return;
  }
}
