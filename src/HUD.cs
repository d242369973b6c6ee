/*
 * Keeps one scene-wide HUD component that holds inspector-assigned widgets, timing fields,
 * reusable caches and manager references, and exposes properties whose setters push state straight
 * into those widgets. AddToScene creates the component under the first UI camera and stores it in
 * the static Instance, which the static members use to reach the live HUD. The
 * AreTaskDetailsVisible setter relies on doesActiveTaskRequireFocusButton to choose between the
 * focus and refuse buttons for the active task. Assigning NearbyConstructionType refreshes the
 * nearest placeholder, the campfire fuel buttons and the construction shortcuts, then pushes the
 * next recipe check back. The static hooks do nothing until Instance exists, and
 * OnLastPlacedPlaceholderChanged also waits until bFirstUpdate is cleared.
 */
using System.Collections.Generic;
using UnityEngine;
using Debuffs;

public partial class HUD : CachedMonoBehaviour
{
    /// <summary>
    /// Compile-time switches. Because they are const, a change only takes effect after a rebuild,
    /// not through the inspector.
    /// </summary>
    private const bool AllowFishCatchingAreaRepositioning = true;
    private const bool AlignQuestSelectorVariants = true;
    /// <summary>
    /// AI state codes held as named int constants so they can be compared against an integer state
    /// value.
    /// </summary>
    private const int AILookingForPlayerState = 2;
    private const int AIAttackingState = 3;

    /// <summary>
    /// Public fields on a MonoBehaviour are serialized, so these widget, prefab and layout
    /// references are expected to be assigned on the HUD prefab. Several properties below
    /// dereference them without null checks (JumpButton, Crosshair, the TaskDetails widgets, the
    /// FishCatching widgets, MainPanel), so those must be present.
    /// </summary>
    public UILabel AnomalyOutburstLabel;
    public UILabel AnomalyOutburstWarningLabel;
    public UILabel ObserverLabel;
    public UILabel InventoryWeightLabel;
    public UILabel PlayerHealthLabel;
    public UILabel PlayerSatiationLabel;
    public UILabel PlayerMoraleLabel;
    public UILabel PlayerStaminaLabel;
    public UILabel PlayerVirusLabel;
    public UILabel CraftHeaderLabel;
    public UILabel CampfireFuelHeaderLabel;
    public UILabel ConstructionActionsLabel;
    public UILabel ConstructionHeaderLabel;
    public UILabel MessageLabel;
    public UILabel PauseLabel;
    public UILabel PlasmaAmountLabel;
    public UILabel OutburstCountdownLabel;
    public UILabel TargetHealthBarLabel;
    public UILabel InfoMessageLabel;
    public UISprite InfoMessageBackground;
    public UICollisionControl InfoMessageCollisionControl;
    public UILabel InfoMessageQueueLabel;
    public UISprite InfoMessageQueueLabelBackground;
    public UILabel NightMessageLabel;
    public UISprite NightMessageBackground;
    public UIIndicator NightMessageIndicator;
    public UICustomButton NightMessageButton;
    public UICollisionControl NightMessageIndicatorCollision;
    public UICheckButton StoreButton;
    public UICheckButton SettingsButton;
    public UICustomButton DebugConsoleButton;
    public UICustomButton TimeIndicatorButton;
    public UICustomButton CompassButton;
    public UIWeaponButton FireButton;
    public UICustomButton JumpButton;
    public UICustomButton RunButton;
    public UICustomButton PushOffButton;
    public UICustomButton LootPickupButton;
    public UICheckButton GlobalTasksButton;
    public UIQuestButton[] QuestButtons;
    public UIThrowableButton[] ThrowableButtons;
    public UIWeaponButton[] WeaponButtons;
    public UICustomProgressBar SelectedWeaponDurabilityProgressBar;
    public UICustomProgressBar TargetHealthBar;
    public UICheckButton CrouchButton;
    public UICheckButton InventoryButton;
    public UISprite Compass;
    public UISprite Crosshair;
    public UISprite Joystick;
    public UISprite JoystickBackground;
    public UISprite HealthIcon;
    public UISprite SatiationIcon;
    public UISprite MoraleIcon;
    public UISprite StaminaIcon;
    public UISprite VirusIcon;
    public UISprite VirusGradeIcon;
    public UISprite CharacteristicsBackground;
    public UISprite MenuButtonsBackground;
    public UIControlsGroup ArtifactIndicatorsGroup;
    public UIControlsGroup CampfireFuelGroup;
    public UIControlsGroup CraftShortcutsGroup;
    public UIControlsGroup DebuffsGroup;
    public UIControlsGroup SlotsGroup;
    public UIInteracitveArea HealthInteractiveArea;
    public UIInteracitveArea SatiationInteractiveArea;
    public UIInteracitveArea MoraleInteractiveArea;
    public UIInteracitveArea StaminaInteractiveArea;
    public UIInteracitveArea VirusInteractiveArea;
    public UICheckButton ActiveTaskCheckButton;
    public UISprite ActiveTaskProgressBackground;
    public UISprite ActiveTaskCompletionIcon;
    public UILabel ActiveTaskProgressLabel;
    public UILabel ActiveTaskTTLLabel;
    public UISprite TaskDetailsBackground;
    public UILabel TaskDetailsDescriptionLabel;
    public UISprite TaskDetailsGradient;
    public UICustomButton TaskDetailsFocusButton;
    public UICustomButton TaskRefuseButton;
    public UICollisionControl TaskDetailsCollisionControl;
    public UIIndicator QuestIndicator;
    public UIIndicator PlaceholderIndicator;
    public UISprite FishCatchingBackground;
    public UISprite FishCatchingArea;
    public UISprite FishCatchingSlider;
    public UITexture ObserverTexture;
    public UITexture FishCatchingTexture;
    public UITexture BlackoutTexture;
    public UITexture TimeIndicatorBackground;
    public UITexture TimeIndicatorArrow;
    public UITexture LeftDamageMark;
    public UITexture RightDamageMark;
    public UILabel SaveIndicatorLabel;
    public UITexture SaveIndicatorTexture;
    public UITexture SaveIndicatorOverlayTexture;
    public UIPanel MainPanel;
    public UIPanel PainPanel;
    public UIPanel BlackoutPanel;
    public UIPanel ConstructionIndicatorsPanel;
    public UIPanel MobIndicatorsPanel;
    public UIPanel ThreeDimensionalLabelsPanel;
    public UIPanel TopMostThreeDimensionalLabelsPanel;
    public GameObject PopupLabelsParent;
    public Transform RightAnchor;
    public Transform TopLeftAnchor;
    public Transform CharacteristicsTarget;
    public Transform ConstructionMenuTarget;
    public Transform InventoryTarget;
    public Transform MenuTarget;
    public Transform RecipesTarget;
    public Transform WeaponSelectorTarget;
    public AudioSource SpecialSoundsSource;
    public GameObject ArtifactIndicatorPrefab;
    public GameObject CampfireFuelButtonPrefab;
    public GameObject CraftShortcutPrefab;
    public GameObject DebuffButtonPrefab;
    public GameObject ConstructionIndicatorPrefab;
    public GameObject MobIndicatorPrefab;
    public GameObject MobKeywordPrefab;
    public GameObject RangedMobIndicatorPrefab;
    public GameObject PopupLabelPrefab;
    public GameObject SlotButtonPrefab;
    public GameObject ThreeDimensionalButtonPrefab;
    public GameObject ThreeDimensionalCraftButtonPrefab;
    public GameObject ThreeDimensionalPickupButtonPrefab;
    public GameObject ThreeDimensionalTopMostButtonPrefab;
    public GameObject ThreeDimensionalClockPrefab;
    public GameObject ThreeDimensionalLabelPrefab;
    public GameObject ThreeDimensionalProgressPrefab;
    public GameObject TopMostThreeDimensionalLabelPrefab;
    public GameObject MusicPlayerPrefab;
    public GameObject PainPrefab;
    public float InvisibleRangedMobsRadiusDelta;
    public float VisibleRangedMobsRadiusDelta;
    public float ArrowIndicatorsRadius;
    public float ArrowIndicatorsXOffset;
    public float iPhoneCampfireFuelGroupXPosition;
    public float DefaultConstructionIndicatorWidth;
    public float DefaultConstructionIndicatorHeight;
    public int PrimaryMapCharacteristicsBackgroundWidthDelta;
    public float PrimaryMapDebuffsGroupXDelta;
    /// <summary>
    /// Public rectangles that are serialized with the prefab. They can differ per prefab instance
    /// rather than being fixed in code.
    /// </summary>
    public Rect HealthBarArea;
    public Rect JoystickMovementArea;
    public Rect ThrowablesActiveArea;
    public Vector2 ConstructionIndicatorsCenterPoint;
    public Vector2 ConstructionIndicatorsFocalPoint;
    public Vector2 MobIndicatorsCenterPoint;
    public Vector2 MobIndicatorsFocalPoint;

    private float sqrSphereRadius;
    private Rect defaultHealthBarArea;
    private Rect defaultJoystickMovementArea;
    private Rect defaultThrowablesActiveArea;
    private Shader defaultQuestIndicatorTextureShader;
    private PopupMessageAnimationTypes lastPopupMessageAnimationType;
    private PickupObject lastNearestPickupObject;
    /// <summary>
    /// Backing value for CrosshairScaleFactor. When written through that property it stays within
    /// 0..1 because of the clamp there.
    /// </summary>
    private float crosshairScaleFactor;
    private float maxCrosshairDistance;
    private float messageHideTime;
    private float messageShowTime;
    private float fireButtonCooldownTime;
    private float fireButtonCooldownEndTime;
    private float infoMessageClosureTime;
    private float outburstRefreshTime;
    private float plasmaAmountLabelVanishingTime;
    private float playerDeathTime;
    private float mobIndicatorsCircleRadius;
    private float nextArrowIndicatorsUpdateTime;
    private float nextMobIndicatorsUpdateTime;
    private float nextThrowTime;
    private float nextRecipesCheckTime;
    private float taskDetailsClosureTime;
    private float weaponsListHideTime;
    private float weaponsListShowTime;
    private float throwablesListShowTime;
    private float questsListShowTime;
    private float beltItemInfoShowTime;
    private float timeIndicatorShowTime;
    private float healthCharacteristicInfoShowTime;
    private float satiationCharacteristicInfoShowTime;
    private float moraleCharacteristicInfoShowTime;
    private float staminaCharacteristicInfoShowTime;
    private float virusCharacteristicInfoShowTime;
    private float lastPopupMessageTime;
    private float defaultInfoMessageBackgroundHeight;
    private float defaultInfoMessageLabelHeight;
    private float sqrConstructionIndicatorMaxDistance;
    private float sqrConstructionIndicatorMinDistance;
    private float sqrMobIndicatorMaxDistance;
    private float sqrMobIndicatorMinDistance;
    private float saveIndicatorDegrees;
    private float saveIndicatorVanishingTime;
    private float xDefaultNightMessageLabelPosition;
    private float nightMessageTime;
    private float unreadBookNotificationEndTime;
    private float fishingSliderStartTime;
    private float fishingSliderTime;
    private float yDefaultActiveTaskCheckButtonArrowSpritePos;
    private float yDefaultQuestButtonVariantsPos;
    private float NightMessageIndicatorRadius;
    private int defaultFishCatchingAreaHeight;
    private int defaultNightMessageLabelWidth;
    private int previouslySelectedWeaponIndex;
    private int fishingFailedAttempts;
    private int dialogIndex;
    private bool bBlackout;
    private bool bForbidWindowsOpening;
    private bool bWasPressed;
    private bool bWeaponsListIsBeingShown;
    private bool bThrowablesListIsBeingShown;
    private bool bWasThrowablesListShown;
    private bool bQuestsListIsBeingShown;
    private bool bWasQuestsListShown;
    /// <summary>
    /// While bForceNearbyConstructionUpdate is true, the next assignment to NearbyConstructionType
    /// runs its refresh even if the type is unchanged. The setter then clears the flag.
    /// </summary>
    private bool bBlockNearbyConstructionShortcutsUpdate;
    private bool bConstructionCanBeBuilt;
    private bool bForceNearbyConstructionUpdate;
    private bool bFishing;
    private bool bReverseFishingSlider;
    private RecipeData.Types nearbyConstructionType;
    /// <summary>
    /// Refreshed only when NearbyConstructionType is set to CONSTRUCTION. For other types it keeps
    /// the last trigger it held, and it is null until the first such update.
    /// </summary>
    private ConstructionPlaceholderTrigger nearestPlaceholderTrigger;
    private UIBeltButton pressedBeltButton;
    private UIDebuffButton enemyAlertNotificator;
    private UIDebuffButton radiationShelterNotificator;
    private UIThrowableButton hilightedThrowableButton;
    private UIQuestButton hilightedQuestButton;
    private CustomInterpolator inventoryButtonInterpolator;
    private CustomInterpolator recipesButtonInterpolator;
    private CustomInterpolator tasksButtonInterpolator;
    private CustomInterpolator crosshairInterpolator;
    private CustomInterpolator timeIndicatorInterpolator;
    private NightMessageModes oldNightMessageMode;
    private NightMessageStates nightMessageState;
    private CrosshairTypes crosshairType;
    private float fCrosshairStretchAnimation;
    private float crosshairChangeTime;
    private CustomInterpolator blackoutFadeInterpolator;
    private CustomInterpolator crosshairPositionInterpolator;
    private CustomInterpolator damageMarksInterpolator;
    private CustomInterpolator healthIconInterpolator;
    private CustomInterpolator satiationIconInterpolator;
    private CustomInterpolator moraleIconInterpolator;
    private CustomInterpolator virusIconInterpolator;
    private CustomInterpolator healthIconSizeInterpolator;
    private CustomInterpolator moraleIconSizeInterpolator;
    private CustomInterpolator satiationIconSizeInterpolator;
    private CustomInterpolator virusIconSizeInterpolator;
    private System.Collections.IEnumerator blackoutRoutine;
    /// <summary>
    /// Returned by ActiveTask. A null value makes doesActiveTaskRequireFocusButton return false, so
    /// neither the focus nor the refuse button shows.
    /// </summary>
    private QuestTaskData activeTask;
    private ThreeDimensionalButton pickupButton;
    private bool bReverseHealthInterpolatorMode;
    private bool bReverseSatiationInterpolatorMode;
    private bool bReverseMoraleInterpolatorMode;
    private bool bReverseVirusInterpolatorMode;
    private int hitPoints;
    private float delayedCrosshairAnimationTime;
    private float delayedCrosshairAnimationStretchMode;
    /// <summary>
    /// Manager and settings references used by the properties below.
    /// doesActiveTaskRequireFocusButton uses recipesManager, shopManager and artifactsDescriptions,
    /// and the NearbyConstructionType setter uses shopManager, artifactsDescriptions and uiColors.
    /// CrosshairScaleFactor needs settings. All of these must be assigned before those members run.
    /// </summary>
    private AudioManager audioManager;
    private BlueprintsManager bluePrintsManager;
    private Locale locale;
    private Player player;
    private GlobalPlayerData globalPlayerData;
    private GameSettings settings;
    private UIColors uiColors;
    private RecipesManager recipesManager;
    private ShopsManager shopManager;
    private ArtifactsDescriptions artifactsDescriptions;
    public bool CanPickItem;

    private readonly System.Type interactiveObjectType = typeof(IInteractiveObject);
    private readonly int[] PrimaryWeaponSlots = new int[] { 6, 3 };
    /// <summary>
    /// These public fields have field initializers, but Unity overwrites serialized public fields
    /// with the values stored in the scene or prefab. The inspector values win over the numbers
    /// written here.
    /// </summary>
    public Vector2 defaultPopupLabelPos = Vector2.zero;
    public float MinIconsAlpha = 0.6f;
    public float MoveStickRadius = 44f;
    public float MessageTTL = 2f;
    public float NextPopupMessageDelayFactor = 0.55f;
    /// <summary>
    /// Default sizes start at zero until they are filled in. CrosshairScaleFactor multiplies
    /// defaultCrosshairSize, so a scale change made while it is still zero gives the crosshair a 0
    /// by 0 size.
    /// </summary>
    private Vector2 defaultInventoryButtonDynamicTextureSize = Vector2.zero;
    private Vector2 defaultRecipesButtonDynamicTextureSize = Vector2.zero;
    private Vector2 defaultTasksButtonDynamicTextureSize = Vector2.zero;
    private Vector2 defaultTimeIndicatorBackgroundTextureSize = Vector2.zero;
    private Vector2 defaultTimeIndicatorArrowTextureSize = Vector2.zero;
    private Vector2 defaultNightMessageButtonIconSize = Vector2.zero;
    private Vector2 defaultNightMessageButtonIconPos = Vector2.zero;
    private Vector2 defaultHealthIconSize = Vector2.zero;
    private Vector2 defaultMoraleIconSize = Vector2.zero;
    private Vector2 defaultSatiationIconSize = Vector2.zero;
    private Vector2 defaultVirusIconSize = Vector2.zero;
    private Vector2 initialCrosshairPosition = Vector2.zero;
    private Vector2 targetCrosshairPosition = Vector2.zero;
    private Vector2 defaultCrosshairSize = Vector2.zero;
    private Vector2 constructionIndicatorsCircleRadius = Vector2.zero;
    private string encodedInsufficientAmountColor = string.Empty;
    private string encodedAllIngredientsAddedColor = string.Empty;
    private string encodedNPCColor = string.Empty;
    private string encodedPlayerColor = string.Empty;
    /// <summary>
    /// These start at -1 instead of the 0 an int would default to, so their initial state differs
    /// from index or ID 0.
    /// </summary>
    private float timeTillOutburstInSecondsLimit = -1f;
    private int curPlaceholderIconID = -1;
    private int cutQuestIndicatorItemID = -1;
    private int joystickTouchID = -1;
    private int QTERecipeID = -1;
    private int lastShownCampfireNightMessageDay = -1;
    /// <summary>
    /// Starts true. While it stays true, OnLastPlacedPlaceholderChanged ignores placeholder
    /// changes.
    /// </summary>
    private bool bFirstUpdate = true;
    private bool bRecalculatePopupMessagesTimings = true;
    /// <summary>
    /// Every collection is created by its field initializer when the component is constructed, so
    /// none of them is ever null, although each may be empty.
    /// </summary>
    private Dictionary<int, UIDebuffButton> debuffTypesMap = new Dictionary<int, UIDebuffButton>();
    private Dictionary<Item, UIArtifactIndicatorButton> artifactIndicatorsMap = new Dictionary<Item, UIArtifactIndicatorButton>();
    private HashSet<UIArtifactIndicatorButton> tempArtifactIndicatorsSet = new HashSet<UIArtifactIndicatorButton>();
    private HashSet<Transform> rangedMobsMap = new HashSet<Transform>();
    private Dictionary<Transform, System.Action> pushOffCallbacksMap = new Dictionary<Transform, System.Action>();
    private Dictionary<int, int> campfireIngredientsMap = new Dictionary<int, int>();
    private Dictionary<int, int> tempRequirementsMap = new Dictionary<int, int>();
    private BetterList<Item> tempItemsList = new BetterList<Item>();
    private BetterList<ThrowableItem> tempThrowableItemsList = new BetterList<ThrowableItem>();
    private BetterList<QuestTaskData> tempQuestList = new BetterList<QuestTaskData>();
    private BetterList<QuestMessageData> questMessagesList = new BetterList<QuestMessageData>();
    private BetterList<UIArtifactIndicatorButton> artifactIndicators = new BetterList<UIArtifactIndicatorButton>();
    private BetterList<UICraftShortcutButton> craftShortcutButtons = new BetterList<UICraftShortcutButton>();
    private BetterList<UICraftShortcutButton> animatedCraftShortcutButtons = new BetterList<UICraftShortcutButton>();
    private BetterList<UICustomButton> campfireFuelButtons = new BetterList<UICustomButton>();
    private BetterList<UIBeltButton> slotButtons = new BetterList<UIBeltButton>();
    private BetterList<UIDebuffButton> debuffButtonsList = new BetterList<UIDebuffButton>();
    private BetterList<UIDebuffButton> clickerNotificationsList = new BetterList<UIDebuffButton>();
    private BetterList<BaseDebuff> queuedDebuffsList = new BetterList<BaseDebuff>();
    private BetterList<UIPopupLabel> cachedPopupLabelsList = new BetterList<UIPopupLabel>();
    private BetterList<ThreeDimensionalButton> cachedThreeDimensionalButtons = new BetterList<ThreeDimensionalButton>();
    private BetterList<ThreeDimensionalButton> cachedTopMostThreeDimensionalButtons = new BetterList<ThreeDimensionalButton>();
    private BetterList<ThreeDimensionalButton> cachedThreeDimensionalCraftButtons = new BetterList<ThreeDimensionalButton>();
    private BetterList<ThreeDimensionalButton> cachedThreeDimensionalPickupButtons = new BetterList<ThreeDimensionalButton>();
    private BetterList<ThreeDimensionalClock> cachedThreeDimensionalClocks = new BetterList<ThreeDimensionalClock>();
    private BetterList<ThreeDimensionalLabel> cachedThreeDimensionalLabels = new BetterList<ThreeDimensionalLabel>();
    private BetterList<ThreeDimensionalLabel> cachedTopMostThreeDimensionalLabels = new BetterList<ThreeDimensionalLabel>();
    private BetterList<ThreeDimensionalProgress> cachedThreeDimensionalProgresses = new BetterList<ThreeDimensionalProgress>();
    private BetterList<Delayed3DLabel> delayed3DLabelsList = new BetterList<Delayed3DLabel>();
    private BetterList<UIPain> painCache = new BetterList<UIPain>();
    private BetterList<ConstructionData> constructionsList = new BetterList<ConstructionData>();
    private BetterList<UISprite> constructionIndicatorsList = new BetterList<UISprite>();
    private BetterList<UISprite> mobIndicatorsList = new BetterList<UISprite>();
    private BetterList<RangedMobData> rangedMobIndicatorsList = new BetterList<RangedMobData>();
    private BetterList<UISprite> cachedRangedMobIndicatorsList = new BetterList<UISprite>();
    private BetterList<MessageData> messagesList = new BetterList<MessageData>();
    private BetterList<NearbyMobData> nearbyMobsList = new BetterList<NearbyMobData>();
    private BetterList<PopupMessageData> popupMessagesList = new BetterList<PopupMessageData>();
    private BetterList<DelayedPopupMessageData> delayedPopupMessages = new BetterList<DelayedPopupMessageData>();
    /// <summary>
    /// offsetsList and emptyOffsetsList are the two lists AreTaskDetailsVisible chooses between.
    /// The empty one is passed when the details are hidden, so keyword collisions are synchronized
    /// against no offsets.
    /// </summary>
    private BetterList<BaseTaskData.OffsetData> offsetsList = new BetterList<BaseTaskData.OffsetData>();
    private BetterList<BaseTaskData.OffsetData> emptyOffsetsList = new BetterList<BaseTaskData.OffsetData>();
    /// <summary>
    /// Passed by ref to UI.SynchronizeKeywordCollisions every time task details are shown or
    /// hidden, so that call may rebuild or replace this list.
    /// </summary>
    private BetterList<MobInfoControl> keywordControlsList = new BetterList<MobInfoControl>();
    private BetterList<QuestTaskData> completedQuestTasksWhichNeedReporting = new BetterList<QuestTaskData>();
    private BetterList<QuestTaskData> questTasksWhichNeedDeliveryStartReporting = new BetterList<QuestTaskData>();
    private BetterList<QuestTaskData> optionalQuestsWhichNeedCompletion = new BetterList<QuestTaskData>();
    private BetterList<UITargetData> targetsList = new BetterList<UITargetData>();
    private BetterList<RecipeData> recipesList = new BetterList<RecipeData>();
    private BetterList<NightMessageObject> nightObjectMessagesQueue = new BetterList<NightMessageObject>();
    private Dictionary<int, WeaponItem> tempWeaponsMap = new Dictionary<int, WeaponItem>();
    private BetterList<WeaponItem> tempWeaponsList = new BetterList<WeaponItem>();
    private BetterList<NearestConstructionData> nearestConstructionsList = new BetterList<NearestConstructionData>();
    private BetterList<QuestTaskData> nonShownQuestTasksList = new BetterList<QuestTaskData>();
    /// <summary>
    /// Holds IEnumerator routines in first-in, first-out order.
    /// </summary>
    private Queue<System.Collections.IEnumerator> nonStartedCoroutines = new Queue<System.Collections.IEnumerator>();

    public static bool ForcebShowUnlockedRecipes = false;
    /// <summary>
    /// Stored statically so the flag can be set while no HUD exists. In that case the setter
    /// records the value but has no JumpButton to update.
    /// </summary>
    private static bool bAllowPlayerJump = false;
    /// <summary>
    /// Campfire fuel item types listed in a fixed order, with firewood ahead of weapons.
    /// </summary>
    private static readonly Item.Types[] CampfireFuelTypesOrder = new Item.Types[] { Item.Types.FIREWOOD, Item.Types.WEAPON };

    /// <summary>
    /// Sorts throwables by ascending Priority, so a Priority of 1 comes before 3. Equal priorities
    /// return 0, which leaves their relative order to the sort routine.
    /// </summary>
    private static int ThrowableItemsComparator(ThrowableItem throwable, ThrowableItem anotherThrowableItem)
    {
        if (throwable.Priority < anotherThrowableItem.Priority)
        {
            return -1;
        }
        if (throwable.Priority > anotherThrowableItem.Priority)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Sorts weapons by descending ID. For IDs 5 and 9, comparing 5 with 9 returns 1, so 9 is
    /// placed first.
    /// </summary>
    private static int WeaponItemsComparator(WeaponItem weapon, WeaponItem anotherWeapon)
    {
        if (weapon.ID < anotherWeapon.ID)
        {
            return 1;
        }
        if (weapon.ID > anotherWeapon.ID)
        {
            return -1;
        }
        return 0;
    }

    /// <summary>
    /// Orders constructions nearest first by SquareDistance. Squared distances are non-negative, so
    /// they sort in the same order as the real distances without a square root.
    /// </summary>
    private static int NearestConstructionsComparator(NearestConstructionData data, NearestConstructionData anotherData)
    {
        if (data.SquareDistance < anotherData.SquareDistance)
        {
            return -1;
        }
        if (data.SquareDistance > anotherData.SquareDistance)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// Builds the HUD object from the "UI/Global/HUD" path under the first registered UICamera's
    /// game object and stores it as Instance. UICamera.list must hold at least one camera, and a
    /// second call overwrites Instance with the new object.
    /// </summary>
    public static void AddToScene()
    {
        Instance = UI.AddUIObject<HUD>(UICamera.list[0].CachedGameObject, "UI/Global/HUD");
    }

    /// <summary>
    /// Moves the scheduled arrow-indicator update time to now and then refreshes the arrows at
    /// once. It is skipped when no HUD exists or before the first update has cleared bFirstUpdate.
    /// </summary>
    public static void OnLastPlacedPlaceholderChanged()
    {
        if ((Instance != null) && !Instance.bFirstUpdate)
        {
            Instance.nextArrowIndicatorsUpdateTime = Time.time;
            Instance.updateArrowIndicators();
        }
    }

    /// <summary>
    /// Only HUD code can assign this because of the private setter, and AddToScene is where it is
    /// set. Every static member checks it for null before touching widgets.
    /// </summary>
    public static HUD Instance
    {
        get;
        private set;
    }

    /// <summary>
    /// Setting the value also shows or hides JumpButton on the live HUD. With no HUD present, only
    /// the static flag changes.
    /// </summary>
    public static bool AllowPlayerJump
    {
        get
        {
            return bAllowPlayerJump;
        }
        set
        {
            bAllowPlayerJump = value;
            if (Instance != null)
            {
                Instance.JumpButton.Visible = bAllowPlayerJump;
            }
        }
    }

    /// <summary>
    /// The value is clamped to 0..1 and mapped linearly onto a size multiplier between 1 and
    /// settings.HUDMaxCrosshairScaleFactor. For example, a maximum of 1.5 and a value of 0.5 give
    /// scale 1 + 0.5 × 0.5 = 1.25, so a 40 by 40 default becomes 50 by 50. An input of 1.7 acts
    /// like 1. The sizes are rounded to whole pixels.
    /// </summary>
    private float CrosshairScaleFactor
    {
        get
        {
            return crosshairScaleFactor;
        }
        set
        {
            if (crosshairScaleFactor != value)
            {
                crosshairScaleFactor = Mathf.Clamp01(value);
                float scale = 1f + crosshairScaleFactor * (settings.HUDMaxCrosshairScaleFactor - 1f);
                Crosshair.width = Mathf.RoundToInt(defaultCrosshairSize.x * scale);
                Crosshair.height = Mathf.RoundToInt(defaultCrosshairSize.y * scale);
            }
        }
    }

    /// <summary>
    /// Only a real change of type records it and sets crosshairChangeTime to now plus
    /// settings.HUDCrosshairSwitchDuration. Assigning the current type again does not restart that
    /// switch window.
    /// </summary>
    public CrosshairTypes CrosshairType
    {
        get
        {
            return crosshairType;
        }
        set
        {
            if (crosshairType != value)
            {
                crosshairType = value;
                crosshairChangeTime = Time.time + settings.HUDCrosshairSwitchDuration;
            }
        }
    }

    /// <summary>
    /// Write-only switch for the whole HUD game object. Deactivating a game object in Unity also
    /// stops coroutines running on its MonoBehaviours and pauses their Update calls.
    /// </summary>
    public bool Visible
    {
        set
        {
            CachedGameObject.SetActive(value);
        }
    }

    public QuestTaskData ActiveTask
    {
        get
        {
            return activeTask;
        }
    }

    /// <summary>
    /// Readable by anyone, but only HUD code can assign it.
    /// </summary>
    public UITargetData CurrentTarget
    {
        get;
        private set;
    }

    public AudioManager AudioManager
    {
        get
        {
            return audioManager;
        }
    }

    public bool CanCurrentConstructionBeBuilt
    {
        get
        {
            return bConstructionCanBeBuilt;
        }
    }

    /// <summary>
    /// The getter reports only the background's visibility. In the setter, the focus button shows
    /// only when the details are shown, the task needs focus and the refuse button is not shown.
    /// Any active task that is not a primary quest sets the refuse flag, so the two buttons never
    /// appear together. When hiding, the &amp;&amp; short-circuit skips the helper call, so the
    /// refuse flag stays false as well. For keyword depth, a panel depth of 2 and a label depth of
    /// 5 give 2 × 1000 + 5 + 1 = 2006, one step above the label.
    /// </summary>
    private bool AreTaskDetailsVisible
    {
        get
        {
            return TaskDetailsBackground.Visible;
        }
        set
        {
            TaskDetailsBackground.Visible = value;
            TaskDetailsDescriptionLabel.Visible = value;
            TaskDetailsGradient.Visible = value;
            bool bShowTaskRefuseButton = false;
            TaskDetailsFocusButton.Visible = value && doesActiveTaskRequireFocusButton(out bShowTaskRefuseButton) && !bShowTaskRefuseButton;
            TaskRefuseButton.Visible = value && bShowTaskRefuseButton;
            TaskDetailsCollisionControl.Visible = value;
            int keywordsDepth = MainPanel.depth * 1000 + TaskDetailsDescriptionLabel.depth + 1;
            BetterList<BaseTaskData.OffsetData> offsets = value ? offsetsList : emptyOffsetsList;
            UI.SynchronizeKeywordCollisions(TaskDetailsDescriptionLabel.cachedTransform.parent.gameObject, MobKeywordPrefab, keywordsDepth, ref offsets, ref keywordControlsList);
        }
    }

    /// <summary>
    /// Write-only. It sets the fishing flag and shows or hides all four fishing widgets together,
    /// so they cannot get out of step through this property.
    /// </summary>
    public bool IsFishing
    {
        set
        {
            bFishing = value;
            FishCatchingBackground.Visible = bFishing;
            FishCatchingArea.Visible = bFishing;
            FishCatchingSlider.Visible = bFishing;
            FishCatchingTexture.Visible = bFishing;
        }
    }

    /// <summary>
    /// The checks run in order and the first match decides the result. The refuse flag depends only
    /// on whether the task is a primary quest and is set before the other checks. A waypoint
    /// returns true even for tasks whose indication is forbidden. A completed but undelivered task
    /// with a completion zone returns whether that zone exists and skips the type checks.
    /// Collection, blow, use, sleep and learn-recipe tasks return true when a recipe for the target
    /// exists.
    /// </summary>
    private bool doesActiveTaskRequireFocusButton(out bool bShowTaskRefuseButton)
    {
        bShowTaskRefuseButton = false;
        if (activeTask == null)
        {
            return false;
        }
        bShowTaskRefuseButton = !activeTask.IsPrimaryQuest;
        if (MapIconObject.DoesQuestHaveAWaypoint(activeTask.ID))
        {
            return true;
        }
        if (activeTask.IsIndicationForbidden)
        {
            return false;
        }
        if ((activeTask.CompletionZoneID >= 0) && (activeTask.State == BaseTaskData.States.COMPLETED) && !activeTask.IsDelivered)
        {
            return QuestZoneTrigger.GetZone(activeTask.CompletionZoneID) != null;
        }
        if (activeTask.Type == TaskTypes.REACH_ZONE)
        {
            QuestZoneTrigger zone = QuestZoneTrigger.GetZone(activeTask.TargetID);
            if (activeTask.IsIndicationForbidden || (zone == null))
            {
                return false;
            }
            return true;
        }
        if ((activeTask.Type == TaskTypes.BLOW_ITEM) || (activeTask.Type == TaskTypes.COLLECTION) || (activeTask.Type == TaskTypes.LEARN_RECIPE) || (activeTask.Type == TaskTypes.SLEEP) || (activeTask.Type == TaskTypes.USE_ITEM))
        {
            RecipeData recipe = recipesManager.FindRecipe(activeTask.TargetID, (HashSet<RecipeData.Types>)null);
            if (recipe != null)
            {
                return true;
            }
            // Collection tasks without a recipe only need at least one markered item to exist
            // anywhere.
            if (activeTask.Type == TaskTypes.COLLECTION)
            {
                return SpawnRandomizerServer.MarkeredItems.size > 0;
            }
            if ((activeTask.Type == TaskTypes.BLOW_ITEM) || (activeTask.Type == TaskTypes.USE_ITEM) || (activeTask.Type == TaskTypes.SLEEP))
            {
                // The target item is looked up in the shops first and then in the artifact
                // descriptions. Either lookup may return null, and the type checks below handle a
                // null item by skipping to the placeholder scan.
                int targetItemID = activeTask.TargetID;
                Item item = shopManager.GetAnyShopItem(targetItemID);
                if (item == null)
                {
                    item = artifactsDescriptions.GetItemByID(targetItemID);
                }
                // A sleep target that is a sanctuary needs a sanctuary built from that item. If
                // none matches, the code still falls through to the placeholder scan below.
                if ((activeTask.Type == TaskTypes.SLEEP) && (item != null) && (item.Type == Item.Types.SANCTUARY))
                {
                    foreach (Sanctuary sanctuary in Sanctuary.AllSanctuaries)
                    {
                        if (sanctuary.ItemID == targetItemID)
                        {
                            return true;
                        }
                    }
                }
                else if ((item != null) && (item.Type == Item.Types.SIMPLE_CONSTRUCTION))
                {
                    foreach (SimpleConstruction construction in SimpleConstruction.AllSimpleConstructions)
                    {
                        // Only simple constructions that need activation time and are not yet
                        // activated count, so finished ones do not keep the focus button alive.
                        if ((construction.ActivationTime > 0f) && !construction.IsActivated && (construction.ItemID == targetItemID))
                        {
                            return true;
                        }
                    }
                }
                // Any placeholder whose recipe produces the target item is enough. The indexer
                // result is dereferenced directly, so every placeholder's RecipeID must resolve to
                // a recipe.
                for (int i = 0; i < ConstructionPlaceholderTrigger.AllPlaceholders.Count; i++)
                {
                    ConstructionPlaceholder placeholder = ConstructionPlaceholderTrigger.AllPlaceholders[i].Placeholder;
                    recipe = recipesManager[placeholder.RecipeID];
                    if (recipe.ResultingItemID == targetItemID)
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// The setter works only on a real change or when bForceNearbyConstructionUpdate is set. The
    /// shortcuts get the new type when one is nearby, or otherwise the type being left. For
    /// example, going from CONSTRUCTION to DEFAULT calls
    /// updateNearbyConstructionShortcuts(CONSTRUCTION, false). After that the force flag is cleared
    /// and the next recipe check is delayed by 0.3 seconds.
    /// </summary>
    private RecipeData.Types NearbyConstructionType
    {
        get
        {
            return nearbyConstructionType;
        }
        set
        {
            if ((nearbyConstructionType != value) || bForceNearbyConstructionUpdate)
            {
                RecipeData.Types previousConstructionType = nearbyConstructionType;
                nearbyConstructionType = value;
                if (nearbyConstructionType == RecipeData.Types.CONSTRUCTION)
                {
                    ConstructionPlaceholderTrigger previousPlaceholderTrigger = nearestPlaceholderTrigger;
                    nearestPlaceholderTrigger = ConstructionPlaceholderTrigger.NearestPlaceholder;
                    // The placeholder popup shows only on a forced update that replaces an
                    // existing trigger, not for the first one found. The resulting item is found
                    // in the shops or else in the artifact descriptions, and its Title is read
                    // without a null check, so one of the two lookups must succeed.
                    if (bForceNearbyConstructionUpdate && (previousPlaceholderTrigger != null))
                    {
                        Item resultingItem = shopManager.GetAnyShopItem(nearestPlaceholderTrigger.Placeholder.Recipe.ResultingItemID);
                        if (resultingItem == null)
                        {
                            resultingItem = artifactsDescriptions.GetItemByID(nearestPlaceholderTrigger.Placeholder.Recipe.ResultingItemID);
                        }
                        ShowPopupMessage(PopupMessageAnimationTypes.FROM_CENTER_TO_PLACEHOLDER_MENU, resultingItem.Title, 1f, uiColors.PlaceholderPopupMessageColor, string.Empty, string.Empty, string.Empty, string.Empty, UIPopupLabel.IconAlignTypes.LEFT, true);
                    }
                }
                updateCampfireFuelButtons();
                bool bHasNearbyConstruction = nearbyConstructionType != RecipeData.Types.DEFAULT;
                updateNearbyConstructionShortcuts(bHasNearbyConstruction ? nearbyConstructionType : previousConstructionType, bHasNearbyConstruction);
                bForceNearbyConstructionUpdate = false;
                nextRecipesCheckTime = Time.time + 0.3f;
            }
        }
    }

    /// <summary>
    /// Public read-write auto-property with no side effects. Assigning it updates no widget, unlike
    /// most setters here.
    /// </summary>
    public MapLoader CurrentZoneExitTrigger
    {
        get;
        set;
    }
}
