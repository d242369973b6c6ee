/*
 * Runs a destructible world object that loses HP when damaged, records per-type statistics when
 * destroyed, and hands out hit loot up to a per-object limit. ApplyDamage lowers HP; at zero it
 * calls StartVanishing, which hides the renderers and collider, calls SpawnItems and sets a
 * deadline at which Update calls Dispose. OnHit moves items from a chest generated from
 * HitDropListID into the player inventory, and counts one drop only when something was added. Once
 * the count reaches DropsCountOnHit, ScheduleDropsCountReset sets a game-hour deadline at which
 * Update sets the counter back to zero. The cache hooks carry the counter across caching, and the
 * deadline is scheduled again on restore.
 */
using UnityEngine;

public class FarmingController: EntityController
{
    public bool IsInvulnerable;
    /// <summary>
    /// Number of hits that can actually deliver items before the counter must be reset.
    /// </summary>
    public int  DropsCountOnHit = 1;
    /// <summary>
    /// Min and Max form an inclusive range of game hours; a Min of 0 or less means the counter is
    /// never scheduled for reset.
    /// </summary>
    public int  MinDropsCounterResetGameHours;
    public int  MaxDropsCounterResetGameHours;
    public float VanishingDelay = 0.5f;
    public AudioClip vanishingSound;

    /// <summary>
    /// Absolute Time.time deadline for zeroing dropsCount; 0 means none is pending.
    /// </summary>
    private float dropsCountResetTime;

    /// <summary>
    /// Absolute Time.time at which the object is disposed; 0 means it is not vanishing.
    /// </summary>
    private float vanishingTime;
    private int   dropsCount;
    /// <summary>
    /// Starts as an empty array so the renderer loops run zero times if they execute before Awake
    /// fills it.
    /// </summary>
    private MeshRenderer[] meshRenderers = new MeshRenderer[0];

    public bool CanDropItemsOnHit
    {
        get
        {
            // Same three conditions that make OnHit return early, so this is true exactly when a
            // hit can try to drop items.
            return HitDropListID >= 0 &&
                   dropsCount < DropsCountOnHit &&
                   (LinkedQuestID == -1 || GameClient.player.PlayerData.IsQuestActive(LinkedQuestID));
        }
    }

    public int HitDropListID = -1;
    public int LinkedQuestID = -1;
    public int RequiredQuestID = -1;
    public bool CanShowIndicator
    {
        get
        {
            // False only in STORY2 mode while RequiredQuestID is set and not yet taken or
            // completed; ApplyDamage ignores damage under the same condition.
            return RequiredQuestID == -1 || GlobalPlayerData.S.CurrentGameMode != GameModes.STORY2 || GameClient.player.PlayerData.IsQuestTakenOrCompleted(RequiredQuestID);
        }
    }

    public bool IsInvulnerabilitySupported()
    {
        // True only for barrels, doors, fences, pipes, power sources and rocks.
        return Type == EntityTypes.BARREL ||
               Type == EntityTypes.DOOR ||
               Type == EntityTypes.FENCE ||
               Type == EntityTypes.PIPE ||
               Type == EntityTypes.POWER_SOURCE ||
               Type == EntityTypes.ROCK;
    }

    protected override void Awake()
    {
        base.Awake();

        // Collected once so StartVanishing and OnResetSettings can toggle every child renderer
        // together.
        meshRenderers = this.GetComponentsInChildren<MeshRenderer>();
    }

    protected override void Update()
    {
        base.Update();

        // A pending vanish is handled first, so while one is pending the drop-counter reset is not
        // checked.
        if (vanishingTime > 0)
        {
            if (Time.time >= vanishingTime)
            {
                // Cleared before Dispose so the deadline cannot fire again.
                vanishingTime = 0;
                Dispose();
            }
        }
        else if (dropsCountResetTime > 0)
        {
            if (Time.time >= dropsCountResetTime)
            {
                dropsCountResetTime = 0;
                dropsCount = 0;
            }
        }
    }

    public override IRespawnableObjectState OnMovedToCache()
    {
        EntityControllerState newState = (EntityControllerState)base.OnMovedToCache();
        newState.DropsCount            = dropsCount;
        return newState;
    }

    public override void OnRestoredFromCache(IRespawnableObjectState state)
    {
        base.OnRestoredFromCache(state);

        if (state != null)
        {
            EntityControllerState s = (EntityControllerState)state;
            // Null state means nothing was stored, so the counter starts at zero.
            dropsCount = s.DropsCount;
        }
        else
            dropsCount = 0;

        // The reset deadline is not stored, so an exhausted counter gets a new one on restore.
        ScheduleDropsCountReset();

        // Any vanish that was pending when the object was cached is cancelled.
        vanishingTime = 0;
    }

    /// <summary>
    /// Moves the reset deadline earlier by the skipped seconds. Example: deadline 100 s away, 300 s
    /// skipped, gives -200, which is clamped to Time.time so the next Update resets; a value of 0
    /// or less would otherwise read as no deadline.
    /// </summary>
    public override void OnTimeSkipped(float seconds)
    {
        if (dropsCountResetTime > 0)
        {
            dropsCountResetTime -= seconds;
            if (dropsCountResetTime <= 0)
                dropsCountResetTime = Time.time;
        }
    }

    protected override void OnResetSettings()
    {
        base.OnResetSettings();

        vanishingTime = 0;

        // Undoes StartVanishing by showing every renderer and enabling the collider again.
        for (int i = 0; i < meshRenderers.Length; ++i )
            meshRenderers[i].enabled = true;

        collision.enabled = true;
    }

    public void ApplyDamage(float damage)
    {
        // Dead objects and objects still locked behind RequiredQuestID in STORY2 take no damage.
        if ( HP <= 0f || ( RequiredQuestID != -1 && GlobalPlayerData.S.CurrentGameMode == GameModes.STORY2 && !GameClient.player.PlayerData.IsQuestTakenOrCompleted(RequiredQuestID) ) )
            return;

        // An invulnerable object keeps its HP but still gets the progress bar and hit sound below.
        if (!IsInvulnerable)
        {
            HP -= damage;
            OnDamageTaken(damage);
            
        }

        if (HP <= 0)
        {
            // Only these four types record statistics; any other type goes straight to vanishing.
            switch (Type)
            {
                case EntityTypes.BUSH:
                    // Update STATISTIC
                    GameClient.player.PlayerStatistics.DestroyedInteractiveBushesPerDay++;
                    GameClient.player.PlayerStatistics.CurrentPlaythroughDestroyedInteractiveBushes++;
                    GameClient.player.PlayerStatistics.TotalDestroyedBushes++;
                    break;

                case EntityTypes.GRASS:
                    // Update STATISTIC
                    GameClient.player.PlayerStatistics.DestroyedInteractiveGrassPerDay++;
                    GameClient.player.PlayerStatistics.CurrentPlaythroughDestroyedInteractiveGrass++;
                    GameClient.player.PlayerStatistics.TotalGrassPicked++;
                    break;

                case EntityTypes.MUSHROOM:
                    // Update STATISTIC
                    GameClient.player.PlayerStatistics.DestroyedInteractiveMushroomsPerDay++;
                    GameClient.player.PlayerStatistics.CurrentPlaythroughDestroyedInteractiveMushrooms++;
                    GameClient.player.PlayerStatistics.TotalDestroyedMushrooms++;
                    break;

                case EntityTypes.ROCK:
                    // Update STATISTIC
                    GameClient.player.PlayerStatistics.DestroyedInteractiveStonesPerDay++;
                    GameClient.player.PlayerStatistics.CurrentPlaythroughDestroyedInteractiveStones++;
                    GameClient.player.PlayerStatistics.TotalCrushedRocks += 1;
                    break;
            }

            StartVanishing();
        }
        else
        {
            // Surviving a hit shows the progress bar and plays the hit sound if one is set.
            IsProgressBarActive = true;
            if (hitSound)
                audioSource.PlayOneShot(hitSound);
        }
    }

    public void OnHit()
    {
        if ( HitDropListID < 0 || dropsCount >= DropsCountOnHit || (LinkedQuestID != -1 && !GameClient.player.PlayerData.IsQuestActive(LinkedQuestID)) )
            return;

        bool isItemsAdded = false;

        // A null storage yields no items, so the hit does not count.
        ItemsStorage storage = GameClient.player.GenerateChest(HitDropListID, null);
        if (storage != null)
        {
            UI.StartItemsAggregation();

            FPSPlayer playerInstance = FPSPlayer.Instance;
            ItemsStorage inventory = GameClient.player.Inventory;
            inventory.Lock();

            for (int i = 0; i < storage.ItemsCount; ++i)
            {
                Item item   = storage[i];
                int amount  = item.Amount;
                // The amount is read from the source item before cloning and passed with the clone
                // to the inventory.
                item        = item.Clone();

                ItemsStorage.AdditionStatus status = inventory.AddClonedItem(item, amount);
                // Items refused for lack of space are neither shown nor counted; any other status
                // counts as added.
                if (status != ItemsStorage.AdditionStatus.NOT_ENOUGH_SPACE)
                {
                    UI.RegisterAggregatedItem(item.ID, amount);
                    playerInstance.OnItemPickup(item, amount, false);

                    isItemsAdded = true;
                }
            }

            inventory.Unlock();

            UI.FinishItemsAggregationAndShowPopupMessages(UI.AggregationMessages.PICKUP);
        }

        // A hit with a full inventory does not use up one of the allowed drops.
        if (isItemsAdded)
        {
            dropsCount++;
            ScheduleDropsCountReset();
        }
    }

    private void ScheduleDropsCountReset()
    {
        // Once the limit is reached OnHit returns early, so this deadline is not overwritten until
        // it fires. Example: Min 2, Max 4 picks 2, 3 or 4 hours, because integer Random.Range
        // excludes its upper bound, hence the +1.
        if (dropsCount >= DropsCountOnHit &&
            MinDropsCounterResetGameHours > 0)
        {
            int hours = MinDropsCounterResetGameHours == MaxDropsCounterResetGameHours ? MinDropsCounterResetGameHours : Random.Range(MinDropsCounterResetGameHours, MaxDropsCounterResetGameHours + 1);
            dropsCountResetTime = Time.time + DayController.GHoursToRSeconds(hours);
        }
    }

    private void StartVanishing()
    {
        this.IsProgressBarActive = false;

        if (vanishingSound)
            audioSource.PlayOneShot(vanishingSound);

        // Hiding the renderers and disabling the collider makes the object disappear and stop
        // blocking at once, while the delayed Dispose leaves time for the vanishing sound.
        for (int i = 0; i < meshRenderers.Length; ++i)
            meshRenderers[i].enabled = false;
        collision.enabled = false;

        GameClient.player.tasksManager.OnDestroyedInteractiveObject(Type);

        SpawnItems();

        // With the default VanishingDelay of 0.5, Update disposes the object half a second later.
        vanishingTime = Time.time + VanishingDelay;
    }
}
