using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Tells about an item (CurrentItem, set by the opener): its icon, title, information and
/// characteristics, and what its recipe (CurrentItemRecipe) needs when a recipe is given or
/// ForceRecipe is set. A weapon of the player's own opens its modifiers (WeaponInfoWindow).
/// OnClosed (one-shot) runs once it has closed; the other settings last for one opening.
/// </summary>
public class ItemInfoWindow : UIWindow
{
	public static Item CurrentItem;
	public static RecipeData CurrentItemRecipe;
	public static bool ForceRecipe;
	public static bool IsRecipeUnavailable;
	public static bool PickedArtifactMode;
	public static Action OnClosed;

	public UILabel TitleLabel;
	public UILabel DescriptionLabel;
	public UILabel RequirementsLabel;
	public UILabel NoticeLabel;
	public UITexture DynamicTexture;
	public UIControlsGroup CharacteristicsGroup;
	public GameObject CharacteristicPrefab;
	public UICustomButton CloseButton;
	public UICustomButton ModifiersButton;

	private BetterList<ItemCharacteristic> characteristicsList = new BetterList<ItemCharacteristic>();

	protected override void Awake()
	{
		base.Awake();
		Locale locale = Locale.Instance;
		TitleLabel.text = CurrentItem.Title;
		DescriptionLabel.text = CurrentItem.Information;
		RequirementsLabel.text = ForceRecipe || CurrentItemRecipe != null ? CurrentItem.RequiredCharacteristics : string.Empty;
		NoticeLabel.text = PickedArtifactMode ? locale.Get("UI/ItemInfo/ArtifactEquipped") : IsRecipeUnavailable ? locale.Get("UI/ItemInfo/RecipeUnavailable") : string.Empty;
		UI.LoadDynamicTexture(DynamicTexture, "/Items/" + CurrentItem.IconName);
		CurrentItem.GetCharacteristics(ref characteristicsList);
		for (int i = 0; i < characteristicsList.size; i++)
		{
			UICharacteristic row = UI.AddUIObject<UICharacteristic>(CharacteristicsGroup.CachedGameObject, CharacteristicPrefab);
			row.NameLabel.text = characteristicsList.buffer[i].Title;
			row.ValueLabel.text = characteristicsList.buffer[i].Value;
			row.OldValueLabel.text = characteristicsList.buffer[i].OldValue;
		}
		CharacteristicsGroup.Reposition(true);
		CloseButton.onClickAction = onCloseButtonClick;
		// A weapon of the player's own shows its modifiers in the weapon info window.
		List<Item> owned = GameClient.player.Inventory.GetItemsByID(CurrentItem.ID);
		ModifiersButton.Visible = CurrentItem.Type == Item.Types.WEAPON && owned != null && owned.Contains(CurrentItem);
		ModifiersButton.Text = locale.Get("UI/ItemInfo/Modifiers");
		ModifiersButton.onClickAction = onModifiersButtonClick;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UITexturesManager.Unload(DynamicTexture);
		CurrentItemRecipe = null;
		ForceRecipe = false;
		IsRecipeUnavailable = false;
		PickedArtifactMode = false;
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	private void onModifiersButtonClick(UICustomButton button)
	{
		WeaponInfoWindow.CurrentWeaponItem = (WeaponItem)CurrentItem;
		UIWindowsManager.OpenWindow<WeaponInfoWindow>(AnimationTypes.FADE_AND_SCALE);
	}

	public override void Close(AnimationTypes animationType)
	{
		if (OnClosed != null)
		{
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		}
		base.Close(animationType);
	}
}
