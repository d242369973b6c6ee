using UnityEngine;

public class UIMessageBox : UIWindow
{
	public UISprite		 Background;
	public UISprite		 Hilight;
	public UILabel		 MessageLabel;
	public UICustomButton LeftButton;
	public UICustomButton RightButton;
	public UICheckButton CheckBox;
	public UICollisionControl CollisionControl;

	private static UIMessageBoxSettings	settings;

	private BoxCollider2D				BoxCollision;
	
	private float						closureTime;

	public static bool WasCheckBoxChecked = false;
	////////////////////////////////////////////////////////////////////////

	public enum BackgroundTypes
	{
		DEFAULT,
		SUICIDE
	}

	////////////////////////////////////////////////////////////////////////

	public enum ShadowTypes
	{
		DEFAULT,
		SUICIDE
	}

	////////////////////////////////////////////////////////////////////////

	public enum Modes
	{
		YES_NO,
		OK
	}

	////////////////////////////////////////////////////////////////////////

	public static void Show(UIMessageBoxSettings settings)
	{
		UIMessageBox.settings = settings;
		UIWindowsManager.OpenWindow<UIMessageBox>(AnimationTypes.FADE_AND_SCALE, null, false);
	}

	////////////////////////////////////////////////////////////////////////

	protected override void Awake()
	{
		base.Awake();

		WasCheckBoxChecked = false;
		Hilight.width = UIRoot.Root.activeWidth;
		Hilight.height = UIRoot.Root.activeHeight;

		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, Hilight.width, Hilight.height);

		Background.Phase = (int)settings.BackgroundType;
		Hilight.Phase = (int)settings.ShadowType;
		LeftButton.onClickAction = onLeftButtonClick;
		if (settings.Mode == Modes.YES_NO)
		{
			RightButton.onClickAction = onRightButtonClick;
		}
		else
		{
			UI.RepositionX(LeftButton, 0.0f);
			RightButton.Visible = false;
		}

		if (settings.AllowClosureViaScreenTap)
		{
			CollisionControl.onClickAction = () => { onLeftButtonClick(LeftButton); };
		}
	}

	////////////////////////////////////////////////////////////////////////

	private const float	iPhoneResolutionScaleFactor = 2.0f;
	
	private void Start()
	{
		CheckBox.Visible = settings.ShowCheckBox;
		if (CheckBox.Visible)
		{
			CheckBox.Text = settings.CheckBoxText;
		}

#if !UNITY_FLASH
		bool bIsPhoneResolution = false;
		if (Useful.IsPhoneResolution(out bIsPhoneResolution))
		{
			float fScaleFactor = iPhoneResolutionScaleFactor;

			// Backup content's width and height values
			float fWidthOffset = Mathf.Round(Background.width / fScaleFactor);
			float fMessageLabelWidthOffset = Mathf.Round(MessageLabel.width / fScaleFactor);
			float fHeightOffset = Mathf.Round(Background.height / fScaleFactor);
			float fButtonsOffset = Mathf.Round(LeftButton.GetSprite((int)UICustomButton.StateButtonPhases.ENABLED).width / fScaleFactor);

			UI.ScaleWidget(Background, fScaleFactor, fScaleFactor);
			MessageLabel.fontSize = Mathf.RoundToInt(MessageLabel.fontSize * fScaleFactor);
			MessageLabel.width = Mathf.RoundToInt(MessageLabel.width * fScaleFactor);
			UI.RepositionX(MessageLabel, MessageLabel.cachedTransform.localPosition.x - fMessageLabelWidthOffset);

			if (CheckBox.Visible)
			{
				UILabel label = CheckBox.GetLabel((int)UICustomButton.StateButtonPhases.ENABLED);
				UISprite sprite = CheckBox.GetSprite((int)UICustomButton.StateButtonPhases.ENABLED);
				label.fontSize = Mathf.RoundToInt(label.fontSize * fScaleFactor);
				label.width = Mathf.RoundToInt(label.width * fScaleFactor);
				label.height = Mathf.RoundToInt(label.height * fScaleFactor);
				float fSpriteWidth = Mathf.Round(sprite.width / fScaleFactor);
				float fSpriteHeight = Mathf.Round(sprite.height / fScaleFactor);
				float fColliderWidth = Mathf.Round(CheckBox.BoxCollision.size.x / fScaleFactor);
				CheckBox.ScaleContents(fScaleFactor, fScaleFactor);
				float fColliderHeight = Mathf.Round(CheckBox.BoxCollision.size.y / fScaleFactor);
				UI.RepositionXY(label, label.cachedTransform.localPosition.x + fSpriteWidth, label.cachedTransform.localPosition.y + fSpriteHeight * 0.5f);
				UI.RepositionXY(CheckBox, CheckBox.CachedTransform.localPosition.x - fSpriteWidth - fColliderWidth * 0.5f, CheckBox.CachedTransform.localPosition.y - fHeightOffset + fColliderHeight);
			}

			UILabel labelLeft = LeftButton.GetLabel((int)UICustomButton.StateButtonPhases.ENABLED);
			UILabel labelRight = RightButton.GetLabel((int)UICustomButton.StateButtonPhases.ENABLED);
			labelLeft.fontSize = Mathf.RoundToInt(labelLeft.fontSize * fScaleFactor);
			labelLeft.width = Mathf.RoundToInt(labelLeft.width * fScaleFactor);
			labelLeft.height = Mathf.RoundToInt(labelLeft.height * fScaleFactor);
			labelRight.fontSize = Mathf.RoundToInt(labelRight.fontSize * fScaleFactor);
			labelRight.width = Mathf.RoundToInt(labelRight.width * fScaleFactor);
			labelRight.height = Mathf.RoundToInt(labelRight.height * fScaleFactor);
			LeftButton.ScaleContents(fScaleFactor, fScaleFactor);
			RightButton.ScaleContents(fScaleFactor, fScaleFactor);

			if (settings.Mode == Modes.YES_NO)
			{
				UI.RepositionXY(LeftButton, LeftButton.CachedTransform.localPosition.x - fWidthOffset + fButtonsOffset, LeftButton.CachedTransform.localPosition.y - fHeightOffset);
				UI.RepositionXY(RightButton, RightButton.CachedTransform.localPosition.x + fWidthOffset - fButtonsOffset, RightButton.CachedTransform.localPosition.y - fHeightOffset);
			}
			else
			{
				UI.RepositionY(LeftButton, LeftButton.CachedTransform.localPosition.y - fHeightOffset);
			}
		}
#endif

		MessageLabel.text = settings.Message;
		LeftButton.Text = settings.LeftButtonText;
		if (settings.Mode == Modes.YES_NO)
		{
			RightButton.Text = settings.RightButtonText;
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
			onLeftButtonClick(LeftButton);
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

	private void onLeftButtonClick(UICustomButton button)
	{
		if (settings.ShowCheckBox) WasCheckBoxChecked = CheckBox.IsChecked;
		if (settings.CloseWindowOnLeftButtonClick)
		{
			closureTime = 0.0f;

			if (settings.OnLeftButtonClick != null)
			{
				UIWindowsManager.OnAnimationsEnd = () => { settings.OnLeftButtonClick(); };
			}

			Close(AnimationTypes.FADE_AND_SCALE);
		}
		else
		{
			settings.OnLeftButtonClick();
		}
	}

	////////////////////////////////////////////////////////////////////////
	
	private void onRightButtonClick(UICustomButton button)
	{
		if (settings.ShowCheckBox) WasCheckBoxChecked = CheckBox.IsChecked;
		if (settings.CloseWindowOnRightButtonClick)
		{
			closureTime = 0.0f;
			
			if (settings.OnRightButtonClick != null)
			{
				UIWindowsManager.OnAnimationsEnd = () => { settings.OnRightButtonClick(); };
			}

			Close(AnimationTypes.FADE_AND_SCALE);
		}
		else
		{
			settings.OnRightButtonClick();
		}
	}
}
