/*
 * Loading overlay kept as a single static Instance, created by AddToScene under the first UI
 * camera and cleared in OnDestroy. Awake sizes a full-screen collider, loads the spinner and
 * overlay textures, adapts the tip labels for phone resolutions and picks a tip. Update spins the
 * indicator and drops the tip once an intro is pending. The spinner angle is stored in a static
 * field on destroy and restored by the next instance unless ResetSavedIndicatorDegrees is set, so
 * consecutive loading screens continue one rotation.
 */
using UnityEngine;

public class LoadingScreenController : CachedMonoBehaviour
{
	public UITexture StatusIndicator;
	public UITexture StatusOverlay;
	public UILabel TipHeaderLabel;
	public UILabel TipLabel;

	public Vector2 PhonesResolutionTipHeaderLabelPos;
	public Vector2 PhonesResolutionTipLabelPos;

	private BoxCollider2D BoxCollision;

	private static float savedIndicatorDegrees = 0;
	
	public static LoadingScreenController Instance
	{
		get;
		private set;
	}
	
	public static void AddToScene()
	{
		Instance = UI.AddUIObject<LoadingScreenController>(UICamera.list[0].CachedGameObject, "UI/Global/LoadingScreen");
	}
	
	public int Percent
	{
		get
		{
			return this.percent;
		}
		set
		{
			// Clamped to 0–100, so 150 stores 100 and -5 stores 0.
			value = Mathf.Clamp(value, 0, 100);
			if (this.percent != value)
			{
				this.percent = value;
			}
		}
	}
	
	public int PanelDepth
	{
		get
		{
			UIPanel panel = base.GetComponent<UIPanel>();
			return (panel != null) ? panel.depth : 0;
		}
		set
		{
			UIPanel panel = base.GetComponent<UIPanel>();
			if (panel != null)
			{
				panel.depth = value;
			}
		}
	}

	private void Awake()
	{
		this.BoxCollision = base.GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(this.BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);

		UI.LoadDynamicTexture(this.StatusIndicator, "/HUD/loading_circle");
		UI.LoadDynamicTexture(this.StatusOverlay, "/HUD/red_skull");

		bool isPhoneResolution = false;

		if(Useful.IsPhoneResolution(out isPhoneResolution))
		{
			this.TipHeaderLabel.fontSize = 34;
			this.TipLabel.fontSize = 34;
			this.TipLabel.width = 746;

			UI.RepositionXY(this.TipHeaderLabel, this.PhonesResolutionTipHeaderLabelPos.x, this.PhonesResolutionTipHeaderLabelPos.y, true);
			UI.RepositionXY(this.TipLabel, this.PhonesResolutionTipLabelPos.x, this.PhonesResolutionTipLabelPos.y, true);
		}

		bool bTipIsHidden = shouldTipBeHidden();

		this.TipHeaderLabel.text = bTipIsHidden ? string.Empty : Locale.Instance.Get("UI/TipOfTheDay");
		this.TipLabel.text = bTipIsHidden ? string.Empty : UI.GetRandomTipOfTheDay(Useful.GetCurrentMapType());

		UICamera.onScreenResize += onScreenResize;

		// With the flag set, the saved angle is zeroed and the new spinner starts from 0.
		if(ResetSavedIndicatorDegrees)
		{
			savedIndicatorDegrees = 0f;
		}
		else
		{
			this.indicatorDegrees = savedIndicatorDegrees;
			Useful.SetRotationZ(StatusIndicator.cachedTransform, indicatorDegrees);
		}
	}
	
	private int percent;
	private float indicatorDegrees;
	
	private void Update()
	{
		// Unscaled time keeps the spinner turning while the game is paused. The 0.5 s cap limits
		// one long frame to 50 degrees at 100 degrees per second.
		float deltaTime = Mathf.Min(Time.unscaledDeltaTime, 0.5f);

		indicatorDegrees -= deltaTime * 100f;
		Useful.SetRotationZ(StatusIndicator.cachedTransform, indicatorDegrees);

		if(TipHeaderLabel.text.Length > 0)
		{
			if(StoryIntroWindow.Instance != null || (GameClient.HasPlayer && GameClient.player.PlayerData.HasPlayerSeenIntro == false))
			{
				TipHeaderLabel.text = string.Empty;
				TipLabel.text = string.Empty;
			}
		}
	}

	private void OnDestroy()
	{
		UICamera.onScreenResize -= onScreenResize;

		UITexturesManager.Unload(StatusIndicator);
		UITexturesManager.Unload(StatusOverlay);

		// Saved so the next instance's Awake can continue from this angle.
		savedIndicatorDegrees = indicatorDegrees;

		Instance = null;
	}

	public static bool ResetSavedIndicatorDegrees = false;

	/// <summary>
	/// Tips are hidden when the intro window is open, when there is no player yet, or in story mode
	/// before the intro has been seen.
	/// </summary>
	private bool shouldTipBeHidden()
	{
		return StoryIntroWindow.Instance != null ||
			GameClient.HasPlayer == false ||
			(GlobalPlayerData.S.CurrentGameMode == GameModes.STORY && GameClient.player.PlayerData.HasPlayerSeenIntro == false);
	}

	private void onScreenResize()
	{
		UI.ResizeBoxCollider(this.BoxCollision, UIRoot.Root.activeWidth, UIRoot.Root.activeHeight);
		UI.ForceUpdateBoxColliders(CachedGameObject);
	}
}
