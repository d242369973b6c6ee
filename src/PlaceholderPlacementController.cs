/*
 * Shows a full-screen overlay with cancel, confirm and reset buttons while a construction
 * placeholder is being placed by hand, and removes itself once the player cancels or confirms.
 * AddToScene creates the overlay and stores it in Instance. Awake sets the shared input and weapon
 * flags, and OnDestroy restores them. Each frame LateUpdate reads the placeholder state held in
 * ConstructionPlaceholderTrigger to enable Confirm and to record the first valid position, which
 * Reset later restores.
 */
using UnityEngine;

public class PlaceholderPlacementController : CachedMonoBehaviour
{
    //---------------------------------------
    // Editor Exposed Fields
    //---------------------------------------
    public UISprite Shadow;
    public UICustomButton CancelPlacementButton;
    public UICustomButton ConfirmPlacementButton;
    public UICustomButton ResetPlaceholderPositionButton;


	//---------------------------------------
	// Variables
	//---------------------------------------
	private BoxCollider2D BoxCollision;	//the box collision that fills the whole screen


    //---------------------------------------
    // Properties
    //---------------------------------------
    public static PlaceholderPlacementController Instance { get; private set; }
    /// <summary>
    /// Write-only: shows or hides the three buttons and the shadow together, and nothing reads
    /// visibility back from here.
    /// </summary>
    public bool Visible
    {
        set
        {
            CancelPlacementButton.Visible = value;
            ConfirmPlacementButton.Visible = value;
            ResetPlaceholderPositionButton.Visible = value;
            Shadow.Visible = value;
        }
    }


    //---------------------------------------
    // Static functions
    //---------------------------------------
    public static void AddToScene()
    {
        // Creates the controller under the first UI camera's object and keeps it in the static
        // Instance, which OnDestroy sets back to null.
        PlaceholderPlacementController.Instance = UI.AddUIObject<PlaceholderPlacementController>(UICamera.list[0].CachedGameObject, "UI/Global/PlaceholderPlacementController");
    }


	//---------------------------------------
	// Script functions
	//---------------------------------------
	//this is where we configure the box collision in order to encompass the whole screen
	private void Awake()
	{
		// These two static flags are set here and cleared in OnDestroy, so they stay set only
		// while this controller exists.
		UICamera.CustomInputIgnoredGameObject = CachedGameObject;
		WeaponBehavior.HideWeapon = true;
		
		//we don't need a huge shadow, we just need it to fill the screen;
		//we can stretch the sprite from script, but we must resize the collider
        Shadow.width = UIRoot.Root.activeWidth;
		Shadow.height = UIRoot.Root.activeHeight;
		
		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, Shadow.width, Shadow.height);

		// Removed again in OnDestroy, so the static event does not keep calling into a destroyed
		// object.
		UICamera.onScreenResize += onScreenResize;
	}
	
	//we need a delay to process the buttons right after everything was processed 
	private void Start()
	{
        CancelPlacementButton.Text = "Cancel";
        ConfirmPlacementButton.Text = "Confirm";
        ResetPlaceholderPositionButton.Text = "Reset";

        CancelPlacementButton.onClickAction = onCancelPlacementButtonClick;
        ConfirmPlacementButton.onClickAction = onConfirmPlacementButtonClick;
        ResetPlaceholderPositionButton.onClickAction = onResetPlaceholderPositionButtonClick;

        // Confirm starts disabled, and LateUpdate enables it only while the placeholder position
        // is valid.
        ConfirmPlacementButton.IsDisabled = true;
	}

    private void LateUpdate()
    {
        ConfirmPlacementButton.IsDisabled = !ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderPositionIsValid;
        // Records the first valid position only once: after HasValue becomes true this branch
        // never runs again, so later valid moves don't overwrite the point that Reset returns to.
        if (ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderPositionIsValid && !ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderInitialValidPosition.HasValue)
        {
            ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderInitialValidPosition =
                ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder.CachedTransform.position;
        }
    }
    
    private void OnDestroy()
    {
		UICamera.CustomInputIgnoredGameObject = null;
 		WeaponBehavior.HideWeapon = false;

        UICamera.onScreenResize -= onScreenResize;
        Instance = null;
    }


    //---------------------------------------
    // Events
    //---------------------------------------
    private void onCancelPlacementButtonClick(UICustomButton button)
    {
        // Cancel removes the placed placeholder itself, while Confirm leaves it in the scene; both
        // then reset dragging and close this overlay.
        Destroy(ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder.CachedGameObject);
        ConstructionPlaceholderTrigger.ResetDragging();
        Destroy(CachedGameObject);
    }

    private void onConfirmPlacementButtonClick(UICustomButton button)
    {
        ConstructionPlaceholderTrigger.ResetDragging();
        Destroy(CachedGameObject);
    }

    private void onResetPlaceholderPositionButtonClick(UICustomButton button)
    {
        // Does nothing until LateUpdate has seen at least one valid position.
        if (ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderInitialValidPosition.HasValue)
        {
            ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder.CachedTransform.position =
                ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderInitialValidPosition.Value;
        }
    }
    
    private void onScreenResize()
	{
		Shadow.width = UIRoot.Root.activeWidth;
		Shadow.height = UIRoot.Root.activeHeight;
		
		// Repeats the resize steps from Awake, then forces a collider update on this object.
		BoxCollision = GetComponent<BoxCollider2D>();
		UI.ResizeBoxCollider(BoxCollision, Shadow.width, Shadow.height);
		UI.ForceUpdateBoxColliders(CachedGameObject);
	}
}
