/*
 * Drives a HUD shortcut button that either tracks one craftable recipe or acts as a special build,
 * cancel-build or puddle button. SetData and SetCustomData load its content. LateUpdate keeps the
 * recipe text and a progress bar current at a throttled rate, and clears the button by calling
 * SetData with nulls when its vanishing time has passed and conditions fail, or when a research
 * quest or hidden recipe no longer applies. Every SetData call makes the HUD craft shortcut group
 * lay its children out again.
 */
using UnityEngine;

public class UICraftShortcutButton : UICustomButton
{
	/// <summary>
	/// Phase values; the default value 0 is also the index of the main label recolored below.
	/// </summary>
	private enum Phases
	{
		DEFAULT = 0,
        CAN_BUILD = 1,
        CAN_NOT_BUILD = 2
	}

    //Consts
    public enum SpecialTypes
    {
        NONE = 0,
        BUILD_CANCEL_BUTTON,
        BUILD_BUTTON,
        PUDDLE_SHORTCUT
    }
    //Widgets
    public UICustomProgressBar ProgressBar;

    public RecipeData CurrentRecipe;
    public Item CurrentItem;
    public bool AllowVanishing;
    /// <summary>
    /// While an interpolator is assigned, LateUpdate does no recipe work for this button.
    /// </summary>
    public CustomInterpolator Interpolator;
    public SpecialTypes SpecialType;
    public Vector2 AnimationStartPosition = Vector2.zero;

    //Privates
    private float nextRefreshTime;
    /// <summary>
    /// Time after which LateUpdate may clear the button; 0 turns that check off.
    /// </summary>
    private float vanishingTime;
    private bool bShowProgressBar;

    //Properties
    public override bool Visible
	{
		set
		{
            if (Visible != value)
            {
                base.Visible = value;
                // The progress bar is only shown while the button is visible and a craft is
                // running.
                ProgressBar.Visible = value && bShowProgressBar;

                onVisibilityChange();
            }
		}
		get
		{
			return base.Visible;
		}
	}

    public bool IsVanishingAllowed
    {
        set
        {
            // Setting true makes the vanishing check pass on the next LateUpdate, as long as no
            // progress is shown.
            vanishingTime = value ? Time.time : 0f;
        }
    }

    public float VanishingTime
    {
        get
        {
            return vanishingTime;
        }
    }

	protected override void Awake()
	{
		base.Awake();

        Text = string.Empty;
        DynamicIconSubFolder = "Items";

        bool isPhoneScreen = false;
        if (Useful.IsPhoneResolution(out isPhoneScreen))
        {
            // On phone resolutions labels 1 and 2 and the progress bar are drawn smaller.
            GetLabel(1).fontSize = 20;
            GetLabel(2).fontSize = 20;

            ProgressBar.Bar.height = 20;
        }
	}

    void LateUpdate()
    {
        // Special buttons only update their build state; the recipe logic below does not run for
        // them.
        if (SpecialType != SpecialTypes.NONE)
        {
            refreshSpecialButtonState();
            return;
        }

        if (CurrentRecipe == null) return;

        if (Interpolator != null) return;

        // Recipe text and timers are refreshed at most every 0.1 seconds.
        if (Time.time >= nextRefreshTime)
            refresh();

        bool bNotHaveEnoughCollectibles = false;
        if (!bShowProgressBar)
        {
            if (vanishingTime > 0f && Time.time >= vanishingTime)
            {
                // After vanishingTime passes the button clears when vanishing is allowed, the
                // player lacks the collectibles, or the player is not near the required
                // construction. The vanishing animation is started with this button before SetData
                // wipes its data.
                if (AllowVanishing || !GameClient.player.DoesPlayerHaveEnoughCollectiblesForPurchase(CurrentItem, CurrentRecipe, out bNotHaveEnoughCollectibles)
                    || !GameClient.player.IsPlayerNearRequiredConstruction(CurrentRecipe))
                {
                    if (AllowVanishing)
                    {
                        HUD.Instance.StartVanishingCraftShortcutAnimation(this);
                    }
                    SetData(null, null, 0f);
                    return;
                }
            }
        }

        // A research recipe is dropped as soon as any linked quest task is inactive; the loop
        // stops because SetData has already cleared CurrentRecipe.
        if (CurrentRecipe != null && CurrentRecipe.IsResearch)
        {
            for (int i = 0; i < CurrentRecipe.LinkedQuestIDs.Count; i++)
            {
                int linkedTaskID = CurrentRecipe.LinkedQuestIDs[i];
                if (!GameClient.player.tasksManager.IsQuestTaskActive(linkedTaskID))
                {
                    SetData(null, null, 0f);
                    break;
                }
            }
        }
        else if (CurrentRecipe != null && CurrentRecipe.IsHidden && !bShowProgressBar)
        {
            SetData(null, null, 0f);
            return;
        }
    }

    /// <summary>
    /// Puts the button in one of the special modes; item must be set for PUDDLE_SHORTCUT, and
    /// craftTime is only shown for BUILD_BUTTON.
    /// </summary>
    public void SetCustomData(SpecialTypes specialType, float craftTime, Item item = null, Item resultingItem = null)
    {
        SpecialType = specialType;
        DynamicIconSubFolder = "HUD";

        switch (specialType)
        {
            case SpecialTypes.BUILD_BUTTON:
                // SpecialType is set above, so this call already sets the build phase and label
                // color.
                refreshSpecialButtonState();
                DynamicIcon = "buildIcon";
                Text = Locale.Instance.Get("UI/Construction/Build");
                OverlayText = string.Empty;
                SecondaryOverlayText = DayController.RSecondsToString(craftTime);
                break;

            case SpecialTypes.BUILD_CANCEL_BUTTON:
                Phase = (int)Phases.DEFAULT;
                UILabel label = GetLabel((int)Phases.DEFAULT);
                label.color = Color.white;

                DynamicIcon = "cancelBuildIcon";
                Text = Locale.Instance.Get("UI/Global/Cancel");
                OverlayText = string.Empty;
                SecondaryOverlayText = string.Empty;
                break;

            case SpecialTypes.PUDDLE_SHORTCUT:
                CurrentItem = item;

                Phase = (int)Phases.DEFAULT;
                UILabel pLabel = GetLabel((int)Phases.DEFAULT);
                pLabel.color = Color.white;

                DynamicIconSubFolder = "Items";
                DynamicIcon = item.IconName;
                Text = item.Title;
                OverlayText = string.Empty;
                SecondaryOverlayText = string.Empty;
                break;
        }

        ProgressBar.Visible = false;
        Visible = true;
    }

	/// <summary>
	/// A null recipe or item hides and unregisters the button. Otherwise it is shown with
	/// vanishingTime set ahead by visibilityTime: at Time.time 100 and visibilityTime 5 it becomes
	/// 105, while 0 makes the button eligible to vanish right away.
	/// </summary>
	public void SetData(RecipeData recipe, Item item, float visibilityTime)
	{
        SpecialType = SpecialTypes.NONE;
        DynamicIconSubFolder = "Items";
        AllowVanishing = false;

		CurrentRecipe = recipe;
		CurrentItem = item;
        if (recipe == null || item == null)
        {
            bShowProgressBar = false;
            Visible = false;
            
            vanishingTime = 0f;
            HUD.Instance.HideCraftShortcutButton(this);
        }
        else
        {
            // Phase and label color are reset before refresh, which may then replace the texts
            // with progress.
            Phase = (int)Phases.DEFAULT;
			DynamicIcon = item.IconName;

            UILabel label = GetLabel((int)Phases.DEFAULT);
            label.color = Color.white;

			refresh();
            Visible = true;

            vanishingTime = Time.time + visibilityTime;
		}

        // Reposition craft shortcuts
        HUD.Instance.CraftShortcutsGroup.Reposition(true);
	}

    void refreshSpecialButtonState()
    {
        if (SpecialType == SpecialTypes.BUILD_BUTTON)
        {
            //Color
            bool canBuild = HUD.Instance.CanCurrentConstructionBeBuilt;
            // Label 0 turns green when the current construction can be built and red when it
            // cannot.
            Phase = canBuild ? (int)Phases.CAN_BUILD : (int)Phases.CAN_NOT_BUILD;
            UILabel label = GetLabel((int)Phases.DEFAULT);
            label.color = canBuild ? Color.green : Color.red;
        }
    }
    private void refresh()
    {       
        float ttl = 0f;
        // For constructions, every unpaused placeholder building this recipe adds its TTL; two
        // placeholders with TTL 30 and 12 show 42 seconds.
        if (CurrentRecipe.Type == RecipeData.Types.CONSTRUCTION)
        {
            bool isOngoing = false;
            for (int i = 0; i < ConstructionPlaceholderTrigger.AllPlaceholders.Count; i++)
            {
                ConstructionPlaceholder ph = ConstructionPlaceholderTrigger.AllPlaceholders[i].Placeholder;
                if ((!ph.IsConstructionInProgress()) || (ph.RecipeID != CurrentRecipe.ID) || ph.IsCraftPaused)
                    continue;

                isOngoing = true;
                ttl += ph.TTL;
            }

            if (isOngoing)
            {
                showProgress(ttl);
            }
            else
            {
                Text = this.CurrentItem.Title;
                OverlayText = string.Empty;
                SecondaryOverlayText = string.Empty;
            }
            bShowProgressBar = isOngoing;
            ProgressBar.Visible = bShowProgressBar;
        }
        else
        {
            BetterList<CraftedItemData> crafts = null;
            // No entry in CraftedItemsMap means no crafts are running, so the title is shown
            // instead of a timer.
            if (!GameClient.player.CraftedItemsMap.TryGetValue(CurrentRecipe.ID, out crafts))
            {
                crafts = null;

                string recipeID = "Recipes/" + ItemIdentifiers.S.GetValue(CurrentItem.ID);
                // The "Recipes/" key built from the item's identifier gives a localized title when
                // present, otherwise the item's own title is used.
                string localizedItemTitle = Locale.Instance.ContainsKey(recipeID) ? Locale.Instance.Get(recipeID) : CurrentItem.Title;

                if (CurrentItem.Type == Item.Types.BOOK)
                {
                    BookItem bookItem = (BookItem)CurrentItem;
                    if (bookItem.IsVirtual)
                    {
                        localizedItemTitle = Locale.Instance.Get("UI/ResearchVirtualBook");
                    }
                }

                Text = localizedItemTitle;
                OverlayText = string.Empty;
                // A recipe with Amount 3 shows "x3"; an amount of 1 shows nothing.
                SecondaryOverlayText = CurrentRecipe.Amount > 1 ? "x" + CurrentRecipe.Amount : string.Empty;
            }
            else
            {
                float craftTime = CurrentRecipe.ActualCraftTime;

                for (int i = 0; i < crafts.size; i++)
                {
                    CraftedItemData craft = crafts[i];
                    // Remaining times add up across crafts: with craftTime 60, starts at 100 and
                    // 130, and Time.time 140, ttl is 20 + 50 = 70.
                    ttl += (craft.CraftStartTime + craftTime) - Time.time;
                }
                showProgress(ttl);
            }

            // The bar is shown exactly when a crafts entry was found.
            bShowProgressBar = !(crafts == null);
            ProgressBar.Visible = bShowProgressBar;
        }

        nextRefreshTime = Time.time + 0.1f;
    }

    private void showProgress(float ttl)
    {
        // Negative totals from finished crafts show as zero.
        if (ttl < 0f)
        {
            ttl = 0f;
        }

        Text = string.Empty;
        OverlayText = DayController.RSecondsToString(ttl);
        SecondaryOverlayText = CurrentRecipe.Amount > 1 ? "x" + CurrentRecipe.Amount : string.Empty;

        // The fraction is remaining over full craft time, so 30 seconds left of 60 gives 0.5.
        ProgressBar.SetProgress(ttl / CurrentRecipe.ActualCraftTime, 0f);
    }
}
