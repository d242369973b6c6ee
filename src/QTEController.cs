/*
 * Runs a timed quick-time event over a full-screen shadow: the player must reach a goal number of
 * successful actions (button presses or directional swipes, depending on the mode) before hitting
 * a failure limit, or else cancel. AddToScene stores the mode in a static field, which Awake reads
 * to pick goals and timings from GameSettings; when LinkedRecipe is set, the goal is rescaled to
 * fit the recipe's craft time. LateUpdate drives a state machine through setState and
 * onStateFinish, while button clicks and global UI events feed onSuccessfulAction and
 * onFailedAction. Results go out through static callbacks, and OnDestroy clears all of them along
 * with LinkedRecipe and Instance.
 */
using UnityEngine;

public class QTEController : CachedMonoBehaviour
{
	//---------------------------------------
	// Editor Exposed Fields
	//---------------------------------------
	public UILabel          Label;
    public UILabel          CraftedItemLabel;
	public UILabel          ProgressLabel;
    public UICustomButton   ActionButton;
    public UICustomButton   QTECancelButton;
    public UICustomProgressBar ProgressBar;
    public UISprite         Shadow;
    public UILabel          ProgressBarLabel;
    public Rect             ButtonMashingArea;

    private BoxCollider2D BoxCollision; //the box collision that fills the whole screen
    /// <summary>
    /// The cycle is INITIAL_DELAY, then ACTIVE_PHASE and DELAY in turn. A counted action passes
    /// through ANIMATIONS_SYNCH for one frame on its way to DELAY, and THE_END destroys the
    /// controller.
    /// </summary>
    private enum QTEStates
    {
        INITIAL_DELAY,
        ACTIVE_PHASE,
        DELAY,
        ANIMATIONS_SYNCH,
        THE_END
    }
    private QTEStates state;

    private enum QTESwipesDirections
    {
        LEFT,
        RIGHT,
        TOP,
        BOTTOM
    }
    private QTESwipesDirections swipeDirection;

    private float cumulativeDragDelta;
    private float nextQTEStateChangeTime;
    private float QTEActivePhaseDuration;
    private float QTEDelayDuration;
    private int actionsCountGoal;
    private int failedActionsLimit;
    private int failedActionsCount;
    private int successfulActionsCount;
    /// <summary>
    /// True once the current active phase has produced a result. It blocks further results and is
    /// cleared only when a DELAY phase ends, so each active phase counts at most one success or
    /// failure.
    /// </summary>
    private bool bActionProcessed;

    /// <summary>
    /// Static callbacks that OnDestroy sets to null, so subscribers must attach again for every new
    /// QTE.
    /// </summary>
    public static System.Action OnSuccessfullAction;
    public static System.Action OnFailedAction;

    public static System.Action<QTEResult> OnQTEEnd;
    public enum QTEResult
    {
        SUCCESS,
        FAILURE,
        CANCELLED
    }

    private static QTEModes Mode;

    /// <summary>
    /// Must be assigned before AddToScene, since Awake reads it; OnDestroy clears it.
    /// </summary>
    public static RecipeData LinkedRecipe = null;


    //---------------------------------------
    // Properties
    //---------------------------------------
    public static QTEController Instance { get; private set; }
    /// <summary>
    /// Called from onStateFinish. For ADVANCED_BUTTON_MASHING, showing the controls also moves the
    /// button to a random spot; for SWIPE_GESTURES it picks a random direction and sets its label;
    /// BUTTON_MASHING only toggles the button.
    /// </summary>
    private bool AreQTEControlsVisible
    {
        set
        {
            switch(Mode)
            {
                case QTEModes.ADVANCED_BUTTON_MASHING:
                    ActionButton.Visible = value;
                    if(ActionButton.Visible)
                    {
                        //reposition
                        float minX = ButtonMashingArea.x + ActionButton.BoxCollision.size.x * 0.5f;
                        float maxX = ButtonMashingArea.x + ButtonMashingArea.width - ActionButton.BoxCollision.size.x * 0.5f;

                        float minY = ButtonMashingArea.y + ActionButton.BoxCollision.size.y * 0.5f;
                        float maxY = ButtonMashingArea.y + ButtonMashingArea.height - ActionButton.BoxCollision.size.y * 0.5f;

                        float x = Random.Range(minX, maxX);
                        float y = Random.Range(minY, maxY);

                        UI.RepositionXY(ActionButton, x, y, true);
                    }
                break;

                case QTEModes.BUTTON_MASHING:
                    ActionButton.Visible = value;
                break;

                case QTEModes.SWIPE_GESTURES:
                    Label.Visible = value;

                    //decide the right direction
                    if(value)
                    {
                        // Random.Range with int arguments excludes the upper bound 4, so each of
                        // the four directions is possible.
                        swipeDirection = (QTESwipesDirections) Random.Range(0, 4);

                        string directionString = swipeDirection.ToString().ToLower();
                        // Capitalises only the first letter, so LEFT becomes Left and the key
                        // becomes UI/QTEMessages/LeftSwipe.
                        directionString = directionString[0].ToString().ToUpper() + directionString.Substring(1, directionString.Length - 1);
                        Label.text = Locale.Instance.Get("UI/QTEMessages/" + directionString + "Swipe");
                    }
                break;
            }
        }
    }


    //---------------------------------------
    // Static functions
    //---------------------------------------
    public static void AddToScene()
    {
        // Integer Random.Range(0, 100) gives 0 to 99, half of them even, so the two modes are
        // equally likely; this overload never picks BUTTON_MASHING.
        QTEModes mode = UnityEngine.Random.Range(0, 100) % 2 == 0 ? QTEModes.ADVANCED_BUTTON_MASHING : QTEModes.SWIPE_GESTURES;
        AddToScene(mode);
    }

    public static void AddToScene(QTEModes mode)
    {
        // Stored before the object is created so that Awake sees the chosen mode.
        Mode = mode;
        QTEController.Instance = UI.AddUIObject<QTEController>(UICamera.list[0].CachedGameObject, "UI/Global/QTEController");
    }
    

	//---------------------------------------
	// Script functions
	//---------------------------------------
    //this is where we configure the box collision in order to encompass the whole screen 
    private void Awake()
    {
        //we don't need a huge shadow, we just need it to fill the screen;
        //we can stretch the sprite from script, but we must resize the collider
        Shadow.width = UIRoot.Root.activeWidth;
        Shadow.height = UIRoot.Root.activeHeight;

        BoxCollision = GetComponent<BoxCollider2D>();
        UI.ResizeBoxCollider(BoxCollision, Shadow.width, Shadow.height);
        
        //setup UI immediately:
        Label.Visible = false;
        ActionButton.Visible = false;

        Label.text = string.Empty;
        ActionButton.onClickAction = onActionButtonClick;

        if (LinkedRecipe != null)
        {
            var resultingItem = ShopsManager.S.GetAnyShopItem(LinkedRecipe.ResultingItemID);
            CraftedItemLabel.text = string.Format(Locale.Instance.Get("UI/Craft/CraftedItem"), resultingItem.Title);
        }
        else
        {
            CraftedItemLabel.text = string.Empty;
        }

        ProgressLabel.text = string.Empty;

        QTECancelButton.Text = Locale.Instance.Get("UI/QTE/CancelCraft");
        QTECancelButton.onClickAction = onQTECancelButtonClick;        

        ProgressBar.SetProgress(0, 0, 1, false);

        float initialDelay = 0;
        switch(Mode)
        {
            case QTEModes.ADVANCED_BUTTON_MASHING:
                actionsCountGoal = GameSettings.S.QTEAdvancedButtonMashingGoal;
                failedActionsLimit = GameSettings.S.QTEAdvancedButtonMashingFailuresLimit;
                initialDelay = GameSettings.S.QTEAdvancedButtonMashingInitialDelay;
                QTEActivePhaseDuration = GameSettings.S.QTEAdvancedButtonMashingButtonVisibilityTime;
                QTEDelayDuration = GameSettings.S.QTEAdvancedButtonMashingDelay;
            break;

            case QTEModes.BUTTON_MASHING:
                actionsCountGoal = GameSettings.S.QTEButtonMashingGoal;
                failedActionsLimit = GameSettings.S.QTEButtonMashingFailuresLimit;
                initialDelay = GameSettings.S.QTEButtonMashingInitialDelay;
                QTEActivePhaseDuration = GameSettings.S.QTEButtonMashingButtonVisibilityTime;
                QTEDelayDuration = GameSettings.S.QTEButtonMashingDelay;
            break;

            case QTEModes.SWIPE_GESTURES:
                actionsCountGoal = GameSettings.S.QTESwipeGesturesGoal;
                failedActionsLimit = GameSettings.S.QTESwipeGesturesFailuresLimit;
                initialDelay = GameSettings.S.QTESwipeGesturesInitialDelay;
                QTEActivePhaseDuration = GameSettings.S.QTESwipeGesturesSwipeTimeLimit;
                QTEDelayDuration = GameSettings.S.QTESwipeGesturesDelay;
            break;
        }
        // state still holds its default, INITIAL_DELAY, so LateUpdate leaves it once this initial
        // delay has passed.
        nextQTEStateChangeTime = Time.time + initialDelay;

        //adjust the amount of QTEs so the crafting remains the same:
        if (LinkedRecipe != null)
        {
            // The ratio comes from the settings values before the goal is replaced, so the
            // rescaled failure limit keeps the same proportion.
            float failurePercentage = (float)failedActionsLimit / (float)actionsCountGoal;

            //the initial delay is not part of the crafting time
            float craftTime = LinkedRecipe.ActualCraftTime - initialDelay;

            // Each action slot is one active phase plus one delay, and the 0.5 halves the number
            // of slots that fit. Example: a craft time of 62 with an initial delay of 2 leaves 60;
            // active 2 plus delay 1 gives 20 slots, so the goal is 10. A configured 3 failures
            // against a goal of 10 (0.3) then gives a limit of 3. Both values are kept at least 1.
            int newQteCount = Mathf.RoundToInt(craftTime / (QTEActivePhaseDuration + QTEDelayDuration) * 0.5f);
            actionsCountGoal = System.Math.Max(1, newQteCount);

            failedActionsLimit = System.Math.Max(1, Mathf.RoundToInt(actionsCountGoal * failurePercentage));
        }

        // Both registrations are undone in OnDestroy.
        UICamera.RegisterGlobalEventCallback(onGlobalEvent);
		UICamera.onScreenResize += onScreenResize;
    }
    
    private void OnDestroy()
    {
        UICamera.RemoveGlobalEventCallback(onGlobalEvent);
		UICamera.onScreenResize -= onScreenResize;

        OnSuccessfullAction = null;
        OnFailedAction = null;
        OnQTEEnd = null;

        LinkedRecipe = null;

        Instance = null;
    }

    private void LateUpdate()
    {
        if(LinkedRecipe != null)
        {
            //refresh progress bar
            float timeLeft = GameClient.player.GetCraftTime(LinkedRecipe);
            // Progress is one minus the ratio of GetCraftTime's value to the full craft time,
            // clamped to 0–1; for example, 15 of 60 gives 0.75 and the label 75%.
            float progress = Mathf.Clamp01(1 - (timeLeft / LinkedRecipe.ActualCraftTime));
            ProgressBar.SetProgress(progress, 0, 1, false);
            ProgressBarLabel.text = Mathf.RoundToInt(progress * 100) + "%";
        }

        //update labels
        ProgressLabel.text = Locale.Instance.Get("UI/QTE/Disclaimer") + " " + successfulActionsCount + " / " + actionsCountGoal +
                            " ("+ Locale.Instance.Get("UI/QTE/Failures") + " " + failedActionsCount + " / " + failedActionsLimit + ")";

        //the state machine
        if(state != QTEStates.THE_END && Time.time >= nextQTEStateChangeTime)
        {
            // Advances only once the current phase's time is up. THE_END is excluded because the
            // object is already being destroyed.
            switch(state)
            {
                case QTEStates.ACTIVE_PHASE:
                    // An active phase that ends with no result counts as a miss in the button
                    // modes, and also in swipe mode while the drag is still short. onFailedAction
                    // sets the next state itself, hence the early return.
                    if(!bActionProcessed)
                    {
                        if(Mode == QTEModes.BUTTON_MASHING || 
                          Mode == QTEModes.ADVANCED_BUTTON_MASHING ||
                            (Mode == QTEModes.SWIPE_GESTURES && cumulativeDragDelta < GameSettings.S.QTESwipeGesturesSwipeLength))
                        {
                            onFailedAction();
                            return;
                        }
                    }                   

                    setState(QTEStates.DELAY);
                break;

                // ANIMATIONS_SYNCH is given a change time of now, so it becomes DELAY on the next
                // LateUpdate.
                case QTEStates.ANIMATIONS_SYNCH:
                    setState(QTEStates.DELAY);
                break;

                case QTEStates.DELAY:
                    setState(QTEStates.ACTIVE_PHASE);
                break;

                case QTEStates.INITIAL_DELAY:
                    setState(QTEStates.ACTIVE_PHASE);
                break;
            }
        }
    }

    private void setState(QTEStates newState)
    {
        // state is updated before onStateFinish so that method can compare the phase that ended
        // with the one now current.
        QTEStates previousState = state;
        state = newState;
        onStateFinish(previousState);
    }

    private void onStateFinish(QTEStates finishedState)
    {
        // Controls appear only when a waiting phase (INITIAL_DELAY or DELAY) gives way to a phase
        // other than THE_END; leaving ACTIVE_PHASE or ANIMATIONS_SYNCH hides them.
        AreQTEControlsVisible = state != QTEStates.THE_END && (finishedState == QTEStates.INITIAL_DELAY || finishedState == QTEStates.DELAY);

        switch(state)
        {
            case QTEStates.ACTIVE_PHASE:
                nextQTEStateChangeTime = Time.time + QTEActivePhaseDuration;
            break;

            case QTEStates.ANIMATIONS_SYNCH:
                nextQTEStateChangeTime = Time.time;
            break;

            case QTEStates.DELAY:
                nextQTEStateChangeTime = Time.time + QTEDelayDuration;
            break;

            case QTEStates.THE_END:
                Destroy(CachedGameObject);
            break;
        }

        //general stuff
        cumulativeDragDelta = 0;

        // Clearing the flag only when DELAY ends is what re-arms result counting for the next
        // active phase.
        if(finishedState == QTEStates.DELAY)
        {
            bActionProcessed = false;
        }
    }

    /// <summary>
    /// Reaching the limit reports FAILURE and ends the QTE; otherwise OnFailedAction fires and the
    /// flow passes through ANIMATIONS_SYNCH to DELAY. The flag is set after setState, so it stays
    /// true for the rest of this phase.
    /// </summary>
    private void onFailedAction()
    {
        if(bActionProcessed) return;

        failedActionsCount++;
        if(failedActionsCount >= failedActionsLimit)
        {
            if(OnQTEEnd != null) OnQTEEnd(QTEResult.FAILURE);
            setState(QTEStates.THE_END);
        }
        else
        {
            if(OnFailedAction != null) OnFailedAction();
            setState(QTEStates.ANIMATIONS_SYNCH);
        }

        bActionProcessed = true;
    }

    /// <summary>
    /// Mirrors onFailedAction, using the success count and the goal; with a goal of 10, the tenth
    /// success reports SUCCESS and ends the QTE.
    /// </summary>
    private void onSuccessfulAction()
    {
        if(bActionProcessed) return;

        successfulActionsCount++;
        if(successfulActionsCount >= actionsCountGoal)
        {
            if(OnQTEEnd != null) OnQTEEnd(QTEResult.SUCCESS);
            setState(QTEStates.THE_END);
        }
        else
        {
            if(OnSuccessfullAction != null) OnSuccessfullAction();
            setState(QTEStates.ANIMATIONS_SYNCH);
        }

        bActionProcessed = true;
    }


    //---------------------------------------
    // Events
    //---------------------------------------
    private void onActionButtonClick(UICustomButton button)
    {
        onSuccessfulAction();
    }

    private void onQTECancelButtonClick(UICustomButton button)
    {
        // Cancel reports CANCELLED and destroys the object at once, without passing through
        // THE_END.
        if(OnQTEEnd != null) OnQTEEnd(QTEResult.CANCELLED);
        Destroy(CachedGameObject);
    }

    void onDrag(Vector2 delta)
    {
        float deltaValue = 0;
        // Projects the drag onto the required direction in logical units, so movement the other
        // way subtracts; for RIGHT, a delta.x of -20 lowers the running total.
        switch(swipeDirection)
        {
            case QTESwipesDirections.LEFT:   deltaValue = -delta.x / UIRoot.LogicalMultiplier; break;
            case QTESwipesDirections.RIGHT:  deltaValue =  delta.x / UIRoot.LogicalMultiplier; break;
            case QTESwipesDirections.TOP:    deltaValue =  delta.y / UIRoot.LogicalMultiplier; break;
            case QTESwipesDirections.BOTTOM: deltaValue = -delta.y / UIRoot.LogicalMultiplier; break;
        }

        cumulativeDragDelta += deltaValue;

        // Success comes as soon as the running total reaches the swipe length, while the finger is
        // still dragging.
        if(cumulativeDragDelta >= GameSettings.S.QTESwipeGesturesSwipeLength)
        {
            onSuccessfulAction();
        }
    }

    private void onScreenResize()
	{
		Shadow.width = UIRoot.Root.activeWidth;
		Shadow.height = UIRoot.Root.activeHeight;

		UI.ResizeBoxCollider(BoxCollision, Shadow.width, Shadow.height);
		UI.ForceUpdateBoxColliders(CachedGameObject);
	}

    void onGlobalEvent(UICamera.UIEventType eventType, GameObject go, object data)
    {
        if(state != QTEStates.THE_END)
        {
            switch(Mode)
            {
                case QTEModes.BUTTON_MASHING:
                case QTEModes.ADVANCED_BUTTON_MASHING:
                    // In button modes any click outside the action and cancel buttons during an
                    // active phase is a miss.
                    if(eventType == UICamera.UIEventType.ON_CLICK && Instance.state == QTEStates.ACTIVE_PHASE && go != Instance.ActionButton.CachedGameObject && go != Instance.QTECancelButton.CachedGameObject && !Instance.bActionProcessed)
                    {
                        //not it!
                        onFailedAction();
                    }
                break;

                case QTEModes.SWIPE_GESTURES:
                    if(eventType == UICamera.UIEventType.ON_DRAG)
                    {
                        if(Instance.state == QTEStates.ACTIVE_PHASE)
                        {
                            onDrag((Vector2)data);
                        }
                    }
                    else if(eventType == UICamera.UIEventType.ON_PRESS)
                    {
                        bool pressed = (bool)data;
                        if(pressed)
                        {
                            // A new press restarts the swipe total from zero. Releasing short of
                            // the swipe length during an active phase counts as a miss.
                            Instance.cumulativeDragDelta = 0;
                        }
                        else if(!Instance.bActionProcessed && Instance.state == QTEStates.ACTIVE_PHASE && Instance.cumulativeDragDelta < GameSettings.S.QTESwipeGesturesSwipeLength)
                        {
                            onFailedAction();
                        }
                    }
                break;
            }
        }
    }
}
