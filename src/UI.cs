using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The interface helpers: adding prefabs under the UI, placing and sizing widgets and colliders,
/// dynamic textures, task icons, tips, and the common message boxes, info boxes and popups.
/// </summary>
public static class UI
{
	public enum AggregationMessages
	{
		PICKUP,
		EXPIRATION
	}

	private const string EmptySprite = "dummy";

	private static readonly Dictionary<int, int> aggregatedItemsMap = new Dictionary<int, int>();
	private static readonly List<int> aggregatedItemIDs = new List<int>();
	private static int aggregationDepth;

	/// <summary>True while the loading screen takes the input.</summary>
	public static bool IsInputBlocked
	{
		get { return LoadingScreenController.Instance != null; }
	}

	#region Objects
	/// <summary>Adds a copy of the prefab at the Resources path under the parent and answers its T.</summary>
	public static T AddUIObject<T>(GameObject parent, string prefabPath) where T : Component
	{
		return AddUIObject<T>(parent, Resources.Load<GameObject>(prefabPath));
	}

	/// <summary>Adds a copy of the prefab under the parent (keeping its local placement) and answers its T.</summary>
	public static T AddUIObject<T>(GameObject parent, GameObject prefab) where T : Component
	{
		GameObject go = UnityEngine.Object.Instantiate(prefab);
		go.name = prefab.name;
		go.transform.SetParent(parent.transform, false);
		go.layer = parent.layer;
		return go.GetComponent<T>();
	}

	public static SpecialItem CreateSpecialItem(SpecialItem.Types type, int amount)
	{
		SpecialItem item = (SpecialItem)ItemsFactory.CreateItem(Item.Types.SPECIAL, (int)type);
		item.SpecialType = type;
		item.Amount = amount;
		item.IconName = type.ToString().ToLowerInvariant();
		return item;
	}
	#endregion

	#region Placement
	public static void RepositionX(Component target, float x, bool bRound = false)
	{
		Vector3 position = target.transform.localPosition;
		Reposition(target, x, position.y, position.z, bRound);
	}

	public static void RepositionY(Component target, float y, bool bRound = false)
	{
		Vector3 position = target.transform.localPosition;
		Reposition(target, position.x, y, position.z, bRound);
	}

	public static void RepositionXY(Component target, float x, float y, bool bRound = false)
	{
		Reposition(target, x, y, target.transform.localPosition.z, bRound);
	}

	/// <summary>Sets the local position; bRound puts x and y on whole units.</summary>
	public static void Reposition(Component target, float x, float y, float z, bool bRound = false)
	{
		target.transform.localPosition = bRound ? new Vector3(Mathf.Round(x), Mathf.Round(y), z) : new Vector3(x, y, z);
	}

	public static void ScaleWidget(UIWidget widget, float widthScale, float heightScale)
	{
		widget.width = Mathf.RoundToInt(widget.width * widthScale);
		widget.height = Mathf.RoundToInt(widget.height * heightScale);
	}

	public static void ResizeBoxCollider(BoxCollider2D box, float width, float height)
	{
		box.size = new Vector2(width, height);
	}

	public static void ResizeBoxColliderX(BoxCollider2D box, float width)
	{
		box.size = new Vector2(width, box.size.y);
	}

	public static void ChangeBoxColliderCenterX(BoxCollider2D box, float x)
	{
		box.offset = new Vector2(x, box.offset.y);
	}

	public static void ChangeBoxColliderCenterY(BoxCollider2D box, float y)
	{
		box.offset = new Vector2(box.offset.x, y);
	}

	/// <summary>Turns every 2D box collider under the object off and on, so their new sizes take effect.</summary>
	public static void ForceUpdateBoxColliders(GameObject root)
	{
		foreach (BoxCollider2D box in root.GetComponentsInChildren<BoxCollider2D>(true))
		{
			if (box.enabled)
			{
				box.enabled = false;
				box.enabled = true;
			}
		}
	}

	/// <summary>Grows the view's clipping region by the offset above and below.</summary>
	public static void ModifyClippingRegionYOffset(UIListView view, float offset)
	{
		Vector4 region = view.Panel.baseClipRegion;
		region.w += offset * 2f;
		view.Panel.baseClipRegion = region;
	}

	/// <summary>A screen position in interface units.</summary>
	public static Vector2 ConvertPositionToUIPosition(Vector2 screenPosition)
	{
		return screenPosition / UIRoot.LogicalMultiplier;
	}

	public static Vector2 GetCursorPosition()
	{
		return ConvertPositionToUIPosition(Input.mousePosition);
	}

	/// <summary>Where a world point shows on the screen, in interface units.</summary>
	public static Vector2 ProjectWorldPoint(Camera camera, Vector3 worldPoint)
	{
		return ConvertPositionToUIPosition(camera.WorldToScreenPoint(worldPoint));
	}

	public static bool IsPointInRect(Vector2 point, Rect rect, Vector2 offset)
	{
		return new Rect(rect.x + offset.x, rect.y + offset.y, rect.width, rect.height).Contains(point);
	}

	/// <summary>
	/// Puts one keyword control (made from the prefab under the parent) over each keyword the
	/// offsets list, hiding the spare ones.
	/// </summary>
	public static void SynchronizeKeywordCollisions(GameObject parent, GameObject prefab, int depth, ref BetterList<BaseTaskData.OffsetData> offsetsList, ref BetterList<MobInfoControl> controlsList)
	{
		while (controlsList.size < offsetsList.size)
		{
			controlsList.Add(AddUIObject<MobInfoControl>(parent, prefab));
		}
		for (int i = 0; i < controlsList.size; i++)
		{
			MobInfoControl control = controlsList.buffer[i];
			if (i < offsetsList.size)
			{
				control.Configure(offsetsList.buffer[i], depth);
			}
			control.Visible = i < offsetsList.size;
		}
	}
	#endregion

	#region Textures and colours
	/// <summary>Shows the dynamic texture at the path under the textures root ("/HUD/red_skull").</summary>
	public static void LoadDynamicTexture(UITexture texture, string path)
	{
		UITexturesManager.Load(texture, path);
	}

	/// <summary>Shows the helper's icon for the message type ("/Info/QuestIcon" for QUEST).</summary>
	public static void LoadInfoTexture(UITexture texture, Helper.MessageTypes messageType)
	{
		string name = messageType.ToString();
		LoadDynamicTexture(texture, "/Info/" + name.Substring(0, 1) + name.Substring(1).ToLowerInvariant() + "Icon");
	}

	public static Color GetDamageTypeColor(Debuffs.DamageType damageType)
	{
		UIColors colors = UIColors.Instance;
		switch (damageType)
		{
			case Debuffs.DamageType.BIO: return colors.BioDamageColor;
			case Debuffs.DamageType.CHEMICAL: return colors.ChemicalDamageColor;
			case Debuffs.DamageType.ELECTRIC: return colors.ElectricalDamageColor;
			case Debuffs.DamageType.PHYSICAL: return colors.PhysicalDamageColor;
			case Debuffs.DamageType.PSI: return colors.PsiDamageColor;
			case Debuffs.DamageType.RADIATION: return colors.RadiationDamageColor;
			case Debuffs.DamageType.TERMAL: return colors.ThermalDamageColor;
			default: return Color.white;
		}
	}

	/// <summary>
	/// The icon of a task kind and the overlay sprite that marks the kind: an item task shows the
	/// item's icon, other tasks the kind's own icon.
	/// </summary>
	public static string GetTaskIcon(TaskTypes taskType, int targetID, out string subFolder, out string overlaySpriteName)
	{
		string kind = taskType.ToString().ToLowerInvariant();
		switch (taskType)
		{
			case TaskTypes.FIND_ITEM:
			case TaskTypes.USE_ITEM:
			case TaskTypes.COLLECTION:
			case TaskTypes.BLOW_ITEM:
				Item item = ShopsManager.S.GetAnyShopItem(targetID);
				if (item != null)
				{
					subFolder = "Items";
					overlaySpriteName = "task_" + kind;
					return item.IconName;
				}
				break;
		}
		subFolder = "Tasks";
		overlaySpriteName = EmptySprite;
		return kind;
	}

	/// <summary>Shows the task's icon on the button; no task shows the tasks icon when bShowEmptyTaskIcon, else none.</summary>
	public static void ConfigureTaskButton(UICustomButton button, BaseTaskData task, bool bShowEmptyTaskIcon)
	{
		string overlaySpriteName = EmptySprite;
		if (task == null)
		{
			button.DynamicIconSubFolder = "Tasks";
			button.DynamicIcon = bShowEmptyTaskIcon ? "tasks" : null;
		}
		else
		{
			string subFolder;
			string icon = GetTaskIcon(task.Type, task.TargetID, out subFolder, out overlaySpriteName);
			button.DynamicIconSubFolder = subFolder;
			button.DynamicIcon = icon;
		}
		button.SetSpritesForLayer(1, overlaySpriteName);
	}

	/// <summary>Colours a task's gradient: primary quests have their own colour, others that of their difficulty.</summary>
	public static void SetTaskGradientColor(BaseTaskData task, UISprite gradient)
	{
		UIColors colors = UIColors.Instance;
		QuestTaskData questTask = task as QuestTaskData;
		if (questTask != null && questTask.IsPrimaryQuest)
		{
			gradient.color = colors.QuestTaskGradientColor;
			return;
		}
		switch (task.GetDifficultyPhase())
		{
			case 0: gradient.color = colors.EasyTaskGradientColor; break;
			case 1: gradient.color = colors.NormalTaskGradientColor; break;
			default: gradient.color = colors.HardTaskGradientColor; break;
		}
	}
	#endregion

	#region Text
	/// <summary>A time part with two digits ("05").</summary>
	public static string ConvertTime(int value)
	{
		return value.ToString("00");
	}

	public static string ConvertToRoman(int number)
	{
		int[] values = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
		string[] numerals = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };
		string result = string.Empty;
		for (int i = 0; i < values.Length; i++)
		{
			while (number >= values[i])
			{
				result += numerals[i];
				number -= values[i];
			}
		}
		return result;
	}

	/// <summary>The tip at the index (Tips/MapType/Index); an index past the last tip starts again at 0.</summary>
	public static string GetTipOfTheDay(MapTypes mapType, ref int tipIndex)
	{
		int count = getTipsCount(mapType);
		if (tipIndex < 0 || tipIndex >= count)
		{
			tipIndex = 0;
		}
		return count > 0 ? Locale.Instance.Get(getTipKey(mapType, tipIndex)) : string.Empty;
	}

	public static string GetRandomTipOfTheDay(MapTypes mapType, out int tipIndex)
	{
		tipIndex = UnityEngine.Random.Range(0, Mathf.Max(1, getTipsCount(mapType)));
		return GetTipOfTheDay(mapType, ref tipIndex);
	}

	public static string GetRandomTipOfTheDay(MapTypes mapType)
	{
		int tipIndex;
		return GetRandomTipOfTheDay(mapType, out tipIndex);
	}

	private static int getTipsCount(MapTypes mapType)
	{
		int count = 0;
		while (Locale.Instance.ContainsKey(getTipKey(mapType, count)))
		{
			count++;
		}
		return count;
	}

	private static string getTipKey(MapTypes mapType, int index)
	{
		return "Tips/" + mapType + "/" + index;
	}
	#endregion

	#region Windows and messages
	/// <summary>A message box with an OK button; onClose runs once it has closed.</summary>
	public static void ShowSimpleMessageBox(string message, UIMessageBox.BackgroundTypes backgroundType = UIMessageBox.BackgroundTypes.DEFAULT, Action onClose = null)
	{
		UIMessageBoxSettings settings = new UIMessageBoxSettings(message, Locale.Instance.Get("UI/Global/Ok"));
		settings.Mode = UIMessageBox.Modes.OK;
		settings.BackgroundType = backgroundType;
		settings.ShadowType = (UIMessageBox.ShadowTypes)backgroundType;
		settings.OnLeftButtonClick = onClose;
		UIMessageBox.Show(settings);
	}

	public static void ShowSimpleInfoBox(string message, Helper.MessageTypes messageType, UIInfoBox.BackgroundTypes backgroundType)
	{
		UIInfoBoxSettings settings = new UIInfoBoxSettings(messageType, message, Locale.Instance.Get("UI/Global/Ok"), -1f);
		settings.BackgroundType = backgroundType;
		UIInfoBox.Show(settings);
	}

	/// <summary>Opens the book window for a book, the item info window for anything else.</summary>
	public static void ShowItemInformationWindow(Item item)
	{
		if (item.Type == Item.Types.BOOK)
		{
			BookWindow.CurrentItem = item;
			UIWindowsManager.OpenWindow<BookWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE, null, false);
		}
		else
		{
			ItemInfoWindow.CurrentItem = item;
			UIWindowsManager.OpenWindow<ItemInfoWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE, null, false);
		}
	}

	/// <summary>Lists the ingredients the player lacks for the resulting item (and the construction the recipe needs).</summary>
	public static void ShowNotEnoughIngredientsMessageBox(Dictionary<int, int> requirementsMap, int resultingItemID, RecipeData recipe = null)
	{
		Locale locale = Locale.Instance;
		Item resultingItem = resultingItemID >= 0 ? ShopsManager.S.GetAnyShopItem(resultingItemID) : null;
		string message = resultingItem != null ? string.Format(locale.Get("UI/NotEnoughIngredientsFor"), resultingItem.Title) : locale.Get("UI/NotEnoughIngredients");
		if (recipe != null && recipe.Type != RecipeData.Types.DEFAULT && recipe.Type != RecipeData.Types.CONSTRUCTION && recipe.Type != RecipeData.Types.NONE)
		{
			message += " (" + locale.Get("UI/Constructions/" + recipe.Type) + ")";
		}
		foreach (KeyValuePair<int, int> requirement in requirementsMap)
		{
			int missingAmount = requirement.Value - GameClient.player.Inventory.GetTotalAmount(requirement.Key);
			if (missingAmount <= 0)
				continue;
			Item item = ShopsManager.S.GetAnyShopItem(requirement.Key) ?? ArtifactsDescriptions.S.GetItemByID(requirement.Key);
			if (item != null)
				message += "\n" + item.Title + " x" + missingAmount;
		}
		ShowSimpleMessageBox(message);
	}

	public static void ShowRequiredConstructionMessageBox(RecipeData.Types constructionType)
	{
		ShowSimpleMessageBox(string.Format(Locale.Instance.Get("UI/Shop/RequiredConstructionMessage"), Locale.Instance.Get("UI/Constructions/" + constructionType)));
	}

	/// <summary>
	/// A tip (UI/Tips/Type, formatted with the argument) with a "do not show again" check box. With
	/// onConfirm it asks yes or no and runs onConfirm on yes; a tip already dismissed for good runs
	/// onConfirm at once.
	/// </summary>
	public static void ShowTip(GlobalPlayerData.Tips tipType, string formatArgument = "", Action onConfirm = null)
	{
		GlobalPlayerData globalPlayerData = GlobalPlayerData.S;
		if (!globalPlayerData.ShouldTipBeShown(tipType))
		{
			if (onConfirm != null)
				onConfirm();
			return;
		}
		Locale locale = Locale.Instance;
		Action registerViewedTip = () =>
		{
			if (UIMessageBox.WasCheckBoxChecked)
			{
				globalPlayerData.RegisterViewedTip(tipType);
				globalPlayerData.SaveData();
			}
		};
		UIMessageBoxSettings settings = new UIMessageBoxSettings();
		settings.Message = string.Format(locale.Get("UI/Tips/" + tipType), formatArgument);
		settings.ShowCheckBox = true;
		settings.CheckBoxText = locale.Get("UI/Tips/DoNotShowAgain");
		settings.OnLeftButtonClick = registerViewedTip;
		if (onConfirm == null)
		{
			settings.Mode = UIMessageBox.Modes.OK;
			settings.LeftButtonText = locale.Get("UI/Global/Ok");
		}
		else
		{
			settings.Mode = UIMessageBox.Modes.YES_NO;
			settings.LeftButtonText = locale.Get("UI/Global/No");
			settings.RightButtonText = locale.Get("UI/Global/Yes");
			settings.OnRightButtonClick = () =>
			{
				registerViewedTip();
				onConfirm();
			};
		}
		UIMessageBox.Show(settings);
	}

	/// <summary>After a story mode death: revive at the last checkpoint, or go back to the menu.</summary>
	public static void ShowStoryModeRevivalChoiceWindow(bool bSuicide)
	{
		Locale locale = Locale.Instance;
		UIMessageBoxSettings settings = new UIMessageBoxSettings(locale.Get(bSuicide ? "UI/StoryMode/RevivalChoiceAfterSuicide" : "UI/StoryMode/RevivalChoice"), locale.Get("UI/StoryMode/ReturnToMenu"), locale.Get("UI/StoryMode/Revive"));
		settings.Mode = UIMessageBox.Modes.YES_NO;
		settings.BackgroundType = UIMessageBox.BackgroundTypes.SUICIDE;
		settings.ShadowType = UIMessageBox.ShadowTypes.SUICIDE;
		settings.OnLeftButtonClick = Useful.ReturnToGameMenu;
		settings.OnRightButtonClick = () => GameClient.player.RestartGame(true);
		UIMessageBox.Show(settings);
	}

	/// <summary>A popup flying to the inventory: the item's icon, title and amount. A negative TTL shows it for 1 s.</summary>
	public static void ShowPickedItemPopupMessage(int itemID, int amount, float TTL = -1f)
	{
		Item item = ShopsManager.S.GetAnyShopItem(itemID) ?? ArtifactsDescriptions.S.GetItemByID(itemID);
		if (HUD.Instance == null || item == null)
		{
			return;
		}
		string message = amount > 1 ? item.Title + " x" + amount : item.Title;
		HUD.Instance.ShowPopupMessage(HUD.PopupMessageAnimationTypes.FROM_CENTER_TO_INVENTORY, message, TTL < 0f ? 1f : TTL, UIColors.Instance.ItemPickupMessageColor, "Items", item.IconName, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT, true);
	}
	#endregion

	#region Items aggregation
	/// <summary>Starts collecting item popups, so each item shows once with its total; calls may nest.</summary>
	public static void StartItemsAggregation()
	{
		aggregationDepth++;
	}

	/// <summary>Adds to an item's total, or shows its popup at once outside an aggregation.</summary>
	public static void RegisterAggregatedItem(int itemID, int amount)
	{
		if (aggregationDepth == 0)
		{
			ShowPickedItemPopupMessage(itemID, amount);
			return;
		}
		int total;
		if (aggregatedItemsMap.TryGetValue(itemID, out total))
		{
			aggregatedItemsMap[itemID] = total + amount;
		}
		else
		{
			aggregatedItemsMap[itemID] = amount;
			aggregatedItemIDs.Add(itemID);
		}
	}

	/// <summary>Ends an aggregation; the outermost end shows one popup per item, picked up or expired.</summary>
	public static void FinishItemsAggregationAndShowPopupMessages(AggregationMessages messageType)
	{
		if (aggregationDepth > 0 && --aggregationDepth > 0)
		{
			return;
		}
		foreach (int itemID in aggregatedItemIDs)
		{
			int amount = aggregatedItemsMap[itemID];
			if (messageType == AggregationMessages.PICKUP)
			{
				ShowPickedItemPopupMessage(itemID, amount);
				continue;
			}
			Item item = ShopsManager.S.GetAnyShopItem(itemID);
			if (HUD.Instance != null && item != null)
			{
				HUD.Instance.ShowPopupMessage(item.Title + " -" + amount, 1f, UIColors.Instance.ExpiredItemMessageColor, "Items", item.IconName);
			}
		}
		aggregatedItemsMap.Clear();
		aggregatedItemIDs.Clear();
	}
	#endregion
}
