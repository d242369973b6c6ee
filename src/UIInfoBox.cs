using UnityEngine;

public class UIInfoBox : UIWindow
{
	public UISprite		 Background;
	public UISprite		 Hilight;
	public UILabel		 MessageLabel;
	public UITexture 	 DynamicTexture;
	public UICustomButton ActionButton;
	public UICustomButton RightActionButton;
	public UICollisionControl CollisionControl;

	private float						closureTime;
	private float						widthOffset;
	private float						buttonsWidthOffset;
	private float						xDefaultActionButtonPos;
	private float						xDefaultRightActionButtonPos;
	private bool						rightActionButtonScaled;

	private static UIInfoBoxSettings	settings;

	private BoxCollider2D				BoxCollision;

	////////////////////////////////////////////////////////////////////////

	public static UIInfoBox	Instance = null;

	////////////////////////////////////////////////////////////////////////

	public enum BackgroundTypes
	{
		DEFAULT,
		RATING,
		QUEST_COMPLETION,
		BOOK,
		WARNING,
		QUEST_MESSAGE
	}

	////////////////////////////////////////////////////////////////////////

	public static void Show(UIInfoBoxSettings settings, AudioClip customOpeningSound = null)
	{
		UIInfoBox.settings = settings;
		UIWindowsManager.OpenWindow<UIInfoBox>(AnimationTypes.FADE_AND_SCALE, customOpeningSound, false);
	}

	////////////////////////////////////////////////////////////////////////

	protected override void Awake()
	{
		base.Awake();

		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;

		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		Background.Phase = (int)settings.BackgroundType;
		xDefaultActionButtonPos = ActionButton.CachedTransform.localPosition.x;
		xDefaultRightActionButtonPos = RightActionButton.CachedTransform.localPosition.x;
		ActionButton.onClickAction = onActionButtonClick;
		RightActionButton.onClickAction = onRightActionButtonClick;
		ChangeMode(settings.Mode, true);

		Instance = this;
	}

	////////////////////////////////////////////////////////////////////////

	private const float	iPhoneResolutionScaleFactor = 2.0f;

	private void Start()
	{
#if !UNITY_FLASH
		bool bIsPhoneResolution = false;
		if (Useful.IsPhoneResolution(out bIsPhoneResolution))
		{
			float fScaleFactor = iPhoneResolutionScaleFactor;

			// Backup content's width and height values
			widthOffset = Mathf.Round(Background.width / fScaleFactor);
			float fDynamicTextureWidthOffset = Mathf.Round(DynamicTexture.width / fScaleFactor);
			float fMessageLabelWidthOffset = Mathf.Round(MessageLabel.width / fScaleFactor);
			float fHeightOffset = Mathf.Round(Background.height / fScaleFactor);
			buttonsWidthOffset = Mathf.Round(ActionButton.GetSprite((int)UICustomButton.StateButtonPhases.ENABLED).width / fScaleFactor * 2.0f);

			UI.ScaleWidget(Background, fScaleFactor, fScaleFactor);
			UI.ScaleWidget(DynamicTexture, fScaleFactor, fScaleFactor);
			MessageLabel.fontSize = Mathf.RoundToInt(MessageLabel.fontSize * fScaleFactor);
			MessageLabel.width = Mathf.RoundToInt(MessageLabel.width * fScaleFactor);
			UI.RepositionX(DynamicTexture, DynamicTexture.cachedTransform.localPosition.x - widthOffset + fDynamicTextureWidthOffset);
			UI.RepositionX(MessageLabel, MessageLabel.cachedTransform.localPosition.x - fMessageLabelWidthOffset + fDynamicTextureWidthOffset);

			UILabel label = ActionButton.GetLabel((int)UICustomButton.StateButtonPhases.ENABLED);
			label.fontSize = Mathf.RoundToInt(label.fontSize * fScaleFactor);
			label.width = Mathf.RoundToInt(label.width * fScaleFactor);
			label.height = Mathf.RoundToInt(label.height * fScaleFactor);
			ActionButton.ScaleContents(fScaleFactor, fScaleFactor);

			UI.RepositionY(ActionButton, ActionButton.CachedTransform.localPosition.y - fHeightOffset);

			scaleRightActionButton();
		}
#endif

		MessageLabel.text = settings.Message;
		ActionButton.Text = settings.ButtonText;
		if (RightActionButton.Visible)
		{
			RightActionButton.Text = settings.RightButtonText;
		}

		if (settings.CustomIconPostfix.Length > 0)
		{
			UI.LoadDynamicTexture(DynamicTexture, settings.CustomIconPostfix);
		}
		else
		{
			UI.LoadInfoTexture(DynamicTexture, settings.MessageType);
		}

		if (settings.AutoClosurePeriod >= 0.0f)
		{
			closureTime = Time.realtimeSinceStartup + settings.AutoClosurePeriod;
		}
	}

	////////////////////////////////////////////////////////////////////////

	protected override void Update()
	{
		base.Update();

		if (!IsAnimating && closureTime != 0.0f && Time.realtimeSinceStartup >= closureTime)
		{
			closureTime = 0.0f;

			if (settings.OnButtonClick != null)
			{
				UIWindowsManager.OnAnimationsEnd = () => { settings.OnButtonClick(); };
			}

			Close(AnimationTypes.FADE_AND_SCALE);
		}
	}

	////////////////////////////////////////////////////////////////////////

	protected override void OnDestroy()
	{
		base.OnDestroy();

		UITexturesManager.Unload(DynamicTexture);

		if (Instance == this)
		{
			Instance = null;
		}
	}

	////////////////////////////////////////////////////////////////////////

	protected override void onScreenResize()
	{
		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		base.onScreenResize();
	}

	////////////////////////////////////////////////////////////////////////

	public void ChangeMode(UIMessageBox.Modes mode, bool bInitial = false)
	{
		RightActionButton.Visible = (mode == UIMessageBox.Modes.YES_NO);
		if (!RightActionButton.Visible)
		{
			UI.RepositionX(ActionButton, 0.0f);
		}
		else if (!bInitial)
		{
			UI.RepositionX(ActionButton, xDefaultActionButtonPos);
			UI.RepositionX(RightActionButton, xDefaultRightActionButtonPos);

#if !UNITY_FLASH
			bool bIsPhoneResolution = false;
			if (Useful.IsPhoneResolution(out bIsPhoneResolution))
			{
				scaleRightActionButton();
			}
#endif
		}
	}

	////////////////////////////////////////////////////////////////////////

	private void scaleRightActionButton()
	{
		if (RightActionButton.Visible)
		{
			float fScaleFactor = iPhoneResolutionScaleFactor;

			UI.RepositionX(ActionButton, ActionButton.CachedTransform.localPosition.x - widthOffset + buttonsWidthOffset);
			if (!rightActionButtonScaled)
			{
				UILabel label = RightActionButton.GetLabel((int)UICustomButton.StateButtonPhases.ENABLED);
				label.fontSize = Mathf.RoundToInt(label.fontSize * fScaleFactor);
				label.width = Mathf.RoundToInt(label.width * fScaleFactor);
				label.height = Mathf.RoundToInt(label.height * fScaleFactor);
				RightActionButton.ScaleContents(fScaleFactor, fScaleFactor);
				rightActionButtonScaled = true;
			}
			UI.RepositionXY(RightActionButton, RightActionButton.CachedTransform.localPosition.x + widthOffset - buttonsWidthOffset, ActionButton.CachedTransform.localPosition.y);
		}
	}

	////////////////////////////////////////////////////////////////////////

	private void onActionButtonClick(UICustomButton button)
	{
		if (settings.CloseWindowOnActionButtonClick)
		{
			if (settings.OnButtonClick != null)
			{
				UIWindowsManager.OnAnimationsEnd = () => { settings.OnButtonClick(); };
			}

			Close(AnimationTypes.FADE_AND_SCALE);
		}
		else if (settings.OnButtonClick != null)
		{
			settings.OnButtonClick();
		}
	}

	////////////////////////////////////////////////////////////////////////
	
	private void onRightActionButtonClick(UICustomButton button)
	{
		if (settings.CloseWindowOnRightActionButtonClick)
		{
			if (settings.OnRightButtonClick != null)
			{
				UIWindowsManager.OnAnimationsEnd = () => { settings.OnRightButtonClick(); };
			}
			
			Close(AnimationTypes.FADE_AND_SCALE);
		}
		else if (settings.OnRightButtonClick != null)
		{
			settings.OnRightButtonClick();
		}
	}
}
