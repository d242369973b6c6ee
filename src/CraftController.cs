/*
 * Shows a full-screen overlay while the player crafts an item or works on a construction, with the
 * result item, a progress bar, the remaining time and a cancel or pause button. AddToScene puts
 * the recipe and optional placeholder in static fields before it creates the prefab, so Awake can
 * read them to fill the labels. Each frame, LateUpdate reads the remaining time from the
 * placeholder's TTL or the player's craft time. Once the player's movement-block count drops to
 * zero, it records completion, saves and destroys the overlay. OnDestroy clears the static state
 * and undoes the weapon hiding and any game-speed change.
 */
using System;
using UnityEngine;


[ExecuteInEditMode]
public class CraftController : CachedMonoBehaviour
{
	public UICustomButton CraftCancelButton;
	public UICustomProgressBar ProgressBar;
	public UnityEngine.Vector2 InventoryButtonPosition = UnityEngine.Vector2.zero;
	public UISprite Shadow;
	public UILabel CraftedItemHeaderLabel;
	public UILabel CraftedItemLabel;
	public UILabel CraftSpeedupLabel;
	public UILabel CraftSpeedupWarningLabel;
	public UILabel CraftTimeLabel;
	public UILabel ProgressBarLabel;
	public UnityEngine.GameObject InventoryButtonPrefab;

	private UIInventoryButton inventoryButton;
	private BoxCollider2D BoxCollision;
	/// <summary>
	/// Static so that AddToScene can set it before the instance exists. When null, Awake leaves
	/// every label empty and LateUpdate skips the progress update.
	/// </summary>
	private static RecipeData LinkedRecipe = null;
	/// <summary>
	/// A non-null placeholder means a construction session rather than an item craft. It changes
	/// the header and button texts, hides the weight label, takes the TTL from the placeholder and
	/// reports Building instead of Craft on completion.
	/// </summary>
	private static ConstructionPlaceholder LinkedPlaceholder;

	public static CraftController Instance { get;  private set; }


	public static void AddToScene( RecipeData linkedRecipe, ConstructionPlaceholder linkedPlaceholder )
	{
		LinkedRecipe = linkedRecipe;
		LinkedPlaceholder = linkedPlaceholder;
		Instance = UI.AddUIObject< CraftController >( UICamera.list[ 0 ].CachedGameObject, "UI/Global/CraftController" );
	}


	/// <summary>
	/// Returns false once OnDestroy has cleared LinkedRecipe.
	/// </summary>
	public static bool IsConstructionCraft
	{
		get
		{
			return
				LinkedRecipe != null &&
				LinkedRecipe.Type == RecipeData.Types.CONSTRUCTION;
		}
	}

	/// <summary>
	/// Set only when Awake raises Time.timeScale, so OnDestroy resets the time scale only if this
	/// overlay changed it.
	/// </summary>
	public bool IsCraftSpeedup { get; private set; }

	/// <summary>
	/// The overlay, overlay label and action button of the inventory button stay hidden whatever
	/// the value, so showing the controller never brings them back. CraftTimeLabel is not toggled.
	/// </summary>
	public bool Visible
	{
		set
		{
			CraftCancelButton.Visible = value;
			ProgressBar.Visible = value;
			CraftedItemHeaderLabel.Visible = value;
			CraftedItemLabel.Visible = value;
			CraftSpeedupLabel.Visible = value;
			CraftSpeedupWarningLabel.Visible = value;
			ProgressBarLabel.Visible = value;
			Shadow.Visible = value;
			if ( inventoryButton != null )
			{
				inventoryButton.Visible = value;
				inventoryButton.Overlay.Visible = false;
				inventoryButton.OverlayLabel.Visible = false;
				inventoryButton.ActionButton.Visible = false;
				if ( LinkedPlaceholder != null )
				{
					inventoryButton.WeightLabel.Visible = false;
				}
			}
		}
	}

	private void Awake()
	{
		WeaponBehavior.HideWeapon = true;
		// The shadow covers the whole active screen, and the collider is sized to the same area.
		// onScreenResize repeats this.
		Shadow.width = UIRoot.Root.activeWidth;
		Shadow.height = UIRoot.Root.activeHeight;
		BoxCollision = GetComponent< BoxCollider2D >();
		UI.ResizeBoxCollider( BoxCollision, Shadow.width, Shadow.height );

		if ( LinkedRecipe != null )
		{
			Item item = ShopsManager.S.GetAnyShopItem( LinkedRecipe.ResultingItemID );

			if ( item == null )
			{
				// Falls back to the artifact descriptions when no shop sells the resulting item.
				item = ArtifactsDescriptions.S.GetItemByID( LinkedRecipe.ResultingItemID );
			}

			string title = "Recipes/" + ItemIdentifiers.S.GetValue( item.ID );

			// Uses the localized "Recipes/<identifier>" text when it exists, and otherwise the
			// item's own Title.
			string itemTitle = Locale.Instance.ContainsKey( title ) ? Locale.Instance.Get( title ) : item.Title;

			CraftedItemHeaderLabel.text = string.Format( Locale.Instance.Get( LinkedPlaceholder != null ? "UI/Craft/ConstructedItem" : "UI/Craft/CraftedItem" ), string.Empty );
			CraftedItemLabel.text = itemTitle;

			inventoryButton = UI.AddUIObject< UIInventoryButton >( CachedGameObject, InventoryButtonPrefab );
			UI.RepositionXY( inventoryButton, InventoryButtonPosition.x, InventoryButtonPosition.y, true );

			bool isBigScreen;
			bool isPhoneResolution = Useful.IsPhoneResolution( out isBigScreen );

			if ( isPhoneResolution )
			{
				inventoryButton.AmountLabel.fontSize = 20;
				inventoryButton.WeightLabel.fontSize = 20;
			}
			
			inventoryButton.CurrentItem = item;
			// An amount of 3 shows "x3". An amount of 1 or less shows nothing.
			inventoryButton.AmountLabel.text = LinkedRecipe.Amount > 1 ? 'x' + LinkedRecipe.Amount.ToString() : string.Empty;
			inventoryButton.IsClickable = false;
			inventoryButton.TitleLabel.Visible = false;
			inventoryButton.Overlay.Visible = false;
			inventoryButton.OverlayLabel.Visible = false;
			inventoryButton.ActionButton.Visible = false;
			if( LinkedPlaceholder != null )
			{
				inventoryButton.WeightLabel.Visible = false;
			}
			
			string timeSpeedupMessage = string.Empty;
			if( LinkedRecipe.Type == RecipeData.Types.CONSTRUCTION )
			{
				// The speed-up applies only to construction recipes. For example, a craft time of
				// 600 with a target time of 60 sets timeScale to 10, and the label shows "10".
				// Times at or below the target keep normal speed.
				float craftTime = LinkedPlaceholder != null ? LinkedPlaceholder.TTL : GameClient.player.GetCraftTime( LinkedRecipe );
				if ( craftTime > GameSettings.S.CraftTargetTime )
				{
					Time.timeScale = craftTime / GameSettings.S.CraftTargetTime;
					timeSpeedupMessage = string.Format( Locale.Instance.Get( "UI/Craft/CraftSpeedup" ), Mathf.RoundToInt( Time.timeScale ).ToString() );
					IsCraftSpeedup = true;
				}
			}
			// The label text and the warning both depend on whether a speed-up message was built.
			CraftSpeedupLabel.text = ( timeSpeedupMessage.Length > 0 ) ? timeSpeedupMessage : Locale.Instance.Get( "UI/CraftTTL" );
			CraftSpeedupWarningLabel.text = ( timeSpeedupMessage.Length > 0 ) ? Locale.Instance.Get( "UI/Craft/TimeSpeedUpWarning" ) : string.Empty;
		}
		else
		{
			CraftedItemHeaderLabel.text = string.Empty;
			CraftedItemLabel.text = string.Empty;
			CraftSpeedupLabel.text = string.Empty;
			CraftSpeedupWarningLabel.text = string.Empty;
		}
		
		CraftTimeLabel.text = string.Empty;
		CraftCancelButton.Text = Locale.Instance.Get( LinkedPlaceholder != null ? "UI/Craft/PauseConstruction" : "UI/QTE/CancelCraft" );
		CraftCancelButton.onClickAction = onCraftCancelButtonClick;

		ProgressBar.SetProgress( 0.0f, 0.0f, 1.0f, false );

		// Unsubscribed in OnDestroy, so the handler never outlives the object.
		UICamera.onScreenResize += onScreenResize;
	}

	private void OnDestroy()
	{
		WeaponBehavior.HideWeapon = false;
		if( IsCraftSpeedup )
		{
			Time.timeScale = 1f;
		}
		UICamera.onScreenResize -= onScreenResize;
		// Clearing the statics lets the next AddToScene start fresh and makes IsConstructionCraft
		// report false.
		LinkedRecipe = null;
		LinkedPlaceholder = null;
		Instance = null;
	}

	private void LateUpdate()
	{
		if ( LinkedRecipe != null )
		{
			float ttl = LinkedPlaceholder != null ? LinkedPlaceholder.TTL : GameClient.player.GetCraftTime( LinkedRecipe );
			// For example, an ActualCraftTime of 100 and a ttl of 25 give 0.75, shown as "75%".
			// The clamp keeps the bar within 0 to 1 if ttl goes above the total or below zero.
			float progress = Mathf.Clamp01( 1.0f - ( ttl / LinkedRecipe.ActualCraftTime ) );
			CraftTimeLabel.text = DayController.RSecondsToString( ttl );
			ProgressBar.SetProgress( progress , 0.0f, 1.0f, false );
			ProgressBarLabel.text = Mathf.RoundToInt( progress * 100.0f ) + "%";
		}
		// A movement-block count of zero is treated as the end of the craft. This check runs even
		// when LinkedRecipe is null.
		if ( GameClient.player.PlayerData.MovementBlocksCount == 0 )
		{
			if( HUD.Instance.SpecialSoundsSource.isPlaying )
			{ 
				HUD.Instance.SpecialSoundsSource.Stop();
			} 
			if( LinkedPlaceholder == null ) 
			{
				GameClient.player.PlayerData.CompleteSomething( CompletionType.Craft, DeathReason.SUICIDE );
			}
			else
			{
				GameClient.player.PlayerData.CompleteSomething( CompletionType.Building, DeathReason.SUICIDE );
				GameClient.player.IsBuilding = false;
			}
			GameClient.S.saveData();
			Destroy( CachedGameObject );
		}
		else
		{
			if( LinkedPlaceholder != null )
			{
				// Reasserted every frame while movement blocks remain.
				GameClient.player.IsBuilding = true;
			}
		}
	}

	/// <summary>
	/// Pauses a construction or cancels an item craft's QTE by recipe ID, then saves and closes the
	/// overlay just as completion does.
	/// </summary>
	private void onCraftCancelButtonClick( UICustomButton button )
	{
		if( LinkedPlaceholder != null )
		{
			HUD.Instance.PauseConstruction( LinkedPlaceholder );
		}
		else
		{
			HUD.Instance.CancelQTE( LinkedRecipe.ID );
		}
		GameClient.S.saveData();
		Destroy( CachedGameObject );
	}

	private void onScreenResize()
	{
		Shadow.width = UIRoot.Root.activeWidth;
		Shadow.height = UIRoot.Root.activeHeight;

		BoxCollision = GetComponent< BoxCollider2D >();
		UI.ResizeBoxCollider( BoxCollision, Shadow.width, Shadow.height );
		UI.ForceUpdateBoxColliders( CachedGameObject );
	}
}
