/*
 * Runs an interactable trigger object that shows a 3D HUD button when in range and opens when the
 * button is clicked. Opening takes one of three routes: a code-lock window when Code is positive,
 * consuming one key item when ActualItemID is set, or opening freely otherwise. A successful open
 * may hand out items from a drop list and hides a linked object. If the UI is busy at click time,
 * the open is deferred through bOpen and retried in Update. Objects are created by Load from the
 * stream that Save writes, with version checks for older data.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectInteractionTrigger : Construction
{
    /// <summary>
    /// A positive value switches tryToOpen to the code-lock window, and the number itself is passed
    /// on as the code string.
    /// </summary>
    [SerializeField, HideInInspector]
    public int Code;
    /// <summary>
    /// Item consumed as a key; a negative value means no key is needed.
    /// </summary>
    [SerializeField, HideInInspector]
    public int ActualItemID = -1;
    /// <summary>
    /// Drop list used to generate the items granted by onOpened; a negative value grants none.
    /// </summary>
    [HideInInspector, SerializeField]
    public int DropListID = -1;
    [HideInInspector, SerializeField]
    public int LinkedQuestID = -1;
    /// <summary>
    /// Owning any item with this ID tells the code window that the player knows the code.
    /// </summary>
    [SerializeField, HideInInspector]
    public int CodeItemID = -1;
    /// <summary>
    /// Used only after a correct code, to report the matching shop item to the task manager.
    /// </summary>
    [HideInInspector, SerializeField]
    public int DoorItemID = -1;
    [SerializeField, HideInInspector]
    public List<int> DigitsWithScuffMark = new List<int>(1);

    /// <summary>
    /// When set, opening deactivates this object and, for one-shot triggers, destroys the trigger.
    /// </summary>
    public GameObject ObjectToHide;

    public float VisibilityDistance = 10f;
    public float ButtonHeightOffset = 1.5f;
    public float ButtonForwardMultiplier = 0.1f;
    public Vector3 ButtonOffset = Vector3.zero;
    public bool AllowLookAt = true;
    public bool IsAlwaysVisible;
    public bool IsOneShot = true;
    public bool showMissingItemMessage = true;
    public bool OfferPurchase;
    public bool IsGlobalTaskDoor;

    private ThreeDimensionalButton button;
    private float sqrVisibilityDistance;
    /// <summary>
    /// Deferred open request. A click sets it while canBeOpened is false; it is cleared when the
    /// button is freed or when Update performs the open.
    /// </summary>
    private bool bOpen;
    private byte version = 6;

    protected override void Awake()
    {
        base.Awake();

        // Squared once so OnUpdate can compare against squared distances; the default of 10 gives
        // 100. For a loaded object, Awake runs when it is reactivated at the end of Load.
        this.sqrVisibilityDistance = this.VisibilityDistance * this.VisibilityDistance;
    }

    public void OnDestroy()
    {
        this.freeButton();
    }

    public override void Initialize(Item item)
    {
    }

    protected override void Update()
    {
        base.Update();

        // Retries a click that arrived while opening was blocked; base.Update has already run
        // above.
        if (this.bOpen && this.canBeOpened())
        {
            this.bOpen = false;
            this.tryToOpen();
        }
    }

    protected override void OnUpdate(float sqrDistanceToPlayer)
    {
        bool bShouldBeVisible = (this.IsAlwaysVisible || this.IsVisibleByPlayer) && sqrDistanceToPlayer <= this.sqrVisibilityDistance;
        // An inactive linked quest hides the button even when the object is in range.
        if (this.LinkedQuestID >= 0 && !GameClient.player.PlayerData.IsQuestActive(this.LinkedQuestID))
        {
            bShouldBeVisible = false;
        }

        if (bShouldBeVisible && this.button == null)
        {
            // The cross product places the button to the side of the forward axis. With forward
            // (0,0,1) and ButtonOffset (0,1,0), it adds (-1,0,0), plus 0.1 along forward with the
            // default multiplier.
            Vector3 buttonPosition = CachedTransform.position + CachedTransform.forward * ButtonForwardMultiplier + Vector3.Cross(CachedTransform.forward, ButtonOffset);

            this.button = HUD.Instance.Register3DButton(HUD.ThreeDimensionalButtonTypes.DEFAULT, buttonPosition, ButtonHeightOffset);

            this.button.AllowLookAt = AllowLookAt;
            if (!AllowLookAt)
                this.button.CachedTransform.rotation = CachedTransform.rotation;

            this.button.Button.Text = Locale.Instance.Get("UI/Warehouse/Interact");
            this.button.Button.onClickAction = this.on3DButtonClick;
        }
        else if (!bShouldBeVisible && this.button != null)
        {
            this.freeButton();
            // Moving out of range cancels any pending open.
            this.bOpen = false;
        }

        if (bShouldBeVisible && this.button != null)
        {
            if (!AllowLookAt)
                this.button.CachedTransform.rotation = CachedTransform.rotation;

            // Repositioned on every update so the button follows the object if it moves.
            this.button.Initialize(CachedTransform.position + CachedTransform.forward * ButtonForwardMultiplier + Vector3.Cross(CachedTransform.forward, ButtonOffset), ButtonHeightOffset);
        }
    }

    private void freeButton()
    {
        if (this.button != null)
        {
            HUD.Instance.Free3DButton(this.button);
            this.button = null;
        }
    }

    private void on3DButtonClick(UICustomButton button)
    {
        if (this.canBeOpened())
        {
            this.tryToOpen();
        }
        else
        {
            this.bOpen = true;
        }
    }

    private bool canBeOpened()
    {
        // Blocks opening while the player or HUD is missing or uninitialized, the inventory button
        // has no check action, or windows are animating.
        if (FPSPlayer.Instance == null || !FPSPlayer.Instance.IsInitialized || HUD.Instance == null || HUD.Instance.InventoryButton.onCheckAction == null
            || UIWindowsManager.IsAnimating)
            return false;
        if (QTEController.Instance != null || CraftController.Instance != null || PlaceholderPlacementController.Instance != null || !UIWindowsManager.IsStackEmpty)
        {
            return false;
        }

        InventoryWindow inventoryWindow = UIWindowsManager.GetOpenedWindow<InventoryWindow>();
        // An open inventory window also blocks opening.
        return inventoryWindow == null && !UIWindowsManager.IsAnimating;
    }

    private void tryToOpen()
    {
        // Local result. It becomes true only on the key and free routes, because the code route
        // opens later from the window callback.
        bool bOpen = false;

        if (Code > 0)
        {
            List<Item> items = GameClient.player.Inventory.GetItemsByID(this.CodeItemID);

            // The window receives the code, whether the player owns the code item, and the scuffed
            // digit list through static fields set before it is opened.
            CodeLockWindow.DoesPlayerKnowCode = items != null && items.Count > 0;
            CodeLockWindow.Code = Code.ToString();
            CodeLockWindow.DigitsWithScuffMark = DigitsWithScuffMark;

            // Runs only after the player enters the correct code; opening then goes through
            // onOpened like the other routes.
            CodeLockWindow.OnEnteredCorrectCode = () =>
            {
                onOpened();

                if (this.DoorItemID >= 0)
                {
                    Item shopItem = ShopsManager.S.GetAnyShopItem(this.DoorItemID);
                    GameClient.player.tasksManager.OnPlayerUsedItem(shopItem);
                }
            };

            UIWindowsManager.OpenWindow<CodeLockWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
        }
        else if (ActualItemID >= 0)
        {
            Player player = GameClient.player;
            List<Item> items = player.Inventory.GetItemsByID(this.ActualItemID);

            if (items != null && items.Count > 0)
            {
                Item key = items[0];
                // Takes one unit from the first matching stack.
                --key.Amount;

                if (HUD.Instance != null)
                {
                    HUD.Instance.ShowPopupMessage(key.Title + " -1", 1f, UIColors.Instance.ExpiredItemMessageColor, "Items", key.IconName, string.Empty, string.Empty,
                        UIPopupLabel.IconAlignTypes.LEFT, true);
                }

                if (this.IsGlobalTaskDoor)
                {
                    player.tasksManager.OnPlayerOpenedGenericDoor();
                }

                bOpen = true;
            }
        }
        else
        {
            // With no code and no key item, the object opens on any click.
            bOpen = true;
        }

        if (bOpen)
        {
            onOpened();
        }
        else if (showMissingItemMessage)
        {
            // The item title is looked up in the shop list first and in the artifact descriptions
            // second; no message is shown when neither knows the ID.
            Item item = ShopsManager.S.GetAnyShopItem(this.ActualItemID);

            if (item == null)
                item = ArtifactsDescriptions.S.GetItemByID(this.ActualItemID);

            if (item != null)
            {
                UIMessageBoxSettings settings = new UIMessageBoxSettings();

                // Lowercases only the first character so the title reads well inside a sentence;
                // for example, "Rusty Key" becomes "rusty Key". An empty title is kept as is.
                string itemTitle = item.Title.Length > 0 ? item.Title.Substring(0, 1).ToLower() + item.Title.Substring(1, item.Title.Length - 1) : item.Title;

                settings.Mode = OfferPurchase ? UIMessageBox.Modes.YES_NO : UIMessageBox.Modes.OK;

                // The {x} placeholder takes the title, and literal backslash-n pairs in the
                // localized text become line breaks.
                settings.Message = Locale.Instance.Get(OfferPurchase ? "UI/LockedContainer/DoorPurchaseOffer" : "UI/ObjectInteractionIsNotPossible")
                    .Replace("{x}", itemTitle).Replace("\\n", "\n");

                settings.LeftButtonText = Locale.Instance.Get("UI/Global/Ok");

                if (OfferPurchase)
                {
                    settings.RightButtonText = Locale.Instance.Get("UI/Services/Buy");
                    // The Buy button opens the shop on its IAP filter.
                    settings.OnRightButtonClick = () =>
                        {
                            ShopWindow.RequestedFilter = ShopWindow.Filters.IAP;
                            UIWindowsManager.OpenWindow<ShopWindow>(UIWindow.AnimationTypes.TOP);
                        };
                }

                UIMessageBox.Show(settings);
            }
        }
    }

    private void onOpened()
    {
        if (this.DropListID >= 0)
        {
            ItemsStorage items = GameClient.player.GenerateChest(this.DropListID, null);

            UI.StartItemsAggregation();

            FPSPlayer fpsPlayer = FPSPlayer.Instance;
            ItemsStorage playerInventory = GameClient.player.Inventory;

            // The inventory stays locked for the batch of additions and is unlocked after the
            // loop.
            playerInventory.Lock();

            for (int i = 0; i < items.ItemsCount; ++i)
            {
                Item item = items[i];
                // The amount is read before cloning, and the clone is what enters the inventory.
                int amount = item.Amount;

                item = item.Clone();

                ItemsStorage.AdditionStatus status = playerInventory.AddClonedItem(item, amount);

                // Items refused for lack of space are neither counted in the pickup popup nor
                // reported to the player controller.
                if (status != ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE)
                {
                    UI.RegisterAggregatedItem(item.ID, amount);
                    fpsPlayer.OnItemPickup(item, amount, false);
                }
            }

            playerInventory.Unlock();

            UI.FinishItemsAggregationAndShowPopupMessages(UI.AggregationMessages.PICKUP);
        }

        if (this.ObjectToHide != null)
        {
            this.ObjectToHide.SetActive(false);

            // The one-shot destroy happens only when ObjectToHide is set; without it, the trigger
            // stays and can be opened again.
            if (this.IsOneShot)
                Destroy(this.gameObject);
        }
    }

    public void Save(System.IO.BinaryWriter writer)
    {
        writer.Write(version);

        NewStringSaver.Save(base.name, writer);

        Transform trs = this.transform;
        UsefulServer.SerializeVector3(writer, trs.position);
        UsefulServer.SerializeVector3(writer, trs.eulerAngles);

        BoxCollider col = this.gameObject.GetComponent<BoxCollider>();

        UsefulServer.SerializeVector3(writer, col.center);
        UsefulServer.SerializeVector3(writer, col.size);

        // Three flags are packed in the order that Load reads back as bits 0 to 2.
        UsefulServer.SerializeBoolsToByte(writer, new bool[] { col.isTrigger, this.IsOneShot, this.showMissingItemMessage });

        writer.Write(this.DropListID);
        writer.Write(this.ActualItemID);
        writer.Write(this.LinkedQuestID);

        writer.Write(this.Code);
        writer.Write(this.CodeItemID);
        writer.Write(this.DoorItemID);
        writer.Write(this.OfferPurchase);
        // The scuffed digit list is written as a count followed by that many ints.
        writer.Write(this.DigitsWithScuffMark.Count);

        for (int i = 0; i < this.DigitsWithScuffMark.Count; ++i)
            writer.Write(this.DigitsWithScuffMark[i]);
    }

    public static ObjectInteractionTrigger Load(System.IO.BinaryReader reader)
    {
        byte version = reader.ReadByte();

        // Names use NewStringSaver from version 5.
        GameObject go = new GameObject(version >= 5 ? NewStringSaver.Load(reader) : ObsoleteStringSaver.Load(reader));
        Transform trs = go.transform;
        trs.position = UsefulServer.DeSerializeVector3(reader);
        trs.eulerAngles = UsefulServer.DeSerializeVector3(reader);

        BoxCollider col = go.AddComponent<BoxCollider>();
        col.center = UsefulServer.DeSerializeVector3(reader);
        col.size = UsefulServer.DeSerializeVector3(reader);

        bool[] bits = UsefulServer.DeSerializeBoolsToByte(reader);
        col.isTrigger = bits[0];

        // A loaded trigger has no mesh to outline, so its outline is off before it wakes.
        go.SetActive(false);
        ObjectInteractionTrigger interactionTrigger = go.AddComponent<ObjectInteractionTrigger>();
        interactionTrigger.AllowOutline = false;
        interactionTrigger.IsOneShot = bits[1];
        interactionTrigger.showMissingItemMessage = bits[2];

        // Reads follow the write order in Save. Each block is skipped for data older than the
        // version that added it, which leaves the field at its default.
        if (version >= 1)
        {
            interactionTrigger.DropListID = reader.ReadInt32();
        }

        interactionTrigger.ActualItemID = reader.ReadInt32();

        if (version >= 4)
        {
            interactionTrigger.LinkedQuestID = reader.ReadInt32();
        }

        if (version >= 2)
        {
            interactionTrigger.Code = reader.ReadInt32();
            interactionTrigger.CodeItemID = reader.ReadInt32();
            interactionTrigger.DoorItemID = reader.ReadInt32();
        }

        if (version >= 6)
        {
            interactionTrigger.OfferPurchase = reader.ReadBoolean();
        }

        if (version >= 3)
        {
            // Cleared first so the loaded list replaces the default contents rather than adding to
            // them.
            interactionTrigger.DigitsWithScuffMark.Clear();

            int count = reader.ReadInt32();

            for (int i = 0; i < count; ++i)
            {
                int value = reader.ReadInt32();

                interactionTrigger.DigitsWithScuffMark.Add(value);
            }
        }

        trs.parent = G.S.GetObjectParent(go);
        // Reactivating runs Awake and the rest of the component setup now that the saved fields
        // are in place.
        go.SetActive(true);

        return interactionTrigger;
    }
}
