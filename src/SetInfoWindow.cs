/// <summary>Tells what a set offer holds: a day offer of the purgatory or a shop's set container.</summary>
public class SetInfoWindow : UIWindow
{
	private static DayShopData dayShopData;
	private static IAPContainer container;

	public UILabel TitleLabel;
	public UILabel ContentsLabel;
	public UITexture DynamicTexture;
	public UICustomButton CloseButton;

	/// <summary>Opens the window over the current one for the day offer or, without one, the container.</summary>
	public static void Show(DayShopData data, IAPContainer setContainer = null)
	{
		dayShopData = data;
		container = setContainer;
		UIWindowsManager.OpenWindow<SetInfoWindow>(AnimationTypes.FADE_AND_SCALE, null, false);
	}

	protected override void Awake()
	{
		base.Awake();
		CloseButton.onClickAction = onCloseButtonClick;
		string contents = string.Empty;
		if (dayShopData != null)
		{
			TitleLabel.text = Locale.Instance.Get("UI/Sets/Header");
			UI.LoadDynamicTexture(DynamicTexture, "/Items/" + dayShopData.SetIconName);
			contents = "x" + dayShopData.Amount;
		}
		else
		{
			TitleLabel.text = container.Title;
			UI.LoadDynamicTexture(DynamicTexture, "/Items/" + container.IconName);
			foreach (IAPContainer setItem in container.SetItems)
			{
				Item item = ShopsManager.S.GetAnyShopItem(setItem.EntityID);
				if (item != null)
					contents += (contents.Length > 0 ? "\n" : string.Empty) + item.Title + (setItem.Amount > 1 ? " x" + setItem.Amount : string.Empty);
			}
		}
		ContentsLabel.text = contents;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		UITexturesManager.Unload(DynamicTexture);
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
