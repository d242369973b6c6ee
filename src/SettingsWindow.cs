using Soomla.Store;

using UnityEngine;



/// <summary>
/// Окно с настройками.
/// </summary>
public class SettingsWindow : UIWindow
{
	/// <summary>
	/// Если true, то будет доступна кнопка восстановления транакций покупок с iTunes или даже если очищен кэш на устройстве.
	/// </summary>
	private const bool AllowRestoreIAPTransactionsButton = false;



	/// <summary>
	/// Минимальная дистанция, с которой будет видна трава.
	/// </summary>
	private const int MinVisibilityDistance = 10;

	/// <summary>
	/// Максимальная дистанция, с которой будет видна трава.
	/// </summary>
	private const int MaxVisibilityDistance = 400;

	/// <summary>
	/// Минимальная громкость проигрывания музыки в процентах.
	/// </summary>
	private const int MinVolumePercent = 0;

	/// <summary>
	/// Максимальная громкость проигрывания музыки в процентах.
	/// </summary>
	private const int MaxVolumePercent = 100;



	public UISprite		Background;
	public UISprite		Header;
	public UISprite		FirstSeparator;
	public UISprite		SecondSeparator;
	public UISprite		Hilight;

	public UILabel		HeaderLabel;
	public UILabel		PlayerProgressHeaderLabel;
	public UILabel		BuildVersionLabel;
	public UILabel		GameLanguageLabel;
	public UILabel		CurrentLanguageLabel;
	public UILabel		AndroidGraphicsQualityLabel;
	public UILabel		AndroidCurrentGraphicsQualityLabel;

	public UICustomButton CloseButton;
	public UICustomButton HelpButton;
	public UICustomSlider MusicVolumeSlider;
	public UICustomSlider AmbientSoundsVolumeSlider;
	public UICustomButton TermsOfUseButton;
	public UICustomButton PrivacyPolicyButton;
	public UICustomButton RestoreIAPTransactionsButtons;
	public UICustomButton SuicideButton;
	public UICustomButton ReturnToMenuButton;
	public UICustomButton AndroidPreviousGraphicsQualityButton;
	public UICustomButton AndroidNextGraphicsQualityButton;
	public UICustomButton NextLanguageButton;
	public UICustomButton PreviousLanguageButton;

	public UICheckButton MuteSoundCheckBox;
	public UICheckButton ShowGrassCheckBox;
	public UICheckButton RetinaQualityCheckBox;
    public UICheckButton AutomaticLootPickupCheckBox;
	public UICheckButton CompatibilityModeCheckBox;

	private BoxCollider2D	BoxCollision;
	// Язык, установленный до открытия окна.
	private Locale.Languages  oldGameLanguage;
	// Был ли включён режим совместимости до открытия окна.
	private bool			  bWasInCompatibilityMode;
	// Режим автоматического сбора добычи до открытия окна.
	private bool			  bUsedAutoLootPickupMode;
	// Уровень качества графики до открытия окна.
	private GraphicsQualityTypes oldGraphicsQuality = GraphicsQualityTypes.MEDIUM;

	private GlobalPlayerData globalPlayerData;



	/// <summary>
	/// Вызывается при инициализации объекта.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();

		// Обновляем растягиваемые на весь экран виджеты.
		if (Hilight != null)
		{
			// The highlight is stretched to the UIRoot's active size, so it covers the whole
			// screen at any resolution.
			Hilight.width  = UIRoot.Root.activeWidth;
			Hilight.height = UIRoot.Root.activeHeight;

			// The collider is sized to the full-screen highlight so that taps outside the panel
			// land on this window rather than on whatever lies behind it.
			BoxCollision = GetComponent<BoxCollider2D>();
			UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);
		}

		// Snapshot of the settings before the window changes anything; IsRestartNeeded and
		// OnDestroy compare the live values against these copies.
		globalPlayerData                = GlobalPlayerData.S;
		oldGameLanguage                 = globalPlayerData.GameLanguage;
		bWasInCompatibilityMode         = globalPlayerData.Settings.IsInCompatibilityMode;
		bUsedAutoLootPickupMode         = globalPlayerData.Settings.AutoLootPickup;
		oldGraphicsQuality              = globalPlayerData.Settings.GraphicsQuality;
	}

	/// <summary>
	/// Вызывается после всех методов Awake.
	/// </summary>
	protected virtual void Start()
	{
		// Качество графики.
		this.AndroidGraphicsQualityLabel.text = Locale.Instance.Get("UI/Settings/GraphicsQuality");
		// Refresh runs before the click handlers are attached, so the label and arrow visibility
		// match the stored quality as soon as the window opens.
		this.refreshGraphicsQualityWidgets();
		// The "previous" arrow lowers quality (true) and the "next" arrow raises it (false).
		this.AndroidPreviousGraphicsQualityButton.onClickAction = (button) =>
		{
			this.changeGraphicsQuality(true);
		};
		this.AndroidNextGraphicsQualityButton.onClickAction = (button) =>
		{
			this.changeGraphicsQuality(false);
		};

		// Заголовок окна.
		if (HeaderLabel != null)
		{
			HeaderLabel.text = Locale.Instance.Get("UI/Settings/Header");
		}

		// Заголовок раздела с данными игрока.
		if (PlayerProgressHeaderLabel != null)
		{
			PlayerProgressHeaderLabel.text = Locale.Instance.Get("UI/Settings/PlayerProgress");
		}

		// Номер версии сборки.
		BuildVersionLabel.text = Locale.Instance.Get("UI/Help/BuildVersion") + " " + NativePlugin.GetBundleBuildVersion();

		// Язык игры.
		this.GameLanguageLabel.text = Locale.Instance.Get("UI/Settings/GameLanguage");
		// Arrow visibility is set from the stored language before any click can change it.
		this.refreshGameLanguageWidgets();
		this.NextLanguageButton.onClickAction = (button) =>
		{
			this.changeGameLanguage(true);
		};
		this.PreviousLanguageButton.onClickAction = (button) =>
		{
			this.changeGameLanguage(false);
		};

		// Закрыть окно.
		if (CloseButton != null)
		{
			CloseButton.onClickAction = onCloseButtonClick;
		}

		// Помощь.
		if (HelpButton != null)
		{
			// If the help button has no texture in slot 0, it shows localized text; otherwise it
			// shows the HUD help icon.
			if (HelpButton.GetTexture(0) == null)
			{
				HelpButton.Text = Locale.Instance.Get("UI/Help/Header");
			}
			else
			{
				HelpButton.DynamicIconSubFolder = "HUD";
				HelpButton.DynamicIcon = "helpIcon";
			}

			HelpButton.onClickAction = onHelpButtonClick;
		}

		// Громкость музыки.
		MusicVolumeSlider.MinValueLabel.text = MinVolumePercent + "%";
		MusicVolumeSlider.MaxValueLabel.text = MaxVolumePercent + "%";
		// The slider works on a 0..1 factor, so the stored percent is divided by 100. For example,
		// 75% gives 0.75.
		MusicVolumeSlider.FactorValue = globalPlayerData.Settings.MusicVolumePercent / 100f;
		// The handler is subscribed after FactorValue is set.
		MusicVolumeSlider.OnValueChanged += onMusicVolumeSliderValueChanged;

		// Громкость фоновых эффектов (пения соловья, крика филина и т. д.).
		AmbientSoundsVolumeSlider.MinValueLabel.text = MinVolumePercent + "%";
		AmbientSoundsVolumeSlider.MaxValueLabel.text = MaxVolumePercent + "%";
		// Same 0..1 mapping as the music slider. For example, 40% gives 0.4.
		AmbientSoundsVolumeSlider.FactorValue = globalPlayerData.Settings.AmbientVolumePercent / 100f;
		AmbientSoundsVolumeSlider.OnValueChanged += onAmbientVolumeSliderValueChanged;

		// Восстановить утерянные транзакции.
		if (RestoreIAPTransactionsButtons != null)
		{
			// The restore button's visibility follows the compile-time constant
			// AllowRestoreIAPTransactionsButton; no click handler is attached here.
			RestoreIAPTransactionsButtons.Visible = AllowRestoreIAPTransactionsButton;
		}

		// Условия использования игры.
		if (TermsOfUseButton != null)
		{
			// "[u]" is NGUI markup that underlines the label so it reads as a link.
			TermsOfUseButton.Text = "[u]" + Locale.Instance.Get("UI/Settings/TermsOfUse");
			TermsOfUseButton.onClickAction = onTermsOfUseButtonClick;
		}

		// Политика конфиденциальности.
		if (PrivacyPolicyButton != null)
		{
			PrivacyPolicyButton.Text = "[u]" + Locale.Instance.Get("UI/Settings/PrivacyPolicy");
			PrivacyPolicyButton.onClickAction = onPrivacyPolicyButtonClick;
		}

		// Самоубиться.
		if (SuicideButton != null)
		{
			SuicideButton.Text = Locale.Instance.Get("UI/Settings/Suicide");
			SuicideButton.onClickAction = onSuicideButtonClick;
		}

		// Вернуться в главное меню.
		if (ReturnToMenuButton != null)
		{
			ReturnToMenuButton.Text = Locale.Instance.Get("UI/Settings/ReturnToMenu");
			ReturnToMenuButton.onClickAction = onReturnToMenuButtonClick;
		}

		// Включить/отключить звук.
		this.MuteSoundCheckBox.IsChecked = !globalPlayerData.Settings.MuteSound;
		this.MuteSoundCheckBox.Text = Locale.Instance.Get("UI/Settings/DisableMusicPlayback");
		this.MuteSoundCheckBox.onCheckAction = (button) =>
		{
			globalPlayerData.Settings.MuteSound = !button.IsChecked;
			// Muting sets the global listener volume to 0. Unmuting restores the music percent as
			// a 0..1 value.
			AudioListener.volume = globalPlayerData.Settings.MuteSound ? 0f : (globalPlayerData.Settings.MusicVolumePercent / 100f);
		};

		// Включить/отключить отображение травы.
		this.ShowGrassCheckBox.IsChecked = globalPlayerData.Settings.IsGrassVisible;
		this.ShowGrassCheckBox.Text = Locale.Instance.Get("UI/Settings/ShowGrass");
		this.ShowGrassCheckBox.onCheckAction = (button) =>
		{
			// The setting is saved first. The player and grid streaming are then updated only if
			// they exist, so the toggle also works outside a level.
			globalPlayerData.Settings.IsGrassVisible = button.IsChecked;

			if (FPSPlayer.Instance != null)
			{
				FPSPlayer.Instance.IsGrassVisible = button.IsChecked;
			}

			if (GridStreaming.S != null)
			{
				GridStreaming.S.IsGrassVisible = button.IsChecked;
			}
		};

		// Разрешение рендера игры.
		bool showRetinaGraphics = false;
		// With showRetinaGraphics false, the checkbox is hidden and its handler is never attached.
		RetinaQualityCheckBox.Visible = showRetinaGraphics;
		if (RetinaQualityCheckBox.Visible)
		{
			this.RetinaQualityCheckBox.IsChecked = globalPlayerData.Settings.IsRetinaGraphicsQuality;
			this.RetinaQualityCheckBox.Text = Locale.Instance.Get("UI/Settings/RetinaQuality");
			this.RetinaQualityCheckBox.onCheckAction = (button) =>
			{
				globalPlayerData.Settings.IsRetinaGraphicsQuality = button.IsChecked;

				RenderTextureController controller = (FPSPlayer.Instance != null) ? FPSPlayer.Instance.mainCamera.GetComponent<RenderTextureController>() : null;
				if (controller != null)
				{
					controller.IsRetinaGraphicsQuality = button.IsChecked;
				}
			};
		}

		// Автоматический подбор добычи.
		this.AutomaticLootPickupCheckBox.IsChecked = globalPlayerData.Settings.AutoLootPickup;
		this.AutomaticLootPickupCheckBox.Text = Locale.Instance.Get("UI/Settings/AutomaticLootPickup");
		this.AutomaticLootPickupCheckBox.onCheckAction = button =>
		{
			// Only the setting changes here; OnDestroy reports the change to the server if it
			// differs from the value at open.
			globalPlayerData.Settings.AutoLootPickup = button.IsChecked;
		};

		// Режим совместимости.
		this.CompatibilityModeCheckBox.IsChecked = globalPlayerData.Settings.IsInCompatibilityMode;
		this.CompatibilityModeCheckBox.Text = Locale.Instance.Get("UI/Settings/CompatibilityMode");
		this.CompatibilityModeCheckBox.onCheckAction = (button) =>
		{
			// Takes effect only after a restart; IsRestartNeeded compares this against the value
			// at open.
			globalPlayerData.Settings.IsInCompatibilityMode = button.IsChecked;
		};


			// part starts as the height of the return button's collider, or 0 when there is no
			// button.
			float part = (ReturnToMenuButton != null) ? ReturnToMenuButton.BoxCollision.size.y : 0f;

		if (ReturnToMenuButton != null)
		{
			ReturnToMenuButton.Visible = true;
			if (ReturnToMenuButton.Visible)
			{
				// A visible return button frees no space, so the height offset is reset to zero.
				part = 0f;
			}
		}

		if (SecondSeparator != null && FirstSeparator != null)
		{
			// The gap between the two separators is added to the space to be removed from the
			// layout.
			part += Mathf.Abs(SecondSeparator.cachedTransform.localPosition.y - FirstSeparator.cachedTransform.localPosition.y);
		}

		// Перемещаем часть объектов вверх чтобы заполнить освободившееся пространство (при отключенной кнопке
		// "Вернуться в главное меню").
		if (ReturnToMenuButton != null)
		{
			if (!ReturnToMenuButton.Visible)
			{
				// The background shrinks by the full amount of freed space, and the widgets shift
				// by half of it. Since NGUI positions widgets relative to the panel's centre, this
				// keeps them placed inside the smaller background. For example, part = 60 gives a
				// 60-pixel shorter background and a 30-pixel shift.
				float half = part * 0.5f;
				Background.height -= Mathf.RoundToInt(part);

				UI.RepositionY(Header, Header.cachedTransform.localPosition.y - half, true);
				UI.RepositionY(HeaderLabel, HeaderLabel.cachedTransform.localPosition.y - half, true);

				UI.RepositionY(CloseButton, CloseButton.CachedTransform.localPosition.y - half, true);
				UI.RepositionY(HelpButton, HelpButton.CachedTransform.localPosition.y - half, true);

				UI.RepositionY(GameLanguageLabel, GameLanguageLabel.cachedTransform.localPosition.y - half, true);
				UI.RepositionY(CurrentLanguageLabel, CurrentLanguageLabel.cachedTransform.localPosition.y - half, true);
				UI.RepositionY(NextLanguageButton, NextLanguageButton.CachedTransform.localPosition.y - half, true);
				UI.RepositionY(PreviousLanguageButton, PreviousLanguageButton.CachedTransform.localPosition.y - half, true);

				UI.RepositionY(MuteSoundCheckBox, MuteSoundCheckBox.CachedTransform.localPosition.y - half, true);
				UI.RepositionY(MusicVolumeSlider, MusicVolumeSlider.CachedTransform.localPosition.y - half, true);
				UI.RepositionY(AmbientSoundsVolumeSlider, AmbientSoundsVolumeSlider.CachedTransform.localPosition.y - half, true);
				UI.RepositionY(ShowGrassCheckBox, ShowGrassCheckBox.CachedTransform.localPosition.y - half, true);
				UI.RepositionY(RetinaQualityCheckBox, RetinaQualityCheckBox.CachedTransform.localPosition.y - half, true);
                UI.RepositionY(AutomaticLootPickupCheckBox, AutomaticLootPickupCheckBox.CachedTransform.localPosition.y - half, true);
				UI.RepositionY(CompatibilityModeCheckBox, CompatibilityModeCheckBox.CachedTransform.localPosition.y - half, true);
				UI.RepositionY(AndroidGraphicsQualityLabel, AndroidGraphicsQualityLabel.cachedTransform.localPosition.y - half, true);
				UI.RepositionY(AndroidCurrentGraphicsQualityLabel, AndroidCurrentGraphicsQualityLabel.cachedTransform.localPosition.y - half, true);
				UI.RepositionY(AndroidPreviousGraphicsQualityButton, AndroidPreviousGraphicsQualityButton.CachedTransform.localPosition.y - half, true);
				UI.RepositionY(AndroidNextGraphicsQualityButton, AndroidNextGraphicsQualityButton.CachedTransform.localPosition.y - half, true);

				// Перемещаем кнопки условия использования игры, политики конфиденциальности на место кнопки "Вернуться в
				// главное меню" (если она не видна).
				float secondSeparatorOffset = 0f;
				if (SecondSeparator != null)
				{
					UI.RepositionY(FirstSeparator, FirstSeparator.cachedTransform.localPosition.y - half, true);
					if (TermsOfUseButton != null)
					{
						UI.RepositionY(TermsOfUseButton, TermsOfUseButton.CachedTransform.localPosition.y - half, true);
					}
					if (PrivacyPolicyButton != null)
					{
						UI.RepositionY(PrivacyPolicyButton, PrivacyPolicyButton.CachedTransform.localPosition.y - half, true);
					}
				}
				else
				{
					secondSeparatorOffset = -Mathf.Abs(SecondSeparator.cachedTransform.localPosition.y - FirstSeparator.cachedTransform.localPosition.y);
					UI.RepositionY(ReturnToMenuButton, ReturnToMenuButton.CachedTransform.localPosition.y - half - secondSeparatorOffset, true);
				}

				UI.RepositionY(SecondSeparator, SecondSeparator.cachedTransform.localPosition.y - half - secondSeparatorOffset, true);
				UI.RepositionY(PlayerProgressHeaderLabel, PlayerProgressHeaderLabel.cachedTransform.localPosition.y - half - secondSeparatorOffset, true);
				UI.RepositionY(SuicideButton, SuicideButton.CachedTransform.localPosition.y - half - secondSeparatorOffset, true);
				// The build version label moves the opposite way (+half), so it stays at the
				// bottom edge of the shrunken background.
				UI.RepositionY(BuildVersionLabel, BuildVersionLabel.cachedTransform.localPosition.y + half, true);
			}
		}
	}

	/// <summary>
	/// Обновление состояния объекта.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		// The titles are rebuilt every frame, so they follow both slider changes and language
		// switches without extra handlers.
		MusicVolumeSlider.TitleLabel.text = Locale.Instance.Get("UI/Settings/MusicVolume") + ": " + globalPlayerData.Settings.MusicVolumePercent + "%";
		AmbientSoundsVolumeSlider.TitleLabel.text = Locale.Instance.Get("UI/Settings/AmbientVolume") + ": " + globalPlayerData.Settings.AmbientVolumePercent + "%";
	}

	/// <summary>
	/// Вызывается при разрушении объекта.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Если был изменён метод подбора добычи, то изменение должно быть отправлено на сервер.
		if (bUsedAutoLootPickupMode != globalPlayerData.Settings.AutoLootPickup)
		{
			globalPlayerData.Settings.ReportPickupModeChange();
		}
	}



	/// <summary>
	/// Вызывается при изменении размеров экрана.
	/// </summary>
	protected override void onScreenResize()
	{
		if (Hilight != null)
		{
			// Same full-screen resizing as in Awake, kept in step with screen changes.
			Hilight.width  = UIRoot.Root.activeWidth;
			Hilight.height = UIRoot.Root.activeHeight;

			UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);
		}

		base.onScreenResize();
	}

	/// <summary>
	/// Смена уровня качества графики.
	/// </summary>
	/// <param name="bLowerQuality">
	/// Если true, то будет выполняться понижение уровня графики.
	/// </param>
	private void changeGraphicsQuality(bool bLowerQuality)
	{
		// Quality moves one step at a time. Lowering from LOW or raising from HIGH leaves it
		// unchanged.
		if (bLowerQuality)
		{
			if (this.globalPlayerData.Settings.GraphicsQuality == GraphicsQualityTypes.HIGH)
			{
				this.globalPlayerData.Settings.GraphicsQuality = GraphicsQualityTypes.MEDIUM;
			}
			else if (this.globalPlayerData.Settings.GraphicsQuality == GraphicsQualityTypes.MEDIUM)
			{
				this.globalPlayerData.Settings.GraphicsQuality = GraphicsQualityTypes.LOW;
			}
		}
		else
		{
			if (this.globalPlayerData.Settings.GraphicsQuality == GraphicsQualityTypes.LOW)
			{
				this.globalPlayerData.Settings.GraphicsQuality = GraphicsQualityTypes.MEDIUM;
			}
			else if (this.globalPlayerData.Settings.GraphicsQuality == GraphicsQualityTypes.MEDIUM)
			{
				this.globalPlayerData.Settings.GraphicsQuality = GraphicsQualityTypes.HIGH;
			}
		}

		// The camera controller is updated only if a player exists. It receives the stored retina
		// flag.
		RenderTextureController controller = (FPSPlayer.Instance != null) ? FPSPlayer.Instance.mainCamera.GetComponent<RenderTextureController>() : null;
		if (controller != null)
		{
			controller.IsRetinaGraphicsQuality = this.globalPlayerData.Settings.IsRetinaGraphicsQuality;
		}

		this.refreshGraphicsQualityWidgets();
	}

	/// <summary>
	/// Обновления внешнего вида виджетов, которые связаны с качеством графики.
	/// </summary>
	private void refreshGraphicsQualityWidgets()
	{
		GraphicsQualityTypes currentGraphicsQuality = this.globalPlayerData.Settings.GraphicsQuality;
		this.AndroidCurrentGraphicsQualityLabel.text = Locale.Instance.Get("UI/Settings/GraphicsQuality/" + currentGraphicsQuality);
		// Arrows are hidden at the ends of the range, LOW and HIGH, so the user cannot step past
		// them.
		this.AndroidPreviousGraphicsQualityButton.Visible = currentGraphicsQuality != GraphicsQualityTypes.LOW;
		this.AndroidNextGraphicsQualityButton.Visible = currentGraphicsQuality != GraphicsQualityTypes.HIGH;
	}

	/// <summary>
	/// Смена языка игры.
	/// </summary>
	/// <param name="bNext">
	/// Если true, то будет выполняться переключение на следующий язык.
	/// </param>
	private void changeGameLanguage(bool bNext)
	{
		// The language count is fixed at 4; going past the last index wraps around to 0.
		int count = 4;
		int language = (int)this.globalPlayerData.GameLanguage + (bNext ? 1 : -1);

		if (language >= count)
		{
			language = 0;
		}

		// Changing the language here does not relocalize the open UI; IsRestartNeeded detects the
		// change when the window closes.
		this.globalPlayerData.GameLanguage = (Locale.Languages)language;
		this.refreshGameLanguageWidgets();
	}

	/// <summary>
	/// Обновления внешнего вида виджетов, которые связаны с языком игры.
	/// </summary>
	private void refreshGameLanguageWidgets()
	{
		Locale.Languages gameLanguage = this.globalPlayerData.GameLanguage;
		this.CurrentLanguageLabel.text = Locale.Instance.Get("UI/Language/" + gameLanguage);

		int count = 4;
		int language = (int)gameLanguage;

		// The next arrow is shown only below index 3 and the previous arrow only above 0, given
		// the count of 4.
		this.NextLanguageButton.Visible = language < count - 1;
		this.PreviousLanguageButton.Visible = language > 0;
	}

	/// <summary>
	/// Вызывается при изменении полоски управления громкости воспроизведения музыки.
	/// </summary>
	/// <param name="slider">
	/// Объект полоски управления громкости воспроизведения музыки.
	/// </param>
	private void onMusicVolumeSliderValueChanged(UICustomSlider slider)
	{
		// The slider factor is mapped onto 0..100 and rounded. For example, 0.456 gives 46.
		int volumePercent = (int)Mathf.RoundToInt(MinVolumePercent + MusicVolumeSlider.FactorValue * (MaxVolumePercent - MinVolumePercent));
		globalPlayerData.Settings.MusicVolumePercent = volumePercent;

		// While muted, only the stored percent changes; the listener volume stays at 0 until sound
		// is turned back on.
		if (globalPlayerData.Settings.MuteSound)
		{
			MuteSoundCheckBox.IsChecked = true;
		}
		else
		{
			AudioListener.volume = volumePercent / 100f;
		}
	}

	/// <summary>
	/// Вызывается при изменении полоски управления громкости фоновых эффектов.
	/// </summary>
	/// <param name="slider">
	/// Объект полоски управления громкости фоновых эффектов.
	/// </param>
	private void onAmbientVolumeSliderValueChanged(UICustomSlider slider)
	{
		// The ambient percent is applied to the MusicChanger source if it exists. For example, 0.3
		// gives 30 and a volume of 0.3.
		int volumePercent = (int)Mathf.RoundToInt(MinVolumePercent + AmbientSoundsVolumeSlider.FactorValue * (MaxVolumePercent - MinVolumePercent));
		globalPlayerData.Settings.AmbientVolumePercent = volumePercent;

		if (MusicChanger.Instance != null && MusicChanger.Instance.Source != null)
		{
			MusicChanger.Instance.Source.volume = volumePercent / 100f;
		}
	}

	/// <summary>
	/// Вызывается при нажатии на кнопку с названием RestoreIAPTransactionsButtons.
	/// </summary>
	/// <param name="button">
	/// Объект кнопки, на которую было выполнено нажатие.
	/// </param>
	private void onRestoreIAPTransactionsButtonsClick(UICustomButton button)
	{
		SoomlaStore.RestoreTransactions();
		// The window closes right after the restore request is started.
		onCloseButtonClick(CloseButton);
	}

	/// <summary>
	/// Вызывается при нажатии на кнопку с названием TermsOfUseButton.
	/// </summary>
	/// <param name="button">
	/// Объект кнопки, на которую было выполнено нажатие.
	/// </param>
	private void onTermsOfUseButtonClick(UICustomButton button)
	{
		// Russian gets the Russian page; every other language gets the English one.
		string URL = globalPlayerData.GameLanguage == Locale.Languages.RUSSIAN ? "http://publisher.example/ru/b/termsofuse" : "http://publisher.example/en/b/termsofuse";
		Application.OpenURL(URL);
	}

	/// <summary>
	/// Вызывается при нажатии на кнопку с названием PrivacyPolicyButton.
	/// </summary>
	/// <param name="button">
	/// Объект кнопки, на которую было выполнено нажатие.
	/// </param>
	private void onPrivacyPolicyButtonClick(UICustomButton button)
	{
		string URL = globalPlayerData.GameLanguage == Locale.Languages.RUSSIAN ? "http://publisher.example/ru/b/privacypolicy" : "http://publisher.example/en/b/privacypolicy";
		Application.OpenURL(URL);
	}

	/// <summary>
	/// Вызывается при нажатии на кнопку с названием SuicideButton.
	/// </summary>
	/// <param name="button">
	/// Объект кнопки, на которую было выполнено нажатие.
	/// </param>
	private void onSuicideButtonClick(UICustomButton button)
	{
		string message = string.Empty;
		// The message key is chosen by game mode. If the mode matches none of the cases, the key
		// stays empty.
		switch (globalPlayerData.CurrentGameMode)
		{
			case GameModes.ADVENTURE:
			{
				message = "UI/Settings/AdventureSuicideConfirmation";
				break;
			}

			case GameModes.STORY:
			case GameModes.STORY2:
			{
				message = "UI/Settings/StorySuicideConfirmation";
				break;
			}

			case GameModes.SURVIVAL:
			case GameModes.SURVIVAL2:
			{
				message = "UI/Settings/SurvivalSuicideConfirmation";
				break;
			}
		}

        UIMessageBoxSettings settings = new UIMessageBoxSettings();
        settings.Mode = UIMessageBox.Modes.YES_NO;
        settings.Message = Locale.Instance.Get(message);
        settings.LeftButtonText = Locale.Instance.Get("UI/Global/No");
        settings.RightButtonText = Locale.Instance.Get("UI/Global/Yes");
		settings.OnRightButtonClick = () =>
		{
			// The suicide happens only if a player exists. Weapon and gesture locks are released
			// first. The call is deferred until every window has finished its close animation.
			if (FPSPlayer.Instance != null)
			{
				WeaponBehavior.HideWeapon = false;
				FPSGestures.AreGesturesBlocked = false;
				UIWindowsManager.OnAnimationsEnd = () => { FPSPlayer.Instance.Suicide(); };
				UIWindowsManager.CloseAllWindows(UIWindow.AnimationTypes.FADE_AND_SCALE, true);
			}
		};
        UIMessageBox.Show(settings);
	}

	/// <summary>
	/// Вызывается при нажатии на кнопку с названием ReturnToMenuButton.
	/// </summary>
	/// <param name="button">
	/// Объект кнопки, на которую было выполнено нажатие.
	/// </param>
	private void onReturnToMenuButtonClick(UICustomButton button)
	{
        UIMessageBoxSettings settings = new UIMessageBoxSettings();
        settings.Mode = UIMessageBox.Modes.YES_NO;
        settings.Message = Locale.Instance.Get("UI/Settings/ReturnToMenuConfirmation");
        settings.LeftButtonText = Locale.Instance.Get("UI/Global/No");
        settings.RightButtonText = Locale.Instance.Get("UI/Global/Yes");
		settings.OnRightButtonClick = () =>
		{
			// The fade and loading screen are added before the scene load starts. Depth 205 places
			// the loading panel above the other UI.
			UIFade.AddToScene();

			LoadingScreenController.ResetSavedIndicatorDegrees = true;
			LoadingScreenController.AddToScene();
			LoadingScreenController.Instance.PanelDepth = 205;

			WeaponBehavior.HideWeapon = false;
			FPSGestures.AreGesturesBlocked = false;
			// Helper and client data are saved before the asynchronous load of the "start" scene.
			FPSPlayer.Instance.SaveHelperData();
			GameClient.S.saveData();
			Application.LoadLevelAsync("start");
		};
        UIMessageBox.Show(settings);
	}

	/// <summary>
	/// Вызывается при нажатии на кнопку с названием HelpButton.
	/// </summary>
	/// <param name="button">
	/// Объект кнопки, на которую было выполнено нажатие.
	/// </param>
	private void onHelpButtonClick(UICustomButton button)
	{
		UIWindowsManager.OpenWindow<HelpWindow>(AnimationTypes.FADE_AND_SCALE);
	}

	/// <summary>
	/// Вызывается при нажатии на кнопку с названием CloseButton.
	/// </summary>
	/// <param name="button">
	/// Объект кнопки, на которую было выполнено нажатие.
	/// </param>
	private void onCloseButtonClick(UICustomButton button)
	{
		Close(AnimationTypes.FADE_AND_SCALE);
	}



	/// <summary>
	/// Нужно ли показать сообщение "НЕОБХОДИМО ПЕРЕЗАПУСТИТЬ ИГРУ".
	/// </summary>
	public bool IsRestartNeeded()
	{
		// Если меняется качество графики с низкого на обычное или с обычного на низкое, то нужна перезагрузка
		// игры (шейдеры на графику, попадающую на задний план, будут применены только после перезагрузки).
		GraphicsQualityTypes currentQuality = this.globalPlayerData.Settings.GraphicsQuality;
		// Only a change to or from LOW needs a restart. MEDIUM to HIGH, or HIGH to MEDIUM, applies
		// without one.
		if ((this.oldGraphicsQuality != currentQuality) &&
			((this.oldGraphicsQuality == GraphicsQualityTypes.LOW) || (currentQuality == GraphicsQualityTypes.LOW)))
		{
			return true;
		}

		// A change of language or compatibility mode also requires a restart.
		return this.globalPlayerData.GameLanguage != this.oldGameLanguage || this.bWasInCompatibilityMode != this.globalPlayerData.Settings.IsInCompatibilityMode;
	}

	/// <summary>
	/// Закрыть окно.
	/// </summary>
	/// <param name="animationType">
	/// Тип анимации закрытия окна.
	/// </param>
	public override void Close(UIWindow.AnimationTypes animationType)
	{
		// Если язык игры или метод обработки изображения окружения в игре поменялись, то необходимо перезагрузить игру.
		if (IsRestartNeeded())
		{
			// The restart notice is shown, and data is saved, only after the close animations end.
			UIWindowsManager.OnAnimationsEnd = () =>
			{
                UI.ShowSimpleMessageBox(Locale.Instance.Get("UI/Settings/RestartNeededMessage"));
				globalPlayerData.SaveData();
			};
		}

		if (HUD.Instance != null)
		{
			// The HUD settings toggle is unchecked so it matches the closed window.
			HUD.Instance.SettingsButton.IsChecked = false;
		}

		base.Close(animationType);
	}
}
