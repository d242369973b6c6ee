using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A code lock's keypad. The player types the code (Code, set by the opener); the right code
/// closes the window and then runs OnEnteredCorrectCode. A player who found the code sees it;
/// the keys in DigitsWithScuffMark look worn.
/// </summary>
public class CodeLockWindow : UIWindow
{
	private const int ScuffedKeyPhase = 1;

	public static string Code = string.Empty;
	public static List<int> DigitsWithScuffMark = new List<int>();
	public static bool DoesPlayerKnowCode;
	public static Action OnEnteredCorrectCode;

	public UILabel CodeLabel;
	public UILabel HintLabel;
	public UIControlsGroup KeysGroup;
	public GameObject KeyPrefab;
	public UICustomButton CloseButton;

	private string enteredCode = string.Empty;

	protected override void Awake()
	{
		base.Awake();
		for (int digit = 1; digit <= 10; digit++)
		{
			UICustomButton key = UI.AddUIObject<UICustomButton>(KeysGroup.CachedGameObject, KeyPrefab);
			key.CachedGameObject.name = "Key" + (digit % 10);
			key.Text = (digit % 10).ToString();
			key.UserData = digit % 10;
			key.Phase = DigitsWithScuffMark.Contains(digit % 10) ? ScuffedKeyPhase : 0;
			key.onClickAction = onKeyClick;
		}
		KeysGroup.Reposition(true);
		CodeLabel.text = string.Empty;
		HintLabel.text = DoesPlayerKnowCode ? Locale.Instance.Get("UI/CodeLock/KnownCode") + " " + Code : string.Empty;
		CloseButton.onClickAction = onCloseButtonClick;
	}

	private void onKeyClick(UICustomButton key)
	{
		enteredCode += key.UserData;
		CodeLabel.text = enteredCode;
		if (enteredCode.Length < Code.Length)
		{
			return;
		}
		if (enteredCode == Code)
		{
			UIWindowsManager.OnAnimationsEnd = OnEnteredCorrectCode;
			OnEnteredCorrectCode = null;
			Close(AnimationTypes.FADE_AND_SCALE);
		}
		else
		{
			enteredCode = string.Empty;
			CodeLabel.text = Locale.Instance.Get("UI/CodeLock/WrongCode");
		}
	}

	private void onCloseButtonClick(UICustomButton button)
	{
		OnEnteredCorrectCode = null;
		Close(AnimationTypes.FADE_AND_SCALE);
	}
}
