/*
 * A window built around the static Blueprint, which Awake reads, so that field has to be set
 * before the window is created. Awake fills the title, icon and component list, and disables
 * assembly unless CanBeAssembled holds.
 */
using System.Collections.Generic;

/// <summary>
/// Shows a found blueprint (Blueprint, set by the opener): what it makes and the components it
/// needs; once the player has them all, it can be assembled.
/// </summary>
public class BlueprintWindow : UIWindow
{
	public static BlueprintData Blueprint;

	public UILabel TitleLabel;
	public UILabel ComponentsLabel;
	public UITexture DynamicTexture;
	public UICustomButton AssembleButton;
	public UICustomButton CloseButton;

	protected override void Awake()
	{
		base.Awake();
		TitleLabel.text = Blueprint.Title;
		UI.LoadDynamicTexture(DynamicTexture, "/Items/" + Blueprint.IconName);
		string components = string.Empty;
		foreach (KeyValuePair<int, int> component in Blueprint.RequiredComponentsMap)
		{
			// Components not found as a shop item are left out, and each other one gives a line
			// such as Bolt 3/5, the owned amount over the required one.
			Item item = ShopsManager.S.GetAnyShopItem(component.Key);
			if (item != null)
				components += (components.Length > 0 ? "\n" : string.Empty) + item.Title + " " + GameClient.player.Inventory.GetTotalAmount(component.Key) + "/" + component.Value;
		}
		ComponentsLabel.text = components;
		AssembleButton.Text = Locale.Instance.Get("UI/BlueprintWindow/Assemble");
		AssembleButton.IsDisabled = !Blueprint.CanBeAssembled();
		AssembleButton.onClickAction = onAssembleButtonClick;
		CloseButton.onClickAction = onCloseButtonClick;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UITexturesManager.Unload(DynamicTexture);
	}

	private void onAssembleButtonClick(UICustomButton button)
	{
		// Captured into a local so the callback, run after the close animation, uses this
		// blueprint even if the static field changes.
		BlueprintData blueprint = Blueprint;
		UIWindowsManager.OnAnimationsEnd = () => GameClient.player.PlayerData.AssembleBlueprint(blueprint.ID);
		Close(AnimationTypes.FADE_AND_SCALE);
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
