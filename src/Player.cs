/*
 * Holds one player's game state and carries out the actions that change it: using, buying,
 * selling, crafting, repairing and discarding items, moving them between the inventory and
 * warehouses, granting rewards and refunds, generating loot from drop lists and advancing skipped
 * time. A timed craft starts in BuyItem, which takes the ingredients into a side storage and
 * queues a CraftedItemData under the recipe ID in CraftedItemsMap. UpdateCraftedItemsProgress then
 * completes due entries itself or hands them to the nearest station, and CancelItemCraft returns
 * ingredients by chance. Many methods reach through GameClient.player and scene-wide singletons
 * instead of this instance, and several share scratch collections, so their calls must not
 * overlap. Placed special objects are saved and loaded as versioned binary records.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using Shared;

#region Player Data Holder
/// <summary>
/// A plain C# class with no base type, so it is created with new and has no Unity lifecycle of its
/// own; all its work happens when game code calls into it.
/// </summary>
public class Player
{
    /// <summary>
    /// The carried items. The constructor starts this storage with an int.MaxValue weight limit,
    /// and WithdrawItemFromWarehouse computes free space as WeightLimit minus CurrentWeight, so
    /// withdrawals are only capped if a lower limit is set after construction.
    /// </summary>
    public ItemsStorage Inventory;
    /// <summary>
    /// The player's own storage. ActivateArtifact and TransmuteArtifact put artifacts here while
    /// they activate and switch them to its ExpirationRateMultiplicator; the warehouse move and
    /// withdraw methods take their target storage as a parameter instead.
    /// </summary>
    public ItemsStorage Warehouse;
    public PlayerData PlayerData;
    public PlayerStats PlayerStatistics;
    public AccountData Account;
    /// <summary>
    /// Scene objects registered at run time with a type tag. SaveSpecialObjects flushes entries
    /// whose GameObject is gone before writing, DropSpecialObjects destroys them all, and
    /// LoadSpecialObjects appends to whatever is already here.
    /// </summary>
    public BetterList<SpecialObject> SpecialObjects = new BetterList<SpecialObject>();
    /// <summary>
    /// Queued timed crafts keyed by recipe ID. Each entry records its start in Time.time seconds,
    /// its quantity and the ingredients taken. UpdateCraftedItemsProgress removes entries as they
    /// finish and deletes a key once its list is empty, CancelItemCraft removes a whole key, and
    /// OnSkippedHours shifts start times back.
    /// </summary>
    public Dictionary<int, BetterList<CraftedItemData>> CraftedItemsMap = new Dictionary<int, BetterList<CraftedItemData>>();
    /// <summary>
    /// Receives item use, pickup and removal notices with signed amounts (negative when items leave
    /// the inventory), and backs the contract board used by TakeTask and RefreshContractBoard.
    /// </summary>
    public TasksManager	tasksManager;

	public bool IsBuilding;

    /// <summary>
    /// Pending forced drops per zone and item, added by AddExtraItemSpawn and taken out for good by
    /// GetExtraItems when ProcessItems builds loot for that zone. Binary formatters that honour
    /// NonSerialized skip this field.
    /// </summary>
    [NonSerialized]
    public List<ExtraItemSpawn> ExtraItems = new List<ExtraItemSpawn>();

    public InventorySlots InventorySlots;

    /// <summary>
    /// Invoked near the end of CompleteItemCraft for every non-construction craft, with the item
    /// template or its mastery clone rather than the stored stack.
    /// </summary>
    public System.Action<Item> OnItemCraftCompleted;
    public System.Action<int> OnItemConstructionCompleted;

    //Last Location
    public Dictionary<int, Vector3> DroppedStorages = new Dictionary<int, Vector3>();

    public const int PlacedTrapsInitialServerID = 1000;
    public const int PlacedWarehousesInitialServerID = 10000;
    /// <summary>
    /// Construction placeholders get this base plus the number of placeholders present when they
    /// are created: with three already in the scene the next one gets 100003.
    /// BuildConstructionPlaceholder assigns it.
    /// </summary>
    public const int ConstructionPlaceholdersInitialServerID = 100000;

    /// <summary>
    /// Scratch list shared by TakePlayerItems (through its ref parameter), the item-ID overloads of
    /// MoveItemToWarehouse and WithdrawItemFromWarehouse, AutoEquipArtifact and
    /// ReportCompletedQuestTask. Each clears it on entry, so none of them may call another while
    /// still reading its contents.
    /// </summary>
    private BetterList<Item> tempItemsList = new BetterList<Item>();
    /// <summary>
    /// Item ID to number of IAP units granted while popup aggregation was on;
    /// ShowAgregatedIAPPopupMessages shows one popup per ID and empties it.
    /// </summary>
    private Dictionary<int, int> agregatedIAPItemsMap = new Dictionary<int, int>();
    /// <summary>
    /// Per-call tally of ingredient units lost in CancelItemCraft, by item ID; it is cleared before
    /// and after use.
    /// </summary>
    private Dictionary<int, int> tempRemovedItemsMap = new Dictionary<int, int>();
    /// <summary>
    /// Recipe IDs whose craft lists emptied during UpdateCraftedItemsProgress; they are removed
    /// after the foreach because a Dictionary can't be changed while it is being enumerated.
    /// </summary>
    private BetterList<int> tempIDsList = new BetterList<int>();
    
    private string _CurrentMap = "default";
    /// <summary>
    /// Name of the loaded map, "default" until set. Setting it also resolves LoadedLocationID
    /// through LocationsManager; an unknown name is still stored, but the ID becomes -1 and an
    /// error is logged.
    /// </summary>
    public string CurrentMap
    {
        get { return _CurrentMap; }
        set
        {
            _CurrentMap = value;
            LocationData loc = LocationsManager.S.FindLocationData(value);
            LoadedLocationID = loc != null ? loc.ID : -1;
            if (loc == null)
            {
                Debug.LogError("FATAL error - global desync - failed to find location data for map " + value + "!!!");
            }
        }
    }
    /// <summary>
    /// Location ID of CurrentMap, or -1 until a known map is set. RestartGame gives default items
    /// for this location and dropInventoryItems files the recovery task under it.
    /// </summary>
    public int LoadedLocationID = -1;

    //MAIN
    public Player()
    {
        // The storages are built before PlayerData and TasksManager, which are handed this
        // instance, and both storages get an unlimited weight cap.
        Account = new AccountData();
        Inventory = new ItemsStorage();
        Warehouse = new ItemsStorage();
        //there is no player interaction with this storages, so we don't need any limits
        Inventory.WeightLimit = int.MaxValue;
        Warehouse.WeightLimit = int.MaxValue;
        PlayerData = new PlayerData(this);
        PlayerStatistics = new PlayerStats();
        tasksManager = new TasksManager(this);
        InventorySlots = new InventorySlots();
    }

    //-----------------------------------------------
    public bool LearnSkill(Skill skill)
    {
        // Repeats the learned and locked checks; if either fails, nothing is applied or charged.
        // SkillPoints is not compared with SkillPointsCost anywhere in this method, so
        // affordability has to be established by the caller.
        if (GlobalPlayerData.S.IsSkillLearned(skill.ID) || skill.IsLocked(this))
        {
            Debug.LogError("Secondary check has failed - skill is already learned or locked!");
            return false;
        }

        // The skill is applied first; then its cost moves from SkillPoints to
        // TotalSkillPointsSpent and the skill is registered as learned in the global data.
        skill.ApplySkill(this);
        GlobalPlayerData.S.SkillPoints -= skill.SkillPointsCost;
		GlobalPlayerData.S.TotalSkillPointsSpent += skill.SkillPointsCost;
		GlobalPlayerData.S.RegisterSkill(skill);

		//Statistics
		string skillName = skill.GetShortName();
		AppsFlyer.TrackEvent("Skill purchase", skillName);
		AppMetrica.TempMap.Clear();
		AppMetrica.TempMap.Add("Name", skillName);
		AppMetrica.Instance.ReportEvent("Skill purchase", AppMetrica.TempMap);
		if (GoogleAnalyticsV4.instance != null) { GoogleAnalyticsV4.instance.LogEvent("Skill purchase", skillName); }
		UnityEngine.Cloud.Analytics.UnityAnalytics.SendCustomEvent("Skill purchase", "Name", skillName);

        return true;
    }
    
    //-----------------------------------------------
    public bool UseItem(Item item, int amount = 1)
    {
        // Sleeping bags are checked before Use(): if sleep is not possible yet, a box shows the
        // wait and false is returned with nothing consumed. The check reads GameClient.player's
        // data. TimeSpan.Hours and Minutes are components, so 1 h 35 min shows 1 and 35, while 25
        // h 10 min shows 1 and 10 because whole days are left out.
        SleepingBagItem sleepingBag = null;
        if (item.Type == Item.Types.SLEEPING_BAG)
        {
            sleepingBag = (SleepingBagItem)item;
            TimeSpan nextSleepiPossibleAfter = TimeSpan.Zero;
            if (!GameClient.player.PlayerData.IsSleepPossible(out nextSleepiPossibleAfter))
            {
                UIMessageBox.Show(new UIMessageBoxSettings()
                {
                    Mode = UIMessageBox.Modes.OK,
                    Message = string.Format(Locale.Instance.Get("UI/SleepingBagCanNotBeUsedMessage"), nextSleepiPossibleAfter.Hours.ToString(), nextSleepiPossibleAfter.Minutes.ToString()),
                    LeftButtonText = Locale.Instance.Get("UI/Global/Ok"),
                });
                return false;
            }
        }
        
        // Only a successful Use() leads to task updates, stock changes and statistics; if Use()
        // returns false, this method returns false without touching the item further.
        if (item.Use())
        {
            //update tasks
            tasksManager.OnPlayerUsedItem(item);
            // Tasks hear about the use and also about a pickup of -amount, so counts of held items
            // drop by what was used.
            tasksManager.OnItemPickup(item, -amount, false);

            // Sleeping bags and VIP items are excluded here; a bag loses stock through its
            // durability below instead.
            if (item.Type != Item.Types.SLEEPING_BAG && item.Type != Item.Types.VIP) //this precaution should be already taken care of in these item types's Use() method
            {
                item.Amount -= amount;
            }

            if (item.Type == Item.Types.SLEEPING_BAG)
            {
                // Each use costs DurabilityPerUse, and one bag is removed once durability reaches
                // zero or less. With durability 10 and 4 per use, the value goes 6, 2, then -2, so
                // the third use removes a bag. Durability is not reset in this method.
                sleepingBag.Durability -= sleepingBag.DurabilityPerUse;
                if (sleepingBag.Durability <= 0.0f)
                {
                    sleepingBag.Amount--;
                }
            }

            // Statistics put each use in exactly one bucket: firewood, or a weapon with
            // ThermalPower above zero, counts as campfire fuel; then come throwables, then
            // everything else. The counter rises by one per call whatever the amount.
            bool bThermalItem = (item.Type == Item.Types.FIREWOOD);
            
            if (item.Type == Item.Types.WEAPON)
            {
                // Type WEAPON is taken to mean a WeaponItem; the result of the as-cast is used
                // without a null check.
                WeaponItem weapon = item as WeaponItem;
                if (weapon.ThermalPower > 0)
                {
                    bThermalItem = true;                    
                }
            }

            if (bThermalItem)
            {
                PlayerStatistics.TotalItemsFedToCampfire++;
            }
            else if (item.Type == Item.Types.THROWABLE)
            {
                PlayerStatistics.ThrowableWeaponsUsageCount++;
            }
            else
            {
                PlayerStatistics.TotalUsedItems++;
            }

            // Per-ID usage is recorded for every successful use, whichever bucket was chosen
            // above.
            PlayerStatistics.RegisterUsedItem(item.ID);

            //if the item was consumebled then we need to show the message about it
            if (HUD.Instance != null && 
                item.Type != Item.Types.EXPLOSIVE && 
                item.Type != Item.Types.SIREN && 
                item.Type != Item.Types.SLEEPING_BAG &&
                item.Type != Item.Types.THROWABLE &&
                item.Type != Item.Types.VIP)
            {
                // The popup shows the title followed by minus the amount, for example -2 for two
                // units, with the item's icon.
                HUD.Instance.ShowPopupMessage(item.Title + " -" + amount, 1.0f, UIColors.Instance.ExpiredItemMessageColor, "Items", item.IconName);
            }
            return true;
        }

        return false;
    }

    //-----------------------------------------------
    public void ThrowItem(Item item)
    {
        // Only reduces the stack by one. Slots, tasks, statistics and skill-point refunds are left
        // alone, unlike in ThrowItemAway.
        item.Amount--;
    }

    //-----------------------------------------------
    public bool UseOptimalItem(OptimalItemTypes type, float neededAmount)
    {
        // Picks one REMEDY item from the inventory whose beneficial effects restore the requested
        // stat, and uses one unit of it. A qualifying item with an expiry wins over any
        // non-expiring one, and among those the earliest ExpirationTime wins; otherwise the first
        // qualifying non-expiring item is used. Returns false when nothing qualifies or the use
        // fails.
        bool bResult = false;

        Item expiredItem = null;
        Item nonExpiredItem = null;
        List<Item> remedyItems = Inventory.GetItemsByType(Item.Types.REMEDY);
        
        if (remedyItems != null)
        {
            for (int index = 0; index < remedyItems.Count; index++)
            {
                RemedyItem item = (RemedyItem)remedyItems[index];
                
                bool bSatisfiesCondition = false;

                // Items still on cooldown are skipped; here, a negative end time from
                // GetItemCooldownEndTime is what marks an item as ready.
                float cooldownEndTime = PlayerData.GetItemCooldownEndTime(item.ID);
                if (cooldownEndTime >= 0.0f)
                {
                    continue;
                }
                
                // Effects are scanned in list order, and the scan stops at the first deciding one.
                // A harmful DOTDAMAGE effect rejects the item, other harmful effects are ignored,
                // and the first beneficial effect of the wanted kind with a positive amount
                // accepts it. So effects [heal 20, DOTDAMAGE] qualify, while [DOTDAMAGE, heal 20]
                // do not.
                for (int debuffIndex = 0; debuffIndex < item.MyEffects.DebuffsList.Count; debuffIndex++)
                {
                    Debuffs.BaseDebuff debuff = item.MyEffects.DebuffsList[debuffIndex];

                    if (!debuff.isBuff)
                    {
                        if (debuff.type == Debuffs.DebuffType.DOTDAMAGE)
                        {
                            bSatisfiesCondition = false;
                            break;
                        }

                        continue;
                    }

                    float amount = 0.0f;

                    // Health accepts both PERIODICHEAL and DOTHEAL types. The PeriodicHeal cast is
                    // tried before DotHeal, and if neither cast fits, the amount stays 0 and the
                    // effect does not count.
                    if (type == OptimalItemTypes.HEALTH_RECOVERY
                        && (debuff.type == Debuffs.DebuffType.PERIODICHEAL || debuff.type == Debuffs.DebuffType.DOTHEAL))
                    {
                        Debuffs.PeriodicHeal debuffPH = debuff as Debuffs.PeriodicHeal;
                        if (debuffPH != null)
                        {
                            amount = debuffPH.HealAmount;
                        }
                        else
                        {
                            Debuffs.DotHeal debuffDH = debuff as Debuffs.DotHeal;
                            if (debuffDH != null)
                            {
                                amount = debuffDH.HealAmount;
                            }
                        }
                    }
                    else if (type == OptimalItemTypes.MORALE_RECOVERY && debuff.type == Debuffs.DebuffType.MORALE)
                    {
                        Debuffs.DotMoraleChange debuffDM = debuff as Debuffs.DotMoraleChange;
                        if (debuffDM != null)
                        {
                            amount = debuffDM.moraleAmount;
                        }
                    }
                    else if (type == OptimalItemTypes.SATIATION_RECOVERY && debuff.type == Debuffs.DebuffType.SATIATION)
                    {
                        Debuffs.DotSatiationChange debuffDS = debuff as Debuffs.DotSatiationChange;
                        if (debuffDS != null)
                        {
                            amount = debuffDS.satiationAmount;
                        }
                    }
                    else if (type == OptimalItemTypes.VIRUS_RECOVERY && debuff.type == Debuffs.DebuffType.RADIATION)
                    {
                        // Virus recovery is matched to RADIATION effects and measured by their
                        // sourceRadiation value.
                        Debuffs.RadiationDamage debuffRC = debuff as Debuffs.RadiationDamage;
                        if (debuffRC != null)
                        {
                            amount = debuffRC.sourceRadiation;
                        }
                    }

                    if (amount > 0.0f)
                    {
                        bSatisfiesCondition = true;
                        break;
                    }
                }
                
                // Among qualifying items that expire, the earliest ExpirationTime is kept: times
                // 50, 30, 40 leave the item at 30. A qualifying expiring item that is not earlier
                // falls through to the next test, which needs a non-expiring item, so it is passed
                // over.
                if (bSatisfiesCondition && item.Expires)
                {
                    if (expiredItem == null || item.ExpirationTime < expiredItem.ExpirationTime)
                    {
                        expiredItem = item;
                        continue;
                    }
                }

                // Only the first qualifying non-expiring item is remembered.
                if (bSatisfiesCondition && !item.Expires && nonExpiredItem == null)
                {
                    nonExpiredItem = item;
                    continue;
                }
            }
        }

        // Expiring candidates take priority, so stock that will spoil is spent first.
        Item usedItem = expiredItem;
        if (usedItem == null)
        {
            usedItem = nonExpiredItem;
        }

        if (usedItem != null)
        {
            int slotForUsedItem = -1;
            // The slot is read before UseItem so it is still known if the use empties the stack;
            // both the slot lookup and the refill below act on GameClient.player.
            GameClient.player.InventorySlots.IsItemEquipped(usedItem, out slotForUsedItem);
            bResult = UseItem(usedItem, 1);
            // When an equipped stack runs out, the first remaining stack with the same ID is
            // offered for the same slot. AutoEquipItem honours a requested slot only for belt
            // items.
            if (slotForUsedItem != -1 && usedItem.Amount == 0)
            {
                remedyItems = GameClient.player.Inventory.GetItemsByID(usedItem.ID);
                if (remedyItems != null && remedyItems.Count > 0)
                {
                    GameClient.player.AutoEquipItem(remedyItems[0], slotForUsedItem);
                }
            }
        }

        return bResult;
    }

    //-----------------------------------------------
    public Item ActivateArtifact(ArtifactItem artifact)
    {
        // Only INACTIVE artifacts can start activation; any other state logs an error and returns
        // null without charging.
        if (artifact.State != ArtifactItem.States.INACTIVE)
        {
            Debug.LogError("Can't activate artifact - invalid artifact state " + artifact.State + "!");
            return null;
        }

        Item.CurrencyTypes currencyType = Item.CurrencyTypes.Ingame;
        // GetOperationPrice prices activation at ActivationPrice in in-game currency.
        long actualPrice = GetOperationPrice(ServiceOperations.ACTIVATE_ARTIFACT, artifact, out currencyType);
        if (!PlayerData.CanAffordPrice(currencyType, actualPrice))
        {
            Debug.LogError("Secondary check has failed - not enough money for artifact activation!");
            return null;
        }

        // State and ready time are set before the artifact goes into the warehouse. For example,
        // an ActivationPeriod of 3600 makes it ready one hour after the current server time.
        artifact.State = ArtifactItem.States.BEING_ACTIVATED;
        artifact.ActivationTime = ServerTime.S.DateTime + TimeSpan.FromSeconds(artifact.ActivationPeriod);

        Item outItem = null;
        // bModifyItem is true here. outItem is the warehouse's resulting item, and it is what this
        // method returns.
        Warehouse.AddItem(artifact, out outItem, true);

        // Money is taken only after the price check has passed and the warehouse add has run.
        PlayerData.AddMoney(currencyType, -actualPrice);

        // Items held in the warehouse expire at a rate scaled by its ExpirationRateMultiplicator;
        // true applies that change.
        if (outItem != null && outItem.Expires)
        {
            outItem.ChangeExpirationRate(true, Warehouse.ExpirationRateMultiplicator);
        }
        
        return outItem;
    }

    //-----------------------------------------------
    public Item SpeedupArtifactActivation(ArtifactItem artifact)
    {
        // Speeding up is allowed only while an activation is running.
        if (artifact.State != ArtifactItem.States.BEING_ACTIVATED)
        {
            Debug.LogError("Can't speedup artifact activation - invalid artifact state " + artifact.State + "!");
            return null;
        }

        Item.CurrencyTypes currencyType = Item.CurrencyTypes.Ingame;
        // Same ActivationPrice as activation, but GetOperationPrice bills it in Real currency.
        long actualPrice = GetOperationPrice(ServiceOperations.SPEEDUP_ARTIFACT_ACTIVATION, artifact, out currencyType);
        if (!PlayerData.CanAffordPrice(currencyType, actualPrice))
        {
            Debug.LogError("Secondary check has failed - not enough money for artifact activation!");
            return null;
        }

        // The artifact becomes ACTIVE at once and is added to the inventory with bModifyItem true;
        // ActivationTime is left as it was.
        artifact.State = ArtifactItem.States.ACTIVE;
        
        Item outItem = null;
        Inventory.AddItem(artifact, out outItem, true);

        PlayerData.AddMoney(currencyType, -actualPrice);

        return outItem;
    }

    //-----------------------------------------------
    public ArtifactItem TransmuteArtifact(ArtifactItem firstArtifact, ArtifactItem secondArtifact)
    {
        // The result is computed before the price check. If the price can't be paid, null is
        // returned and this method leaves both source artifacts unchanged.
        ArtifactItem transmuted = firstArtifact.Transmutate(secondArtifact);
        
        Item.CurrencyTypes currencyType = Item.CurrencyTypes.Ingame;
        // Transmutation costs the BasePrice of both artifacts added together, in in-game currency.
        long actualPrice = GetOperationPrice(ServiceOperations.TRANSMUTE_ARTIFACT, firstArtifact, secondArtifact, out currencyType);
        if (!PlayerData.CanAffordPrice(currencyType, actualPrice))
        {
            Debug.LogError("Secondary check has failed - not enough money for artifact transmutation!");
            return null;
        }
        
        // Both sources leave their equipment slots before one unit of each is taken.
        GameClient.player.InventorySlots.RemoveItem(firstArtifact);
        GameClient.player.InventorySlots.RemoveItem(secondArtifact);

        firstArtifact.Amount--;
        secondArtifact.Amount--;
        
        // The new artifact starts activating right away, gets a fresh server ID from Account, and
        // waits in the warehouse at the warehouse expiration rate.
        transmuted.State = ArtifactItem.States.BEING_ACTIVATED;
        transmuted.ActivationTime = ServerTime.S.DateTime + TimeSpan.FromSeconds(transmuted.ActivationPeriod);
        transmuted.ServerID = Account.GetNewItemServerID();

        Warehouse.AddItem(transmuted, true);

        PlayerData.AddMoney(currencyType, -actualPrice);

        if (transmuted.Expires)
        {
            transmuted.ChangeExpirationRate(true, Warehouse.ExpirationRateMultiplicator);
        }

        return transmuted;
    }

    //-----------------------------------------------
    public bool CanPlayerAccessRecipe(RecipeData recipe)
    {
        //special check for story mode - hide all recipes until this player has accomplished primary task with a specific ID
        if (GlobalPlayerData.S.CurrentGameMode == GameModes.STORY && 
            !PlayerData.IsTutorialOver &&
            !PlayerData.IsQuestTaskCompleted(GameSettings.S.StoryModeQuestRequiredToUnlockRecipes) && 
            !PlayerData.IsRecipeUnlockedInTutorial(recipe.ID))
        {
            // The access gates run in order and the first failing one decides. In story mode,
            // until the tutorial is over and the configured unlock quest is completed, only
            // recipes unlocked during the tutorial are visible.
            return false;
        }

        //special check for adventures - if some recipe types were explicitly specified, then only this recipe
        //types can be crafted (and we consider bonus recipes to be unlocked by this exact condition)
        if (GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE)
        {
            // In adventures, a map with a non-empty FixedRecipeTypesSet only allows recipes whose
            // resulting item type is in that set. The item is looked up among shop items, then
            // artifacts; if neither knows it, this gate lets the recipe pass.
            MapDescription descriptor = MapsDescriptions.S.GetMapByID(GlobalPlayerData.S.CurrentMapID);
            if (descriptor != null && descriptor.FixedRecipeTypesSet.Count > 0)
            {
                Item item = ShopsManager.S.GetAnyShopItem(recipe.ResultingItemID);
                if (item == null)
                {
                    item = ArtifactsDescriptions.S.GetItemByID(recipe.ResultingItemID);
                }

                if (item != null && !descriptor.FixedRecipeTypesSet.Contains(item.Type))
                {
                    return false;
                }
            }
        }

        //some special recipes can be crafted only in some game modes
        if (!recipe.SupportedGameModes.Contains(GlobalPlayerData.S.CurrentGameMode))
        {
            // Any recipe that does not list the current game mode is refused, even with
            // ShowAllRecipes on, because this check comes first.
            return false;
        }

        if (ShopWindow.ShowAllRecipes || (recipe.IsBonusRecipe && PlayerData.IsRecipeLearned(recipe.ID)))
        {
            // ShowAllRecipes, or a bonus recipe the player has learned, grants access before the
            // hidden, default and quest checks.
            return true;
        }

        //system unlocks some recipes by default, by an ID or already learned, DO NOT continue if recipe is unlocked in another way (like by discovering it through research)
        if (recipe.IsHidden || (!recipe.IsAvailableByDefault && !PlayerData.IsRecipeLearned(recipe.ID)))
        {
            // Hidden recipes are refused, and so are recipes that are neither available by default
            // nor learned.
            return false;
        }

        //it is very important to check if main / sub quests for the current player are already taken or completed or if admin has explicitly unlocked this recipe
        HashSet<int> unlockedRecipeIDsSet = GameSettings.S.GetUnlockedRecipeIDsSet();
        // Each linked quest must be active for research recipes, or active or completed for all
        // others. With linked quests [5, 7], quest 5 completed and 7 active, a normal recipe
        // passes but a research recipe fails on 5. A recipe in the admin unlock set leaves the
        // loop and passes; a recipe with no linked quests passes without the loop running.
        for (int dependentMainQuestIndex = 0; dependentMainQuestIndex < recipe.LinkedQuestIDs.Count; dependentMainQuestIndex++)
        {
            if (unlockedRecipeIDsSet != null && unlockedRecipeIDsSet.Contains(recipe.ID))
            {
                break;
            }
            
            int questTaskID = recipe.LinkedQuestIDs[dependentMainQuestIndex];
            if (recipe.IsResearch && !tasksManager.IsQuestTaskActive(questTaskID))
            {
                return false;
            }

            if (!tasksManager.IsQuestTaskActive(questTaskID) && !PlayerData.IsQuestTaskCompleted(questTaskID))
            {
                return false;
            }
        }

        return true;
    }

    //-----------------------------------------------
    public bool CanRecipeBeCrafted(RecipeData recipe)
    {
        // A null recipe can't be crafted. Only campfire, fireplace and stove recipes are checked
        // further, each against the nearest construction of that kind; every other type returns
        // true.
        if (recipe == null)
        {
            return false;
        }
        
        float distance = 0.0f;

		//campfire TTL and campfire durability checks
		switch (recipe.Type)
		{
			case RecipeData.Types.CAMPFIRE:
				float campfireDistance;
				ICampfireConstruction campfire = PlayerData.GetClosestCampfire(FPSPlayer.Instance.CachedTransform.position, true, out campfireDistance);
				// The nearest campfire must stay lit for the whole craft: with TTL 30 and
				// ActualCraftTime 45, a message is shown and false is returned. If no campfire is
				// found, the check passes.
				if (campfire != null && campfire.TTL < recipe.ActualCraftTime)
				{
					UIMessageBox.Show(new UIMessageBoxSettings()
					{
						Mode = UIMessageBox.Modes.OK,
						Message = Locale.Instance.Get("UI/Shop/CampfireCraftNotPossible"),
						LeftButtonText = Locale.Instance.Get("UI/Global/Ok")
					});
					return false;
				}
				break;
			case RecipeData.Types.FIREPLACE:
				float fireplaceDistance;
				ICampfireConstruction fireplace = PlayerData.GetClosestFireplace(FPSPlayer.Instance.CachedTransform.position, true, out fireplaceDistance);
				if (fireplace != null && fireplace.TTL < recipe.ActualCraftTime)
				{
					UIMessageBox.Show(new UIMessageBoxSettings()
					{
						Mode = UIMessageBox.Modes.OK,
						Message = Locale.Instance.Get("UI/Shop/FireplaceCraftNotPossible"),
						LeftButtonText = Locale.Instance.Get("UI/Global/Ok")
					});
					return false;
				}
				break;
			case RecipeData.Types.STOVE:
				// Stoves are found through Stove.GetNearest and tested the same way; distance is
				// only an out value here.
				Stove stove = Stove.GetNearest(FPSPlayer.Instance.CachedTransform.position, true, out distance);
				if (stove != null && stove.TTL < recipe.ActualCraftTime)
				{
					UIMessageBox.Show(new UIMessageBoxSettings()
					{
						Mode = UIMessageBox.Modes.OK,
						Message = Locale.Instance.Get("UI/Shop/StoveCraftNotPossible"),
						LeftButtonText = Locale.Instance.Get("UI/Global/Ok")
					});
					return false;
				}
				break;
		}

        return true;
    }

    //-----------------------------------------------
    public float GetCraftTime(RecipeData recipe)
    {
        // Returns the total time left for all running instances of a recipe, in the units shared
        // by TTL and ActualCraftTime.
        float craftTime = 0;

        if (recipe.Type == RecipeData.Types.CONSTRUCTION)
        {
            // Construction recipes live in placeholders, not in CraftedItemsMap, so the remaining
            // TTL of every in-progress placeholder with this recipe is added up.
            for (int index = 0; index < ConstructionPlaceholderTrigger.AllPlaceholders.Count; index++)
            {
                ConstructionPlaceholder placeholder = ConstructionPlaceholderTrigger.AllPlaceholders[index].Placeholder;

                if (!placeholder.IsConstructionInProgress() || placeholder.RecipeID != recipe.ID)
                {
                    continue;
                }

                craftTime += placeholder.TTL;
            }
        }
        else
        {
            BetterList<CraftedItemData> tempData = null;
            if (GameClient.player.CraftedItemsMap.TryGetValue(recipe.ID, out tempData))
            {
                for (int index = 0; index < tempData.size; index++)
                {
                    CraftedItemData craftData = tempData.buffer[index];
                    // Time left for one entry is start + craft time - now. Two entries started at
                    // 100 and 110 with craft time 30, read at 120, give 10 + 20 = 30. An entry
                    // past its end that has not yet been removed adds a negative amount. This
                    // branch reads GameClient.player's map.
                    craftTime += craftData.CraftStartTime + recipe.ActualCraftTime - Time.time;
                }
            }
        }

        return craftTime;
    }

    //-----------------------------------------------
    public bool ProcessIAPItemPurchase(IAPContainer container, bool bAllowAutoWeaponsEquip, bool bShowPopupMessages, bool bAgregatePopupMessages = false, bool bSynchronization = false)
    {
        // Grants the contents of an IAP container and reports whether its items were all given.
        // With bSynchronization false and skill-point pricing, the cost is charged, recorded and
        // saved here first; with bSynchronization true the grant happens without that charge.
        bool bResult = false;

        if (!bSynchronization && container.CurrencyType == IAPContainer.CurrencyTypes.SKILL_POINTS)
        {
            GlobalPlayerData.S.SkillPoints -= container.CostInSkillPoints;
			GlobalPlayerData.S.TotalSkillPointsSpent += container.CostInSkillPoints;
			GlobalPlayerData.S.RegisterIAPContainerPurchasedForSkillPoints(container.ID);
            GlobalPlayerData.S.SaveData();

			//statistics
			string IAPIdentifier = IAPIdentifiers.S.GetValue(container.ID);
			AppsFlyer.TrackEvent("IAP purchase for points", IAPIdentifier);
			AppMetrica.TempMap.Clear();
			AppMetrica.TempMap.Add("ID", IAPIdentifier);
			AppMetrica.Instance.ReportEvent("IAP purchase for points", AppMetrica.TempMap);
			if (GoogleAnalyticsV4.instance != null) { GoogleAnalyticsV4.instance.LogEvent("IAP purchase for points", IAPIdentifier); }
			UnityEngine.Cloud.Analytics.UnityAnalytics.SendCustomEvent("IAP purchase for points", "ID", IAPIdentifier);
		}

        // ITEM containers grant one entry. SET containers grant each child ITEM container, and
        // bResult ends up as the last child's outcome. Any other top-level type returns false.
        switch (container.Type)
        {
            case IAPContainer.EntityTypes.ITEM:
                {
                    bResult = ProcessIAPItemPurchase(container.EntityID, container.Amount, bAllowAutoWeaponsEquip, bShowPopupMessages, bAgregatePopupMessages);
                    break;
                }
            case IAPContainer.EntityTypes.SET:
                {
                    for (int index = 0; index < container.SetItems.Count; index++)
                    {
                        IAPContainer otherContainer = container.SetItems[index];
                        if (otherContainer.Type != IAPContainer.EntityTypes.ITEM)
                        {
                            Debug.LogError("Unsupported IAP set container type " + container.Type + "!");
                            continue;
                        }

                        bResult = ProcessIAPItemPurchase(otherContainer.EntityID, otherContainer.Amount, bAllowAutoWeaponsEquip, bShowPopupMessages, bAgregatePopupMessages);
                    }
                    break;
                }
            default:
                Debug.LogError("Unsupported IAP container type " + container.Type + "!");
                return false;
        }

        return bResult;
    }

    //-----------------------------------------------
    private bool ProcessIAPItemPurchase(int itemID, int amount, bool bAllowAutoWeaponsEquip, bool bShowPopupMessages, bool bAgregatePopupMessages)
    {
        // Items are looked up among shop items first, then artifacts; an unknown ID logs an error
        // and returns false.
        Item item = ShopsManager.S.GetAnyShopItem(itemID);
        if (item == null)
        {
            item = ArtifactsDescriptions.S.GetItemByID(itemID);
        }

        if (item == null)
        {
            Debug.LogError("Item " + itemID + " can not be purchased, because its identifier is unknown!");
            return false;
        }

        // Special items (currency, skill points, extensions and so on) are applied at once, using
        // a clone that carries the bought amount, with statistics left unchanged; they never enter
        // the inventory.
        if (item.Type == Item.Types.SPECIAL)
        {
            item = item.Clone();
            item.Amount = amount;

            addSpecialItem(item, bShowPopupMessages, false); //special item addition

            Debug.Log("Successfully purchased special item " + item.Title);
            return true;
        }

        // A mystery box is opened by calling Use() on the looked-up item as soon as it is bought.
        // The amount is not applied and nothing goes into the inventory.
        if (item.Type == Item.Types.OPENABLE_QUEST_ITEM)
        {
            //if this item is a mystery box, then that means that we need to use it right away
            item.Use();
            
            Debug.Log("Successfully purchased mystery box " + item.Title);
            return true;
        }

        // Other items are added one unit at a time, so each unit gets its own AddItem attempt;
        // units refused for lack of space are simply not counted.
        int successfullyGivenItemsAmount = 0;

        // When popups are off, debuff popups are blocked for the loop and unblocked after it.
        if (!bShowPopupMessages)
        {
            FPSPlayer.AreDebuffPopupsBlocked = true;
        }

        for (int procecssingIndex = 0; procecssingIndex < amount; procecssingIndex++)
        {
            // Each pass clones the previous clone, so after the loop item is the last unit, whose
            // ID and title are used below.
            item = item.Clone();
            item.Amount = 1;

            ItemsStorage.AdditionStatus status = GameClient.player.Inventory.AddItem(item);
            if (status != ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE)
            {
                // A book grants its skill points on purchase, once for each unit added.
                if (item.Type == Item.Types.BOOK)
                {
                    BookItem book = (BookItem)item;
                    if (book.SkillPoints > 0)
                    {
                        GameClient.player.PlayerData.AddSkillPoints(book.SkillPoints);
                    }
                }

                //auto equip items, that need to be equipped
                if (item.Type != Item.Types.WEAPON || bAllowAutoWeaponsEquip)
                {
                    // Weapons are auto-equipped only when bAllowAutoWeaponsEquip is set; every
                    // other item is always offered to AutoEquipItem.
                    GameClient.player.AutoEquipItem(item);
                }
                
                GameClient.player.tasksManager.OnItemPickup(item, 1, false); //item crafting

                successfullyGivenItemsAmount++;
            }
        }

        if (!bShowPopupMessages)
        {
            FPSPlayer.AreDebuffPopupsBlocked = false;
        }

        // Popups cover only units actually given. With aggregation, counts are summed per ID until
        // ShowAgregatedIAPPopupMessages runs.
        if (bShowPopupMessages && successfullyGivenItemsAmount > 0)
        {
            if (bAgregatePopupMessages)
            {
                if (agregatedIAPItemsMap.ContainsKey(item.ID))
                {
                    agregatedIAPItemsMap[item.ID] += successfullyGivenItemsAmount;
                }
                else
                {
                    agregatedIAPItemsMap.Add(item.ID, successfullyGivenItemsAmount);
                }
            }
            else
            {
                UI.ShowPickedItemPopupMessage(item.ID, successfullyGivenItemsAmount);
            }
        }
        
        if (successfullyGivenItemsAmount == amount)
        {
            Debug.Log("Successfully purchased " + item.Title);
        }
        else
        {
            Debug.LogError("Failed to give player purchased items!");
        }

        // True only when every unit was given. Buying 3 with room for 2 shows x2 (if popups are
        // on), logs an error and returns false.
        return successfullyGivenItemsAmount == amount;
    }

    //-----------------------------------------------
    public bool ProcessIAPItemRefund(IAPContainer container)
    {
        // Takes back what an IAP container granted. SET containers are handled child by child, as
        // in the purchase path, and the result is the last child's.
        bool bResult = false;
        switch (container.Type)
        {
            case IAPContainer.EntityTypes.ITEM:
                {
                    bResult = ProcessIAPItemRefund(container.EntityID, container.Amount);
                    break;
                }
            case IAPContainer.EntityTypes.SET:
                {
                    for (int index = 0; index < container.SetItems.Count; index++)
                    {
                        IAPContainer otherContainer = container.SetItems[index];
                        if (otherContainer.Type != IAPContainer.EntityTypes.ITEM)
                        {
                            Debug.LogError("Unsupported IAP set container type " + container.Type + "!");
                            continue;
                        }

                        bResult = ProcessIAPItemRefund(otherContainer.EntityID, otherContainer.Amount);
                    }
                    break;
                }
            default:
                Debug.LogError("Unsupported IAP container type " + container.Type + "!");
                return false;
        }

        return bResult;
    }

    //-----------------------------------------------
    private bool ProcessIAPItemRefund(int itemID, int amount)
    {
        Item item = ShopsManager.S.GetAnyShopItem(itemID);
        if (item == null)
        {
            item = ArtifactsDescriptions.S.GetItemByID(itemID);
        }

        if (item == null)
        {
            Debug.LogError("Item " + itemID + " can not be refunded, because its identifier is unknown!");
            return false;
        }

        // Only skill-point special items can be refunded. The points removed are the smaller of
        // the balance and the amount, so a balance of 3 against a refund of 5 removes 3, and the
        // popup shows the signed value, x -3. Other special items return false.
        if (item.Type == Item.Types.SPECIAL)
        {
            SpecialItem specialItem = (SpecialItem)item;
            if (specialItem.SpecialType == SpecialItem.Types.SKILL_POINTS)
            {
                int refundedSkillPointsAmount = -Mathf.Min(GlobalPlayerData.S.SkillPoints, amount);
                PlayerData.AddSkillPoints(refundedSkillPointsAmount, false);

                if (HUD.Instance != null)
                {
                    HUD.Instance.ShowPopupMessage(Locale.Instance.Get("Items/SKILL_POINTS") + " x " + refundedSkillPointsAmount, 1.0f, UIColors.Instance.ExpiredItemMessageColor, "Items", "skill_points");
                }

                return true;
            }
        }
        else
        {
            // Each unit is refunded separately by removing one unit from a chosen stack; a unit
            // with no stack left simply isn't counted.
            int successfullyRefundedItemsAmount = 0;
            for (int index = 0; index < amount; index++)
            {
                List<Item> playerItems = GameClient.player.Inventory.GetItemsByID(itemID);
                if (playerItems != null && playerItems.Count > 0)
                {
                    Item tempItem = playerItems[0];
                    ArmorItem tempArmorItem = null;
                    WeaponItem tempWeaponItem = null;
                    Item tempArtifact = null;

                    //choose the item to delete more cleverly
                    for (int playerItemIndex = 0; playerItemIndex < playerItems.Count; playerItemIndex++)
                    {
                        // Armour and weapons give up the stack with the lowest durability, and
                        // expiring items the stack that expires first; for anything else the first
                        // listed stack is used.
                        Item currentItem = playerItems[playerItemIndex];
                        if (item.Type == Item.Types.ARMOR)
                        {
                            ArmorItem currentArmor = (ArmorItem)currentItem;
                            if (tempArmorItem == null || currentArmor.Durability < tempArmorItem.Durability)
                            {
                                tempArmorItem = currentArmor;
                                tempItem = currentItem;
                            }
                        }
                        else if (item.Type == Item.Types.WEAPON)
                        {
                            WeaponItem currentWeapon = (WeaponItem)currentItem;
                            if (tempWeaponItem == null || currentWeapon.Durability < tempWeaponItem.Durability)
                            {
                                tempWeaponItem = currentWeapon;
                                tempItem = currentItem;
                            }
                        }
                        else if (item.Expires)
                        {
                            if (tempArtifact == null || currentItem.ExpirationTime < tempArtifact.ExpirationTime)
                            {
                                tempArtifact = currentItem;
                                tempItem = currentItem;
                            }
                        }
                    }

                    // With bRefund true, ThrowItemAway neither returns the item's skill-point cost
                    // nor counts the unit as thrown away.
                    GameClient.player.ThrowItemAway(tempItem, 1, true);
                    successfullyRefundedItemsAmount++;

                    if (HUD.Instance != null)
                    {
                        HUD.Instance.ShowPopupMessage(tempItem.Title, 2.0f, UIColors.Instance.ExpiredItemMessageColor, "Items", item.IconName, string.Empty, "strikeout");
                    }
                }
            }

            if (successfullyRefundedItemsAmount == amount)
            {
                Debug.Log("Successfully refunded " + item.Title);
            }
            // True only if every unit was found and removed.
            return successfullyRefundedItemsAmount == amount;
        }

        return false;
    }

    //-----------------------------------------------
    public void ShowAgregatedIAPPopupMessages()
    {
        // Shows one popup per item ID collected with bAgregatePopupMessages, then empties the map
        // for the next batch.
        foreach (KeyValuePair<int, int> pair in agregatedIAPItemsMap)
        {
            UI.ShowPickedItemPopupMessage(pair.Key, pair.Value);
        }
        agregatedIAPItemsMap.Clear();
    }

    //-----------------------------------------------
    public Item BuyItem(ShopData shop, Item item, RecipeData recipe, int quantity, ref bool bError, bool bConstruction = false)
    {
        // Handles both shop purchases (recipe null) and crafts. A recipe fixes the quantity at
        // recipe.Amount and makes the price zero. A shop purchase must afford price times quantity
        // and is charged once after the loop. Ingredient checks are skipped for constructions.
        // Returns the last item stored or the special item, or null with bError set.
        bError = false;
        if (recipe != null)
        {
            quantity = recipe.Amount;
        }

        Item outItem = null;
        Item.CurrencyTypes currencyType = Item.CurrencyTypes.Ingame;
        long actualPrice = recipe != null ? 0 : GetOperationPrice(ServiceOperations.BUY_ITEM, item, out currencyType);
        if (recipe == null && !PlayerData.CanAffordPrice(currencyType, actualPrice * quantity))
        {
            Debug.LogError("Secondary check has failed - not enough money for item purchase!");
            bError = true;
            return null;
        }

        bool bCollectibleIsExtension = false;
        // bCollectibleIsExtension is set when an installed extension satisfies the requirement; in
        // that case no collectibles are taken below.
        if (!bConstruction && !DoesPlayerHaveEnoughCollectiblesForPurchase(item, recipe, out bCollectibleIsExtension))
        {
            Debug.LogError("Secondary check has failed - player doesn't have enough collectible for item purchase!");
            bError = true;
            return null;
        }

        bool bSpecialItemPurchased = false;
        // Timed recipes get a side storage that receives copies of the ingredients taken, so
        // CancelItemCraft can give them back.
        ItemsStorage tempStorage = recipe != null && recipe.BaseCraftTime > 0 ? new ItemsStorage() : null;
        // One pass per unit. Ingredients are taken on each pass unless NoCraftLimits, a
        // construction or an extension applies; research recipes only need their ingredients to be
        // present.
        for (int index = 0; index < quantity; index++)
        {
            if (!ShopWindow.NoCraftLimits && !bConstruction)
            {
                if (recipe != null || item.ShopInfo != null)
                {
                    if (!bCollectibleIsExtension)
                    {
                        Dictionary<int, int> requiredItemsMap = recipe != null ? recipe.RequiredIngredientsMap : item.ShopInfo.RequiredCollectiblesMap;

                        // A local list, separate from the tempItemsList field, passed to
                        // TakePlayerItems as scratch space.
                        BetterList<Item> tempItemsList = new BetterList<Item>();
                        foreach (KeyValuePair<int, int> requiredItemsPair in requiredItemsMap)
                        {
                            // Every required item must still be in the inventory; if one is
                            // missing, the purchase stops with bError set, and items already taken
                            // earlier in the same call stay taken.
                            List<Item> extraCollectibles = Inventory.GetItemsByID(requiredItemsPair.Key);
                            if (extraCollectibles != null)
                            {
                                extraCollectibles = new List<Item>(extraCollectibles);
                            }
                            if (extraCollectibles == null || extraCollectibles.Count == 0)
                            {
                                Debug.LogError("Failed to purchase item " + item + " - global logic failure!");
                                bError = true;
                                return null;
                            }

                            if (recipe == null || !recipe.IsResearch)
                            {
                                int requiredAmount = requiredItemsPair.Value;
                                // requiredAmount comes back reduced by what was taken. Anything
                                // left means the inventory held too few, and the purchase stops
                                // with bError set.
                                TakePlayerItems(requiredItemsPair.Key, ref tempItemsList, ref requiredAmount, tempStorage);
                                if (requiredAmount > 0)
                                {
                                    Debug.LogError("Failed to purchase item " + item + " - global logic failure - collectible items desynchronization!");
                                    bError = true;
                                    return null;
                                }
                            }
                        }
                    }
                }
            }

            // Special items are applied on each pass through addSpecialItem and returned as
            // outItem.
            if (item.Type == Item.Types.SPECIAL)
            {
                bSpecialItemPurchased = true;
                addSpecialItem(item);
                
                outItem = item;
            }
            else
            {
                // A timed recipe queues one CraftedItemData for the full quantity and then leaves
                // the loop, so only one pass of ingredients is taken. With recipe.Amount 3, the
                // ingredients for one pass are consumed and one entry with Quantity 3 is queued.
                if (recipe != null && recipe.BaseCraftTime > 0)
                {
                    BetterList<CraftedItemData> craftedItems = null;
                    if (!CraftedItemsMap.TryGetValue(recipe.ID, out craftedItems))
                    {
                        craftedItems = new BetterList<CraftedItemData>();
                        CraftedItemsMap.Add(recipe.ID, craftedItems);
                    }
                    CraftedItemData data = new CraftedItemData(recipe.ID, recipe.ResultingItemID, quantity, Time.time, tempStorage);
                    craftedItems.Add(data);
                    
                    float distance = 0.0f;

                    // For station recipes, the nearest station's position is stored so
                    // UpdateCraftedItemsProgress can later give the finished craft to the station
                    // nearest that point. If no station is found, only an error is logged and the
                    // craft still stays queued.
                    switch (recipe.Type)
                    {
                        case RecipeData.Types.CAMPFIRE:
                            float campfireDistance;
                            ICampfireConstruction campfire = PlayerData.GetClosestCampfire(FPSPlayer.Instance.CachedTransform.position, false, out campfireDistance);
                            if (campfire != null)
                            {
                                data.NearestLinkedEntityPosition = campfire.CachedTransform.position;
                            }
                            else
                            {
                                Debug.LogError("Fatal campfire crafting logic failure!");
                            }
                            break;
                        case RecipeData.Types.FIREPLACE:
                            float fireplaceDistance;
                            ICampfireConstruction fireplace = PlayerData.GetClosestFireplace(FPSPlayer.Instance.CachedTransform.position, false, out fireplaceDistance);
                            if (fireplace != null)
                            {
                                data.NearestLinkedEntityPosition = fireplace.CachedTransform.position;
                            }
                            else
                            {
                                Debug.LogError("Fatal fireplace crafting logic failure!");
                            }
                            break;
                        case RecipeData.Types.FUMATORY:
                            Fumatory fumatory = Fumatory.GetNearest(FPSPlayer.Instance.CachedTransform.position, false, out distance);
                            if (fumatory != null)
                            {
                                data.NearestLinkedEntityPosition = fumatory.CachedTransform.position;
                            }
                            else
                            {
                                Debug.LogError("Fatal fumatory crafting logic failure!");
                            }
                            break;
                        case RecipeData.Types.POT_STILL:
                            PotStill potStill = PotStill.GetNearest(FPSPlayer.Instance.CachedTransform.position, false, out distance);
                            if (potStill != null)
                            {
                                data.NearestLinkedEntityPosition = potStill.CachedTransform.position;
                            }
                            else
                            {
                                Debug.LogError("Fatal pot still crafting logic failure!");
                            }
                            break;
                        case RecipeData.Types.STOVE:
                            Stove stove = Stove.GetNearest(FPSPlayer.Instance.CachedTransform.position, false, out distance);
                            if (stove != null)
                            {
                                data.NearestLinkedEntityPosition = stove.CachedTransform.position;
                            }
                            else
                            {
                                Debug.LogError("Fatal stove crafting logic failure!");
                            }
                            break;
                    }

                    // Blocking crafts add one movement block, released when the craft completes or
                    // is cancelled. Non-blocking crafts grant ingredient replacements now;
                    // blocking ones receive them in CompleteItemCraft.
                    if (recipe.IsBlockingCraft)
                    {
                        PlayerData.MovementBlocksCount++;
                    }
                    else
                    {
                        CompensateCraft(recipe);
                    }
                    break;
                }
                
                // Instant items are stored with a new server ID each, drawn from
                // Account.GetNewItemServerID passed as a delegate; VIP items are activated right
                // after storing.
                Inventory.AddItem(item, out outItem, false, Account.GetNewItemServerID);
                if (item.Type == Item.Types.VIP)
                {
                    VIPItem vip = (VIPItem)outItem;
                    vip.Activate();
                }
            }            
        }

        if (recipe == null)
        {
            // The charge is taken once for the whole quantity: a price of 25 and a quantity of 4
            // cost 100.
            PlayerData.AddMoney(currencyType, -actualPrice * quantity);
        }

        // Non-special shop purchases are offered to AutoEquipItem and reported to tasks using the
        // passed item and its Amount.
        if (recipe == null && !bSpecialItemPurchased)
        {
            AutoEquipItem(item);
            tasksManager.OnItemPickup(item, item.Amount, false); //item crafting
        }
        
        return outItem;
    }

    //-----------------------------------------------
    public void CompensateCraft(RecipeData recipe)
    {
        // Aggregation collects all replacement grants into one batch of pickup popups.
        UI.StartItemsAggregation();

        foreach (KeyValuePair<int, int> pair in recipe.RequiredIngredientsMap)
        {
            CompensateUsedItem(pair.Key, pair.Value, true);
        }

        UI.FinishItemsAggregationAndShowPopupMessages(UI.AggregationMessages.PICKUP);
    }

    //-----------------------------------------------
    public void CompensateUsedItem(int itemID, int usedAmount, bool bAllowAgregation)
    {
        // If the ingredient has a replacement entry, the replacement shop item is granted
        // usedAmount times its template Amount, one unit per AddItem: using 2 of an ingredient
        // whose replacement template has Amount 3 gives 6 units. Ingredients with no entry, or
        // whose replacement item is unknown, give nothing.
        CraftReplacementData replacementData = null;
        if (GameSettings.S.CraftIngredientsReplacementMap.TryGetValue(itemID, out replacementData))
        {
            Item item = ShopsManager.S.GetAnyShopItem(replacementData.ItemID);
            if (item != null)
            {
                int compensatedAmount = usedAmount * item.Amount;
                for (int index = 0; index < compensatedAmount; index++)
                {
                    Item tempItem = item.Clone();
                    tempItem.Amount = 1;
                    Inventory.AddItem(tempItem, true);
                }
                
                if (bAllowAgregation)
                {
                    UI.RegisterAggregatedItem(replacementData.ItemID, compensatedAmount);
                }
                else
                {
                    UI.ShowPickedItemPopupMessage(replacementData.ItemID, compensatedAmount);
                }
            }
        }
    }

    //-----------------------------------------------
    public void CompleteItemCraft(CraftedItemData craftData, ItemsStorage alternativeStorage = null)
    {
        // Delivers the result of a finished craft into alternativeStorage when one is given, and
        // otherwise into the inventory. Calls with alternativeStorage skip auto-equip, task
        // updates, popups and CompleteSomething.
        ItemsStorage storageToUse = alternativeStorage != null ? alternativeStorage : Inventory;

        Item outItem = null;
        Item item = ShopsManager.S.GetAnyShopItem(craftData.ItemID);
        if (item == null)
        {
            item = ArtifactsDescriptions.S.GetItemByID(craftData.ItemID);
        }

        // A virtual book is not stored. Finishing it grants its skill points and, for ordinary
        // completions, opens its information window instead.
        bool bBrush = false;
        if (item.Type == Item.Types.BOOK)
        {
            BookItem book = (BookItem)item;
            bBrush = book.IsVirtual;
            if (bBrush)
            {
                //original book had been crafted    
                if (book.SkillPoints > 0)
                {
                    PlayerData.AddSkillPoints(book.SkillPoints);

                    if (HUD.Instance != null)
                    {
                        HUD.Instance.ShowPopupMessage(string.Format(Locale.Instance.Get("Items/SKILL_POINTS") + " x " + book.SkillPoints), 1.0f, UIColors.Instance.ItemPickupMessageColor, "Items", "skill_points");
                    }
                }
            }
        }

        // Craft mastery above 1 works on a clone, so the shop template is unchanged. Expiry delay
        // and duration grow by 1 + (factor - 1) / 2, so a factor of 1.4 gives 1.2. Weapon wear per
        // attack and armour wear per damage taken are divided by the factor.
        if (!bBrush)
        {
            //apply craft mastery
            if (GameClient.player.PlayerData.Boosts.CraftMasteryFactor > 1.0f)
            {
                item = item.Clone();
                if (item.Expires)
                {
                    float delayMultiplicator = 1.0f + (GameClient.player.PlayerData.Boosts.CraftMasteryFactor - 1.0f) * 0.5f;
                    item.ExpirationDelay *= delayMultiplicator;
                    item.ExpirationDuration *= delayMultiplicator;
                }
                if (item.Type == Item.Types.WEAPON)
                {
                    WeaponItem weaponItem = (WeaponItem)item;
                    weaponItem.DurabilityPerAttack /= GameClient.player.PlayerData.Boosts.CraftMasteryFactor;
                }
                else if (item.Type == Item.Types.ARMOR)
                {
                    ArmorItem armorItem = (ArmorItem)item;
                    armorItem.DurabilityPerTakenDamage /= GameClient.player.PlayerData.Boosts.CraftMasteryFactor;
                }
            }
            
            // The same item is added Quantity times, each time with a new server ID; outItem ends
            // up as the result of the last add.
            for (int index = 0; index < craftData.Quantity; index++)
            {
                storageToUse.AddItem(item, out outItem, false, Account.GetNewItemServerID);
            }
        }
        
        // A crafted VIP item is activated at once.
        if (item.Type == Item.Types.VIP)
        {
            VIPItem vip = (VIPItem)outItem;
            vip.Activate();
        }

        //do not equip items and do not update tasks if this craft was manually triggered from some other system
        if (!bBrush && alternativeStorage == null)
        {
            AutoEquipItem(outItem);
            tasksManager.OnItemPickup(outItem, craftData.Quantity, false); //item crafting
        }

        // Blocking recipes receive their ingredient replacements here, because BuyItem skipped
        // that step for them.
        RecipeData recipe = RecipesManager.S[craftData.RecipeID];
        if (recipe.IsBlockingCraft)
        {
            CompensateCraft(recipe);
        }

        // Construction crafts skip statistics, story events, movement block release, popups and
        // the completion callback; BuildConstruction covers them.
        if (recipe != null && recipe.Type == RecipeData.Types.CONSTRUCTION)
        {
        }
        else
        {
            //statistics (items crafted)
            if (!bBrush)
            {
                PlayerStatistics.CraftedItemsPerDay++;
                PlayerStatistics.CurrentPlaythroughCraftedItems++;
                PlayerStatistics.TotalCraftedItems++;
            }

			// In story modes each finished craft is reported under the recipe's identifier, with
			// separate event names for the two story modes.
			if (GlobalPlayerData.S.IsStoryMode())
			{				
				string eventName = GlobalPlayerData.S.CurrentGameMode == GameModes.STORY2 ? "Story2 item craft" : "Story item craft";
				string recipeIdentifier = RecipeIdentifiers.S.GetValue(craftData.RecipeID);
				AppsFlyer.TrackEvent(eventName, recipeIdentifier);
				AppMetrica.TempMap.Clear();
				AppMetrica.TempMap.Add("ID", recipeIdentifier);
				AppMetrica.Instance.ReportEvent(eventName, AppMetrica.TempMap);
				if (GoogleAnalyticsV4.instance != null) { GoogleAnalyticsV4.instance.LogEvent(eventName, recipeIdentifier); }
				UnityEngine.Cloud.Analytics.UnityAnalytics.SendCustomEvent(eventName, "ID", recipeIdentifier);
			}

            // Releases the movement block that BuyItem took when this blocking craft started.
            if (recipe != null && recipe.IsBlockingCraft)
            {
                PlayerData.MovementBlocksCount--;
            }

            if (alternativeStorage == null)
            {
                if (bBrush)
                {
                    UI.ShowItemInformationWindow(item);
                }
                else if (item.Title.Length > 0)
                {
                    HUD.Instance.ShowPopupMessage(HUD.PopupMessageAnimationTypes.FROM_CENTER_TO_INVENTORY, item.Title, 1.0f, 
                        UIColors.Instance.ItemPickupMessageColor, "Items", item.IconName);
                }
            }

            // Listeners receive the template or the mastery clone.
            if (OnItemCraftCompleted != null) OnItemCraftCompleted(item);

            if (alternativeStorage == null)
            {
                PlayerData.CompleteSomething(CompletionType.Craft);
            }
        }
    }

    //-----------------------------------------------
    public void CancelItemCraft(int recipeID)
    {
        // Cancels every queued craft of a recipe at once. Each ingredient unit held in the crafts'
        // side storages comes back independently with IngredientsRecoveryProbability percent
        // chance, and always at 100 or more; at 60, a unit comes back when Random.value is at most
        // 0.6. Lost units are summed per ID and shown as one message each.
        BetterList<CraftedItemData> tempData = null;
        if (CraftedItemsMap.TryGetValue(recipeID, out tempData))
        {
            tempRemovedItemsMap.Clear();

            RecipeData recipeData = RecipesManager.S[recipeID];
            float recoveryProbability = recipeData.IngredientsRecoveryProbability >= 100 ?
                                        1.0f : (float)recipeData.IngredientsRecoveryProbability / 100.0f;

            for (int index = 0; index < tempData.size; index++)
            {
                CraftedItemData data = tempData.buffer[index];
                if (data.RemovedItemsStorage != null)
                {
                    for (int itemIndex = 0; itemIndex < data.RemovedItemsStorage.ItemsCount; itemIndex++)
                    {
                        Item removedItem = data.RemovedItemsStorage[itemIndex];
                        for (int amountIndex = 0; amountIndex < removedItem.Amount; amountIndex++)
                        {
                            // Returned units are added one at a time; a lost unit only increments
                            // the tally.
                            if (recoveryProbability == 1.0f || UnityEngine.Random.value <= recoveryProbability)
                            {
                                Item tempItem = removedItem.Clone();
                                tempItem.Amount = 1;
                                Inventory.AddItem(tempItem, true);
                            }
                            else if (tempRemovedItemsMap.ContainsKey(removedItem.ID))
                            {
                                tempRemovedItemsMap[removedItem.ID]++;
                            }
                            else
                            {
                                tempRemovedItemsMap.Add(removedItem.ID, 1);
                            }
                        }
                    }
                }                
            }

            if (tempRemovedItemsMap.Count > 0)
            {
                foreach (KeyValuePair<int, int> pair in tempRemovedItemsMap)
                {
                    Item item = ShopsManager.S.GetAnyShopItem(pair.Key);
                    if (item == null)
                    {
                        item = ArtifactsDescriptions.S.GetItemByID(pair.Key);
                    }
                    if (item != null)
                    {
                        HUD.Instance.ShowPopupMessage(string.Format(Locale.Instance.Get("UI/LostItem"), item.Title + " x " + pair.Value),
                            2.0f, UIColors.Instance.ExpiredItemMessageColor);
                    }
                }

                tempRemovedItemsMap.Clear();
            }

            // The whole key is removed. The local list reference stays usable, so its size still
            // counts the cancelled entries.
            CraftedItemsMap.Remove(recipeID);
            // This releases the movement blocks taken when blocking crafts started.
            if (recipeData.IsBlockingCraft)
            {
                // One movement block is released per queued entry, matching the one BuyItem took
                // for each blocking craft.
                PlayerData.MovementBlocksCount -= tempData.size;
            }
        }
    }

    //-----------------------------------------------
    public void TakePlayerItems(int itemID, ref BetterList<Item> tempItemsList, ref int requiredAmount, ItemsStorage removedItemsStorage = null)
    {
        // Removes up to requiredAmount units of itemID from the inventory and reduces
        // requiredAmount by what it took; a remainder above zero tells the caller the inventory
        // held too few. Stacks are used in CraftIngredientsComparator order: with a need of 5 and
        // stacks A (3 units, expiring at 10) and B (4 units, expiring at 20), 3 come from A and 2
        // from B. If none are held, it returns with nothing changed.
        List<Item> requiredItemsList = Inventory.GetItemsByID(itemID);
        if (requiredItemsList == null || requiredItemsList.Count == 0)
        {
            return;
        }

        // The caller's list is reused as a sortable copy, so the inventory's own list is not
        // reordered.
        tempItemsList.Clear();

        for (int itemIndex = 0; itemIndex < requiredItemsList.Count; itemIndex++)
        {
            tempItemsList.Add(requiredItemsList[itemIndex]);
        }
        tempItemsList.Sort(CraftIngredientsComparator);

        int beltItemSlotID = -1;
        for (int itemIndex = 0; itemIndex < tempItemsList.size; itemIndex++)
        {
            Item item = tempItemsList.buffer[itemIndex];
            int removedAmount = Mathf.Min(item.Amount, requiredAmount);

            // When removedItemsStorage is given, a clone of each portion taken is kept there for
            // later refunds.
            if (removedItemsStorage != null)
            {
                Item storageItem = item.Clone();
                storageItem.Amount = removedAmount;
                removedItemsStorage.AddItem(storageItem, true);
            }

            // An equipped belt stack that is about to be emptied leaves its slot; throughout this
            // class, SlotID above 0 marks an item in a slot. The slot number is kept so another
            // stack of the same ID can fill it afterwards.
            if (item.EquipmentType == Item.EquipmentTypes.BELT_ITEM && item.Amount - removedAmount == 0 && item.SlotID > 0)
            {
                beltItemSlotID = item.SlotID;
                InventorySlots.RemoveItem(item);
            }

            item.Amount -= removedAmount;
            
            requiredAmount -= removedAmount;
            if (requiredAmount <= 0)
            {
                break;
            }
        }

        // Only the last emptied belt slot is remembered, and the first remaining stack of the ID
        // is placed into it.
        if (beltItemSlotID >= 0)
        {
            requiredItemsList = Inventory.GetItemsByID(itemID);
            if (requiredItemsList != null && requiredItemsList.Count > 0)
            {
                Item itemForBeltItemSlot = requiredItemsList[0];
                InventorySlots.InsertItem(itemForBeltItemSlot, beltItemSlotID);
            }
        }
    }

    //-----------------------------------------------
    private static int CraftIngredientsComparator(Item item, Item anotherItem)
    {
        // Sort order for taking ingredients. When both items expire, the earlier ExpirationTime
        // comes first; otherwise unslotted items (SlotID 0) come before slotted ones. A pair with
        // mixed expiry and equal slot status compares as 0.
        bool bBothExpire = item.Expires && anotherItem.Expires;

        if (bBothExpire && item.ExpirationTime < anotherItem.ExpirationTime)
        {
            return -1;
        }

        if (bBothExpire && item.ExpirationTime > anotherItem.ExpirationTime)
        {
            return 1;
        }

        if (item.SlotID == 0 && anotherItem.SlotID > 0)
        {
            return -1;
        }

        if (item.SlotID > 0 && anotherItem.SlotID == 0)
        {
            return 1;
        }

        return 0;
    }

    //-----------------------------------------------
    public static int ItemsMovedToWarehouseComparator(Item item, Item anotherItem)
    {
        // Order for moving to a warehouse. Expiry is reversed compared with ingredient use, so
        // stacks expiring last are moved first and those expiring soonest stay in the inventory;
        // unslotted items still come before slotted ones.
        bool bBothExpire = item.Expires && anotherItem.Expires;

        if (bBothExpire && item.ExpirationTime < anotherItem.ExpirationTime)
        {
            return 1;
        }

        if (bBothExpire && item.ExpirationTime > anotherItem.ExpirationTime)
        {
            return -1;
        }

        if (item.SlotID == 0 && anotherItem.SlotID > 0)
        {
            return -1;
        }

        if (item.SlotID > 0 && anotherItem.SlotID == 0)
        {
            return 1;
        }

        return 0;
    }

    //-----------------------------------------------
    public static int ItemsWithdrawnFromWarehouseComparator(Item item, Item anotherItem)
    {
        // Order for withdrawing: the earliest expiry comes first, and slot status is not compared.
        bool bBothExpire = item.Expires && anotherItem.Expires;

        if (bBothExpire && item.ExpirationTime < anotherItem.ExpirationTime)
        {
            return -1;
        }

        if (bBothExpire && item.ExpirationTime > anotherItem.ExpirationTime)
        {
            return 1;
        }

        return 0;
    }

    //-----------------------------------------------
    public void UpdateCraftedItemsProgress()
    {
        // Finishes every due craft and construction. A queued craft is due when Time.time reaches
        // CraftStartTime + ActualCraftTime. Station crafts are handed to the station nearest the
        // stored position; other crafts complete into the inventory. Placeholders that are in
        // progress and not paused are built once they are due.
        tempIDsList.Clear();

        float distance = 0;

        foreach (KeyValuePair<int, BetterList<CraftedItemData>> pair in CraftedItemsMap)
        {
            RecipeData recipe = RecipesManager.S[pair.Key];
            for (int dataIndex = 0; dataIndex < pair.Value.size; dataIndex++)
            {
                CraftedItemData data = pair.Value.buffer[dataIndex];

                float completeCraftTime = data.CraftStartTime + recipe.ActualCraftTime;
                if (Time.time >= completeCraftTime)
                {
                    // RemoveAt shifts later entries down, so the index steps back to examine the
                    // entry that moved into this position.
                    pair.Value.RemoveAt(dataIndex);
                    dataIndex--;

                    // Stations receive the craft data through AddCraftData and take over its
                    // completion. If no station is found near the saved point, the entry is
                    // dropped with an error.
                    switch (recipe.Type)
                    {
                        case RecipeData.Types.CAMPFIRE:
                            float campfireDistance;
                            ICampfireConstruction campfire = PlayerData.GetClosestCampfire(data.NearestLinkedEntityPosition, false, out campfireDistance);
                            if (campfire != null)
                            {
                                campfire.AddCraftData(data);
                            }
                            else
                            {
                                Debug.LogError("Fatal campfire crafting logic failure!");
                            }
                            break;
                        case RecipeData.Types.FIREPLACE:
                            float fireplaceDistance;
                            ICampfireConstruction fireplace = PlayerData.GetClosestFireplace(data.NearestLinkedEntityPosition, false, out fireplaceDistance);
                            if (fireplace != null)
                            {
                                fireplace.AddCraftData(data);
                            }
                            else
                            {
                                Debug.LogError("Fatal fireplace crafting logic failure!");
                            }
                            break;
                        case RecipeData.Types.FUMATORY:
                            Fumatory closestFumatory = Fumatory.GetNearest(data.NearestLinkedEntityPosition, false, out distance);
                            if (closestFumatory != null)
                            {
                                closestFumatory.AddCraftData(data);
                            }
                            else
                            {
                                Debug.LogError("Fatal fumatory crafting logic failure!");
                            }
                            break;
                        case RecipeData.Types.POT_STILL:
                            PotStill closestPotStill = PotStill.GetNearest(data.NearestLinkedEntityPosition, false, out distance);
                            if (closestPotStill != null)
                            {
                                closestPotStill.AddCraftData(data);
                            }
                            else
                            {
                                Debug.LogError("Fatal pot still crafting logic failure!");
                            }
                            break;
                        case RecipeData.Types.STOVE:
                            Stove closestStove = Stove.GetNearest(data.NearestLinkedEntityPosition, false, out distance);
                            if (closestStove != null)
                            {
                                closestStove.AddCraftData(data);
                            }
                            else
                            {
                                Debug.LogError("Fatal fumatory crafting logic failure!");
                            }
                            break;
                        default:
                            // CompleteItemCraft does not change CraftedItemsMap, so the
                            // enumeration stays valid.
                            CompleteItemCraft(data);
                            break;
                    }

                    // Empty lists are collected here and removed after the loop, once the
                    // dictionary is no longer being enumerated.
                    if (pair.Value.size == 0)
                    {
                        tempIDsList.Add(pair.Key);
                    }
                }
            }
        }

        for (int index = 0; index < tempIDsList.size; index++)
        {
            int recipeID = tempIDsList.buffer[index];
            CraftedItemsMap.Remove(recipeID);
        }

        for (int index = 0; index < ConstructionPlaceholderTrigger.AllPlaceholders.Count; index++)
        {
            ConstructionPlaceholderTrigger trigger = ConstructionPlaceholderTrigger.AllPlaceholders[index];
            ConstructionPlaceholder placeholder = trigger.Placeholder;
            // Paused placeholders keep waiting; their start time is not moved here.
            if (!placeholder.IsConstructionInProgress() || placeholder.IsCraftPaused)
            {
                continue;
            }
            RecipeData recipe = RecipesManager.S[placeholder.RecipeID];
            float completeCraftTime = placeholder.CraftStartTime + recipe.ActualCraftTime;
            if (Time.time >= completeCraftTime)
            {
                Item item = ShopsManager.S.GetAnyShopItem(placeholder.ItemID);
                if (BuildConstruction(trigger, item, recipe.ID))
                {
                    // On a successful build, the movement block from StartBuildingConstruction is
                    // released and the placeholder object is destroyed; a failed build is tried
                    // again on the next call.
                    PlayerData.MovementBlocksCount--;
                    GameObject.Destroy(trigger.CachedGameObject);
                }
            }
        }
    }

    //-----------------------------------------------
    public bool RepairItem(Item item)
    {
        // Repair is priced at RepairPrice. The item is repaired before the money is taken, and
        // nothing happens if the price can't be paid.
        Item.CurrencyTypes currencyType = Item.CurrencyTypes.Ingame;
        long actualPrice = GetOperationPrice(ServiceOperations.REPAIR_ITEM, item, out currencyType);
        if (!PlayerData.CanAffordPrice(currencyType, actualPrice))
        {
            Debug.LogError("Secondary check has failed - not enough money for item repair!");
            return false;
        }
        
        item.Repair();

        PlayerData.AddMoney(currencyType, -actualPrice);
        return true;
    }

    //-----------------------------------------------
    public bool SellItem(Item item, int quantity)
    {
        // Asking for more than the stack holds sells the whole stack. Selling the whole stack of a
        // slotted item frees its slot first.
        if (quantity > item.Amount)
        {
            quantity = item.Amount;
        }

        Item.CurrencyTypes currencyType = Item.CurrencyTypes.Ingame;
        long actualPrice = GetOperationPrice(ServiceOperations.SELL_ITEM, item, out currencyType);

        if (item.SlotID > 0 && quantity == item.Amount)
        {
            GameClient.player.InventorySlots.RemoveItem(item);
        }

        item.Amount -= quantity;
        // Paid at SalePrice per unit in in-game currency: 4 requested from a stack of 3 at 15 each
        // pays 45. Always returns true.
        PlayerData.AddMoney(currencyType, actualPrice * quantity);
        return true;
    }

    //-----------------------------------------------
    public bool ThrowItemAway(Item item, int quantity, bool bRefund = false)
    {
        // Quantity is clamped to the stack size, the same way as in SellItem.
        if (quantity > item.Amount)
        {
            quantity = item.Amount;
        }

        if (item.SlotID > 0 && quantity == item.Amount)
        {
            int slot = item.SlotID;
            GameClient.player.InventorySlots.RemoveItem(item);
            // Discarding an equipped backpack puts the default backpack, recorded in
            // PlayerData.DefaultBackpackID by givePlayerDefaultItems, into the freed slot if the
            // inventory still holds one.
            if (item.EquipmentType == Item.EquipmentTypes.BACKPACK)
            {
                List<Item> bagItems = Inventory.GetItemsByID(GameClient.player.PlayerData.DefaultBackpackID);
                if (bagItems != null && bagItems.Count > 0)
                {
                    Item defaultBag = bagItems[0];
                    if (defaultBag != null)
                    {
                        GameClient.player.InventorySlots.InsertItem(defaultBag, slot);
                    }
                }
            }
        }

        if (!bRefund)
        {
            // Discarding gives back the item's skill-point cost once per call, whatever the
            // quantity; refunds skip this.
            int costInSkillPoints = item.CostInSkillPoints;
            if (costInSkillPoints > 0)
            {
                PlayerData.AddSkillPoints(costInSkillPoints);
            }
        }

        item.Amount -= quantity;
        if (!bRefund)
        {
            PlayerStatistics.TotalThrownAwayItems += quantity;
        }
        
        // Tasks are told about -quantity in every case, refund or not.
        tasksManager.OnItemPickup(item, -quantity, false);
        return true;
    }

    //-----------------------------------------------
    public bool BuildConstructionPlaceholder(Item item, RecipeData recipe, bool bPlacedManually = false)
    {
        // Spawns a construction's placeholder in front of the player. It loads the resource named
        // after the item with the Placeholder suffix, moves it to a free spot found by
        // adjustPlaceholderSpawnPosition, attaches the ConstructionPlaceholder data, and gives it
        // a short-lived rigidbody so it settles onto the ground.
        GameObject prefab = Resources.Load<GameObject>(item.PrefabName + "Placeholder");
        if (prefab == null)
        {
            Debug.LogError("Can't spawn placeholder - prefab " + item.PrefabName + "Placeholder" + " can't be loaded!");
            return false;
        }

        // Turrets are not tilted to match the ground; manual placement mode can also turn tilting
        // off.
        bool bAlignToGround = item.Type != Item.Types.TURRET;

        if (bPlacedManually && ConstructionPlaceholderTrigger.UseManualPlaceholderPlacementMode && !ConstructionPlaceholderTrigger.AllowManualPlaceholderPlacementModeAlignToGround)
        {
            bAlignToGround = false;
        }

        GameObject go = (GameObject)GameObject.Instantiate(prefab);
        Transform t = go.transform;
        t.parent = G.S.GetObjectParent(go);        

        // The search starts PlayerSirenSpawnDistance ahead of the player along its forward vector.
        Vector3 initialPos = FPSPlayer.Instance.CachedTransform.position + FPSPlayer.Instance.CachedTransform.forward * GameSettings.S.PlayerSirenSpawnDistance;
        // adjustPlaceholderSpawnPosition sets t.position itself, both while searching and at the
        // end.
        Vector3 positionAfterAdjustment = adjustPlaceholderSpawnPosition(t, t.collider, initialPos, bAlignToGround);
        //we need to make sure that placeholder raycast collider is always a few meters above the surface we've found to avoid hitting something else
        positionAfterAdjustment.y += 10.0f;
        
        // The overload below ties the placeholder data to the new object; it fails only when there
        // is no player.
        bool bResult = BuildConstructionPlaceholder(item, recipe, go, bPlacedManually);
        if (!bResult)
        {
            return false;
        }

        go.layer = 29; //trigger layer

        ConstructionPlaceholderTrigger trigger = go.GetComponent<ConstructionPlaceholderTrigger>();
        BoxCollider collider = go.GetComponent<BoxCollider>();        
        if (collider != null)
        {
            // The box collider is made solid so the temporary rigidbody can collide while the
            // placeholder settles.
            collider.isTrigger = false;
        }

        //add a rigidbody to be sure that placeholder beginning position is correct
        trigger.TempRigidBody = trigger.CachedGameObject.AddComponent<Rigidbody>();
        trigger.TempRigidBody.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
        // Only vertical movement is left free and all rotation is frozen, so the placeholder can
        // only drop straight down; drag slows the fall.
        trigger.TempRigidBody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
        trigger.TempRigidBody.drag = 1.0f;
        trigger.TempRigidBody.angularDrag = 100.0f;
        trigger.TempRigidBody.freezeRotation = true;
        // The rigidbody is marked for removal one second from now.
        trigger.TempRigidbodyRemovalTime = Time.time + 1.0f;

        return true;
    }

    //-----------------------------------------------
    public bool BuildConstructionPlaceholder(Item item, RecipeData recipe, GameObject go, bool bPlacedManually)
    {
        // Needs a live player. Placeholder storage is not serialized, but crafting still needs a
        // server ID, so one is derived from the placeholder count. The storage's weight limit is
        // unlimited and it remembers the recipe. The prefab must carry a
        // ConstructionPlaceholderTrigger.
        if (FPSPlayer.Instance == null)
        {
            return false;
        }

        //building placeholders can't be serialized but should still have an ID because of construction crafting algorithm
        ConstructionPlaceholder placeholder = new ConstructionPlaceholder();
        placeholder.ServerID = ConstructionPlaceholdersInitialServerID + ConstructionPlaceholderTrigger.AllPlaceholders.Count;
        placeholder.WeightLimit = int.MaxValue;
        placeholder.RecipeID = recipe.ID;

        ConstructionPlaceholderTrigger trigger = go.GetComponent<ConstructionPlaceholderTrigger>();
        trigger.Placeholder = placeholder;
        trigger.PrefabName = item.PrefabName + "Placeholder";

        return true;
    }

    //-----------------------------------------------
    private Vector3 adjustPlaceholderSpawnPosition(Transform t, Collider collision, Vector3 initialPos, bool bAlignToGround)
    {
        // Searches up to 900 steps for a spot for the placeholder, moving transformedPos after
        // each rejected try, then drops the result onto the surface below. If no step succeeds,
        // the last tried position is used; the attempt count is logged either way.
        Vector3 transformedPos = initialPos;
        LayerMask raycastDownLayerMask = (LayerMask)(-536865776);
        System.Type interactiveType = typeof(IInteractiveEntity);

        // The initial yaw is random between -90 and 90 degrees; it steers the steps taken after a
        // rejection.
        float rotationAngle = UnityEngine.Random.Range(0.0f, 180.0f) - 90.0f;
        Vector3 rotationEuler = new Vector3(0.0f, rotationAngle, 0.0f);
        Quaternion spawnRotation = Quaternion.Euler(rotationEuler);

        RaycastHit initialHit;
        NavMeshHit navMeshHit;
        int attemptNo = 0;
        int moveForwardUntilAttempt = 0;
        for (; attemptNo < 900; attemptNo++)
        {
            // Each try snaps to the nearest navmesh point within 10 units for area mask 1, then
            // lifts the point by twice the player's height so it can cast down from above.
            if (NavMesh.SamplePosition(transformedPos, out navMeshHit, 10.0f, 1))
            {
                transformedPos = navMeshHit.position;
            }
            transformedPos = transformedPos + FPSPlayer.Instance.CachedTransform.up * FPSPlayer.Instance.Collision.height * 2;

            // If the downward ray finds nothing, the try counts as a success at the lifted point,
            // and the final downward cast later sets its height.
            bool bSpawnPositionFound = true;

            if (Physics.Raycast(transformedPos, -FPSPlayer.Instance.CachedTransform.up, out initialHit, float.PositiveInfinity, raycastDownLayerMask.value))
            {
                // && binds tighter than ||, so a layer 4 hit always rejects the try, while a
                // building hit rejects it only once attemptNo has reached moveForwardUntilAttempt.
                // A rejection picks a new random yaw, steps one unit along the rotated backward
                // direction, and holds off building rejections for the next 50 tries.
                if (initialHit.collider.gameObject.layer == 4 || (initialHit.collider.name.ToLower().Contains("building")) && attemptNo >= moveForwardUntilAttempt)
                {
                    rotationAngle = UnityEngine.Random.Range(0.0f, 360.0f);
                    rotationEuler = new Vector3(0.0f, rotationAngle, 0.0f);
                    spawnRotation = Quaternion.Euler(rotationEuler);
                    Vector3 rotatedForward = spawnRotation * -FPSPlayer.Instance.CachedTransform.forward;
                    transformedPos = transformedPos + rotatedForward;
                    moveForwardUntilAttempt = attemptNo + 50;

                    continue;
                }

                // On a usable hit, the object is put at the hit height and turned to face the
                // player around the vertical axis only.
                transformedPos.y = initialHit.point.y;
                t.position = transformedPos;
                t.LookAt(FPSPlayer.Instance.CachedTransform.position);
                t.rotation = Quaternion.Euler(0.0f, t.rotation.eulerAngles.y, 0.0f);

                //check for intersections with other objects
                foreach (Collider hitCollider in Physics.OverlapSphere(collision.bounds.center, collision.bounds.extents.magnitude))
                {
                    // A spot is rejected by overlap with a building, with a layer 31 collider, or
                    // with a non-trigger collider whose object or parent has an
                    // IInteractiveEntity. The next step along the rotated forward vector is 3
                    // units for buildings and 1 otherwise. Trigger colliders that are not
                    // buildings are ignored.
                    bool bIsBuilding = hitCollider.name.ToLower().Contains("building");
                    IInteractiveEntity interactiveComponent = null;
                    if (!bIsBuilding)
                    {
                        if (hitCollider.gameObject.layer == 31)
                        {
                            transformedPos = transformedPos + spawnRotation * FPSPlayer.Instance.CachedTransform.forward;
                            bSpawnPositionFound = false;
                            break;
                        }
                        if (hitCollider.isTrigger)
                        {
                            continue;
                        }
                        interactiveComponent = (IInteractiveEntity)hitCollider.gameObject.GetComponent(interactiveType);
                        if (interactiveComponent == null && hitCollider.transform.parent != null)
                        {
                            GameObject parentgo = hitCollider.transform.parent.gameObject;
                            interactiveComponent = (IInteractiveEntity)parentgo.GetComponent(interactiveType);
                        }
                    }
                    if (bIsBuilding || interactiveComponent != null)
                    {
                        if (bIsBuilding)
                        {
                            transformedPos = transformedPos + spawnRotation * FPSPlayer.Instance.CachedTransform.forward * 3;
                        }
                        else
                        {
                            transformedPos = transformedPos + spawnRotation * FPSPlayer.Instance.CachedTransform.forward;
                        }
                        bSpawnPositionFound = false;
                        break;
                    }
                }

                //when there is a building collider but the overlap check doesn't detect anything else
                if (bSpawnPositionFound && initialHit.collider.gameObject.layer == 31)
                {
                    transformedPos = transformedPos + spawnRotation * FPSPlayer.Instance.CachedTransform.forward;
                    bSpawnPositionFound = false;
                }
            }

            if (bSpawnPositionFound)
            {
                break;
            }
        }

        // The object is moved to the final point and, if requested, tilted to the ground.
        t.position = transformedPos;
        if (bAlignToGround)
        {
            AlignToGround(t, collision);
        }

        LayerMask placementLayerMask = (LayerMask)5120;
        // A downward cast from 10 units above the point with placementLayerMask sets the final
        // height from whichever hit RaycastAll lists first; with no hit the height stays as it is
        // and an error is logged.
        RaycastHit[] downHits = Physics.RaycastAll(transformedPos + FPSPlayer.Instance.CachedTransform.up * 10.0f, -FPSPlayer.Instance.CachedTransform.up, float.PositiveInfinity, placementLayerMask);
        if (downHits.Length > 0)
        {
            transformedPos.y = downHits[0].point.y;
        }
        else
        {
            Debug.LogError("Placeholder placement error - can't find anything beneath calculated placeholder position!");
        }

        Debug.Log("Placed construction placeholder in " + attemptNo + " attempts.");

        return transformedPos;
    }

    //-----------------------------------------------
    public bool AlignToGround(Transform t, Collider collision, bool bStrict = false)
    {
        // Sets t.up to the surface normal under the collider's four bottom corners. Helper
        // transforms from G.S are placed at the corners, and rays are cast down from one unit
        // above each. Strict mode needs all four hits; otherwise it resets up to world up and
        // returns false.
        G.S.PlaceholderBackLeftPoint.rotation = t.rotation;
        G.S.PlaceholderBackLeftPoint.position = new Vector3(collision.bounds.min.x,
                                                            collision.bounds.min.y,
                                                            collision.bounds.max.z);
        G.S.PlaceholderBackRightPoint.rotation = t.rotation;
        G.S.PlaceholderBackRightPoint.position = new Vector3(collision.bounds.max.x,
                                                              collision.bounds.min.y,
                                                              collision.bounds.max.z);
        G.S.PlaceholderFrontLeftPoint.rotation = t.rotation;
        G.S.PlaceholderFrontLeftPoint.position = new Vector3(collision.bounds.min.x,
                                                              collision.bounds.min.y,
                                                              collision.bounds.min.z);
        G.S.PlaceholderFrontRightPoint.rotation = t.rotation;
        G.S.PlaceholderFrontRightPoint.position = new Vector3(collision.bounds.max.x,
                                                               collision.bounds.min.y,
                                                               collision.bounds.min.z);

        RaycastHit backLeftDownHit;
        RaycastHit backRightDownHit;
        RaycastHit frontLeftDownHit;
        RaycastHit frontRightDownHit;

        bool bBackLeftHit = Physics.Raycast(G.S.PlaceholderBackLeftPoint.position + Vector3.up, G.S.PlaceholderBackLeftPoint.TransformDirection(Vector3.down), out backLeftDownHit);
        bool bBackRightHit = Physics.Raycast(G.S.PlaceholderBackRightPoint.position + Vector3.up, G.S.PlaceholderBackRightPoint.TransformDirection(Vector3.down), out backRightDownHit);
        bool bFrontLeftHit = Physics.Raycast(G.S.PlaceholderFrontLeftPoint.position + Vector3.up, G.S.PlaceholderFrontLeftPoint.TransformDirection(Vector3.down), out frontLeftDownHit);
        bool bFrontRightHit = Physics.Raycast(G.S.PlaceholderFrontRightPoint.position + Vector3.up, G.S.PlaceholderFrontRightPoint.TransformDirection(Vector3.down), out frontRightDownHit);

        if (bStrict)
        {
            if (!bBackLeftHit || !bBackRightHit || !bFrontLeftHit || !bFrontRightHit)
            {
                t.up = Vector3.up;
                return false;
            }
        }

        // A corner whose ray missed borrows the hit of its partner on the same back or front edge.
        if (!bBackLeftHit && bBackRightHit)
        {
            backLeftDownHit = backRightDownHit;
        }
        else if (!bBackRightHit && bBackLeftHit)
        {
            backRightDownHit = backLeftDownHit;
        }
        if (!bFrontLeftHit && bFrontRightHit)
        {
            frontLeftDownHit = frontRightDownHit;
        }
        else if (!bFrontRightHit && bFrontLeftHit)
        {
            frontRightDownHit = frontLeftDownHit;
        }

        // Summing the cross products of consecutive corners around the loop back-right, back-left,
        // front-left, front-right gives the quad's area-weighted normal, and the shared Vector3.up
        // offset cancels in the sum. The sign is flipped so the result points up for this winding.
        t.up = -(Vector3.Cross(backRightDownHit.point - Vector3.up, backLeftDownHit.point - Vector3.up) +
                 Vector3.Cross(backLeftDownHit.point - Vector3.up, frontLeftDownHit.point - Vector3.up) +
                 Vector3.Cross(frontLeftDownHit.point - Vector3.up, frontRightDownHit.point - Vector3.up) +
                 Vector3.Cross(frontRightDownHit.point - Vector3.up, backRightDownHit.point - Vector3.up)).normalized;

        return true;
    }

    //-----------------------------------------------
    public void StartBuildingConstruction(ConstructionPlaceholder placeholder, Item item, RecipeData recipe)
    {
        // Starts the construction timer on a placeholder. It records the item and Time.time, adds
        // a movement block that UpdateCraftedItemsProgress releases after the build, and makes the
        // player forget a bonus recipe so it serves only one build.
        placeholder.ItemID = item.ID;
        placeholder.CraftStartTime = Time.time;
        PlayerData.MovementBlocksCount++;
		if (recipe != null && recipe.IsBonusRecipe) { GameClient.player.PlayerData.ForgetRecipe(recipe.ID); }
        if (HUD.Instance != null)
        {
            HUD.Instance.StartCrafting(placeholder.Recipe, placeholder);
            HUD.Instance.ShowCraftShortcutButton(recipe, item, 0.0f, false);
            HUD.Instance.ShowUsedIngredientsMessages(recipe);
        }
    }

    //-----------------------------------------------
    private bool BuildConstruction(ConstructionPlaceholderTrigger placeholderTrigger, Item item, int recipeID)
    {
        // Replaces a finished placeholder with the real construction. It loads the item's prefab,
        // adds one item to the inventory with a new server ID, spawns the prefab at the
        // placeholder's position and rotation, lets the item construct itself on it, and then
        // spends that inventory unit. If the player, placeholder object, prefab or stored item is
        // missing, it returns false and leaves the placeholder in place.
        if (FPSPlayer.Instance == null)
        {
            return false;
        }

        GameObject placeholderGo = placeholderTrigger.CachedGameObject;
        if (placeholderGo == null)
        {
            Debug.LogError("Can't build construction - placeholder / game object desync!");
            return false;
        }

        GameObject prefab = Resources.Load<GameObject>(item.PrefabName);
        if (prefab == null)
        {
            Debug.LogError("Can't build construction - prefab " + item.PrefabName + " can't be loaded!");
            return false;
        }

        Item outItem = null;
        Inventory.AddItem(item, out outItem, false, Account.GetNewItemServerID);
        if (outItem == null)
        {
            Debug.LogError("Can't build construction - item crafting failed!");
            return false;
        }

        GameObject constructionGo = (GameObject)GameObject.Instantiate(prefab);
        Transform t = constructionGo.transform;
        t.parent = G.S.GetObjectParent(constructionGo);

        t.position = placeholderGo.transform.position;
        t.rotation = Quaternion.Euler(placeholderGo.transform.eulerAngles);
        outItem.Construct(constructionGo);

        // The task manager sees the construction as a use of the item before its unit is removed.
        tasksManager.OnPlayerUsedItem(outItem);
        outItem.Amount--;

        PlayerStatistics.ConstructionsBuiltPerDay++;
        PlayerStatistics.CurrentPlaythroughConstructionsBuilt++;
        PlayerStatistics.TotalConstructionsBuilt++;

        if (GlobalPlayerData.S.IsStoryMode())
        {
            string eventName = GlobalPlayerData.S.CurrentGameMode == GameModes.STORY2 ? "Story2 Built construction" : "Story Built construction";
            string recipeIdentifier = RecipeIdentifiers.S.GetValue(recipeID);

            AppsFlyer.TrackEvent(eventName, recipeIdentifier);
            AppMetrica.TempMap.Clear();
            AppMetrica.TempMap.Add("ID", recipeIdentifier);
            AppMetrica.Instance.ReportEvent(eventName, AppMetrica.TempMap);
            if (GoogleAnalyticsV4.instance != null) { GoogleAnalyticsV4.instance.LogEvent(eventName, recipeIdentifier); }
            UnityEngine.Cloud.Analytics.UnityAnalytics.SendCustomEvent(eventName, "ID", recipeIdentifier);
        }

        return true;
    }

    //-----------------------------------------------
    public Item MoveItemToWarehouse(ItemsStorage warehouse, Item inventoryItem, out ItemsStorage.AdditionStatus status, int amount = 1)
    {
        // Moves one inventory item to a warehouse. If the warehouse reports enough space, the item
        // leaves its equipment slot first and the HUD is told about books and artifacts; otherwise
        // MoveItem receives false for its space flag. Items entering the warehouse switch to its
        // expiration rate, and tasks hear about -amount, where amount defaults to 1.
        bool bEnoughSpaceExpected = true;

		PlayerData.MarkItemAsViewed(inventoryItem.ID);

        if (warehouse.IsEnoughSpace(inventoryItem))
        {
            if (HUD.Instance != null)
            {
                if (inventoryItem.Type == Item.Types.ARTIFACT || inventoryItem.Type == Item.Types.BOOK)
                {
                    HUD.Instance.OnBookOrArtifactMovedToWarehouse(inventoryItem);
                }
            }

            InventorySlots.RemoveItem(inventoryItem);
        }
        else
        {
            bEnoughSpaceExpected = false;
        }

        status = ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE;
        Item item = warehouse.MoveItem(inventoryItem, Inventory, out status, bEnoughSpaceExpected);
        if (item != null && item.Expires)
        {
            item.ChangeExpirationRate(true, warehouse.ExpirationRateMultiplicator);
        }

        if (item != null)
        {
            tasksManager.OnItemPickup(item, -amount, false); //moving items to warehouse
        }

        return item;
    }

    //-----------------------------------------------
    public ItemsStorage.AdditionStatus MoveItemToWarehouse(ItemsStorage warehouse, int itemID, int amount)
    {
        // Moves up to amount units of itemID from the inventory to a warehouse, stack by stack in
        // ItemsMovedToWarehouseComparator order. Returns ADDED when everything fits,
        // ADDED_PARTIALLY when it stopped after a partial move, and NOT_ENOUGH_SPACE when the
        // current portion's weight exceeds the room left. A missing item logs an error and returns
        // ADDED.
        ItemsStorage.AdditionStatus status = ItemsStorage.AdditionStatus.ADDED;

        List<Item> inventoryItems = Inventory.GetItemsByID(itemID);
        if (inventoryItems == null || inventoryItems.Count == 0)
        {
            Debug.LogError("MoveItemToWarehouse() logic has failed!");
            return status;
        }

        tempItemsList.Clear();

        for (int itemIndex = 0; itemIndex < inventoryItems.Count; itemIndex++)
        {
            tempItemsList.Add(inventoryItems[itemIndex]);
        }
        tempItemsList.Sort(ItemsMovedToWarehouseComparator);

        int beltItemSlotID = -1;
        int moveAmount = 0;

        for (int itemIndex = 0; itemIndex < tempItemsList.size; itemIndex++)
        {
            Item item = tempItemsList.buffer[itemIndex];

            // Each stack gives at most what is still owed; a clone of that portion is what gets
            // checked and added.
            int removedAmount = Mathf.Min(item.Amount, amount);

            PlayerData.MarkItemAsViewed(item.ID);

            Item tempItem = item.Clone();
            tempItem.Amount = removedAmount;
            if (!warehouse.IsEnoughSpace(tempItem))
            {
                // Without room for the whole portion, the amount becomes the free weight divided
                // by the portion's Weight, rounded down: with 10 free and a Weight of 4, 2 are
                // moved. A portion heavier than all the free weight returns NOT_ENOUGH_SPACE at
                // once.
                int weightAvailable = warehouse.WeightLimit - warehouse.CurrentWeight;
                if (tempItem.Weight > weightAvailable)
                {
                    return ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE;
                }

                removedAmount = Mathf.FloorToInt((float)weightAvailable / (float)tempItem.Weight);
                tempItem.Amount = removedAmount;

                status = ItemsStorage.AdditionStatus.ADDED_PARTIALLY;
            }

            Item outItem = null;
            warehouse.AddItem(tempItem, out outItem, true);
            if (outItem != null && outItem.Expires)
            {
                outItem.ChangeExpirationRate(true, warehouse.ExpirationRateMultiplicator);
            }
            
            // As with ingredients, an emptied belt stack leaves its slot, and another stack of the
            // same ID is slotted afterwards.
            if (item.EquipmentType == Item.EquipmentTypes.BELT_ITEM && item.Amount - removedAmount == 0 && item.SlotID > 0)
            {
                beltItemSlotID = item.SlotID;
                InventorySlots.RemoveItem(item);
            }

            if (HUD.Instance != null)
            {
                if (item.Type == Item.Types.ARTIFACT || item.Type == Item.Types.BOOK)
                {
                    HUD.Instance.OnBookOrArtifactMovedToWarehouse(item);
                }
            }

            item.Amount -= removedAmount;

            amount -= removedAmount;
            moveAmount += removedAmount;

            // The loop stops once the full amount is moved, or after the first partial move.
            if (amount <= 0 || status != ItemsStorage.AdditionStatus.ADDED)
            {
                break;
            }
        }

        if (beltItemSlotID >= 0)
        {
            inventoryItems = Inventory.GetItemsByID(itemID);
            if (inventoryItems != null && inventoryItems.Count > 0)
            {
                Item itemForBeltItemSlot = inventoryItems[0];
                InventorySlots.InsertItem(itemForBeltItemSlot, beltItemSlotID);
            }
        }

        // Tasks get a single notice carrying the first sorted stack and the negative total moved.
        if (tempItemsList.size > 0)
        {
            tasksManager.OnItemPickup(tempItemsList[0], -moveAmount, false); //moving items to warehouse
        }

        return status;
    }

    //-----------------------------------------------
    public ItemsStorage.AdditionStatus WithdrawItemFromWarehouse(ItemsStorage warehouse, int itemID, int amount)
    {
        ItemsStorage.AdditionStatus status = ItemsStorage.AdditionStatus.ADDED;
        // Mirror of the move above, from the warehouse into the inventory. Earliest-expiring
        // stacks go first, space is checked against the inventory, and the warehouse expiration
        // rate is undone (false) on arrival.
        List<Item> inventoryItems = warehouse.GetItemsByID(itemID);
        if (inventoryItems == null || inventoryItems.Count == 0)
        {
            Debug.LogError("WithdrawItemFromWarehouse() logic has failed!");
            return status;
        }

        tempItemsList.Clear();

        for (int itemIndex = 0; itemIndex < inventoryItems.Count; itemIndex++)
        {
            tempItemsList.Add(inventoryItems[itemIndex]);
        }
        tempItemsList.Sort(ItemsWithdrawnFromWarehouseComparator);

        int moveAmount = 0;
        for (int itemIndex = 0; itemIndex < tempItemsList.size; itemIndex++)
        {
            Item item = tempItemsList.buffer[itemIndex];

            int removedAmount = Mathf.Min(item.Amount, amount);

            Item tempItem = item.Clone();
            tempItem.Amount = removedAmount;
            if (!Inventory.IsEnoughSpace(tempItem))
            {
                int weightAvailable = Inventory.WeightLimit - Inventory.CurrentWeight;
                if (tempItem.Weight > weightAvailable)
                {
                    return ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE;
                }

                removedAmount = Mathf.FloorToInt((float)weightAvailable / (float)tempItem.Weight);
                tempItem.Amount = removedAmount;

                status = ItemsStorage.AdditionStatus.ADDED_PARTIALLY;
            }

            Item outItem = null;
            Inventory.AddItem(tempItem, out outItem, true);
            if (outItem != null && outItem.Expires)
            {
                outItem.ChangeExpirationRate(false, warehouse.ExpirationRateMultiplicator);
            }
            // Every arriving stack is offered to AutoEquipItem.
            AutoEquipItem(outItem);

            item.Amount -= removedAmount;

            amount -= removedAmount;
            moveAmount += removedAmount;

            if (amount <= 0 || status != ItemsStorage.AdditionStatus.ADDED)
            {
                break;
            }
        }

        if (tempItemsList.size > 0)
        {
            // The last argument is true only for warehouses that are neither withdrawal-only nor
            // non-expiring. On bools, & evaluates both sides and gives the same result as &&.
            tasksManager.OnItemPickup(tempItemsList[0], moveAmount, !warehouse.bWithdrawalOnly & !warehouse.bNoExpiration); //moving items from warehouse
        }

        return status;
    }

    //-----------------------------------------------
    public Item WithdrawItemFromWarehouse(ItemsStorage warehouse, Item warehouseItem, int amount = 1)
    {
        ItemsStorage.AdditionStatus status = ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE;
        // Moves a single warehouse item into the inventory and undoes the warehouse expiration
        // rate. It reports +amount to tasks using the same flag rule as above, and offers the
        // original warehouse item reference to AutoEquipItem.
        Item item = Inventory.MoveItem(warehouseItem, warehouse, out status, true);
        if (item != null && item.Expires)
        {
            item.ChangeExpirationRate(false, warehouse.ExpirationRateMultiplicator);
        }

        if (item != null)
        {
            tasksManager.OnItemPickup(item, amount, !warehouse.bWithdrawalOnly & !warehouse.bNoExpiration); //moving items from warehouse
        }

        AutoEquipItem(warehouseItem);

        return item;
    }

    //-----------------------------------------------
    public void ChangeItemSlot(Item item, int slotID)
    {
        item.SlotID = slotID;
    }

    //-----------------------------------------------
    public void GivePlayerDefaultItems(int locationID)
    {
        // Runs only on a first game start. It gives the location's default items, then the current
        // map's, then learns every admin-unlocked recipe that is not available by default.
        if (PlayerData.IsFirstGameStart)
        {
            LocationData locationData = LocationsManager.S[locationID];
            if (locationData != null)
            {
                for (int index = 0; index < locationData.DefaultPlayerItemsList.Count; index++)
                {
                    PlayerItemData data = locationData.DefaultPlayerItemsList[index];
                    givePlayerDefaultItems(data);
                }
            }

            MapDescription mapData = MapsDescriptions.S.GetMapByID(GlobalPlayerData.S.CurrentMapID);
            if (mapData != null)
            {
                for (int index = 0; index < mapData.DefaultPlayerItemsList.Count; index++)
                {
                    PlayerItemData data = mapData.DefaultPlayerItemsList[index];
                    givePlayerDefaultItems(data);
                }
            }

            HashSet<int> unlockedRecipeIDsSet = GameSettings.S.GetUnlockedRecipeIDsSet();
            if (unlockedRecipeIDsSet != null)
            {
                foreach (int recipeID in unlockedRecipeIDsSet)
                {
                    RecipeData recipe = RecipesManager.S[recipeID];
                    if (recipe != null && !recipe.IsAvailableByDefault)
                    {
                        PlayerData.LearnRecipe(recipeID);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Gives one default entry. Null entries, ItemID -1 and non-positive amounts are rejected. The
    /// shop or artifact template is cloned and its Amount multiplied, so a template of 5 with
    /// Amount 2 in the entry gives 10. The clone is stored with a new server ID and offered to
    /// AutoEquipItem; a backpack also becomes DefaultBackpackID.
    /// </summary>
    private bool givePlayerDefaultItems(PlayerItemData data)
    {
        if (data == null || data.ItemID == -1 || data.Amount <= 0)
        {
            return false;
        }

        Item item = ShopsManager.S.GetAnyShopItem(data.ItemID);
        if (item == null)
        {
            item = ArtifactsDescriptions.S.GetItemByID(data.ItemID);
        }
        item = item.Clone();
        item.Amount *= data.Amount;

        addItemToInventory(item, false, true);
        AutoEquipItem(item);
        if (item.Type == Item.Types.BACKPACK)
        {
            PlayerData.DefaultBackpackID = item.ID;
        }

        return true;
    }

    //-----------------------------------------------
    public void StartNextDay()
    {
        // Closes the current day: records survival bests for the day just finished, then advances
        // Day, clears the day's item spawns and day statistics, and reports the survived day.
        if (PlayerStatistics.SurvivedDaysRecord < PlayerData.Day)
        {
            PlayerStatistics.SurvivedDaysRecord = PlayerData.Day;
        }

        switch (GlobalPlayerData.S.CurrentGameMode)
        {
            case GameModes.STORY: if (GlobalPlayerData.S.MaxSurvivedDaysInStory1Mode < PlayerData.Day) { GlobalPlayerData.S.MaxSurvivedDaysInStory1Mode = PlayerData.Day; } break;
            case GameModes.STORY2: if (GlobalPlayerData.S.MaxSurvivedDaysInStory2Mode < PlayerData.Day) { GlobalPlayerData.S.MaxSurvivedDaysInStory2Mode = PlayerData.Day; } break;
            case GameModes.SURVIVAL: if (GlobalPlayerData.S.MaxSurvivedDaysInSurvival1Mode < PlayerData.Day) { GlobalPlayerData.S.MaxSurvivedDaysInSurvival1Mode = PlayerData.Day; } break;
            case GameModes.SURVIVAL2: if (GlobalPlayerData.S.MaxSurvivedDaysInSurvival2Mode < PlayerData.Day) { GlobalPlayerData.S.MaxSurvivedDaysInSurvival2Mode = PlayerData.Day; } break;
        }

        // The increment comes after the records, so surviving day 4 stores 4 and moves Day to 5.
        PlayerData.Day++;

        PlayerData.DailyItemsSpawns.Clear();

        PlayerData.ReportDaySurvival = false;
        PlayerData.DaySurvivalReportLoadedFromGameSave = false;

        Statistics.OnDaySurvived();
        PlayerData.CompleteSomething(CompletionType.DaySurvived);

        PlayerStatistics.ResetDayStatistics();

		if (GlobalPlayerData.S.CurrentGameMode != GameModes.ADVENTURE)
		{
			string eventName = string.Empty;
			// Day - 1 is the day just finished, 4 in that example. Adventure mode reports nothing
			// here.
			string day = (PlayerData.Day - 1).ToString();

			switch (GlobalPlayerData.S.CurrentGameMode)
			{
				case GameModes.STORY: eventName = "Story survived day"; break;
				case GameModes.STORY2: eventName = "Story2 survived day"; break;
				case GameModes.SURVIVAL: eventName = "Survival survived day"; break;
				case GameModes.SURVIVAL2: eventName = "Survival2 survived day"; break;
			}

			AppsFlyer.TrackEvent(eventName, day);
			AppMetrica.TempMap.Clear();
			AppMetrica.TempMap.Add("Day", day);
			AppMetrica.Instance.ReportEvent(eventName, AppMetrica.TempMap);
			if (GoogleAnalyticsV4.instance != null) { GoogleAnalyticsV4.instance.LogEvent(eventName, day); }
			UnityEngine.Cloud.Analytics.UnityAnalytics.SendCustomEvent(eventName, "Day", day);
		}
    }

    /// <summary>
    /// Pushes a skip of game hours, converted once to real seconds, into every time-driven system:
    /// active fires and stoves, spawners, traps, inventory items, expiring warehouses, stove
    /// storages, placeholders, the torchlight, the active security system, entities and the player.
    /// Queued crafts advance because their start times move back by the same seconds.
    /// UpdateCraftedItemsProgress and RemoveExpiredItems run last, so they see the new times.
    /// </summary>
    public void OnSkippedHours(byte hours)
    {
        float sec = DayController.GHoursToRSeconds(hours);
        foreach (var campfire in Campfire.AllCampfires)
        {
            if (campfire.IsActive)
            {
                campfire.OnTimeSkipped(sec);
            }
        }
        foreach (var fireplace in Fireplace.AllFireplaces)
        {
            if (fireplace.IsActive)
            {
                fireplace.OnTimeSkipped(sec);
            }
        }
        foreach (var stove in Stove.AllStoves)
        {
            if (stove.IsActive)
            {
                stove.OnTimeSkipped(sec);
            }
        }
        foreach (var spawner in SpawnerConstruct.AllSpawnerConstructs)
        {
            spawner.OnTimeSkipped(sec);
        }
        foreach (var trap in TrapTrigger.AllTraps)
        {
            trap.OnTimeSkipped(sec);
        }
        foreach (var p in CraftedItemsMap)
        {
            for (int index = 0; index < p.Value.size; ++index)
            {
                // A craft started at 100 with 600 seconds skipped now counts as started at -500,
                // so it is due once Time.time reaches -500 + ActualCraftTime.
                p.Value.buffer[index].CraftStartTime -= sec;
            }
        }
        // Walking from the last index keeps the loop correct even if an item leaves the storage
        // during its call.
        for (var i = Inventory.ItemsCount - 1; i >= 0; --i)
        {
            Inventory[i].OnTimeSkipped(sec);
        }
        for (int i = 0; i < WarehouseTrigger.AllWarehouses.size; i++)
        {
            ItemsStorage warehouse = WarehouseTrigger.AllWarehouses[i].Warehouse;
            if (warehouse != null)
            {
                if (!warehouse.bNoExpiration)
                {
                    for (var j = warehouse.ItemsCount - 1; j >= 0; --j)
                    {
                        warehouse[j].OnTimeSkipped(sec);
                    }
                }
            }
        }
        foreach (var stove in Stove.AllStoves)
        {
            if (!stove.StoveWarehouse.bNoExpiration)
            {
                for (var j = stove.StoveWarehouse.ItemsCount - 1; j >= 0; --j)
                {
                    stove.StoveWarehouse[j].OnTimeSkipped(sec);
                }
            }
        }
        for (int i = 0; i < ConstructionPlaceholderTrigger.AllPlaceholders.Count; i++)
        {
            var cp = ConstructionPlaceholderTrigger.AllPlaceholders[i].Placeholder;
            for (var j = cp.ItemsCount - 1; j >= 0; --j)
            {
                cp[j].OnTimeSkipped(sec);
            }
        }
        if (Torchlight.Instance != null)
        {
            Torchlight.Instance.OnTimeSkipped(sec);
        }
        if (SecuritySystemTrigger.ActiveSecuritySystem != null)
        {
            SecuritySystemTrigger.ActiveSecuritySystem.OnTimeSkipped(sec);
        }
        foreach (var entity in EntityController.EntitiesSet)
        {
            entity.OnTimeSkipped(sec);
        }
        if (FPSPlayer.Instance != null)
        {
            FPSPlayer.Instance.OnTimeSkipped(sec);
        }
        UpdateCraftedItemsProgress();
        RemoveExpiredItems();
    }

    //-----------------------------------------------
    public void RestartGame(bool bLoadScene = true)
    {
        // Resets every part of the player for a new run, including the static RadiationFactor. It
        // then gives default items for LoadedLocationID, which only happens if PlayerData reports
        // a first game start after its reset, and by default loads the purgatory scene.
        Account.Reset();
        PlayerData.Reset();

        Inventory.Clear();
        Warehouse.Clear();
        SpecialObjects.Clear();
        CraftedItemsMap.Clear();
        PlayerStatistics.Reset();

        tasksManager.Reset();
        tasksManager.RefreshQuestsRequest = true; //to recalculate all quests that were permited in story mode by another, already finished quest

        ExtraItems.Clear();
        InventorySlots.Reset();

        DroppedStorages.Clear();

        CripplingAnomaly.RadiationFactor = 0.0f;

        GivePlayerDefaultItems(LoadedLocationID);

        if (bLoadScene)
        {
            GameClient.S.LoadScene("purgatory");
        }
    }

    //-----------------------------------------------
    public bool EvacuatePlayer(int id = 0)
    {
        // Evacuation is refused only when the first Evacuate VIP item exists and has expired; with
        // no such item it goes ahead. It then clears debuffs, saves helper data and returns the
        // player to base.
        List<Item> items = Inventory.GetItems(Item.Types.VIP, (int)VIPItem.VIPTypes.Evacuate);
        if (items != null && items.Count > 0)
        {
            VIPItem vip = (VIPItem)items[0];
            if (vip.HasExpired)
            {
                return false;
            }
        }

        //NOTE: there is no need to update vip item - when running a game session for the first time - all of the executed vip items will be removed

        PlayerData.myDebuffsController.ClearDebuffs();
        FPSPlayer.Instance.SaveHelperData();
        FPSPlayer.Instance.ReturnToBase();
        return true;
    }

    //-----------------------------------------------
    public bool ResurrectPlayer(int id = 0)
    {
        // Same check with the Resurrect VIP type; also returns false when there is no FPSPlayer to
        // revive.
        List<Item> items = Inventory.GetItems(Item.Types.VIP, (int)VIPItem.VIPTypes.Resurrect);
        if (items != null && items.Count > 0)
        {
            VIPItem vip = (VIPItem)items[0];
            if (vip.HasExpired)
            {
                return false;
            }
        }

        //NOTE: there is no need to update vip item - when running a game session for the first time - all of the executed vip items will be removed

        if (FPSPlayer.Instance != null)
        {
            FPSPlayer.Instance.Arise();
            return true;
        }
        return false;
    }

    //-----------------------------------------------
    public bool RemoveExpiredItems(int id = 0)
    {
        // Removes one unit from every expired item in the inventory, expiring warehouses, stove
        // storages and placeholders, and shows the losses as one aggregated batch of messages. VIP
        // items are checked first in their own pass. Always returns false.
        UI.StartItemsAggregation();

        List<Item> items = Inventory.GetItemsByType(Item.Types.VIP);
        if (items != null)
        {
            for (int index = 0; index < items.Count; index++)
            {
                VIPItem item = (VIPItem)items[index];
                bool bItemRemoved = checkIfItemExpired(item, id);
                if (bItemRemoved)
                {
                    // The index steps back after a removal so the item that moves into this
                    // position is checked too.
                    index--;
                }
            }
        }

        // Storages are walked backwards because checkIfItemExpired can empty an item.
        for (int index = Inventory.ItemsCount - 1; index >= 0; index--)
        {
            Item item = Inventory[index];
            checkIfItemExpired(item, id);
        }

        for (int index = 0; index < WarehouseTrigger.AllWarehouses.size; index++)
        {
            ItemsStorage warehouse = WarehouseTrigger.AllWarehouses[index].Warehouse;
            if (warehouse == null || warehouse.bNoExpiration)
            {
                continue;
            }

            for (int itemIndex = warehouse.ItemsCount - 1; itemIndex >= 0; itemIndex--)
            {
                Item item = warehouse[itemIndex];
                checkIfItemExpired(item, id);
            }
        }

        foreach (var stove in Stove.AllStoves)
        {
            if (stove.StoveWarehouse.bNoExpiration)
            {
                continue;
            }

            for (int itemIndex = stove.StoveWarehouse.ItemsCount - 1; itemIndex >= 0; itemIndex--)
            {
                Item item = stove.StoveWarehouse[itemIndex];
                checkIfItemExpired(item, id);
            }
        }

        for (int index = 0; index < ConstructionPlaceholderTrigger.AllPlaceholders.Count; index++)
        {
            ConstructionPlaceholder placeholder = ConstructionPlaceholderTrigger.AllPlaceholders[index].Placeholder;

            for (int itemIndex = placeholder.ItemsCount - 1; itemIndex >= 0; itemIndex--)
            {
                Item item = placeholder[itemIndex];
                checkIfItemExpired(item, id);
            }
        }

        UI.FinishItemsAggregationAndShowPopupMessages(UI.AggregationMessages.EXPIRATION);

        return false;
    }

    //-----------------------------------------------
    private bool checkIfItemExpired(Item item, int id = 0)
    {
        // Refreshes the expiry state; for VIP or expiring items that have expired, it removes one
        // unit and returns true, so only one unit goes per call. The HUD is warned before the last
        // single unit expires. Non-VIP losses are registered with the amount before the decrement,
        // so a stack of 1 registers 1 and becomes 0.
        item.CheckIfExpired();

        //VIP items are forcibly removed itself after script time in gui is elapsed, so they have an expire status (but they're not really a regular expirable item)
        if (item.Type == Item.Types.VIP || item.Expires)
        {
            if (item.HasExpired)
            {
                if (HUD.Instance != null && item.Expires && item.Amount == 1)
                {
                    HUD.Instance.OnBeforeItemExpiration(item);
                }
                
                item.Amount--;

                //skip expired VIP messages - because they're a bit different (and we show them in FPSPlayer.RemoveVIPActions() method)
                if (HUD.Instance != null && item.Type != Item.Types.VIP)
                {
                    UI.RegisterAggregatedItem(item.ID, item.Amount + 1);
                }
                
                return true;
            }
        }

        return false;
    }



    //-----------------------------------------------
    public bool HasPlayerBuiltRequiredConstruction(RecipeData recipe, bool bConsiderInactiveConstructions)
    {
        return HasPlayerBuiltRequiredConstruction(recipe.Type, bConsiderInactiveConstructions);
    }

    //-----------------------------------------------
    public bool HasPlayerBuiltRequiredConstruction(RecipeData.Types recipeType, bool bConsiderInactiveConstructions)
    {
        // Whether a construction for this recipe type exists. ShowAllRecipes always says yes, and
        // unlisted types need none. Higher stations count for lower ones, so stoves serve campfire
        // and fireplace recipes and a metal workbench serves workbench recipes. For campfire,
        // fireplace, fumatory and stove recipes, bConsiderInactiveConstructions decides whether
        // any built one counts or only an active one.
        if (ShopWindow.ShowAllRecipes)
        {
            return true;
        }        

        bool bHasConstruction = true;
        switch (recipeType)
        {
            case RecipeData.Types.ANVIL:
                bHasConstruction = Anvil.AllAnvils.Count > 0;
                break;
            case RecipeData.Types.CAMPFIRE:
                if (bConsiderInactiveConstructions)
                {
                    bHasConstruction = Campfire.AllCampfires.Count > 0 || Fireplace.AllFireplaces.Count > 0 || Stove.AllStoves.Count > 0;
                }
                else
                {
                    bHasConstruction = Campfire.IsActiveCampfirePresent || Fireplace.IsActiveFireplacePresent || Stove.IsActiveStovePresent;
                }                
                break;
            case RecipeData.Types.FIREPLACE:
                if (bConsiderInactiveConstructions)
                {
                    bHasConstruction = Fireplace.AllFireplaces.Count > 0 || Stove.AllStoves.Count > 0;
                }
                else
                {
                    bHasConstruction = Fireplace.IsActiveFireplacePresent || Stove.IsActiveStovePresent;
                }
                break;
            case RecipeData.Types.FUMATORY:
                bHasConstruction = bConsiderInactiveConstructions ? Fumatory.AllFumatories.Count > 0 : Fumatory.IsActiveFumatoryPresent;
                break;
            case RecipeData.Types.METAL_WORKBENCH:
                bHasConstruction = MetalWorkbench.AllMetalWorkbenches.Count > 0;
                break;
            case RecipeData.Types.POT_STILL:
                bHasConstruction = PotStill.AllPotStills.Count > 0;
                break;
            case RecipeData.Types.STOVE:
                bHasConstruction = bConsiderInactiveConstructions ? Stove.AllStoves.Count > 0 : Stove.IsActiveStovePresent;
                break;
            case RecipeData.Types.WORKBENCH:
                bHasConstruction = Workbench.AllWorkbenches.Count > 0 || MetalWorkbench.AllMetalWorkbenches.Count > 0;
                break;
        }

        return bHasConstruction;
    }

    //-----------------------------------------------
    public bool IsPlayerNearRequiredConstruction(RecipeData recipe)
    {
        return IsPlayerNearRequiredConstruction(recipe.Type);
    }

    //-----------------------------------------------
    public bool IsPlayerNearRequiredConstruction(RecipeData.Types recipeType)
    {
        // Same idea using the proximity flags on GameClient.player's PlayerData. A stove counts
        // for fireplace recipes and a metal workbench for workbench recipes; campfire recipes use
        // IsAroundCamp only.
        if (ShopWindow.ShowAllRecipes)
        {
            return true;
        }        

        bool bIsNearConstruction = true;
        switch (recipeType)
        {
            case RecipeData.Types.ANVIL:
                bIsNearConstruction = GameClient.player.PlayerData.IsNearAnvil;
                break;
            case RecipeData.Types.CAMPFIRE:
                bIsNearConstruction = GameClient.player.PlayerData.IsAroundCamp;
                break;
            case RecipeData.Types.FIREPLACE:
                bIsNearConstruction = GameClient.player.PlayerData.IsNearFireplace || GameClient.player.PlayerData.IsNearStove;
                break;
            case RecipeData.Types.FUMATORY:
                bIsNearConstruction = GameClient.player.PlayerData.IsNearFumatory;
                break;
            case RecipeData.Types.METAL_WORKBENCH:
                bIsNearConstruction = GameClient.player.PlayerData.IsNearMetalWorkbench;
                break;
            case RecipeData.Types.POT_STILL:
                bIsNearConstruction = GameClient.player.PlayerData.IsNearPotStill;
                break;
            case RecipeData.Types.STOVE:
                bIsNearConstruction = GameClient.player.PlayerData.IsNearStove;
                break;
            case RecipeData.Types.WORKBENCH:
                bIsNearConstruction = GameClient.player.PlayerData.IsNearWorkbench || GameClient.player.PlayerData.IsNearMetalWorkbench;
                break;
        }

        return bIsNearConstruction;
    }

    //-----------------------------------------------
    public bool DoesPlayerHaveEnoughCollectiblesForPurchase(Item item, RecipeData recipe, out bool bCollectibleIsExtension)
    {
        bCollectibleIsExtension = false;
        // Checks each required item against the inventory, summing stack amounts until the need is
        // met: a need of 5 with stacks 2, 2, 3 stops at 7 and passes. An item with no list in the
        // inventory fails. NoCraftLimits skips the check.
        if (ShopWindow.NoCraftLimits)
        {
            return true;
        }

        Dictionary<int, int> requiredItemsMap = recipe != null ? recipe.RequiredIngredientsMap : item.ShopInfo.RequiredCollectiblesMap;
        foreach (KeyValuePair<int, int> requiredItemsPair in requiredItemsMap)
        {
            // For shop purchases only, an installed extension among the required IDs ends the
            // check with true and marks the requirement as an extension, so BuyItem takes no
            // collectibles; any remaining requirements are not checked.
            if (recipe == null && PlayerData.IsExtensionInstalled(requiredItemsPair.Key))
            {
                bCollectibleIsExtension = true;
                return true;
            }

            List<Item> extraCollectibles = Inventory.GetItemsByID(requiredItemsPair.Key);
            if (extraCollectibles == null)
            {
                return false;
            }

            int totalItemAmount = 0;
            for (int index = 0; index < extraCollectibles.Count; index++)
            {
                totalItemAmount += extraCollectibles[index].Amount;
                if (totalItemAmount >= requiredItemsPair.Value)
                {
                    break;
                }
            }

            if (totalItemAmount < requiredItemsPair.Value)
            {
                return false;
            }
        }

        return true;
    }

    //-----------------------------------------------
    public long GetOperationPrice(ServiceOperations operationType, Item item, out Item.CurrencyTypes currencyType)
    {
        return GetOperationPrice(operationType, item, null, out currencyType);
    }

    //-----------------------------------------------
    public long GetOperationPrice(ServiceOperations operationType, Item item, Item additionalItem, out Item.CurrencyTypes currencyType)
    {
        // A null item costs 0 in in-game currency. Otherwise the currency starts as the item's
        // own, and the price comes from the field for the operation. Activation is always in-game,
        // speedup always Real, and sales always in-game. Two-item operations cost both BasePrices
        // together in in-game currency, or 0 without a second item. Unlisted operations cost 0.
        if (item == null)
        {
            currencyType = Item.CurrencyTypes.Ingame;
            return 0;
        }

        long price = 0;

        currencyType = item.CurrencyType;

        switch (operationType)
        {
            case ServiceOperations.ACTIVATE_ARTIFACT:
            case ServiceOperations.SPEEDUP_ARTIFACT_ACTIVATION:
                price = item.ActivationPrice;
                currencyType = operationType == ServiceOperations.ACTIVATE_ARTIFACT ? Item.CurrencyTypes.Ingame : Item.CurrencyTypes.Real;
                break;
            case ServiceOperations.BUY_ITEM:
                price = item.PurchasePrice;
                break;
            case ServiceOperations.REPAIR_ITEM:
                price = item.RepairPrice;
                break;
            case ServiceOperations.SELL_ITEM:
                price = item.SalePrice;
                currencyType = Item.CurrencyTypes.Ingame;
                break;
            case ServiceOperations.TRANSMUTE_ARTIFACT:
            case ServiceOperations.UPGRADE_ARMOR:
            case ServiceOperations.UPGRADE_WEAPON:
                if (additionalItem == null)
                {
                    return 0;
                }
                else
                {
                    price = item.BasePrice + additionalItem.BasePrice;
                    currencyType = Item.CurrencyTypes.Ingame;
                }
                break;
        }
        return price;
    }    

    //-----------------------------------------------
    public bool InstallModifier(WeaponItem weapon, WeaponModifierItem modifier)
    {
        // The modifier unit is spent only if the weapon accepts it.
        if (weapon.InstallModifier(modifier))
        {
            modifier.Amount--;
            return true;
        }
        return false;
    }

    //-----------------------------------------------
    public bool RemovedModifier(WeaponItem weapon, WeaponModifierItem.Types modifierType)
    {
        // A removed modifier goes back into the inventory with bModifyItem true.
        WeaponModifierItem item = weapon.RemoveModifier(modifierType);
        if (item != null)
        {
            Inventory.AddItem(item, true);
            return true;
        }
        return false;
    }

    //-----------------------------------------------
    public void AutoEquipItem(Item item, int requestedSlotID = -1)
    {
        // Puts an item into a fitting slot when appropriate; artifacts are left to
        // AutoEquipArtifact.
        if (item.EquipmentType == Item.EquipmentTypes.ARTIFACT)
        {
            return;
        }

        if (item.EquipmentType == Item.EquipmentTypes.BELT_ITEM)
        {
            int slotID = -1;
            // Belt items use slots 20 to 26. Without a requested slot, the first empty one is
            // chosen, but nothing happens if a stack with the same ID already sits in any of those
            // slots. The first inventory stack of that ID is what goes in, which need not be the
            // passed item.
            if (requestedSlotID == -1)
            {
                for (int index = 20; index < 27; index++)
                {
                    Item itemForSlot = InventorySlots.GetItemForSlot(index);
                    if (itemForSlot == null && slotID == -1)
                    {
                        slotID = index;
                    }
                    else if (itemForSlot != null && itemForSlot.ID == item.ID)
                    {
                        return;
                    }
                }
            }
            else
            {
                slotID = requestedSlotID;
            }

            if (slotID != -1)
            {
                List<Item> itemsForSlot = Inventory.GetItemsByID(item.ID);
                if (itemsForSlot.Count > 0)
                {
                    Item tempItem = itemsForSlot[0];
                    InventorySlots.InsertItem(tempItem, slotID);
                }
            }
            
            return;
        }

        switch (item.Type)
        {
            // A backpack takes the backpack slot if the slot is empty or the equipped backpack has
            // a lower WeightLimit, in which case it replaces that backpack.
            case Item.Types.BACKPACK:
                int slot = -1;
                List<Item> bags = Inventory.GetItemsByID(item.ID);
                if (bags.Count > 0)
                {
                    BackpackItem backpack = (BackpackItem)bags[0];
                    slot = InventorySlots.GetSlotID(item.EquipmentType);
                    if (slot > 0)
                    {
                        BackpackItem backpackInSlot = (BackpackItem)InventorySlots.GetItemForSlot(slot);
                        if (backpackInSlot == null || backpackInSlot.WeightLimit < backpack.WeightLimit)
                        {
                            if (backpackInSlot != null)
                            {
                                InventorySlots.RemoveItem(backpackInSlot);
                            }
                            InventorySlots.InsertItem(backpack, slot);
                        }
                    }
                }
                break;
            // Armour, anomaly detectors and plasma collectors go only into an empty slot.
            case Item.Types.ARMOR:
            case Item.Types.ANOMALY_DETECTOR:
            case Item.Types.PLASM_COLLECTOR:
                equipItem(item);
                break;
            // A flashlight with an empty flashlight slot only triggers SynchronizeWeapons. Fishing
            // rods are skipped while fishing is not allowed.
            case Item.Types.WEAPON:
                if (item.EquipmentType == Item.EquipmentTypes.FLASHLIGHT && InventorySlots.GetItemForSlot((int)InventorySlots.ItemSlotsEquipmentIndex.FLASHLIGHT) == null)
                {
                    if (FPSPlayer.Instance != null)
                    {
                        FPSPlayer.Instance.SynchronizeWeapons();
                    }
                    break;
                }

                WeaponItem weapon = (WeaponItem)item;
                if (weapon.WeaponType == WeaponItem.Types.FISHING_ROD && !FishingRod.IsFishingAllowed())
                {
                    break;
                }

                int weaponSlot = equipItem(item);

                // equipItem returns the type's slot whether or not it inserted anything. A
                // positive slot other than the current weapon slot makes this weapon the active
                // one, except for sticks.
                if (weaponSlot > 0 && weapon.WeaponType != WeaponItem.Types.STICK && InventorySlots.WeaponSlotID != weaponSlot && FPSPlayer.Instance != null)
                {
                    InventorySlots.SetWeapon((WeaponItem)weapon);
                }
                break;
        }
    }

    //-----------------------------------------------
    public bool AutoEquipArtifact(int artifactID, bool bDryRun = false)
    {
        int artifactSlotID = -1;

        // Artifact slots number 1 plus the extra slots of the equipped helmet, vest and backpack,
        // capped at 7, and use IDs starting at 40. A helmet with 1, a vest with 2 and no backpack
        // bonus give 4 slots, 40 to 43.
        int defaultArtifactSlots = 1;

        ArmorItem helmet = (ArmorItem)InventorySlots.GetItemForSlot(Item.EquipmentTypes.HELMET);
        ArmorItem vest = (ArmorItem)InventorySlots.GetItemForSlot(Item.EquipmentTypes.VEST);
        BackpackItem backpack = (BackpackItem)InventorySlots.GetItemForSlot(Item.EquipmentTypes.BACKPACK);

        if (helmet != null)
        {
            defaultArtifactSlots += helmet.AdditionalArtifactSlots;
        }

        if (vest != null)
        {
            defaultArtifactSlots += vest.AdditionalArtifactSlots;
        }

        if (backpack != null)
        {
            defaultArtifactSlots += backpack.AdditionalArtifactSlots;
        }

        List<Item> artifacts = Inventory.GetItemsByID(artifactID);

        tempItemsList.Clear();
        if (artifacts != null)
        {
            for (int index = 0; index < artifacts.Count; index++)
            {
                tempItemsList.Add(artifacts[index]);
            }
        }
        
        int maxArtifactsAmount = Mathf.Min(defaultArtifactSlots, 7);
        int maxArtifactSlotID = 40 + maxArtifactsAmount;
        // The first empty slot is chosen, and any stack of this ID already in a scanned slot is
        // struck from the candidates; success needs both a free slot and a remaining stack.
        // bDryRun answers without inserting.
        for (int slotIndex = 40; slotIndex < maxArtifactSlotID; slotIndex++)
        {
            Item itemForSlot = InventorySlots.GetItemForSlot(slotIndex);
            if (itemForSlot == null && artifactSlotID == -1)
            {
                artifactSlotID = slotIndex;
            }
            else if (itemForSlot != null && tempItemsList.Count > 0)
            {
                tempItemsList.Remove(itemForSlot);
            }
        }

        if (artifactSlotID != -1 && tempItemsList.Count > 0)
        {
            if (!bDryRun)
            {
                Item tempArtifact = tempItemsList[0];
                InventorySlots.InsertItem(tempArtifact, artifactSlotID);
            }

            return true;
        }

        return false;
    }

    //-----------------------------------------------
    private int equipItem(Item item)
    {
        // Returns the slot ID for the item's equipment type, and puts the first inventory stack of
        // the same ID there only if that slot is positive and empty.
        int slot = -1;
        List<Item> bags = Inventory.GetItemsByID(item.ID);
        if (bags.Count > 0)
        {
            Item hat = bags[0];
            slot = InventorySlots.GetSlotID(item.EquipmentType);
            if (slot > 0)
            {
                Item backpackInSlot = InventorySlots.GetItemForSlot(slot);
                if (backpackInSlot == null)
                {
                    InventorySlots.InsertItem(hat, slot);
                }
            }
        }
        return slot;
    }

	

    //-----------------------------------------------
    public void AddExtraItemSpawn(int zoneID, int itemID)
    {
        // Counts forced drops per zone and item: a repeat call for the same pair raises its Amount
        // by one instead of adding an entry.
        for (int i = 0; i < ExtraItems.Count; i++)
        {
            var item = ExtraItems[i];
            if (item.ZoneID == zoneID && item.ItemID == itemID)
            {
                item.Amount += 1;
                return;
            }
        }
        
        var extraItemSpawn = new ExtraItemSpawn();
        extraItemSpawn.Amount = 1;
        extraItemSpawn.ZoneID = zoneID;
        extraItemSpawn.ItemID = itemID;
        ExtraItems.Add(extraItemSpawn);
    }

    //-----------------------------------------------
    public bool CheckExtraIntems(int zoneID)
    {
        // True if any forced drop is waiting for the zone.
        for (int i = 0; i < ExtraItems.Count; i++)
        {
            if (ExtraItems[i].ZoneID == zoneID)
            {
                return true;
            }
        }
        return false;
    }

    //-----------------------------------------------
    public List<ExtraItemSpawn> GetExtraItems(int zoneID)
    {
        // Takes all forced drops for a zone out of ExtraItems and returns them, so each one is
        // used only once.
        List<ExtraItemSpawn> extraItems = new List<ExtraItemSpawn>();

        for (int i = 0; i < ExtraItems.Count; i++)
        {
            ExtraItemSpawn extraItem = ExtraItems[i];
            if (extraItem.ZoneID == zoneID)
            {
                extraItems.Add(extraItem);
                ExtraItems.RemoveAt(i);
                i--;
            }
        }

        return extraItems;
    }
    

    //-----------------------------------------------
    public void RevokeTask(TaskData task)
    {
        tasksManager.RevokeTask(task);
    }

    //-----------------------------------------------
    public void RevokeQuestTask(QuestTaskData questTask)
    {
        // Clears the taken flag and location; nothing else about the quest changes.
        questTask.IsTaken = false;
        questTask.TakenLocationID = -1;
    }

    //-----------------------------------------------
    public bool TakeTask(int taskServerID)
    {
        bool result = false;
        // Searches the contract board's slots for the server ID. When found, the task is added to
        // the active list and marked taken on the board; an unknown ID logs an error and returns
        // false.
        for (int index = 0; index < tasksManager.contractsBoard.ContractsLimit; index++)
        {
            TaskData task = tasksManager.contractsBoard[index];
            if (task.ServerID == taskServerID)
            {
                tasksManager.AddTask(task);
                tasksManager.contractsBoard.TakeTask(task);
                result = true;
                break;
            }
        }

        if (!result)
        {
            Debug.LogError("Could not take task with id: " + taskServerID);
            return false;
        }

        return result;
    }

    //-----------------------------------------------
    public void TakeQuestTask(QuestTaskData questTask, int locationID)
    {
        questTask.IsTaken = true;
        questTask.TakenLocationID = locationID;

        // Taking a tutorial quest unlocks its recipes for the story-mode gate in
        // CanPlayerAccessRecipe.
        if (questTask.IsTutorialQuest)
        {
            for (int index = 0; index < questTask.UnlockedRecipeIDsList.Count; index++)
            {
                PlayerData.RegisterUnlockedRecipeInTutorial(questTask.UnlockedRecipeIDsList[index]);
            }
        }
    }

    //-----------------------------------------------
    public void SetDiedAfterCompletionTaskFlag(TaskData task)
    {
        task.HasPlayerDiedAfterCompletion = true;
    }

    //-----------------------------------------------
    public void SetDiedAfterCompletionTaskFlag(QuestTaskData task)
    {
        task.HasPlayerDiedAfterCompletion = true;
    }

    //-----------------------------------------------
    public TaskData GetTaskDataByID(int id, int locationID)
    {
        return tasksManager.contractsBoard.GetTaskDataByID(id, locationID);
    }

    //-----------------------------------------------
    public void GiveItemsFromChest(int droplistID)
    {
        // Builds a chest from a drop list with no forced-drop zone and gives everything in it to
        // the player; an invalid drop list or an empty chest gives nothing.
        GenerateChest(droplistID, delegate(ItemsStorage chest)
        {
            ProcessGivingItems(chest);
        });
    }
    /// <summary>
    /// Moves every chest item into the inventory and reports them as one pickup batch.
    /// </summary>
    private void ProcessGivingItems(ItemsStorage chest)
    {
        if (chest != null)
        {
            UI.StartItemsAggregation();

            // The loop always takes chest[0], so it ends only when each PickUpItem call makes the
            // item leave the chest; PickUpItem adds it with bModifyItem true.
            while (chest.ItemsCount > 0)
            {
                Item item = chest[0];
                int amount = item.Amount;

                UI.RegisterAggregatedItem(item.ID, amount);
                PickUpItem(item, chest.ServerID);
                FPSPlayer.Instance.OnItemPickup(item, amount, false);
            }

            UI.FinishItemsAggregationAndShowPopupMessages(UI.AggregationMessages.PICKUP);
        }
    }
    /// <summary>
    /// Overload with no spawn randomizer zone (-1).
    /// </summary>
    public ItemsStorage GenerateChest(int dropListID, System.Action<ItemsStorage> callBack)
    {
        return GenerateChest(dropListID, -1, callBack);
    }

    //-----------------------------------------------
    public ItemsStorage GenerateChest(int dropListID, int SpawnRandomizerID, System.Action<ItemsStorage> callBack)
    {
        // Fills a new storage from the drop list and gives it a new storage server ID. For an
        // unknown drop list it returns null without calling back. Otherwise the callback receives
        // the chest, or null when the chest ended up empty, and the chest itself is still
        // returned.
        ItemsStorage chest = new ItemsStorage();
        bool bResult = ProcessItems(dropListID, SpawnRandomizerID, (item) =>
        {
            chest.AddItem(item, true);
        }, true);
        if (bResult == false)
        {
            return null;
        }
        chest.ServerID = Account.GetNewStorageServerID();
        if (callBack != null)
        {
            if (chest.ItemsCount > 0)
            {
                callBack(chest);
            }
            else
            {
                callBack(null);
            }
        }
        return chest;
    }
    /// <summary>
    /// Same generation into a plain list. Items are cloned, and multi-unit items that either don't
    /// always stack or that expire are split into single units.
    /// </summary>
    public List<Item> GenerateItemsList(int dropListID, int SpawnRandomizerID)
    {
        List<Item> generatedItems = new List<Item>();
        bool bResult = ProcessItems(dropListID, SpawnRandomizerID, (item) =>
        {
            generatedItems.Add(item);
        }, false);
        if (bResult == false)
        {
            return null;
        }
        return generatedItems;
    }

    //-----------------------------------------------
    private bool ProcessItems(int dropListID, int SpawnRandomizerID, System.Action<Item> AddItem, bool forChest)
    {
        // Generates loot for a drop list. Each listed loot group rolls a number of drops; forced
        // drops for the zone fill the first picks and random variants fill the rest. Every item
        // made is passed to AddItem. Unknown loot groups are skipped with an error.
        List<int> dropList = DropListsManager.S.GetDropList(dropListID);
        if (dropList == null)
        {
            Debug.LogError("Wrong droplist id at items generating: " + dropListID);
            return false;
        }

        List<LootGroupVariant> forcedItemGroups = new List<LootGroupVariant>();

        // Forced drops for the zone are taken out of ExtraItems here; each one is used by the
        // first loot group that has a variant for its item.
        List<ExtraItemSpawn> extraItems = GetExtraItems(SpawnRandomizerID);

        for (int index = 0; index < dropList.Count; index++)
        {
            LootGroup lootGroup = LootGroupsManager.S.GetLootGroup(dropList[index]);
            if (lootGroup == null)
            {
                Debug.LogError("Wrong loot group ID at items generating: " + dropList[index] + " droplist id: " + dropListID);
                continue;
            }

            forcedItemGroups.Clear();

            if (SpawnRandomizerID >= 0)
            {
                for (int extraIndex = 0; extraIndex < extraItems.Count; extraIndex++)
                {
                    ExtraItemSpawn extraItem = extraItems[extraIndex];

                    LootGroupVariant specifiedVariant = lootGroup.GetSpecificVariant(extraItem.ItemID);
                    if (specifiedVariant != null)
                    {
                        // A forced variant copies the group's variant but fixes its amount range
                        // to the forced Amount.
                        LootGroupVariant variant = new LootGroupVariant();
                        variant.EntityID = specifiedVariant.EntityID;
                        variant.SourceType = specifiedVariant.SourceType;
                        variant.EntityAmountRange[0] = extraItem.Amount;
                        variant.EntityAmountRange[1] = extraItem.Amount;
                        forcedItemGroups.Add(variant);

                        extraItems.RemoveAt(extraIndex);
                        extraIndex--;
                    }
                }
            }

            // The drop count grows by the number of forced drops. Random.Range with ints excludes
            // the upper bound, hence the +1: a range of [1, 3] with one forced drop gives 2, 3 or
            // 4.
            int itemsToSpawnAmount = UnityEngine.Random.Range(lootGroup.DropAmountRange[0] + forcedItemGroups.Count, lootGroup.DropAmountRange[1] + forcedItemGroups.Count + 1);

            if (itemsToSpawnAmount <= 0)
            {
                continue;
            }

            for (int itemIndex = 0; itemIndex < itemsToSpawnAmount; itemIndex++)
            {
                LootGroupVariant variant;
                // The first picks use the forced variants in order; the rest are random.
                if (itemIndex < forcedItemGroups.Count)
                {
                    variant = forcedItemGroups[itemIndex];
                }
                else
                {
                    variant = lootGroup.GetRandomVariant();
                }
                if (variant != null)
                {
                    Item item = MakeItemFromLootGroupVariant(variant, dropListID);

                    // A book in a series becomes the player's next unknown part. It is dropped if
                    // its required book is unknown or no valid next part exists.
                    if (item != null && item.Type == Item.Types.BOOK)
                    {
                        BookItem currentBook = (BookItem)item;
                        if (currentBook.IsPartOfSeries)
                        {
                            int currentSeriesIndex = GameClient.player.PlayerData.GetNextKnownBookPart(currentBook.ID);
                            if ((currentBook.RequiredBookID != -1 && GameClient.player.PlayerData.GetLastKnownBookPart(currentBook.RequiredBookID) == -1) || 
                                !BookItem.IsValidSeriesPartIndex(currentBook.ID, currentSeriesIndex))
                            {
                                item = null;
                            }
                            else
                            {
                                currentBook.CurrentSeriesIndex = currentSeriesIndex;
                            }
                        }
                    }

                    if (item != null)
                    {
                        // Outside chests, items that have more than one unit and either don't
                        // always stack or expire are split into single-unit clones, so 3 units
                        // give three items of 1. Chest items go in as made, while list items are
                        // cloned.
                        if (!forChest && (!item.AlwaysStacks || item.Expires) && item.Amount > 1)
                        {
                            int tempAmount = item.Amount;
                            item.Amount = 1;
                            for (int amount = 0; amount < tempAmount; amount++)
                            {
                                AddItem(item.Clone());
                            }
                        }
                        else
                        {
                            if (!forChest)
                            {
                                item = item.Clone();
                            }
                            AddItem(item);
                        }
                    }
                }
            }
        }
        return true;
    }

    //-----------------------------------------------
    public Item MakeItemFromLootGroupVariant(LootGroupVariant variant, int dropListID)
    {
        // Builds one item from a loot variant. A LIMITS variant takes its real source type from
        // the item limit description, and its amount is later capped by PlayerData.CheckItemLimit.
        // Each item gets a new server ID and a random amount with both range ends included: [2, 4]
        // gives 2, 3 or 4. A failed lookup, or a final amount of 0 or less, gives null.
        Item item = null;
        ItemLimitDescription itemLimitDescription = null;
        if (variant.SourceType == LootGroupVariant.SourceTypes.LIMITS)
        {
            itemLimitDescription = ItemLimitDescriptions.S.GetItemLimits(variant.EntityID);
            if (itemLimitDescription == null)
            {
                Debug.LogError("Used LIMITED item type, but it is not described: " + variant.EntityID);
                return null;
            }

            variant = new LootGroupVariant()
            {
                EntityAmountRange = variant.EntityAmountRange,
                EntityID = variant.EntityID,
                SourceType = itemLimitDescription.Source,
                Weight = variant.Weight
            };
        }

        // Artifact items are used as ArtifactsDescriptions returns them; this method doesn't clone
        // them before setting sourceType, server ID and amount.
        if (variant.SourceType == LootGroupVariant.SourceTypes.ARTIFACTS)
        {
            item = ArtifactsDescriptions.S.GetItemByID(variant.EntityID);
            if (item != null)
            {
                item.sourceType = LootGroupVariant.SourceTypes.ARTIFACTS;
            }
            else
            {
                Debug.LogError("Invalid artifact item " + variant.EntityID + " in loot group " + dropListID + "!!!");
                return null;
            }
        }
        else if (variant.SourceType == LootGroupVariant.SourceTypes.SHOPS)
        {
            Item tempItem = ShopsManager.S.GetAnyShopItem(variant.EntityID);
            if (tempItem != null)
            {
                item = tempItem.Clone();
                // Shop clones lose their ShopInfo, so dropped items carry no shop requirements.
                item.ShopInfo = null;
                item.sourceType = LootGroupVariant.SourceTypes.SHOPS;
            }
            else
            {
                Debug.LogError("Invalid shop item " + variant.EntityID + " in loot group " + dropListID + "!!!");
                return null;
            }
        }
        else if (variant.SourceType == LootGroupVariant.SourceTypes.TEMPLATES)
        {
            ItemTemplate template = ItemTemplatesManager.S.GetItemTemplate(variant.EntityID);
            if (template != null)
            {
                // Templates generate a fresh item for this player.
                item = template.GenerateItem(this);
                item.sourceType = LootGroupVariant.SourceTypes.TEMPLATES;
            }
            else
            {
                Debug.LogError("Invalid template item " + variant.EntityID + " in loot group " + dropListID + "!!!");
                return null;
            }
        }

        item.ServerID = Account.GetNewItemServerID();
        item.Amount = UnityEngine.Random.Range(variant.EntityAmountRange[0], variant.EntityAmountRange[1] + 1);

        if (itemLimitDescription != null)
        {
            item.Amount = GameClient.player.PlayerData.CheckItemLimit(variant.EntityID, item.Amount, itemLimitDescription);
        }

        if (item.Amount <= 0)
        {
            return null;
        }

        return item;
    }

    //-----------------------------------------------
    public void PickUpItem(Item item, int chestID)
    {
        // Adds the item with bModifyItem true and keeps its existing server ID; special items are
        // applied instead and their Amount set to 0.
        addItemToInventory(item, true, false);
    }

    //-----------------------------------------------
    public void ReportCompletedTask(TaskData task)
    {
        // Hands the task to the manager for reporting, drops it from the active list, and counts
        // an achievement.
        tasksManager.ReportCompletedTask(task);
        tasksManager.Tasks.Remove(task);

        Statistics.OnAchievement();
    }

    //-----------------------------------------------
    public bool ReportCompletedChallengeTask(ChallengeTaskData challengeTask)
    {
        // Pays out a completed challenge's rewards and returns true; any other state returns
        // false. Item rewards go in one unit at a time with a popup each, so Amount 3 shows three
        // popups. RECIPE rewards do nothing here.
        if (challengeTask.State == BaseTaskData.States.COMPLETED)
        {
            ChallengeTaskDescriptor descriptor = ChallengeTasksSettings.S.GetDescriptor(challengeTask.ID);

            for (int index = 0; index < descriptor.RewardsList.Count; index++)
            {
                ChallengeTaskReward rewardData = descriptor.RewardsList[index];
                switch (rewardData.Type)
                {
                    case ChallengeTaskReward.RewardTypes.ITEM:
                        Item item = ShopsManager.S.GetAnyShopItem(rewardData.ID);
                        if (item == null)
                        {
                            item = ArtifactsDescriptions.S.GetItemByID(rewardData.ID);
                        }

                        for (int amount = 0; amount < rewardData.Amount; amount++)
                        {
                            Item tempItem = item.Clone();
                            tempItem.Amount = 1;
                            Inventory.AddItem(tempItem, true);
                            HUD.Instance.ShowPopupMessage(HUD.PopupMessageAnimationTypes.FROM_CENTER_TO_INVENTORY, item.Title, 1.0f,
                                UIColors.Instance.ItemPickupMessageColor, "Items", item.IconName);
                        }
                        break;
                    case ChallengeTaskReward.RewardTypes.RECIPE:
                        break;
                    case ChallengeTaskReward.RewardTypes.SKILL_POINTS:
                        PlayerData.AddSkillPoints(rewardData.Amount, true);
                        HUD.Instance.ShowPopupMessage(string.Format(Locale.Instance.Get("Items/SKILL_POINTS") + " x " + rewardData.Amount), 1.0f, 
                            UIColors.Instance.ItemPickupMessageColor, "Items", "skill_points");
                        break;
                }
            }

            return true;
        }

        return false;
    }

    //-----------------------------------------------
    public bool ReportCompletedGlobalTask(GlobalTaskData globalTask)
    {
        // Pays a completed global task: the reward item, then an optional chest, then the
        // achievement report. Any other state returns false.
        if (globalTask.State == BaseTaskData.States.COMPLETED)
        {
            Item rewardItem = ShopsManager.S.GetAnyShopItem(globalTask.RewardItemID);
            if (rewardItem == null)
            {
                rewardItem = ArtifactsDescriptions.S.GetItemByID(globalTask.RewardItemID);
            }

            // The template is cloned so the amount override doesn't change shop data; the clone's
            // amount is set back after storing.
            rewardItem = rewardItem.Clone();

            int previousRewardItemAmount = rewardItem.Amount;
            if (globalTask.RewardItemAmountOverride > 0)
            {
                rewardItem.Amount = globalTask.RewardItemAmountOverride;
            }

            HUD hud = HUD.Instance;

            int rewardItemAmount = rewardItem.Amount;
            // For plasma rewards, the popup shows the amount PlayerData says will actually be
            // added, which can be less than the reward.
            if (rewardItem.Type == Item.Types.SPECIAL)
            {
                SpecialItem specialItem = (SpecialItem)rewardItem;
                if (specialItem.SpecialType == SpecialItem.Types.PLASM)
                {
                    rewardItemAmount = PlayerData.HowManyPlasmaPointsWillBeActuallyAdded(rewardItem.Amount);
                }
            }

            // The popup is built with the skill-points label and icon and the computed amount.
            if (hud != null)
            {
                hud.ShowPopupMessage(string.Format(Locale.Instance.Get("Items/SKILL_POINTS") + " x " + rewardItemAmount), 1.0f,
                            UIColors.Instance.ItemPickupMessageColor, "Items", "skill_points");
            }
            
            // The reward is stored with a new server ID; special rewards are applied instead.
            addItemToInventory(rewardItem, false, true);

            rewardItem.Amount = previousRewardItemAmount;

            //give items from the chest
            if (globalTask.RewardsChest != null)
            {
                UI.StartItemsAggregation();

                // Chest items are stored without changing the chest entries (bModifyItem false).
                // Forced books open their information window, while other books and artifacts
                // queue a HUD message. Every item is offered to AutoEquipItem and added to the
                // pickup batch.
                for (int index = 0; index < globalTask.RewardsChest.ItemsCount; index++)
                {
                    Item chestItem = globalTask.RewardsChest[index];
                    //special check to show item pickup window (or messages below the screen) about the book just completing the task
                    if (chestItem.Type == Item.Types.BOOK)
                    {
                        BookItem bookItem = (BookItem)chestItem;
                        if (bookItem.IsForced)
                        {
                            UI.ShowItemInformationWindow(chestItem);
                        }
                        else if (hud != null)
                        {
                            hud.RegisterItemMessage(chestItem);
                        }
                    }
                    else if (chestItem.Type == Item.Types.ARTIFACT && hud != null)
                    {
                        hud.RegisterItemMessage(chestItem);
                    }

                    //now add the item to the inventory
                    addItemToInventory(chestItem, false, true);
                    AutoEquipItem(chestItem);
                    
                    UI.RegisterAggregatedItem(chestItem.ID, chestItem.Amount);
                }

                UI.FinishItemsAggregationAndShowPopupMessages(UI.AggregationMessages.PICKUP);
            }

            // The achievement is reported only when the external service is available and the task
            // has an achievement ID.
            ReportGameCenterAchievement(globalTask.ID);
            Statistics.OnAchievement();

            return true;
        }

        return false;
    }

    //-----------------------------------------------
    public bool ReportCompletedQuestTask(QuestTaskData questTask)
    {
        if (questTask.State == BaseTaskData.States.COMPLETED)
        {
            // Pays a completed quest and returns true; any other state returns false. Skill
            // points, experience and money are granted before any chest items.
            long moneyReward = questTask.MonetaryReward;
            if (questTask.HasPlayerDiedAfterCompletion)
            {
                // Dying after completion scales the money by DeathPenalty percent using integer
                // maths: 200 at 50 gives 100, and 155 at 33 gives 51 because 5115 / 100 truncates.
                moneyReward = moneyReward * TasksGeneratorSettingsReal.S.DeathPenalty / 100;
            }            

            HUD hud = HUD.Instance;

            if (questTask.SkillPointsReward > 0)
            {
                PlayerData.AddSkillPoints(questTask.SkillPointsReward, true);
                hud.ShowPopupMessage(Locale.Instance.Get("Items/SKILL_POINTS") + " x " + questTask.SkillPointsReward.ToString(), 1.0f,
                                    UIColors.Instance.ItemPickupMessageColor, "Items", "skill_points");
            }
            PlayerData.AddExperience(questTask.ExperienceReward);
            PlayerData.AddMoney(Item.CurrencyTypes.Ingame, moneyReward);

            //give items from the chest
            if (questTask.RewardsChest != null)
            {
                UI.StartItemsAggregation();

                for (int index = 0; index < questTask.RewardsChest.ItemsCount; index++)
                {
                    Item chestItem = questTask.RewardsChest[index];
                    //special check to show item pickup window (or messages below the screen) about the book just completing the task
                    if (chestItem.Type == Item.Types.BOOK)
                    {
                        BookItem bookItem = (BookItem)chestItem;
                        if (bookItem.IsForced)
                        {
                            UI.ShowItemInformationWindow(chestItem);
                        }
                        else if (hud != null)
                        {
                            hud.RegisterItemMessage(chestItem);
                        }
                    }
                    else if (chestItem.Type == Item.Types.ARTIFACT && hud != null)
                    {
                        hud.RegisterItemMessage(chestItem);
                    }                    

                    //now add the item to the inventory
                    addItemToInventory(chestItem, false, true);
                    AutoEquipItem(chestItem);

                    UI.RegisterAggregatedItem(chestItem.ID, chestItem.Amount);
                }

                UI.FinishItemsAggregationAndShowPopupMessages(UI.AggregationMessages.PICKUP);
            }

            //remove the marker if there was any
            if (UIHilight.Instance != null)
            {
                UIHilight.RemoveFromScene();
            }
            
            // A generated collect quest takes TargetObjectsCount units of the target item from the
            // inventory. Items listed in the descriptor are also removed on completion, as far as
            // they are held.
            if (questTask.IsGeneratedQuest && questTask.Type == QuestTaskTypes.COLLECT_ITEM)
            {
                int playerItemsAmount = questTask.TargetObjectsCount;
                TakePlayerItems(questTask.TargetID, ref tempItemsList, ref playerItemsAmount);
            }

            QuestTaskDescriptor descriptor = QuestTasksSettings.S.GetQuestDescriptor(questTask.ID);
            foreach (KeyValuePair<int, int> pair in descriptor.ItemsRemovedOnCompletionMap)
            {
                int amountComplete = pair.Value;
                TakePlayerItems(pair.Key, ref tempItemsList, ref amountComplete);
            }

            // In adventures, a quest that no other quest on this map lists as required is treated
            // as the final one. The adventure is registered as completed, its
            // AdventurePointsReward is added, pooled skill points are granted, and the completion
            // window opens; closing it returns to the game menu.
            if (GlobalPlayerData.S.CurrentGameMode == GameModes.ADVENTURE)
            {
                List<QuestTaskDescriptor> adventureDescriptors = QuestTasksSettings.S.GetDescriptors(GlobalPlayerData.S.CurrentMapID);
                bool bAdventureCompleted = true;
                if (adventureDescriptors != null)
                {
                    for (int index = 0; index < adventureDescriptors.Count; index++)
                    {
                        QuestTaskDescriptor otherDescriptor = adventureDescriptors[index];
                        if (otherDescriptor.RequiredQuestIDsList.Contains(questTask.ID))
                        {
                            bAdventureCompleted = false;
                            break;
                        }
                    }
                }

                if (bAdventureCompleted)
                {
					string mapIdentifier = MapIdentifiers.S.GetValue(GlobalPlayerData.S.CurrentMapID);

					AppsFlyer.TrackEvent("Adventure completion", mapIdentifier);
					AppMetrica.TempMap.Clear();
					AppMetrica.TempMap.Add("ID", mapIdentifier);
					AppMetrica.Instance.ReportEvent("Adventure completion", AppMetrica.TempMap);
					if (GoogleAnalyticsV4.instance != null) { GoogleAnalyticsV4.instance.LogEvent("Adventure completion", mapIdentifier); }
					UnityEngine.Cloud.Analytics.UnityAnalytics.SendCustomEvent("Adventure completion", "ID", mapIdentifier);

					GlobalPlayerData.S.RegisterCompletedAdventure(GlobalPlayerData.S.CurrentMapID);
                    MapDescription mapData = MapsDescriptions.S.GetMapByID(GlobalPlayerData.S.CurrentMapID);
                    GlobalPlayerData.S.AdventurePoints += mapData.AdventurePointsReward;
                    GameClient.player.PlayerData.AddPooledSkillPoints();

                    AdventureCompletionWindow.OnClosed = delegate()
                    {
                        Useful.ReturnToGameMenu();
                    };
                    UIWindowsManager.OpenWindow<AdventureCompletionWindow>(UIWindow.AnimationTypes.FADE_AND_SCALE);
                }
            }
            else
            {
                // Outside adventures, completions count toward statistics only in story modes, or
                // for generated quests in SURVIVAL2, as primary or optional tasks.
                bool bStoryMode = GlobalPlayerData.S.IsStoryMode();

                //we don't want to count tasks earned by simply playing for example campaign content
                if (bStoryMode || (GlobalPlayerData.S.CurrentGameMode == GameModes.SURVIVAL2 && questTask.IsGeneratedQuest))
                {
                    if (questTask.IsPrimaryQuest)
                    {
					    Statistics.OnCompletedMainTask(questTask);
                    }
                    else
                    {
                        Statistics.OnCompletedOptionalTask(questTask);
                    }

                    // Finishing the final primary story quest saves data and a checkpoint, then
                    // asks the player. The left (No) button fades out and loads the start scene;
                    // no handler is set for the right (Yes) button here.
                    if (bStoryMode && questTask.IsPrimaryQuest && descriptor.IsFinalPrimaryQuest)
                    {
						string eventName = GlobalPlayerData.S.CurrentGameMode == GameModes.STORY2 ? "Story2 mode completed" : "Story mode completed";

						AppsFlyer.TrackEvent(eventName, string.Empty);
						AppMetrica.Instance.ReportEvent(eventName);
						if (GoogleAnalyticsV4.instance != null) { GoogleAnalyticsV4.instance.LogEvent(eventName, "true"); }
						UnityEngine.Cloud.Analytics.UnityAnalytics.SendCustomEvent(eventName);

                        if (hud != null)
                        {
                            hud.ShowCheckpointSaveIndicator();
                        }
                        FPSPlayer.Instance.SaveHelperData();
                        GameClient.S.saveData();
                        GameClient.S.SaveCheckpoint(true, true);

						UIMessageBoxSettings messageBoxSettings = new UIMessageBoxSettings();
						messageBoxSettings.Mode = UIMessageBox.Modes.YES_NO;
						messageBoxSettings.Message = Locale.Instance.Get("UI/STORYModeEndMessage");
						messageBoxSettings.LeftButtonText = Locale.Instance.Get("UI/Global/No");
						messageBoxSettings.RightButtonText = Locale.Instance.Get("UI/Global/Yes");
						messageBoxSettings.OnLeftButtonClick = delegate()
						{
						    UIFade.AddToScene();
						    LoadingScreenController.ResetSavedIndicatorDegrees = true;
						    LoadingScreenController.AddToScene();
						    LoadingScreenController.Instance.PanelDepth = 205;
						    Application.LoadLevelAsync("start");
						};

						UIMessageBox.Show(messageBoxSettings);
                    }
                }
            }

            return true;
        }

        return false;
    }

    //-----------------------------------------------
    public void SynchronizeGameCenterData()
    {
        // Reports the score, then each global task with an achievement ID as 100 percent when
        // completed and 0 otherwise; does nothing when the service is unavailable.
        if (!GameClient.IsGameCenterAvailable)
        {
            return;
        }

        ReportGameCenterHighscore();

        GlobalPlayerData data = GlobalPlayerData.S;

        List<GlobalTaskDescriptor> descriptors = GlobalTasksSettings.S.GetDescriptorsForAllGameModes();
        if (descriptors != null)
        {
            for (int index = 0; index < descriptors.Count; index++)
            {
                GlobalTaskDescriptor descriptor = descriptors[index];
                string achievementID = descriptor.GooglePlayGamesID;

                if (achievementID.Length > 0)
                {
                    //we can't report completion, except successfull report has happened - so once a server task status is completed - we report it only once and then save player data
                    Social.ReportProgress(achievementID, (data.IsGlobalTaskCompleted(descriptor.GlobalTaskID) ? 100.0f : 0.0f), onGameCenterProgressReport);
                }
            }
        }
    }

    //-----------------------------------------------
    public void ReportGameCenterHighscore()
    {
        // TotalCollectedSkillPoints is the score that gets reported.
        if (GameClient.IsGameCenterAvailable)
        {
            Social.ReportScore(PlayerStatistics.TotalCollectedSkillPoints, "YOUR_LEADERBOARD_ID", onGameCenterScoreReport);
        }
    }

    /// <summary>
    /// Reports one global task's achievement as complete; the descriptor is read before
    /// availability is checked.
    /// </summary>
    public void ReportGameCenterAchievement(int globalTaskID)
    {
        GlobalTaskDescriptor descriptor = GlobalTasksSettings.S.GetDescriptor(globalTaskID);
        string achievementID = descriptor.GooglePlayGamesID;

        if (GameClient.IsGameCenterAvailable && achievementID.Length > 0)
        {
            //we can't report completion, except successfull report has happened - so once a server task status is completed - we report it only once and then save player data
            Social.ReportProgress(achievementID, 100.0f, onGameCenterProgressReport);
        }
    }

    /// <summary>
    /// A failure is only logged; nothing is retried.
    /// </summary>
    private void onGameCenterScoreReport(bool bSuccess)
    {
        if (!bSuccess)
        {
            Debug.LogError("Google Play Games score reporting has failed!");
        }
    }

    private void onGameCenterProgressReport(bool bSuccess)
    {
        if (!bSuccess)
        {
            Debug.LogError("Google Play Games achievement reporting has failed!");
        }
    }


    //-----------------------------------------------
    public Item PickupArtifact(int artifactID, System.Action<ItemsStorage.AdditionStatus> soundCallback)
    {
        // Adds one artifact described by artifactID to the inventory, then runs the pickup
        // callback without a second add.
        ArtifactItem itemDescriptor = ArtifactsDescriptions.S.GetItemByID(artifactID);

        Item outItem = null;
        ItemsStorage.AdditionStatus status = Inventory.AddItem(itemDescriptor, out outItem, true);
        PickupArtifactCallback(itemDescriptor, status, soundCallback, false);
        return outItem;
    }

    //-----------------------------------------------
    public void PickupArtifactCallback(ArtifactItem itemDescriptor, ItemsStorage.AdditionStatus status,
                                        System.Action<ItemsStorage.AdditionStatus> soundCallback, bool shouldAdd)
    {
        // Unless the add was refused for space, the player is told about the pickup. With
        // shouldAdd, the item is added here and the resulting status compared with the one passed
        // in, logging any mismatch. soundCallback is always called with the passed status and must
        // not be null.
        if (status != ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE)
        {
            FPSPlayer.Instance.OnItemPickup(itemDescriptor, 1, true);

            if (shouldAdd && itemDescriptor != null)
            {
                ItemsStorage.AdditionStatus tempStatus = Inventory.AddItem(itemDescriptor, true);
                if (tempStatus != status)
                {
                    Debug.LogError("DeSynchronization between server and client on item pickup");
                }
            }
        }

        soundCallback(status);
    }

    //-----------------------------------------------
    public void RefreshContractBoard(int locationID, System.Action<TaskData> refreshingCallback, System.Action doneCallback)
    {
        // A negative location keeps the board's current location. The board is refreshed, its
        // tasks are passed to refreshingCallback, and then doneCallback runs if given.
        if (locationID >= 0)
        {
            tasksManager.contractsBoard.SetLocation(locationID);
        }

        tasksManager.contractsBoard.RefreshTasks();
        DoneRefreshingCallback(refreshingCallback);

        if (doneCallback != null) doneCallback();
    }

    //-----------------------------------------------
    public void DoneRefreshingCallback(System.Action<TaskData> refreshingCallback)
    {
        // If the board already has a taken task, only its first slot is passed to the callback;
        // otherwise every slot up to ContractsLimit is.
        bool bBoredHaveTakenTask = tasksManager.contractsBoard.TakenTasksCount > 0;
        for (int index = 0; index < tasksManager.contractsBoard.ContractsLimit; index++)
        {
            TaskData task = tasksManager.contractsBoard[index];
            if (refreshingCallback != null)
            {
                refreshingCallback(task);
            }

            if (bBoredHaveTakenTask)
            {
                break;
            }
        }
    }

    //-----------------------------------------------
    public void EquipPlasmCollector(PlasmCollectorItem item) 
    {
        // Equipping adopts the collector's capacity and multiplier and empties the stored plasma.
        PlayerData.MaxPlasm = item.MaxPlasm;
        PlayerData.PlasmMultiplier = item.Multiplicator;
        PlayerData.CurrentPlasm = 0;
    }

    //-----------------------------------------------
    public void UnEquipPlasmCollector(PlasmCollectorItem item)
    {
        // Unequipping restores the game defaults and also empties the stored plasma.
        PlayerData.MaxPlasm = GameSettings.S.DefaultPlasmMax;
        PlayerData.PlasmMultiplier = GameSettings.S.DefaultPlasmMultiplier;
        PlayerData.CurrentPlasm = 0;
    }

    //-----------------------------------------------
    public void ExchangePlasm(PlasmExchangeTypes plasmaExchangeType)
    {
        // Exchanging grants a fixed value from PlayerData for the chosen kind, not one based on
        // the stored amount, and then empties the plasma.
        switch (plasmaExchangeType)
        {
            case PlasmExchangeTypes.EXPERIENCE:
                PlayerData.AddExperience(PlayerData.PlasmaToExperienceExchangeValue);
                break;
            case PlasmExchangeTypes.SOFT_CURRENCY:
                PlayerData.AddMoney(Item.CurrencyTypes.Ingame, PlayerData.PlasmaToSoftCurrencyExchangeValue);
                break;
        }
        PlayerData.CurrentPlasm = 0;
    }

    //-----------------------------------------------
    public void Die(int locID, DeathDescription desc)
    {
        // Order: characteristics are reset, plasma is reduced, then the death is recorded with its
        // location and description.
        PlayerData.ResetCharacteristics();
        PlayerData.ReducePlasmaAfterDeath();

        PlayerData.AddDeath(locID, desc);
    }

    //-----------------------------------------------
    public DroppedItemsStorage dropInventoryItems(Vector3 position, Vector3 eulerAngles, out TaskData recoverInventoryTask)
    {
        // Packs all unslotted, non-VIP inventory items into a dropped storage and creates a
        // recovery task. Returns null and a null task when there is nothing to drop.
        int initialInventorySize = 0;
        for (int index = Inventory.ItemsCount - 1; index >= 0; index--)
        {
            Item item = Inventory[index];
            if (item.SlotID == 0 && item.Type != Item.Types.VIP)
            {
                initialInventorySize++;
            }
        }

        if (initialInventorySize == 0)
        {
            recoverInventoryTask = null;
            return null;
        }

        // The recovery task uses the current location, the configured bag recovery time, and a
        // free dropped-inventory index from FPSPlayer, which also becomes the storage's server ID.
        recoverInventoryTask = new TaskData(this, LoadedLocationID, TaskTypes.RECOVER_INVENTORY, -1, 0);
        recoverInventoryTask.TimeLimit = GameSettings.S.PlayerBagRecoveryTime;
        recoverInventoryTask.UserIndex = FPSPlayer.Instance.getAvailableDroppedInventoryIndex();

        DroppedItemsStorage droppedStorage = new DroppedItemsStorage();
        droppedStorage.WeightLimit = int.MaxValue;
        droppedStorage.SpawnPosition = position;
        droppedStorage.EulerAngles = eulerAngles;
        droppedStorage.ServerID = recoverInventoryTask.UserIndex;

        // Items are added with bModifyItem true, walking from the end of the inventory.
        for (int index = Inventory.ItemsCount - 1; index >= 0; index--)
        {
            Item item = Inventory[index];
            if (item.SlotID == 0 && item.Type != Item.Types.VIP)
            {
                droppedStorage.AddItem(item, true);
            }
        }

        tasksManager.AddTask(recoverInventoryTask);

        Debug.Log("Player dropped " + droppedStorage.ItemsCount + " inventory items");

        return droppedStorage;
    }

    //-----------------------------------------------
    private void addItemToInventory(Item item, bool bModifyItem, bool bGenerateServerID)
    {
        // Special items are applied instead of stored; with bModifyItem, the source Amount is set
        // to 0 so it counts as used. Other items go into the inventory, with a new server ID from
        // Account when bGenerateServerID is set.
        if (item.Type == Item.Types.SPECIAL)
        {
            addSpecialItem(item);
            if (bModifyItem)
            {
                item.Amount = 0;
            }
        }
        else
        {
            if (bGenerateServerID)
            {
                Item outItem = null;
                Inventory.AddItem(item, out outItem, bModifyItem, Account.GetNewItemServerID);
            }
            else
            {
                Inventory.AddItem(item, bModifyItem);
            }
        }
    }

    //-----------------------------------------------
    private void addSpecialItem(Item item, bool bShowPopupMessage = false, bool bChangeStatistics = true)
    {
        // Applies a special item according to its SpecialType, using Amount as the quantity. Only
        // skill points honour bShowPopupMessage and bChangeStatistics.
        SpecialItem specialItem = (SpecialItem)item;
        switch (specialItem.SpecialType)
        {
            case SpecialItem.Types.ANOMALY_DETECTOR_EXTENSION:
                installExtension(specialItem);
                break;
            case SpecialItem.Types.EXPERIENCE:
                PlayerData.AddExperience(item.Amount);
                break;
            case SpecialItem.Types.HARD_CURRENCY:
                PlayerData.AddMoney(Item.CurrencyTypes.Real, item.Amount);
                break;
            case SpecialItem.Types.PLASM:
                PlayerData.AddPlasm(item.Amount);
                break;
            case SpecialItem.Types.PLASMA_COLLECTOR_EXTENSION:
                installExtension(specialItem);
                break;
            case SpecialItem.Types.SKILL_POINTS:
                PlayerData.AddSkillPoints(item.Amount, false, bChangeStatistics);
                if (HUD.Instance != null && bShowPopupMessage)
                {
                    HUD.Instance.ShowPopupMessage(Locale.Instance.Get("Items/SKILL_POINTS") + " x " + item.Amount.ToString(), 1.0f,
                                      UIColors.Instance.ItemPickupMessageColor, "Items", "skill_points");
                }
                break;
            case SpecialItem.Types.SOFT_CURRENCY:
                PlayerData.AddMoney(Item.CurrencyTypes.Ingame, item.Amount);
                break;
        }
    }

    //-----------------------------------------------
    private void installExtension(SpecialItem specialItem)
    {
        // Registers the extension ID, which DoesPlayerHaveEnoughCollectiblesForPurchase treats as
        // satisfying a requirement, and upgrades the first matching item in the inventory.
        switch (specialItem.SpecialType)
        {
            case SpecialItem.Types.ANOMALY_DETECTOR_EXTENSION:
                PlayerData.RegisterInstalledExtension(specialItem.ID);
                List<Item> detectors = Inventory.GetItemsByType(Item.Types.ANOMALY_DETECTOR);
                if (detectors != null && detectors.Count > 0)
                {
                    AnomalyDetectorItem detector = (AnomalyDetectorItem)detectors[0];
                    if (detector != null)
                    {
                        // Detector upgrades: interference resistance can only be switched on,
                        // range is added, and new anomaly and monster identifiers join the
                        // supported lists without duplicates.
                        if (specialItem.DoesAnomalyDetectorResistInterference)
                        {
                            detector.DoesResistInterference = true;
                        }
                        detector.PelengationDistance += specialItem.AnomalyDetectorPelengationDistanceBoost;
                        for (int index = 0; index < specialItem.AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers.Count; index++)
                        {
                            int identifier = specialItem.AnomalyDetectorAdditionalSupportedAnomalyPropertyIdentifiers[index];
                            if (!detector.SupportedAnomalyPropertyIdentifiers.Contains(identifier))
                            {
                                detector.SupportedAnomalyPropertyIdentifiers.Add(identifier);
                            }
                        }
                        for (int index = 0; index < specialItem.AnomalyDetectorAdditionalSupportedMonsterIdentifiers.Count; index++)
                        {
                            int identifier = specialItem.AnomalyDetectorAdditionalSupportedMonsterIdentifiers[index];
                            if (!detector.SupportedMonsterIdentifiers.Contains(identifier))
                            {
                                detector.SupportedMonsterIdentifiers.Add(identifier);
                            }
                        }
                    }
                }
                break;
            case SpecialItem.Types.PLASMA_COLLECTOR_EXTENSION:
                PlayerData.RegisterInstalledExtension(specialItem.ID);
                List<Item> collectors = Inventory.GetItemsByType(Item.Types.PLASM_COLLECTOR);
                if (collectors != null && collectors.Count > 0)
                {
                    PlasmCollectorItem collector = (PlasmCollectorItem)collectors[0];
                    if (collector != null)
                    {
                        // The collector item's MaxPlasm grows; PlayerData.MaxPlasm only follows
                        // when EquipPlasmCollector copies it.
                        collector.MaxPlasm += specialItem.PlasmaCollectorLimitBoost;
                    }
                }
                break;
        }
    }

    //-----------------------------------------------
    public void RegisterSpecialObject(GameObject obj, SpecialObjectType type)
    {
        // Entries of type None are refused, since they can't be saved or loaded.
        if (type == SpecialObjectType.None)
        {
            Debug.LogError("Type None is not supported for Special Objects");
            return;
        }

        SpecialObjects.Add(new SpecialObject(obj, type));
    }

    //-----------------------------------------------
    public void FlushSpecialObjects()
    {
        // Unity's overloaded == makes destroyed GameObjects compare equal to null, so entries for
        // destroyed objects are dropped here; the index steps back after each removal.
        for (int index = 0; index < SpecialObjects.size; index++)
        {
            if (SpecialObjects[index].go == null)
            {
                SpecialObjects.RemoveAt(index);
                index--;
            }
        }
    }

    //-----------------------------------------------
    private byte specialObjectsDataVersion = 0;
    //-----------------------------------------------
    public void SaveSpecialObjects(BinaryWriter writer)
    {
        // Stream layout: a version byte, an Int32 count, then one SpecialObject record per object.
        // Flushing first keeps the count equal to the records written and keeps destroyed objects
        // out of the save.
        FlushSpecialObjects();

        writer.Write(specialObjectsDataVersion);

        int size = SpecialObjects.size;
        writer.Write(size);
        for (int i = 0; i < size; i++)
        {
            SpecialObjects[i].Save(writer);
        }
    }

    //-----------------------------------------------
    public void LoadSpecialObjects(BinaryReader reader)
    {
        // Reads what SaveSpecialObjects wrote and appends the loaded objects to the list. The
        // version byte is read but doesn't change how the rest is read.
        byte version = reader.ReadByte();

        int size = reader.ReadInt32();
        for (int i = 0; i < size; i++)
        {
            SpecialObject obj = new SpecialObject();
            // A record of type None holds only the two header bytes, the same as Save writes for
            // it, so the stream stays aligned and the record is skipped.
            if (obj.Load(reader))
            {
                SpecialObjects.Add(obj);
                // Objects are parented only once G.S and MasterSpawner.S exist; otherwise they
                // stay inactive.
                if (G.S != null && MasterSpawner.S != null)
                {
                    obj.go.transform.parent = G.S.GetObjectParent(obj.go);
                }
                else
                {
                    obj.go.SetActive(false); //Must be activated after all NRE w/ manager are gone
                }
            }
        }
    }

    //-----------------------------------------------
    public void DropSpecialObjects()
    {
        // Destroys every registered object that still exists and empties the list.
        for (int i = 0; i < SpecialObjects.size; i++)
        {
            if (SpecialObjects[i].go != null)
            {
                GameObject.Destroy(SpecialObjects[i].go);
            }
        }
        SpecialObjects.Clear();
    }

    /// <summary>
    /// UseOptimalItem matches these to effect types: SATIATION_RECOVERY to SATIATION,
    /// MORALE_RECOVERY to MORALE, HEALTH_RECOVERY to PERIODICHEAL or DOTHEAL, and VIRUS_RECOVERY to
    /// RADIATION.
    /// </summary>
    public enum OptimalItemTypes
    {
        SATIATION_RECOVERY,
        MORALE_RECOVERY,
        HEALTH_RECOVERY,
        VIRUS_RECOVERY
    }

    /// <summary>
    /// The rewards ExchangePlasm can grant for stored plasma.
    /// </summary>
    public enum PlasmExchangeTypes
    {
        EXPERIENCE,
        SOFT_CURRENCY
    }

    /// <summary>
    /// A registered scene object and its type. Its binary record holds a version byte, a type byte,
    /// the SpecialSpawnFactory payload, and then position and Euler angles as Vector3 values.
    /// </summary>
    public class SpecialObject
    {
        public GameObject go;
        public SpecialObjectType type;
        private byte version = 0;

        /// <summary>
        /// An empty record for Load to fill; type None marks it unusable until loaded.
        /// </summary>
        public SpecialObject()
        {
            go = null;
            type = SpecialObjectType.None;
        }
        public SpecialObject(GameObject go, SpecialObjectType type)
        {
            this.go = go;
            this.type = type;
        }

        /// <summary>
        /// A None type writes only the two header bytes and stops, matching Load. Otherwise go must
        /// still exist, because its transform is read.
        /// </summary>
        public void Save(BinaryWriter writer)
        {
            writer.Write(version);
            writer.Write((byte)type);

            if (type == SpecialObjectType.None) { Debug.LogError("Used unsupported special object type: none. Save might be corrupted"); return; }
            SpecialSpawnFactory.Save(go, type, writer);

            Transform t = go.transform;
            UsefulServer.SerializeVector3(writer, t.position);
            UsefulServer.SerializeVector3(writer, t.eulerAngles);
        }

        /// <summary>
        /// Reads the header, refuses None, lets SpecialSpawnFactory create the object from its
        /// payload, then restores its position and rotation. The local version hides the field and
        /// doesn't change how the record is read.
        /// </summary>
        public bool Load(BinaryReader reader)
        {
            byte version = reader.ReadByte();

            type = (SpecialObjectType)reader.ReadByte();

            if (type == SpecialObjectType.None) { Debug.LogError("Used unsupported special object type: none. Save might be corrupted"); return false; }
            go = SpecialSpawnFactory.Load(type, reader);

            Transform t = go.transform;

            t.position = UsefulServer.DeSerializeVector3(reader);
            t.eulerAngles = UsefulServer.DeSerializeVector3(reader);

            return true;
        }
    }
}
#endregion
