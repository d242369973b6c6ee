/*
 * A MonoBehaviour that drives one placed construction placeholder in the world and keeps static,
 * shared registries across every instance: the full list, the nearest interactable one, the most
 * recently placed one and the one being dragged. On Start a newly placed placeholder may enter
 * manual placement mode, gets a unique ID and may become LastPlacedPlaceholder, then joins
 * AllPlaceholders, which prunes old empty entries past ten. Each frame, Update applies touch
 * dragging and removes the temporary rigidbody, and LateUpdate refreshes outline, label and button
 * visibility and elects NearestPlaceholder. Save and Load write and read a versioned binary
 * record, and Load marks the trigger as loaded so Start skips fresh-placement setup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class ConstructionPlaceholderTrigger : CachedMonoBehaviour, IInteractiveEntity
{
    /// <summary>
    /// Neither this field nor HeightOffset is read by the distance checks below; only
    /// ButtonVisibilityDistance and InteractionDistance are squared and compared in LateUpdate.
    /// </summary>
    public float ProgressVisibilityDistance = 10f;
    /// <summary>
    /// Squared in Awake only, so changing this or InteractionDistance at runtime has no effect
    /// until a new instance wakes.
    /// </summary>
    public float ButtonVisibilityDistance = 5f;
    public float InteractionDistance = 2f;
    public float HeightOffset = 1.5f;

    [NonSerialized, HideInInspector]
    public float SquareDistanceToPlayer = float.MaxValue;

    public const bool AllowConstructionWindow = false;
    public const int MaxPlaceholdersAmount = 10;

    public static bool UseManualPlaceholderPlacementMode = false; // The player can manually relocate the placeholder for fool armed turrets and cannot have the generated collider rotated
    public static bool AllowManualPlaceholderPlacementModeAlignToGround = false;
    /// <summary>
    /// Kept in Start order, oldest first; CheckPlaceholders depends on that order when pruning.
    /// </summary>
    public static List<ConstructionPlaceholderTrigger> AllPlaceholders = new List<ConstructionPlaceholderTrigger>();
    public static ConstructionPlaceholderTrigger LastPlacedPlaceholder = null; // need to keep a reference as its children won't be destroyed. reused also for Client grouping

    [NonSerialized, HideInInspector]
    public ConstructionPlaceholder Placeholder;

    private bool bLoaded = false;

    [NonSerialized, HideInInspector]
    public Rigidbody TempRigidBody; // this rigidbody is used to make intersection detection more fluid

    [NonSerialized, HideInInspector]
    public float TempRigidbodyRemovalTime;

    public static ConstructionPlaceholderTrigger ManuallyPlacedPlaceholder = null;
    public static bool ManuallyPlacedPlaceholderPositionIsValid = false;
    /// <summary>
    /// Finger ID that owns the current drag, or -1 when no finger is dragging; only that finger's
    /// Moved events move the placeholder.
    /// </summary>
    public static int ManuallyPlacedPlaceholderTouchID = -1;
    public static Vector3? ManuallyPlacedPlaceholderInitialValidPosition = null;

    [HideInInspector]
    public int ManualPlaceholderRecipeID = -1; // negative identifier used for special templates. if set it will not interact with recipes, timers and such

    public static ConstructionPlaceholderTrigger NearestPlaceholder = null;
    /// <summary>
    /// Only meaningful while NearestPlaceholder is non-null; it is overwritten whenever a closer
    /// candidate claims the slot.
    /// </summary>
    public static float NearestPlaceholderSquareDistance = 0f;

    [NonSerialized, HideInInspector]
    public string PrefabName = string.Empty;

    /// <summary>
    /// Assigned in Start for fresh placeholders, or read from the stream in Load;
    /// LastPlacedPlaceholder is always the non-manual entry with the highest value.
    /// </summary>
    [NonSerialized, HideInInspector]
    public long UniqueID= -1L; // used when loading the last placed placeholder

    private bool bOpenConstructionWindow = false;
    private bool bPlayerIsNear = false;
    private bool bValidAlignment = true;
    private static int shaderOutlinePropertyID = -1;
    private static int shaderMainColorProperyID = -1;
    private MaterialPropertyBlock propertyBlock;
    private MeshRenderer meshRenderer;
    private Collider collision;
    private float defaultOutlineWidth = 0.003f;
    private Color defaultPlaceholderColor = Color.white;
    private float sqrButtonVisibilityDistance;
    private float sqrInteractionDistance;
    private float nextVisibilityCheckTime = 0f;
    private static bool bResetNearestPlaceholder = false;
    private ThreeDimensionalButton button;
    private ThreeDimensionalLabel titleLabel;
    private Vector3 draggingOffset = Vector3.zero;

    /// <summary>
    /// Written first by Save; Load branches on it: 0 has no UniqueID or manual-placement block but
    /// ends with a last-placed marker, 1 adds UniqueID, 2 adds the manual-placement block.
    /// </summary>
    private static byte version = 2;

    public bool Is3DWidgetVisible()
    {
        return bPlayerIsNear;
    }

    public bool IsLabelVisible()
    {
        return titleLabel != null;
    }

    /// <summary>
    /// Clears every piece of shared drag state at once, so no stale finger ID or validity flag
    /// carries over to the next placeholder that enters manual placement.
    /// </summary>
    public static void ResetDragging()
    {
        ManuallyPlacedPlaceholder = null;
        ManuallyPlacedPlaceholderTouchID = -1;
        ManuallyPlacedPlaceholderPositionIsValid = false;
        ManuallyPlacedPlaceholderInitialValidPosition = null;
    }

    /// <summary>
    /// Runs only while the list is over MaxPlaceholdersAmount, scanning from the oldest entry and
    /// skipping the newest. For example, with 12 entries where the first two have zero items, both
    /// are destroyed and removed, the count drops to 10 and the loop stops. Manual-template
    /// placeholders and those still holding items are never pruned here.
    /// </summary>
    private static void CheckPlaceholders()
    {
        // remove old placeholders
        for (int i = 0; AllPlaceholders.Count > MaxPlaceholdersAmount && i < AllPlaceholders.Count - 1; i++) // ignore last item. it should be destroyed by the client at all times
        {
            ConstructionPlaceholderTrigger trigger = AllPlaceholders[i];
            if (trigger.Placeholder != null && trigger.Placeholder.ItemsCount == 0 && trigger.ManualPlaceholderRecipeID == -1) // let empty placeholders clean older placeholders, even the ones marked to be destroyed
            {
                UnityEngine.Object.Destroy(trigger.CachedGameObject);
                AllPlaceholders.RemoveAt(i); // allow instant removal to keep the list ordered
                // Step back because RemoveAt shifted the next entry into index i.
                --i;
            }
        }
    }

    void Awake()
    {
        // Property IDs are static and resolved once by the first instance; -1 marks them as not
        // yet looked up.
        if (shaderOutlinePropertyID == -1)
            shaderOutlinePropertyID = Shader.PropertyToID("_Outline");

        if (shaderMainColorProperyID == -1)
            shaderMainColorProperyID = Shader.PropertyToID("_Color");

        this.propertyBlock = new MaterialPropertyBlock();
        this.meshRenderer = GetComponent<MeshRenderer>();
        this.collision = collider;

        if (this.meshRenderer == null) // placeholder root doesn't have the renderer, search for it
            this.meshRenderer = GetComponentInChildren<MeshRenderer>();

        // The material's own outline width and color become the baseline that LateUpdate fades and
        // validatePlacementPosition restores.
        this.defaultOutlineWidth = this.meshRenderer.sharedMaterial.GetFloat(shaderOutlinePropertyID);
        this.defaultPlaceholderColor = this.meshRenderer.sharedMaterial.GetColor(shaderMainColorProperyID);
        this.sqrButtonVisibilityDistance = ButtonVisibilityDistance * ButtonVisibilityDistance;
        this.sqrInteractionDistance = InteractionDistance * InteractionDistance;
    }

    void Start()
    {
        // Load sets bLoaded before Start runs, so restored placeholders skip manual-mode entry, ID
        // assignment and special-object registration, and only join AllPlaceholders.
        if (!bLoaded)
        {
            Item shopItem = Placeholder != null ? ShopsManager.S.GetAnyShopItem(Placeholder.Recipe.ResultingItemID) : null;

            if (ManualPlaceholderRecipeID == -1)
            {
                // A fresh placeholder enters drag mode when the global manual mode is on or when
                // the recipe produces a turret; it is validated at once so its color shows
                // validity before any touch.
                if (UseManualPlaceholderPlacementMode || (shopItem != null && shopItem.Type == Item.Types.TURRET))
                {
                    ManuallyPlacedPlaceholder = this;
                    validatePlacementPosition();
                    PlaceholderPlacementController.AddToScene();
                }
            }

            GameClient.player.RegisterSpecialObject(CachedGameObject, SpecialObjectType.Placeholder);
            bLoaded = true;

            // A non-negative recipe ID marks a special template: the player builds it without
            // consuming resources or starting construction, and it never competes for
            // LastPlacedPlaceholder.
            if (ManualPlaceholderRecipeID >= 0)
            {
                // this will change the title of the construction label
                RecipeData manualPlaceholderRecipe = RecipesManager.S[ManualPlaceholderRecipeID];
                if (manualPlaceholderRecipe != null)
                {
                    Item resultingItem = ShopsManager.S.GetAnyShopItem(manualPlaceholderRecipe.ResultingItemID);
                    GameClient.player.BuildConstructionPlaceholder(resultingItem, manualPlaceholderRecipe, CachedGameObject, false); // do not consume resources, do not start construction
                }
            }
            else
            {
                this.UniqueID = GameClient.player.PlayerData.GetNextPlaceholdeTriggerUniqueIdentifier();
                // The ID counter grows with each call, so a fresh placeholder normally has the
                // highest ID; the comparison still guards against a higher ID already set by Load.
                if (LastPlacedPlaceholder == null || UniqueID > LastPlacedPlaceholder.UniqueID) // marking this placeholder as the LastPlacedPlaceholder on Client (scene) instantiation, other new ones when interacting which this one is already signaled by the Instantiate call
                {
                    LastPlacedPlaceholder = this;
                    HUD.OnLastPlacedPlaceholderChanged();
                }
            }
        }

        // Runs for loaded and fresh placeholders alike, then prunes the list.
        AllPlaceholders.Add(this);
        CheckPlaceholders();
    }

    void Update()
    {
        if (ManuallyPlacedPlaceholder == this)
        {
            Touch[] touches = CustomInput.touches;
            // Every active touch is passed along; HandleDraggingTouch itself filters by the owning
            // finger ID.
            for (int i = 0; i < touches.Length; ++i)
            {
                Touch touch = touches[i];
                HandleDraggingTouch(touch.fingerId, touch.position, touch.phase);
            }
        }

        // A zero removal time means no temporary rigidbody is pending; once the time passes, the
        // rigidbody is removed, the object's layer is reassigned and its box collider goes back to
        // being a trigger.
        if (TempRigidbodyRemovalTime != 0f && Time.time >= TempRigidbodyRemovalTime)
        {
            TempRigidbodyRemovalTime = 0f;
            if (TempRigidBody != null)
                Destroy(TempRigidBody);
            TempRigidBody = null;
            CachedGameObject.layer = 10;
            CachedGameObject.layer = 31;

            BoxCollider box = GetComponent<BoxCollider>();
            if (box != null)
                box.isTrigger = true;

            // While the rigidbody was pending, isValidPosition returned false, so the dragged
            // placeholder is rechecked now that it is settled.
            if (ManuallyPlacedPlaceholder == this)
                validatePlacementPosition();
        }

        // Every Update runs before any LateUpdate in a frame, so the first LateUpdate to run
        // clears NearestPlaceholder and all instances then compete for it afresh.
        bResetNearestPlaceholder = true;
    }

    void LateUpdate()
    {
        // Placeholder must already be assigned here; it is dereferenced without a null check.
        bool bConstructionIsInProgress = Placeholder.IsConstructionInProgress();
        bool bIsPaused = Placeholder.IsCraftPaused;

        // Distance, outline and widget visibility are refreshed at most every 0.1 seconds rather
        // than every frame.
        if (Time.time >= nextVisibilityCheckTime) 
        {
            // to avoid different height between difference placeholder size and shapes, ignore height as the triggers should be enough
            Vector3 trigerPosition = CachedTransform.position;
            // If the vertical gap is within half the player collider's height, the trigger is
            // moved to the player's height, so the squared distance is purely horizontal; a larger
            // gap keeps the real height difference.
            if (Mathf.Abs(FPSPlayer.Instance.CachedTransform.position.y - trigerPosition.y) <= FPSPlayer.Instance.Collision.bounds.size.y * 0.5f)
                trigerPosition.y = FPSPlayer.Instance.CachedTransform.position.y;
            
            SquareDistanceToPlayer = (trigerPosition - FPSPlayer.Instance.CachedTransform.position).sqrMagnitude;

            bPlayerIsNear = SquareDistanceToPlayer <= sqrButtonVisibilityDistance;

            float outlineWidth = 0f;
            // Full outline up to the near threshold, then linear fade to zero at the far
            // threshold. For example, with thresholds of 100 and 400 and a squared distance of
            // 250, the width is the default times 1 - 150/300, which is half.
            if (SquareDistanceToPlayer <= GameSettings.S.SqrMaxOutlineVisibilityDistance)
            {
                outlineWidth = defaultOutlineWidth;
            }
            else if(SquareDistanceToPlayer <= GameSettings.S.SqrTotalOutlineVisibilityDistance)
            {
                outlineWidth = defaultOutlineWidth * (1f - (SquareDistanceToPlayer - GameSettings.S.SqrMaxOutlineVisibilityDistance) / (GameSettings.S.SqrTotalOutlineVisibilityDistance - GameSettings.S.SqrMaxOutlineVisibilityDistance));
            }

            // Clearing the block drops any earlier color override, so the invalid-position tint is
            // set again on every check while this placeholder is dragged to an invalid spot.
            propertyBlock.Clear();
            propertyBlock.SetFloat(shaderOutlinePropertyID, outlineWidth);
            if (!ManuallyPlacedPlaceholderPositionIsValid && ManuallyPlacedPlaceholder == this)
                propertyBlock.SetColor(shaderMainColorProperyID, UIColors.Instance.InvalidPlaceholderPositionColor);
            this.meshRenderer.SetPropertyBlock(propertyBlock);

            // label
            bool bLabelToBeShown = !bConstructionIsInProgress && !bIsPaused && SquareDistanceToPlayer <= sqrInteractionDistance;
            
            // button
            bool bButtonToBeShown = bIsPaused && SquareDistanceToPlayer <= sqrInteractionDistance;

            if (bLabelToBeShown && titleLabel == null)
            {
                // The label text is set only when it is created; later checks just reposition it.
                titleLabel = HUD.Instance.ShowStatic3DTimeLabel(CachedTransform.position, HeightOffset, UIColors.Instance.CampFireLabelColor, false);
                Item shopItem = ShopsManager.S.GetAnyShopItem(Placeholder.Recipe.ResultingItemID);
                titleLabel.Label.text = shopItem.Title;
            }
            else if (!bLabelToBeShown && titleLabel != null)
            {
                freeTitleLabel();
            }

            if (bButtonToBeShown && button == null)
            {
                // register 3d button
                button = HUD.Instance.Register3DButton(HUD.ThreeDimensionalButtonTypes.DEFAULT, CachedTransform.position, HeightOffset);
                // The click is routed to on3DButtonClick, whose first branch resumes the paused
                // craft.
                button.Button.Text = Locale.Instance.Get("UI/ConstructionPlaceholder/ContinueConstruction");
                button.Button.onClickAction = on3DButtonClick;
            }
            else if (!bButtonToBeShown && button != null)
            {
                freeButton();
            }

            // Existing widgets are re-anchored on each check so they follow a placeholder that has
            // been moved.
            if (bLabelToBeShown && titleLabel != null)
            {
                titleLabel.Initialize(CachedTransform.position, HeightOffset);
            }

            if (bButtonToBeShown && button != null)
            {
                button.Initialize(CachedTransform.position, HeightOffset);
            }

            nextVisibilityCheckTime = Time.time + 0.1f;
        }

        if (bResetNearestPlaceholder)
        {
            NearestPlaceholder = null;
            bResetNearestPlaceholder = false;
        }

        // Only idle placeholders within interaction distance compete, and only while neither the
        // craft nor the placement controller is open; the smallest squared distance wins for this
        // frame.
        if (CraftController.Instance == null && PlaceholderPlacementController.Instance == null && !bConstructionIsInProgress && !bIsPaused && SquareDistanceToPlayer <= sqrInteractionDistance)
        {
            if (NearestPlaceholder == null || NearestPlaceholderSquareDistance > SquareDistanceToPlayer)
            {
                NearestPlaceholder = this;
                NearestPlaceholderSquareDistance = SquareDistanceToPlayer;
            }
        }

        // A window request deferred by on3DButtonClick is retried each frame until the UI is free.
        if (bOpenConstructionWindow && canConstructionWindowBeOpened())
        {
            bOpenConstructionWindow = false;
            openConstructionWindow();
        }
    }

    void OnDestroy()
    {
        // Removed from the list first so the reselection below cannot pick the placeholder being
        // destroyed.
        AllPlaceholders.Remove(this);

        if (NearestPlaceholder == this)
            NearestPlaceholder = null;

        // Clears the shared drag state only when this instance owns it, leaving another
        // placeholder's drag untouched.
        if (ManuallyPlacedPlaceholder == this)
            ConstructionPlaceholderTrigger.ResetDragging();

        freeButton();
        freeTitleLabel();

        // Picks the remaining non-manual placeholder with the highest UniqueID; if none remain,
        // LastPlacedPlaceholder stays null and the HUD is still notified.
        if (LastPlacedPlaceholder == this)
        {
            LastPlacedPlaceholder = null;
            foreach (ConstructionPlaceholderTrigger trigger in AllPlaceholders)
            {
                if (trigger.ManualPlaceholderRecipeID >= 0)
                    continue;

                if (LastPlacedPlaceholder == null || trigger.UniqueID > LastPlacedPlaceholder.UniqueID)
                {
                    LastPlacedPlaceholder = trigger;
                }
            }

            HUD.OnLastPlacedPlaceholderChanged();
        }
    }

    /// <summary>
    /// Returns the pooled HUD button and clears the reference, so a later visibility check can
    /// request a new one; calling it again is harmless.
    /// </summary>
    void freeButton()
    {
        if (button != null)
        {
            HUD.Instance.Free3DButton(button);
            button = null;
        }
    }

    void freeTitleLabel()
    {
        if (titleLabel != null)
        {
            HUD.Instance.FreeStatic3DLabel(titleLabel);
            titleLabel = null;
        }
    }

    /// <summary>
    /// Builds progress from the remaining time TTL over the recipe's craft time; for example, 30
    /// seconds left of a 120-second craft gives a factor of 0.25.
    /// </summary>
    HUD.ProgressData progressDataCallback()
    {
        HUD.ProgressData progressData = new HUD.ProgressData();

        float ttl = Placeholder.TTL;

        progressData.ProgressFactor = ttl / Placeholder.Recipe.ActualCraftTime;
        progressData.ProgressString = Locale.Instance.Get("UI/Craft/TimeLeft") + " " + DayController.RSecondsToString(ttl);

        return progressData;
    }

    /// <summary>
    /// Paused crafts are resumed, bonus recipes start directly without materials, and otherwise the
    /// construction window opens now or is flagged for LateUpdate to open once the UI is free.
    /// </summary>
    void on3DButtonClick(UICustomButton button)
    {
        if (Placeholder.IsCraftPaused)
        {
            Placeholder.IsCraftPaused = false;
            Item shopItem = ShopsManager.S.GetAnyShopItem(Placeholder.Recipe.ResultingItemID);
            HUD.Instance.ShowCraftShortcutButton(Placeholder.Recipe, shopItem, 0f, false);
            HUD.Instance.StartCrafting(Placeholder.Recipe, Placeholder);
            // Zeroing the next check time forces the label and button to be re-evaluated on the
            // next LateUpdate.
            nextVisibilityCheckTime = 0f; // recheck visibility
            Update(); // try update now in case the timer is instantiated at the same function run, and the next lines depend on it being set
        }
        else if (Placeholder.Recipe.IsBonusRecipe)
        {
            bOpenConstructionWindow = false;
            // bonus recipes don't need materials, so start the construction directly
            Item shopItem = ShopsManager.S.GetAnyShopItem(Placeholder.Recipe.ResultingItemID);
            GameClient.player.StartBuildingConstruction(Placeholder, shopItem, Placeholder.Recipe);
        }
        else if (canConstructionWindowBeOpened())
        {
            openConstructionWindow();
        }
        else
        {
            bOpenConstructionWindow = true;
        }
    }

    private bool canConstructionWindowBeOpened()
    {
        // Each of these must be ready, and the placeholder not already under construction, before
        // a window may open; a false result keeps the request pending.
        if (FPSPlayer.Instance == null || !FPSPlayer.Instance.IsInitialized || HUD.Instance == null || HUD.Instance.InventoryButton.onCheckAction == null || Placeholder == null || Placeholder.IsConstructionInProgress())
            return false; // wait until the window can be opened

        ConstructionWindow windowInstance = UIWindowsManager.GetOpenedWindow<ConstructionWindow>();
        return windowInstance == null && !UIWindowsManager.IsAnimating && QTEController.Instance == null && CraftController.Instance == null && PlaceholderPlacementController.Instance == null;
    }

    private void openConstructionWindow()
    {
        // The window reads its target from static fields, so they must be set before OpenWindow is
        // called.
        ConstructionWindow.Placeholder = Placeholder;
        ConstructionWindow.PlaceholderTrigger = this;
        UIWindowsManager.OpenWindow<ConstructionWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
    }

    private void HandleDraggingTouch(int touchFingerId, Vector3 touchPosition, TouchPhase touchPhase)
    {
        Vector3 touchInViewPort = G.S.ViewPortCamera.ScreenToViewportPoint(touchPosition);
        Ray ray = FPSPlayer.Instance.mainCamera.ViewportPointToRay(touchInViewPort);
        RaycastHit hit = new RaycastHit();

        switch (touchPhase)
        {
            case TouchPhase.Began:
            {
                // A drag starts only if no finger owns it yet and the ray hits this placeholder's
                // own object.
                if (ManuallyPlacedPlaceholderTouchID == -1 && Physics.Raycast(ray, out hit, 1000f, int.MinValue))
                {
                    if (hit.collider.gameObject == this.CachedGameObject)
                    {
                        Transform tr = hit.collider.transform;
                        // Keeps the horizontal offset from the touch point to the pivot at the hit
                        // height, so the placeholder does not jump under the finger when dragging
                        // begins.
                        this.draggingOffset = new Vector3(tr.position.x, hit.point.y, tr.position.z) - hit.point;
                        ManuallyPlacedPlaceholderTouchID = touchFingerId;
                    }
                }
                break;
            }
            case TouchPhase.Moved:
            {
                LayerMask ignoreMask = 5121;
                // Only the finger that began the drag moves it; the new position is the ground hit
                // plus the saved offset.
                if (ManuallyPlacedPlaceholderTouchID == touchFingerId && Physics.Raycast(ray, out hit, 1000f, ignoreMask)) // raycast with a mask to prevent placing the placeholder inside objects
                {
                    CachedTransform.position = hit.point + this.draggingOffset;

                    // When ground alignment is allowed, a failed alignment makes the position
                    // invalid regardless of the collision checks.
                    if (AllowManualPlaceholderPlacementModeAlignToGround)
                        bValidAlignment = GameClient.player.AlignToGround(CachedTransform, collision, true);

                    validatePlacementPosition();
                }
                break;
            }
            case TouchPhase.Ended:
                // Releasing the finger frees the drag for another touch but keeps the placeholder
                // in manual placement mode.
                ManuallyPlacedPlaceholderTouchID = -1;
                break;
        }
    }

    private void validatePlacementPosition()
    {
        // Updates the shared validity flag and tints the mesh with the default color when valid or
        // the invalid color otherwise.
        ManuallyPlacedPlaceholderPositionIsValid = bValidAlignment && isValidPosition();
        propertyBlock.SetColor(shaderMainColorProperyID, ManuallyPlacedPlaceholderPositionIsValid ? defaultPlaceholderColor : UIColors.Instance.InvalidPlaceholderPositionColor);
        meshRenderer.SetPropertyBlock(propertyBlock);
    }

    private bool isValidPosition()
    {
        // Any position counts as invalid while a temporary rigidbody is still pending removal.
        if (TempRigidbodyRemovalTime != 0)
            return false;

        // The radius is half the bounds diagonal, so the sphere encloses the whole collider box.
        Collider[] collisions = Physics.OverlapSphere(collision.bounds.center, collision.bounds.extents.magnitude);
        System.Type itrType = typeof(IInteractiveEntity);

        for (int i = 0; i < collisions.Length; ++i)
        {
            Collider collider = collisions[i];

            if (collider.gameObject == this.CachedGameObject)
                continue;
            
            // On this layer only other placeholders count as obstacles; elsewhere, trigger
            // colliders are ignored.
            if (collider.gameObject.layer == 2) // Ignore Raycast
            {
                ConstructionPlaceholderTrigger otherPlaceholderTrigger = collider.gameObject.GetComponent<ConstructionPlaceholderTrigger>();
                if (otherPlaceholderTrigger == null)
                    continue;
            }
            else
            {
                if (collider.isTrigger)
                    continue;
            }

            // An obstacle blocks placement if it or its direct parent has an IInteractiveEntity
            // component; other solid colliders do not block here.
            IInteractiveEntity itr = (IInteractiveEntity)collider.gameObject.GetComponent(itrType);
            if (itr == null && collider.transform.parent != null)
            {
                GameObject colliderParent = collider.transform.parent.gameObject;
                itr = (IInteractiveEntity)colliderParent.GetComponent(itrType);
            }

            if (itr != null)
                return false;
        }

        // Without ground alignment, the footprint must sit on fairly flat ground and the space
        // above it must be clear.
        if (!AllowManualPlaceholderPlacementModeAlignToGround)
        {
            // check whether they are distance from floor
            G.S.PlaceholderBackLeftPoint.rotation = CachedTransform.rotation;
            // The four helper transforms are placed at the bottom corners of the bounds and take
            // the placeholder's rotation, so TransformDirection(Vector3.down) follows any tilt.
            G.S.PlaceholderBackLeftPoint.position = new Vector3(collision.bounds.min.x, collision.bounds.min.y, collision.bounds.max.z);
            G.S.PlaceholderBackRightPoint.rotation = CachedTransform.rotation;
            G.S.PlaceholderBackRightPoint.position = new Vector3(collision.bounds.max.x, collision.bounds.min.y, collision.bounds.max.z);
            G.S.PlaceholderFrontLeftPoint.rotation = CachedTransform.rotation;
            G.S.PlaceholderFrontLeftPoint.position = new Vector3(collision.bounds.min.x, collision.bounds.min.y, collision.bounds.min.z);
            G.S.PlaceholderFrontRightPoint.rotation = CachedTransform.rotation;
            G.S.PlaceholderFrontRightPoint.position = new Vector3(collision.bounds.max.x, collision.bounds.min.y, collision.bounds.min.z);

            RaycastHit backLeftHit, backRightHit, frontLeftHit, frontRightHit;
            // Each corner ray starts one unit above its corner; a corner with nothing beneath it
            // makes the position invalid.
            if (!Physics.Raycast(G.S.PlaceholderBackLeftPoint.position + Vector3.up, G.S.PlaceholderBackLeftPoint.TransformDirection(Vector3.down), out backLeftHit))
                return false;

            if (!Physics.Raycast(G.S.PlaceholderBackRightPoint.position + Vector3.up, G.S.PlaceholderBackRightPoint.TransformDirection(Vector3.down), out backRightHit))
                return false;

            if (!Physics.Raycast(G.S.PlaceholderFrontLeftPoint.position + Vector3.up, G.S.PlaceholderFrontLeftPoint.TransformDirection(Vector3.down), out frontLeftHit))
                return false;

            if (!Physics.Raycast(G.S.PlaceholderFrontRightPoint.position + Vector3.up, G.S.PlaceholderFrontRightPoint.TransformDirection(Vector3.down), out frontRightHit))
                return false;

            // The steepest of the four ground normals is kept; for example, corners at 3, 8, 12
            // and 16 degrees fail the 15-degree limit because of the last one.
            float maxAngle = Vector3.Angle(backLeftHit.normal, Vector3.up);

            float angle = Vector3.Angle(backRightHit.normal, Vector3.up);
            if (angle > maxAngle)
                maxAngle = angle;

            angle = Vector3.Angle(frontLeftHit.normal, Vector3.up);
            if (angle > maxAngle)
                maxAngle = angle;

            angle = Vector3.Angle(frontRightHit.normal, Vector3.up);
            if (angle > maxAngle)
                maxAngle = angle;

            if (maxAngle > 15f)
                return false;

            // A smaller sphere raised one unit checks the space above the footprint against a
            // fixed layer mask; any overlap there is invalid.
            collisions = Physics.OverlapSphere(collision.bounds.center + Vector3.up, collision.bounds.extents.magnitude * 0.7f, 1041);
            if (collisions.Length > 0)
                return false;
        }

        return true;
    }

    /// <summary>
    /// Record layout: version byte, prefab name, UniqueID, the placeholder's own data, then a flag
    /// for whether this is the dragged placeholder; only when it is, its validity and an optional
    /// initial position follow.
    /// </summary>
    public static void Save(BinaryWriter writer, GameObject go)
    {
        writer.Write(version);

        ConstructionPlaceholderTrigger trigger = go.GetComponent<ConstructionPlaceholderTrigger>();
        writer.Write(trigger.PrefabName);
        writer.Write(trigger.UniqueID);

        // Placeholder must be non-null here, since its data is written inline between the header
        // and the manual-placement block.
        trigger.Placeholder.Save(writer);

        writer.Write(trigger == ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder);
        if (trigger == ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder)
        {
            writer.Write(ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderPositionIsValid);
            writer.Write(ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderInitialValidPosition != null);
            if (ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderInitialValidPosition != null)
                UsefulServer.SerializeVector3(writer, ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderInitialValidPosition.Value);
        }
    }

    public static GameObject Load(BinaryReader reader)
    {
        byte ver = reader.ReadByte();

        string prefabName = reader.ReadString();
        // The prefab is looked up by name in Resources, so the saved name must match a Resources
        // path.
        ConstructionPlaceholderTrigger triggerRes = Resources.Load<ConstructionPlaceholderTrigger>(prefabName);
        ConstructionPlaceholderTrigger trigger = UnityEngine.Object.Instantiate(triggerRes) as ConstructionPlaceholderTrigger;

        trigger.PrefabName = prefabName;

        if (ver >= 1)
            trigger.UniqueID = reader.ReadInt64();

        trigger.Placeholder = new ConstructionPlaceholder();
        trigger.Placeholder.Load(reader);
        // Set before Start runs so Start keeps this restored Placeholder and skips fresh-placement
        // setup.
        trigger.bLoaded = true; // don't reassign as it will generate a whole new Placeholder

        // Version 2 records carry the manual-placement block; restoring it makes this trigger the
        // dragged placeholder again with its saved validity.
        if (ver >= 2) // check special cases
        {
            bool bIsManuallyPlaced = reader.ReadBoolean();
            if (bIsManuallyPlaced)
            {
                ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholder = trigger;
                ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderPositionIsValid = reader.ReadBoolean();

                bool bHasInitialValidPosition = reader.ReadBoolean();
                if (bHasInitialValidPosition)
                    ConstructionPlaceholderTrigger.ManuallyPlacedPlaceholderInitialValidPosition = UsefulServer.DeSerializeVector3(reader);
            }
        }

        if (ver >= 1)
        {
            // ensure correctly placed marker
            if (trigger.ManualPlaceholderRecipeID == -1)
            {
                if (ConstructionPlaceholderTrigger.LastPlacedPlaceholder == null || trigger.UniqueID > ConstructionPlaceholderTrigger.LastPlacedPlaceholder.UniqueID)
                {
                    ConstructionPlaceholderTrigger.LastPlacedPlaceholder = trigger;
                    HUD.OnLastPlacedPlaceholderChanged();
                }
            }

            return trigger.CachedGameObject;
        }
        else
        {
            // Version 0 records have no UniqueID, so an explicit trailing boolean marks the last
            // placed placeholder instead.
            bool bLastPlacedPlaceholderMarker = reader.ReadBoolean();
            if (bLastPlacedPlaceholderMarker)
            {
                ConstructionPlaceholderTrigger.LastPlacedPlaceholder = trigger;
                HUD.OnLastPlacedPlaceholderChanged();
            }

            return trigger.CachedGameObject;
        }
    }
}
