/*
 * Shows the help window: a menu with one button per help section, and a detail view with the
 * chosen section's title, text and picture. The IsInMenu setter switches between the two views by
 * showing or hiding each group of controls. Section buttons carry their section data in UserData,
 * and the picture is loaded when a section is picked and unloaded when the window is destroyed.
 * OnClosed is a one-shot static callback that runs after the closing animation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HelpWindow : UIWindow
{
	public UIControlsGroup MenuButtonsGroup;
	public UICustomButton CloseButton;
	public UICustomButton ReturnToMenuButton;
	public UILabel HeaderLabel;
	public UILabel SectionDescriptionLabel;
	public UILabel UserIDLabel;
	public UILabel BuildVersionLabel;
	public UITexture HelpTexture;
	public GameObject MenuButtonPrefab;
	// Коллайдер
	private BoxCollider2D BoxCollision;

	// список кнопок меню
	private List<UICustomButton> menuButtonsList = new List<UICustomButton>();
	// событие закрытия
	public static System.Action OnClosed = null;
	
	// находимся ли мы в главном меню справки?
	// переключить состояние окна помощи (главное меню / выбранный вопрос)
	private bool IsInMenu
	{
		// Setter-only switch. In menu mode it also resets the header, while in detail mode the
		// header is set by onMenuButtonClick before this runs.
		set
		{
			for (int i = 0; i < menuButtonsList.Count; ++i)
			{
				menuButtonsList[i].Visible = value;
			}
			ReturnToMenuButton.Visible = !value;
			HelpTexture.Visible = !value;
			SectionDescriptionLabel.Visible = !value;
			// The user ID and build labels appear only on the menu page; Awake sets both to empty
			// text.
			UserIDLabel.Visible = value;
			BuildVersionLabel.Visible = value;
			if (value)
			{
				HeaderLabel.text = Locale.Instance.Get("UI/Help/Header") + " - " + Locale.Instance.Get("UI/Help/Menu");
			}
		}
	}

	protected override void Awake()
	{
		base.Awake();
		BuildVersionLabel.text = string.Empty;
		UserIDLabel.text = string.Empty;
		// One button is made per help section, in list order, before IsInMenu runs below so the
		// new buttons are included in its visibility pass.
		for (int i = 0; i < HelpManager.S.HelpSections.Count; ++i)
		{
			HelpSectionData section = HelpManager.S.HelpSections[i];
			UICustomButton menuButton = UI.AddUIObject<UICustomButton>(MenuButtonsGroup.CachedGameObject, MenuButtonPrefab);
			menuButton.Text = Locale.Instance.Get(section.TitleLocalizationKey);
			menuButton.UserData = section;
			menuButton.onClickAction = onMenuButtonClick;
			menuButtonsList.Add(menuButton);
		}
		CloseButton.onClickAction = onCloseButtonClick;
		ReturnToMenuButton.Text = Locale.Instance.Get("UI/Help/ReturnToMenu");
		ReturnToMenuButton.onClickAction = onReturnToMenuButtonClick;
		IsInMenu = true;
		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
	}

	private void Start()
	{
		MenuButtonsGroup.Reposition(true);
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Frees whichever section picture was last loaded into the texture.
		UITexturesManager.Unload(HelpTexture);
	}

	protected override void onScreenResize()
	{
		UI.ResizeBoxCollider(BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
		base.onScreenResize();
	}

	// обработка нажатия на кнопку возврата в главное меню
	private void onReturnToMenuButtonClick(UICustomButton button)
	{
		IsInMenu = true;
	}
	
	// обработка нажатия на кнопку в главном меню
	private void onMenuButtonClick(UICustomButton button)
	{
		HelpSectionData info = (HelpSectionData)button.UserData;
		HeaderLabel.text = Locale.Instance.Get("UI/Help/Header") + " - " + Locale.Instance.Get(info.TitleLocalizationKey);
		// Localized descriptions hold the two characters backslash and n, which are turned into
		// real line breaks here.
		SectionDescriptionLabel.text = Locale.Instance.Get(info.DescriptionLocalizationKey).Replace("\\n", "\n");
		IsInMenu = false;
		// Loads the section picture from the Help folder by the section's texture name each time a
		// section is opened.
		UI.LoadDynamicTexture(HelpTexture, "/Help/" + info.TextureName);
	}
	
	// обработка нажатия на кнопку выхода
	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}
	
	public override void Close(UIWindow.AnimationTypes animationType)
	{
		if (OnClosed != null)
		{
			// The callback moves to the windows manager to run after the closing animation, and is
			// cleared so it fires only once.
			UIWindowsManager.OnAnimationsEnd = OnClosed;
			OnClosed = null;
		} 
		base.Close(animationType);
	}

}
