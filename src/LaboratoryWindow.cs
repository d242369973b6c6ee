using System.Collections.Generic;
using UnityEngine;

/// <summary>The laboratory: the player's artifacts, a button each, whose action activates the artifact.</summary>
public class LaboratoryWindow : UIWindow
{
	public UILabel HeaderLabel;
	public UIControlsGroup ArtifactsGroup;
	public GameObject ArtifactButtonPrefab;
	public UICustomButton CloseButton;

	private readonly BetterList<UIInventoryButton> buttonsList = new BetterList<UIInventoryButton>();

	protected override void Awake()
	{
		base.Awake();
		HeaderLabel.text = Locale.Instance.Get("UI/Laboratory/Header");
		CloseButton.onClickAction = onCloseButtonClick;
		List<Item> artifacts = GameClient.player.Inventory.GetItemsByType(Item.Types.ARTIFACT);
		if (artifacts != null)
		{
			foreach (Item artifact in artifacts)
			{
				UIInventoryButton button = UI.AddUIObject<UIInventoryButton>(ArtifactsGroup.CachedGameObject, ArtifactButtonPrefab);
				button.DisableDragAndDrop = true;
				button.CurrentItem = artifact;
				button.ActionButtonClickCallback = onActivateButtonClick;
				buttonsList.Add(button);
			}
		}
		ArtifactsGroup.Reposition(true);
	}

	/// <summary>Redraws the button that shows the item.</summary>
	public void RefreshItem(Item item)
	{
		for (int i = 0; i < buttonsList.size; i++)
		{
			UIInventoryButton button = buttonsList.buffer[i];
			if (button.CurrentItem == item)
			{
				button.ForcedUpdate = true;
				button.CurrentItem = item;
			}
		}
	}

	private void onActivateButtonClick(UIInventoryButton button)
	{
		GameClient.player.ActivateArtifact((ArtifactItem)button.CurrentItem);
		RefreshItem(button.CurrentItem);
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
