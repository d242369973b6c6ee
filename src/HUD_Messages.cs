/*
 * Drives the HUD's text feedback and the 3D labels placed over world objects. Plain messages are
 * queued while the message label is busy. Popup messages are given staggered start times per
 * animation group, and the info box shows a count of waiting messages. A night message cycles
 * through states each update: queued notices come first, then tips, then outburst or campfire
 * advice with an arrow pointing to the nearest fire, sanctuary or placeholder. Shared fields hold
 * the queues, timers and the last night-message mode, and the click handler reads these to decide
 * what to do.
 */
using System.Collections.Generic;

using UnityEngine;

public partial class HUD : CachedMonoBehaviour
{
    /// <summary>
    /// If the message label is visible, the message is appended to messagesList after the duplicate
    /// checks. Otherwise it goes straight to processMessage with no duplicate check at all.
    /// Task-data sources are always deduplicated, and bPreventDupes extends that check to any
    /// source.
    /// </summary>
    public void ShowMessage( HUD.MessageData data, bool bPreventDupes = false )
    {
        if ( MessageLabel.Visible )
        {
            // If the source is the BaseTaskData or the SubTaskData or if we are forced to prevent dupes, make sure there is no other message from the same source.
            // If the source is a string, let's simply make sure we don't already display this string.
            if ( data.MessageSource is BaseTaskData || data.MessageSource is SubTaskData || bPreventDupes )
            {
                // Only queued entries are scanned here; the message currently on screen is not
                // part of messagesList.
                for ( int i = 0; i < messagesList.size; ++i )
                {
                    if ( messagesList.buffer[i].MessageSource == data.MessageSource )
                        return;
                }
            }
            // String sources get a second check against the text now displayed. The key is
            // localized first, so two keys that resolve to the same text count as duplicates.
            if ( bPreventDupes && data.MessageSource is string )
            {
                string message = locale.Get( (string)( data.MessageSource ) );
                if ( MessageLabel.text.Equals( message ) )
                    return;
            }
            messagesList.Add( data );
        }
        else
        {
            processMessage( data );
        }
    }

    /// <summary>
    /// Active popups are matched by the text on their label, and delayed ones by the message they
    /// will show. Both use exact, case-sensitive string equality.
    /// </summary>
    public bool IsPopupMessageShownOrQueued( string message )
    {
        for ( int i = 0; i < popupMessagesList.size; i++ )
        {
            PopupMessageData popupMessageData = popupMessagesList.buffer[i];
            if ( popupMessageData.PopupLabel.Label.text == message )
                return true;
        }

        for ( int i = 0; i < delayedPopupMessages.size; i++ )
        {
            DelayedPopupMessageData delayedPopupMessageData = delayedPopupMessages.buffer[i];
            if ( delayedPopupMessageData.message == message )
                return true;
        }

        return false;
    }

    /// <summary>
    /// Convenience overload that uses the FROM_CENTER_TO_TOP animation. With bForce left true, it
    /// queues whenever another popup is active or the game is paused.
    /// </summary>
    public void ShowPopupMessage(
        string message,
        float TTL,
        Color color,
        string iconFolder = "",
        string iconName = "",
        string backgroundSpriteName = "",
        string overlaySpriteName = "",
        UIPopupLabel.IconAlignTypes alignType = UIPopupLabel.IconAlignTypes.LEFT,
        bool bForce = true )
    {
        ShowPopupMessage( PopupMessageAnimationTypes.FROM_CENTER_TO_TOP, message, TTL, color, iconFolder, iconName, backgroundSpriteName, overlaySpriteName, alignType, bForce );
    }

    /// <summary>
    /// With bForce set and either a popup already running or Time.timeScale at zero, the message is
    /// not shown yet. It goes into delayedPopupMessages with an activation time chained after the
    /// latest message of the same animation group. In every other case, including bForce false
    /// while others are active, a label is shown immediately.
    /// </summary>
    public void ShowPopupMessage(
        PopupMessageAnimationTypes animationType,
        string message,
        float TTL,
        Color color,
        string iconFolder = "",
        string iconName = "",
        string backgroundSpriteName = "",
        string overlaySpriteName = "",
        UIPopupLabel.IconAlignTypes alignType = UIPopupLabel.IconAlignTypes.LEFT,
        bool bForce = true )
    {
        // Let's check the list first for a quick return, and that it's possible to score all messages into a queue.
        if ( bForce && ( popupMessagesList.size > 0 || Time.timeScale == 0.0f ) )
        {
            // If the first popup message added will be from a different animation type than the new message we want to add before it then we should fallback to the current time for delayed time calculation.
            float lastMessageTime = popupMessagesList.size == 0 || !arePopupAnimationTypesEqual( lastPopupMessageAnimationType, animationType ) ? Time.time : lastPopupMessageTime;

            // Let's iterate backwards to find the last popup message with the same animation type from the queue.
            DelayedPopupMessageData? delayedPopupMessageData = null;
            // Scheduled messages are searched newest first, so the new message chains after the
            // one that will start last in its group. Example: with NextPopupMessageDelayFactor
            // 0.5, a queued message at activation 10 with TTL 2 gives the new message activation
            // time 11.
            if ( delayedPopupMessages.size > 0 )
            {
                for ( int i = delayedPopupMessages.size - 1; i >= 0; i-- )
                {
                    DelayedPopupMessageData currentDelayedPopupMessageData = delayedPopupMessages.buffer[i];
                    if ( arePopupAnimationTypesEqual( currentDelayedPopupMessageData.animationType, animationType ) )
                    {
                        delayedPopupMessageData = currentDelayedPopupMessageData;
                        break;
                    }
                }

                // If there is such a message then we have to wait at least until it's over ( its activation time + its time to live ).
                if ( delayedPopupMessageData.HasValue )
                    lastMessageTime = delayedPopupMessageData.Value.activationTime + delayedPopupMessageData.Value.TTL * NextPopupMessageDelayFactor;
            }

            // If we have not found the message from a queue, let's try to find it from the active ones.
            PopupMessageData? popupMessageData = null;
            // This runs only when nothing of the same group is scheduled. The start time then
            // follows the newest active popup of that group, using its interpolator duration
            // rather than its TTL, or falls back to Time.time.
            if ( !delayedPopupMessageData.HasValue )
            {
                // Again, let's iterate backwards.
                for ( int i = popupMessagesList.size - 1; i >= 0; i-- )
                {
                    PopupMessageData currentPopupMessageData = popupMessagesList.buffer[i];
                    if ( arePopupAnimationTypesEqual( currentPopupMessageData.AnimationType, animationType ) )
                    {
                        popupMessageData = currentPopupMessageData;
                        break;
                    }
                }

                // In that case we should wait until the scheduled duration for this message is expired.
                if ( popupMessageData.HasValue )
                    lastMessageTime = popupMessageData.Value.ActivationTime + popupMessageData.Value.factorInterpolator.Duration * NextPopupMessageDelayFactor;
                else
                    lastMessageTime = Time.time; // Otherwise, we should simply use the current time to schedule the addition of this message.
            }

            // Queueing the message.
            DelayedPopupMessageData messageData = new DelayedPopupMessageData( animationType, message, iconFolder, iconName, backgroundSpriteName, overlaySpriteName, alignType, TTL, color, lastMessageTime );
            // The entry carries its own absolute activation time, so its order in the list does
            // not decide when it appears.
            delayedPopupMessages.Add( messageData );

            return;
        }

        // Labels are reused from cachedPopupLabelsList and a new one is instantiated only when
        // that pool is empty.
        bool bCreate = cachedPopupLabelsList.size == 0;
        UIPopupLabel popupLabel = bCreate ? UI.AddUIObject<UIPopupLabel>( PopupLabelsParent, PopupLabelPrefab ) : cachedPopupLabelsList.Pop();
        popupLabel.Label.text = message;
        popupLabel.Label.color = color;

        // If we need to create the label, then let's check the current device (phone or not), to scale appropriately.
        bool bPhoneResolution = false;
        // The phone font size is applied only to newly created labels. Reused labels keep whatever
        // font size they already have.
        if ( bCreate && Useful.IsPhoneResolution( out bPhoneResolution ) )
        {
            // These sizes are meant to be equal to the popupMessage RPM multiplier.
            popupLabel.Label.fontSize = 44;
        }

        popupLabel.Visible = true;
        popupLabel.SetDynamicIcon( iconFolder, iconName, backgroundSpriteName, overlaySpriteName, alignType );

        // The label is moved to the default popup position every time, whether it is new or
        // reused.
        Useful.RepositionXY( popupLabel.CachedTransform, defaultPopupLabelPos.x, defaultPopupLabelPos.y );

        PopupMessageData messageData2 = new PopupMessageData( animationType, popupLabel, TTL );
        popupMessagesList.Add( messageData2 );
        // Records when, and with which animation, the latest immediate popup went live.
        lastPopupMessageTime = Time.time;
        lastPopupMessageAnimationType = animationType;
    }

    /// <summary>
    /// Two types count as equal if they are identical or if both are in the default set, or both
    /// outside it. This makes two groups; for example, FROM_CENTER_TO_INVENTORY and LEARNED_RECIPE
    /// match, but neither matches a non-default type.
    /// </summary>
    private bool arePopupAnimationTypesEqual( PopupMessageAnimationTypes animationType, PopupMessageAnimationTypes anotherAnimationType )
    {
        return animationType == anotherAnimationType ||
               isDefaultAnimation( animationType ) == isDefaultAnimation( anotherAnimationType );
    }

    /// <summary>
    /// This is the set that forms the default animation group used for popup scheduling.
    /// </summary>
    private bool isDefaultAnimation( PopupMessageAnimationTypes animationType )
    {
        return animationType == PopupMessageAnimationTypes.FROM_CENTER_TO_TOP ||
               animationType == PopupMessageAnimationTypes.FROM_CENTER_TO_INVENTORY ||
               animationType == PopupMessageAnimationTypes.LEARNED_RECIPE;
    }

    /// <summary>
    /// Sets the text, refreshes the queue counter and resizes the background to the printed text. A
    /// negative autoClosurePeriod, the default, leaves any earlier closure time as it was. A period
    /// of zero schedules closure at the current time.
    /// </summary>
    public void ShowInfoMessage( string message, float autoClosurePeriod = -1f )
    {
        // Prepare and show the text.
        InfoMessageLabel.text = message;

        // Check whether there are queued messages. In that case, the queue sticker / count label should be shown aswell.
        int queuedMessagesCount = getQueuedInfoMessagesCount();
        // When the count is zero the counter text is left stale, but the counter is hidden a few
        // lines below.
        if ( queuedMessagesCount > 0 )
            InfoMessageQueueLabel.text = queuedMessagesCount.ToString();

        // Resizing the background box according to printed text size.
        float printedOverheadHeight = Mathf.Round( InfoMessageLabel.printedSize.y - defaultInfoMessageLabelHeight );
        // The background grows or shrinks by however much the printed label height differs from
        // its default. Example: printed 120, default label 80 and default background 200 give a
        // height of 240. A shorter printed label gives a negative overhead and a smaller box.
        InfoMessageBackground.height = Mathf.RoundToInt( defaultInfoMessageBackgroundHeight + printedOverheadHeight );

        // Showing everything.
        InfoMessageBackground.Visible = true;
        InfoMessageLabel.Visible = true;
        InfoMessageCollisionControl.BoxCollision.enabled = true;
        InfoMessageQueueLabelBackground.Visible = queuedMessagesCount > 0;
        InfoMessageQueueLabel.Visible = queuedMessagesCount > 0;

        // Scheduling the next closure if needed.
        if ( autoClosurePeriod >= 0f )
            infoMessageClosureTime = Time.time + autoClosurePeriod;
    }

    /// <summary>
    /// Hides every info-box element and disables its collider, but does not clear
    /// infoMessageClosureTime.
    /// </summary>
    public void HideInfoMessage()
    {
        InfoMessageBackground.Visible = false;
        InfoMessageLabel.Visible = false;
        InfoMessageCollisionControl.BoxCollision.enabled = false;
        InfoMessageQueueLabelBackground.Visible = false;
        InfoMessageQueueLabel.Visible = false;
    }

    public bool IsInfoMessageBeingShown()
    {
        return InfoMessageLabel.Visible;
    }

    /// <summary>
    /// Adds the helper system's queue length to the number of quest messages not shown in the info
    /// box. Example: 2 helper messages plus 3 quests, one of which uses the info box, gives 4.
    /// </summary>
    private int getQueuedInfoMessagesCount()
    {
        int queuedMessagesCount = HelperSystem.S.QueuedMessagesCount;

        // The only thing we want is to account for the number of additional quest messages.
        for ( int i = 0; i < questMessagesList.size; i++ )
        {
            if ( !questMessagesList.buffer[i].bUseInfoBox )
                queuedMessagesCount++;
        }

        return queuedMessagesCount;
    }

    /// <summary>
    /// Decides NearbyConstructionType by priority: a nearest construction placeholder wins, then
    /// standing in a puddle, then the nearest of the station types the player data flags as near.
    /// The list is cleared first, so the early returns leave it empty.
    /// </summary>
    private void determineNearbyConstruction()
    {
        nearestConstructionsList.Clear();

        if ( ConstructionPlaceholderTrigger.NearestPlaceholder != null )
        {
            // The stored nearestPlaceholderTrigger is only compared here, not assigned; a change
            // raises bForceNearbyConstructionUpdate.
            if ( nearestPlaceholderTrigger != ConstructionPlaceholderTrigger.NearestPlaceholder )
                bForceNearbyConstructionUpdate = true;

            NearbyConstructionType = RecipeData.Types.CONSTRUCTION;
            return;
        }

        if ( FPSPlayer.Instance.IsInPuddle )
        {
            NearbyConstructionType = RecipeData.Types.PUDDLE;
            return;
        }

        Vector3 playerPosition = FPSPlayer.Instance.CachedTransform.position;

        PlayerData playerData = player.PlayerData;
        if ( playerData.IsAroundCamp )
        {
            float distance = 0f;
            Campfire.GetNearest( playerPosition, true, out distance );
            nearestConstructionsList.Add( new NearestConstructionData( distance, RecipeData.Types.CAMPFIRE ) );
        }

        if ( playerData.IsNearFireplace )
        {
            float distance = 0f;
            Fireplace.GetNearest( playerPosition, true, out distance );
            nearestConstructionsList.Add( new NearestConstructionData( distance, RecipeData.Types.FIREPLACE ) );
        }

        if ( playerData.IsNearStove )
        {
            float distance = 0f;
            Stove.GetNearest( playerPosition, true, out distance );
            nearestConstructionsList.Add( new NearestConstructionData( distance, RecipeData.Types.STOVE ) );
        }

        if ( playerData.IsNearFumatory )
        {
            float distance = 0f;
            Fumatory.GetNearest( playerPosition, true, out distance );
            nearestConstructionsList.Add( new NearestConstructionData( distance, RecipeData.Types.FUMATORY ) );
        }

        if ( playerData.IsNearPotStill )
        {
            float distance = 0f;
            PotStill.GetNearest( playerPosition, true, out distance );
            nearestConstructionsList.Add( new NearestConstructionData( distance, RecipeData.Types.POT_STILL ) );
        }

        if ( playerData.IsNearAnvil )
        {
            float distance = 0f;
            Anvil.GetNearest( playerPosition, out distance );
            nearestConstructionsList.Add( new NearestConstructionData( distance, RecipeData.Types.ANVIL ) );
        }

        if ( playerData.IsNearWorkbench )
        {
            float distance = 0f;
            Workbench.GetNearest( playerPosition, out distance );
            nearestConstructionsList.Add( new NearestConstructionData( distance, RecipeData.Types.WORKBENCH ) );
        }

        if ( playerData.IsNearMetalWorkbench )
        {
            float distance = 0f;
            MetalWorkbench.GetNearest( playerPosition, out distance );
            nearestConstructionsList.Add( new NearestConstructionData( distance, RecipeData.Types.METAL_WORKBENCH ) );
        }

        // With no station flagged nearby the type falls back to DEFAULT. Otherwise the first entry
        // after sorting with NearestConstructionsComparator is used.
        if ( nearestConstructionsList.size == 0 )
            NearbyConstructionType = RecipeData.Types.DEFAULT;
        else
        {
            nearestConstructionsList.Sort( NearestConstructionsComparator );
            NearbyConstructionType = nearestConstructionsList[0].Type;
        }
    }

    /// <summary>
    /// Runs a priority chain and returns at the first level that applies. The levels are queued
    /// night objects (blueprint, quest, artifact, book), the construction tip, the
    /// improved-sanctuary tip, and finally outburst or campfire advice. The last level uses a
    /// VISIBLE/HIDDEN timer cycle and may show an arrow indicator toward a target.
    /// unreadBookNotificationEndTime of zero means the front entry's timer has not started.
    /// </summary>
    private void updateNightMessage()
    {
        // First of all, let's check if we shouldn't stop displaying the notification for the first message.
        if ( nightObjectMessagesQueue.size > 0 && unreadBookNotificationEndTime != 0f )
        {
            // The front entry is dropped once its display time is over or its object no longer
            // needs attention.
            if ( Time.time >= unreadBookNotificationEndTime || isNightMessageObjectProcessed( nightObjectMessagesQueue[0] ) )
            {
                unreadBookNotificationEndTime = 0f;
                nightObjectMessagesQueue.RemoveAt( 0 );
            }
        }

        // Let's look for processed objects in the queue.
        for ( int i = 0; i < nightObjectMessagesQueue.size; )
        {
            NightMessageObject messageObject = nightObjectMessagesQueue[i];
            // The index advances only when nothing was removed, so the entry that shifts into the
            // removed slot is still checked.
            if ( isNightMessageObjectProcessed( messageObject ) )
            {
                nightObjectMessagesQueue.RemoveAt( i );

                // Resetting the notification time when the first message gets removed.
                if ( i == 0 )
                    unreadBookNotificationEndTime = 0f;
            }
            else
                i++;
        }

        // Let's check if there are still messages to be shown from the queue.
        if ( nightObjectMessagesQueue.size > 0 )
        {
            // If so, let's just take the first one.
            NightMessageObject firstMessageObject = nightObjectMessagesQueue[0];
            // Only the front entry is shown, and the checks run in order: blueprint, quest, quest
            // descriptor, then item type. The timer below starts once per front entry and restarts
            // only after the entry is removed and the timer zeroed.
            if ( firstMessageObject.blueprint != null )
            {
                string message = string.Format( locale.Get( "UI/BlueprintMessage" ), firstMessageObject.blueprint.Title );
                showOverridenNightMessage( message, blueprint: firstMessageObject.blueprint );
            }
            else if ( firstMessageObject.quest != null )
            {
                string message = string.Format( locale.Get( "UI/SecondaryQuest" ), firstMessageObject.quest.HilightedTitle );
                showOverridenNightMessage( message, quest: firstMessageObject.quest );
            }
            else if ( firstMessageObject.secondaryQuestDescriptor != null )
            {
                string message = string.Format( locale.Get( "UI/SecondaryQuest" ), firstMessageObject.secondaryQuestDescriptor.QuestTitle );
                showOverridenNightMessage( message, secondaryQuestDescriptor: firstMessageObject.secondaryQuestDescriptor );
            }
            else if ( firstMessageObject.item.Type == Item.Types.ARTIFACT )
            {
                // Let's make the artifact name to be lower case.
                string lowerCasedArtifactName = firstMessageObject.item.Title.Substring( 0, 1 ).ToLower() + firstMessageObject.item.Title.Substring( 1, firstMessageObject.item.Title.Length - 1 );
                // The artifact title has its first character lowercased before formatting; for
                // example, "Amber Stone" becomes "amber Stone".
                string message = string.Format( locale.Get( "UI/InactiveArtifactMessage" ), lowerCasedArtifactName );

                showOverridenNightMessage( message, firstMessageObject.item );
            }
            else if ( firstMessageObject.item.Type == Item.Types.BOOK )
            {
                BookItem bookItem = (BookItem)( firstMessageObject.item );
                // Books that link to any recipe use the recipe-book text; others use the plain
                // unread-book text.
                string message = locale.Get( bookItem.LinkedRecipeIDs.Count > 0 ? "UI/UnreadRecipeBookMessage" : "UI/UnreadBookMessage" );

                showOverridenNightMessage( message, firstMessageObject.item );
            }

            // If the notification time has not be init yet (which is a good symptom), let's do it!.
            if ( unreadBookNotificationEndTime == 0f )
                unreadBookNotificationEndTime = Time.time + settings.HUDNightMessageDuration;

            // It's a good place to return right here.
            return;
        }

        // If we're nearby any construction area, let's show a special tip.
        if ( nearbyConstructionType == RecipeData.Types.CONSTRUCTION )
        {
            // Returning here skips the state machine, so nightMessageState and oldNightMessageMode
            // are left untouched while the tip shows.
            showOverridenNightMessage( locale.Get( "UI/Craft/ConstructionsTip" ) );
            return;
        }

        // If we are near an improved sanctury ( yes, improved ), let's show a special tip.
        if ( player.PlayerData.IsNearSanctuary )
        {
            // The tip appears only if some sanctuary both contains the player and offers surge
            // protection; being near an ordinary sanctuary falls through.
            foreach ( Sanctuary sanctuary in Sanctuary.AllSanctuaries )
            {
                if ( sanctuary.IsPlayerInside && sanctuary.OffersSurgeProtection )
                {
                    showOverridenNightMessage( locale.Get( "UI/ImprovedSanctuaryNotification" ), null, null, null );
                    return;
                }
            }
        }

        // Second, check if we should show the outburst notification
        NightMessageModes mode = NightMessageModes.NONE;
        // The limit is converted once from game hours and cached, using -1 as "not computed".
        // Later changes to the setting are not picked up.
        if ( timeTillOutburstInSecondsLimit == -1f )
            timeTillOutburstInSecondsLimit = DayController.GHoursToRSeconds( settings.OutburstMessageTimeTillOutburst );

        // Outburst mode applies only while an outburst is counting down and within the limit.
        // Campfire mode is considered only on the primary map.
        if ( OutburstController.isInstantiated() && OutburstController.S.IsStarted && !OutburstController.S.IsInOutburst &&
            OutburstController.S.SecondsTillOutburst <= timeTillOutburstInSecondsLimit )
            mode = NightMessageModes.OUTBURST;
        else if ( Useful.GetCurrentMapType() == MapTypes.PRIMARY )
        {
            int currentHour = DayController.S.CurrentHour;

            // The hour window wraps past midnight. With min 20 and max 5, hour 22 and hour 3
            // qualify, while hour 12 does not. Up to NightMessageLastDay the message may repeat
            // each night; after that, only once per day. Crafting, placement, or being at a camp
            // or fireplace suppresses it.
            if ( ( currentHour >= settings.NightMessageMinHour || currentHour < settings.NightMessageMaxHour ) &&
                ( player.PlayerData.Day <= settings.NightMessageLastDay || player.PlayerData.Day != lastShownCampfireNightMessageDay ) &&
                CraftController.Instance == null && PlaceholderPlacementController.Instance == null &&
                !player.PlayerData.IsAroundCamp && !player.PlayerData.IsNearFireplace )
                mode = NightMessageModes.CAMPFIRE;
        }

        // An active mode advances the state machine, and a switch between two active modes
        // restarts it. With no mode, resetNightMessage runs instead.
        if ( mode != NightMessageModes.NONE )
        {
            // Let's always start displaying a night message from zero step on mode change.
            if ( oldNightMessageMode != NightMessageModes.NONE && oldNightMessageMode != mode )
                resetNightMessage();

            // The cycle runs NONE, then VISIBLE for HUDNightMessageDuration, then HIDDEN for
            // HUDNightMessageInterval, then VISIBLE again. Example: duration 5 and interval 30
            // show the message from t to t+5 and hide it until t+35. Transitions happen only on a
            // call, so timing is as fine as the call rate.
            switch ( nightMessageState )
            {
                case NightMessageStates.NONE:
                    {
                        nightMessageState = NightMessageStates.VISIBLE;
                        nightMessageTime = Time.time + settings.HUDNightMessageDuration;
                    }
                    break;
                case NightMessageStates.VISIBLE:
                    {
                        if ( Time.time >= nightMessageTime )
                        {
                            nightMessageState = NightMessageStates.HIDDEN;
                            nightMessageTime = Time.time + settings.HUDNightMessageInterval;

                            // Recording the day on every hide makes the day condition above fail
                            // for the rest of that day once NightMessageLastDay has passed. This
                            // also happens in outburst mode.
                            lastShownCampfireNightMessageDay = player.PlayerData.Day;
                        }
                    }
                    break;
                case NightMessageStates.HIDDEN:
                    {
                        if ( Time.time >= nightMessageTime )
                        {
                            nightMessageState = NightMessageStates.VISIBLE;
                            nightMessageTime = Time.time + settings.HUDNightMessageDuration;
                        }
                    }
                    break;
            }
        }
        else
            resetNightMessage();

        // recipe and closestRecipeProvider stay null when no mode is active. bIsPlaceholder marks
        // a target that is only a construction placeholder.
        RecipeData recipe = null;
        CachedMonoBehaviour closestRecipeProvider = null;
        bool bIsPlaceholder = false;
        if ( mode != NightMessageModes.NONE )
        {
            if ( mode == NightMessageModes.OUTBURST )
            {
                // Finds the nearest built sanctuary whose item matches the configured recipe, by
                // squared distance. Whether one exists picks between the "not built" and "not
                // near" texts.
                recipe = recipesManager[settings.OutburstMessageSanctuaryIdentifier];

                // Looking for built sanctuaries.
                Sanctuary closestSanctuary = null;
                foreach ( Sanctuary sanctuary in Sanctuary.AllSanctuaries )
                {
                    if ( sanctuary.ItemID == recipe.ResultingItemID )
                    {
                        if ( closestSanctuary == null || sanctuary.SquareDistanceToPlayer < closestSanctuary.SquareDistanceToPlayer )
                            closestSanctuary = sanctuary;
                    }
                }

                if ( closestSanctuary != null )
                    closestRecipeProvider = closestSanctuary;

                NightMessageLabel.text = locale.Get( closestRecipeProvider == null ? "UI/HUD/OutburstMessage/SanctuaryNotBuilt" : "UI/HUD/OutburstMessage/PlayerIsNotNearSanctuary" );
            }
            else if ( mode == NightMessageModes.CAMPFIRE )
            {
                // Active fireplaces are preferred over campfires; a campfire is considered only if
                // no fireplace is active, even when it is closer.
                recipe = recipesManager[settings.NightMessageCampfireIdentifier];

                // Let's check fireplaces at first.
                Fireplace closestFireplace = null;
                foreach ( Fireplace fireplace in Fireplace.AllFireplaces )
                {
                    if ( fireplace.IsActive )
                    {
                        if ( closestFireplace == null || fireplace.SquareDistanceToPlayer < closestFireplace.SquareDistanceToPlayer )
                            closestFireplace = fireplace;
                    }
                }

                if ( closestFireplace != null )
                    closestRecipeProvider = closestFireplace;
                else
                {
                    // If there is no fireplace, look for campfires.
                    Campfire closestCampfire = null;
                    foreach ( Campfire campfire in Campfire.AllCampfires )
                    {
                        if ( campfire.IsActive )
                        {
                            if ( closestCampfire == null || campfire.SquareDistanceToPlayer < closestCampfire.SquareDistanceToPlayer )
                                closestCampfire = campfire;
                        }
                    }

                    if ( closestCampfire != null )
                        closestRecipeProvider = closestCampfire;
                }

                NightMessageLabel.text = locale.Get( closestRecipeProvider == null ? "UI/HUD/NightMessage/CampfireNotBuilt" : "UI/HUD/NightMessage/PlayerIsNotNearCampfire" );
            }

            // If there is no any fireplaces or campfires at all, let's look for any construction targets to advise to build.
            if ( closestRecipeProvider == null )
            {
                // With no built target, the nearest placeholder for the same resulting item
                // becomes the target, and the indicator is styled as a placeholder.
                ConstructionPlaceholderTrigger closestConstructionPlaceholderTrigger = null;
                for ( int i = 0; i < ConstructionPlaceholderTrigger.AllPlaceholders.Count; i++ )
                {
                    ConstructionPlaceholderTrigger constructionPlaceholderTrigger = ConstructionPlaceholderTrigger.AllPlaceholders[i];
                    if ( constructionPlaceholderTrigger.Placeholder.Recipe.ResultingItemID == recipe.ResultingItemID &&
                        ( closestConstructionPlaceholderTrigger == null || constructionPlaceholderTrigger.SquareDistanceToPlayer < closestConstructionPlaceholderTrigger.SquareDistanceToPlayer ) )
                    {
                        closestConstructionPlaceholderTrigger = constructionPlaceholderTrigger;
                    }
                }

                // Let's check whether there is such a construction target as well.
                if ( closestConstructionPlaceholderTrigger != null )
                {
                    closestRecipeProvider = closestConstructionPlaceholderTrigger;
                    bIsPlaceholder = true;
                }
            }
        }

        // Determining whether the indicator should be visible, controling other elements.
        bool bIndicatorVisible = mode != NightMessageModes.NONE && closestRecipeProvider != null;
        // The button appears only when a mode is active but no target exists.
        NightMessageButton.Visible = mode != NightMessageModes.NONE && !bIndicatorVisible;

        // If only an indicator is shown, let's potentially avoid making it visible if its a construction placeholder and it is already placed.
        if ( bIndicatorVisible && ConstructionPlaceholderTrigger.LastPlacedPlaceholder != null && nightMessageState == NightMessageStates.HIDDEN )
        {
            // While the message is hidden, the arrow is suppressed if its target is the
            // placeholder the player placed most recently.
            GameObject placeholderGameObject = ConstructionPlaceholderTrigger.LastPlacedPlaceholder.CachedGameObject;
            if ( placeholderGameObject == closestRecipeProvider.CachedGameObject )
                bIndicatorVisible = false;
        }

        // Looks the item up in the shop first and then in the artifact descriptions.
        if ( NightMessageButton.Visible )
        {
            // Look for both shop and all items since this logic shouldn't care if an item from the artifacts description should be unlocked with achievements.
            Item recipeResultItem = shopManager.GetAnyShopItem( recipe.ResultingItemID );
            if ( recipeResultItem == null )
                recipeResultItem = artifactsDescriptions.GetItemByID( recipe.ResultingItemID );

            NightMessageButton.DynamicIconSubFolder = "Items";
            NightMessageButton.DynamicIcon = recipeResultItem.IconName;

            // This button doesn't need overlays.
            NightMessageButton.SetSpritesForLayer( 1, "dummy", null, null, null );

            // Clearing UserData routes a click on this button to the build branch of
            // onNightMessageButtonClick.
            NightMessageButton.UserData = null;

            UITexture dynamicIcon = NightMessageButton.GetTexture( 0 );
            dynamicIcon.width = Mathf.RoundToInt( defaultNightMessageButtonIconSize.x );
            dynamicIcon.height = Mathf.RoundToInt( defaultNightMessageButtonIconSize.y );
            UI.RepositionXY( dynamicIcon, defaultNightMessageButtonIconPos.x, defaultNightMessageButtonIconPos.y );
        }

        // The text and background show only during the VISIBLE phase of an active mode.
        NightMessageLabel.Visible = mode != NightMessageModes.NONE && nightMessageState == NightMessageStates.VISIBLE;
        NightMessageBackground.Visible = mode != NightMessageModes.NONE && nightMessageState == NightMessageStates.VISIBLE;

        // In case night message was overriden before on purpose, let's always reinit its parameters.
        if ( NightMessageLabel.Visible )
        {
            // Restores the centered layout that showOverridenNightMessage may have changed to a
            // left-pivoted, wider label.
            NightMessageLabel.pivot = UIWidget.Pivot.Center;
            NightMessageLabel.width = defaultNightMessageLabelWidth;
            Useful.RepositionX( NightMessageLabel.cachedTransform, xDefaultNightMessageLabelPosition );
        }

        // This is true whenever visibility flips, including when the indicator hides. Combined
        // with the visible check below, the icon is loaded only when the indicator turns on, not
        // when its target changes while it stays visible.
        bool bIndicatorBeingShownFirstTime = NightMessageIndicator.Visible != bIndicatorVisible;

        NightMessageIndicator.Visible = bIndicatorVisible;
        NightMessageIndicatorCollision.BoxCollision.enabled = bIndicatorVisible;

        if ( NightMessageIndicator.Visible )
        {
            Vector3 targetPosition = closestRecipeProvider.CachedTransform.position;
            clampObjectPosition( ref targetPosition );

            // Let's align the Y value on both to prevent pitch rotation.
            targetPosition.y = FPSPlayer.Instance.CachedTransform.position.y;

            // The arrow sprite is rotated by the negative angle while the indicator is placed
            // around a circle of NightMessageIndicatorRadius. Aligning the Y values first keeps
            // pitch out of the angle.
            float pointAngle = Useful.GetAngleBetweenTwoObjects( FPSPlayer.Instance.CachedTransform, targetPosition );

            Useful.SetRotationZ( NightMessageIndicator.ArrowIndicator.cachedTransform, -pointAngle );
            NightMessageIndicator.Rotate( pointAngle, NightMessageIndicatorRadius );

            if ( bIndicatorBeingShownFirstTime )
            {
                // Look for both shop and all items since this logic shouldn't care if an item from the artifacts description should be unlocked with achievements.
                Item recipeResultItem = shopManager.GetAnyShopItem( recipe.ResultingItemID );
                if ( recipeResultItem == null )
                    recipeResultItem = artifactsDescriptions.GetItemByID( recipe.ResultingItemID );

                UI.LoadDynamicTexture( NightMessageIndicator.DynamicTexture, "/Items/" + recipeResultItem.IconName );
                // Placeholder targets take arrow phase 1 and copy the placeholder indicator's
                // color and shader; other targets use phase 0, the quest indicator color and the
                // default shader.
                NightMessageIndicator.ArrowIndicator.Phase = bIsPlaceholder ? 1 : 0;
                NightMessageIndicator.Circle.color = bIsPlaceholder ? PlaceholderIndicator.DynamicTexture.color : uiColors.QuestIndicatorColor;
                NightMessageIndicator.DynamicTexture.color = bIsPlaceholder ? PlaceholderIndicator.DynamicTexture.color : Color.white;
                NightMessageIndicator.DynamicTexture.shader = bIsPlaceholder ? PlaceholderIndicator.DynamicTexture.shader : defaultQuestIndicatorTextureShader;
            }
        }

        // Kept for mode-change detection on the next call and for the click handler's choice of
        // recipe. Early returns above skip this line.
        oldNightMessageMode = mode;
    }

    /// <summary>
    /// An artifact counts as handled once it has a slot ID above zero or the inventory lookup
    /// returns null. A book counts as handled once read. Anything else never counts as handled and
    /// leaves only when its timer ends or it is clicked.
    /// </summary>
    private bool isNightMessageObjectProcessed( NightMessageObject messageObject )
    {
        if ( messageObject.item != null && messageObject.item.Type == Item.Types.ARTIFACT )
            return messageObject.item.SlotID > 0 || player.Inventory.GetItemsByID( messageObject.item.ID ) == null;

        if ( messageObject.item != null && messageObject.item.Type == Item.Types.BOOK )
        {
            BookItem bookItem = (BookItem)( messageObject.item );
            return bookItem.IsRead;
        }

        return false;
    }

    /// <summary>
    /// Shows a message that bypasses the state machine. With an object attached, the label keeps
    /// its default layout and the button shows an icon, with the object stored in UserData for the
    /// click handler. Quests get a 50 by 50 centered task icon. Items and blueprints get the item
    /// icon at its default size. Plain text uses a left pivot at x 0 and a label 20 units wider.
    /// </summary>
    private void showOverridenNightMessage( string message, Item item = null, BlueprintData blueprint = null, QuestTaskData quest = null, QuestTaskDescriptor secondaryQuestDescriptor = null )
    {
        // Tweaking the label so it will be positioned properly.
        NightMessageLabel.pivot = UIWidget.Pivot.Center;

        if ( item != null || blueprint != null || quest != null || secondaryQuestDescriptor != null )
        {
            // Tweaking the label so it will be positioned properly.
            NightMessageLabel.width = defaultNightMessageLabelWidth;
            Useful.RepositionX( NightMessageLabel.cachedTransform, xDefaultNightMessageLabelPosition );

            UITexture dynamicIcon = NightMessageButton.GetTexture( 0 );

            if ( quest != null || secondaryQuestDescriptor != null )
            {
                TaskTypes taskType = quest != null ? quest.Type : secondaryQuestDescriptor.TaskType;
                int targetId = quest != null ? quest.TargetID : secondaryQuestDescriptor.TargetID;

                // Fetch the icon and its folder path for the quest given the data it contains.
                string taskIconSubFolder = string.Empty;
                string overlaySpriteName = string.Empty;
                string taskIcon = UI.GetTaskIcon( taskType, targetId, out taskIconSubFolder, out overlaySpriteName );

                NightMessageButton.DynamicIconSubFolder = taskIconSubFolder;
                NightMessageButton.DynamicIcon = taskIcon;
                NightMessageButton.SetSpritesForLayer( 1, overlaySpriteName, null, null, null );

                if ( quest != null )
                    NightMessageButton.UserData = quest;
                else
                    NightMessageButton.UserData = secondaryQuestDescriptor;

                dynamicIcon.width = 50;
                dynamicIcon.height = 50;
                UI.RepositionXY( dynamicIcon, 0f, 0f );
            }
            else
            {
                NightMessageButton.DynamicIconSubFolder = "Items";
                NightMessageButton.DynamicIcon = blueprint != null ? blueprint.IconName : item.IconName;

                // This button doesn't need overlays.
                NightMessageButton.SetSpritesForLayer( 1, "dummy", null, null, null );

                if ( blueprint != null )
                    NightMessageButton.UserData = blueprint;
                else
                    NightMessageButton.UserData = item;

                dynamicIcon.width = Mathf.RoundToInt( defaultNightMessageButtonIconSize.x );
                dynamicIcon.height = Mathf.RoundToInt( defaultNightMessageButtonIconSize.y );
                UI.RepositionXY( dynamicIcon, defaultNightMessageButtonIconPos.x, defaultNightMessageButtonIconPos.y );
            }
        }
        else
        {
            // Making the label bigger to fit the entire screen.
            Useful.RepositionX( NightMessageLabel.cachedTransform, 0f );
            NightMessageLabel.pivot = UIWidget.Pivot.Left;
            NightMessageLabel.width = defaultNightMessageLabelWidth + 20;
        }

        NightMessageLabel.text = message;
        NightMessageLabel.Visible = true;
        NightMessageBackground.Visible = true;
        // The button is shown only when an object is attached, since a plain tip has nothing to
        // click.
        NightMessageButton.Visible = item != null || blueprint != null || quest != null || secondaryQuestDescriptor != null;
        NightMessageIndicator.Visible = false;
        NightMessageIndicatorCollision.BoxCollision.enabled = false;

        // Resetting makes the state machine restart from NONE once the override stops.
        // oldNightMessageMode is not changed here, so while it stays CAMPFIRE, the day is recorded
        // on every call.
        resetNightMessage();
    }

    /// <summary>
    /// Puts the cycle back to NONE with its timer cleared. If the last mode was CAMPFIRE, the
    /// current day is also saved first.
    /// </summary>
    private void resetNightMessage()
    {
        // Check that the message was ever displayed for the campfire, and if so, let's save the last campfire message day
        // to avoid constant message displays on the current day for some time.
        if ( oldNightMessageMode == NightMessageModes.CAMPFIRE )
            lastShownCampfireNightMessageDay = player.PlayerData.Day;

        nightMessageState = NightMessageStates.NONE;
        nightMessageTime = 0f;
    }

    private void onNightMessageButtonClick( UICustomButton button )
    {
        // UserData is resolved in priority order: quest, quest descriptor, blueprint, item. Null
        // UserData leaves all four null and leads to the build branch.
        QuestTaskData quest = button.UserData as QuestTaskData;
        QuestTaskDescriptor secondaryQuestDescriptor = ( quest != null ) ? null : button.UserData as QuestTaskDescriptor;
        BlueprintData blueprintData = ( quest != null || secondaryQuestDescriptor != null ) ? null : button.UserData as BlueprintData;
        Item item = ( quest != null || secondaryQuestDescriptor != null || blueprintData != null ) ? null : (Item)button.UserData;

        if ( quest != null )
        {
            ContractWindow.Contract = quest;
            ContractWindow.Mode = ContractWindow.Modes.CONFIRMATION;
            UIWindowsManager.OpenWindow<ContractWindow>( UIWindow.AnimationTypes.FADE_AND_SCALE, null, false );
            // The button reflects the front of the queue, so handling it removes that entry and
            // clears its timer.
            nightObjectMessagesQueue.RemoveAt( 0 );
            unreadBookNotificationEndTime = 0f;
        }
        else if ( secondaryQuestDescriptor != null )
        {
            // The descriptor is turned into a task, then marked as taken, and the new task is
            // passed to OnTakeOptionalQuest.
            QuestTaskData descriptorQuest = player.tasksManager.GenerateQuestTask( secondaryQuestDescriptor );
            player.tasksManager.ProcessCustomQuestTaking( secondaryQuestDescriptor );
            OnTakeOptionalQuest( descriptorQuest );
            nightObjectMessagesQueue.RemoveAt( 0 );
            unreadBookNotificationEndTime = 0f;
        }
        else if ( blueprintData != null )
        {
            BlueprintWindow.Blueprint = blueprintData;
            UIWindowsManager.OpenWindow<BlueprintWindow>( UIWindow.AnimationTypes.FADE_AND_SCALE, null, false );
            nightObjectMessagesQueue.RemoveAt( 0 );
            unreadBookNotificationEndTime = 0f;
        }
        else if ( item != null )
        {
            if ( item.Type == Item.Types.ARTIFACT )
            {
                // Try to equip the artifact. If it fails ( in case the inventory is full ), open the inventory window.
                if ( player.AutoEquipArtifact( item.ID ) )
                {
                    // When we open the window the first time, the mode always should be set appropriately on first show.
                    ItemInfoWindow.PickedArtifactMode = true;

                    UI.ShowItemInformationWindow( item );
                }
                else
                {
                    // By doing so, the my items window will be initilized automatically.
                    InventoryButton.IsChecked = true;
                }

                // The artifact leaves the queue whether it was equipped or the inventory was
                // opened instead.
                nightObjectMessagesQueue.RemoveAt( 0 );
                unreadBookNotificationEndTime = 0f;
            }
            else if ( item.Type == Item.Types.BOOK )
            {
                // Books are not removed here; they leave the queue once
                // isNightMessageObjectProcessed sees them as read.
                UI.ShowItemInformationWindow( item );
            }
        }
        else
        {
            // The recipe follows the mode from the latest update: outburst means the sanctuary
            // recipe, and any other mode means the campfire recipe.
            int recipeIdentifier = oldNightMessageMode == NightMessageModes.OUTBURST ? settings.OutburstMessageSanctuaryIdentifier : settings.NightMessageCampfireIdentifier;

            RecipeData recipe = recipesManager[recipeIdentifier];
            Item recipeResultItem = shopManager.GetAnyShopItem( recipe.ResultingItemID );

            player.BuildConstructionPlaceholder( recipeResultItem, recipe );
        }
    }

    /// <summary>
    /// Opens the minimap window.
    /// </summary>
    private void onNightMessageIndicatorCollisionClick()
    {
        // The first opened window should always be the minimap, since the user wishes to see the map.
        openMiniMapWindow();
    }

    /// <summary>
    /// Shows one popup per required ingredient, such as "Wood -3" for three wood, each with a TTL
    /// of 1 second. Ingredients found in neither catalog are skipped. With bForce left at true, the
    /// popups queue one after another.
    /// </summary>
    public void ShowUsedIngredientsMessages( RecipeData recipe )
    {
        foreach ( KeyValuePair<int, int> idAndCount in recipe.RequiredIngredientsMap )
        {
            // Looking for the ingredient both in the shop and in the artifacts descriptions.
            Item item = shopManager.GetAnyShopItem( idAndCount.Key );
            if ( item == null )
                item = artifactsDescriptions.GetItemByID( idAndCount.Key );

            if ( item != null )
            {
                string title = item.Title + " -" + idAndCount.Value;
                ShowPopupMessage( title, 1.0f, uiColors.ExpiredItemMessageColor, "Items", item.IconName );
            }
        }
    }

    /// <summary>
    /// A positive delay stores the label request with an absolute start time in
    /// delayed3DLabelsList. Otherwise a label is taken from get3DLabel and animated at once.
    /// </summary>
    public void Show3DLabel( Vector3 hostPostion, float hostHeight, string text, Color color, float delay = 0f, bool bTopMost = false )
    {
        if ( delay > 0f )
        {
            Delayed3DLabel delayedLabel = new Delayed3DLabel( hostPostion, hostHeight, text, color, Time.time + delay, bTopMost );
            delayed3DLabelsList.Add( delayedLabel );
            return;
        }

        ThreeDimensionalLabel label = get3DLabel( bTopMost );
        label.Label.text = text;
        label.Label.color = color;

        label.StartAnimation( hostPostion, hostHeight );
        label.Visible = true;
    }

    /// <summary>
    /// Returns a label that stays in place until the caller passes it back to FreeStatic3DLabel.
    /// </summary>
    public ThreeDimensionalLabel ShowStatic3DTimeLabel( Vector3 hostPostion, float yOffset, Color color, bool bTopMost = false )
    {
        ThreeDimensionalLabel label = get3DLabel( bTopMost );
        label.Label.color = color;
        label.Initialize( hostPostion, yOffset );
        label.Visible = true;
        return label;
    }

    /// <summary>
    /// The clock reads its time through the callback. UpdateTime runs once before it is made
    /// visible, so the first frame already shows a value.
    /// </summary>
    public ThreeDimensionalClock Register3DClock( Vector3 hostPostion, float yOffset, Color color, TimeRequestDelegate callback )
    {
        ThreeDimensionalClock clock = get3DClock();
        clock.TimeRequestCallback = callback;
        clock.TimeLabel.color = color;
        clock.Initialize( hostPostion, yOffset );
        clock.UpdateTime();
        clock.Visible = true;
        return clock;
    }

    /// <summary>
    /// Like the static label, but its text comes from the time callback, and it is filled once
    /// before being shown.
    /// </summary>
    public ThreeDimensionalLabel Register3DTimeLabel( Vector3 hostPostion, float yOffset, Color color, TimeRequestDelegate callback, bool bTopMost = false )
    {
        ThreeDimensionalLabel label = get3DLabel( bTopMost );
        label.TimeRequestCallback = callback;
        label.Label.color = color;
        label.Initialize( hostPostion, yOffset );
        label.UpdateTime();
        label.Visible = true;
        return label;
    }

    /// <summary>
    /// Progress data comes from the callback and is pulled once before the widget becomes visible.
    /// </summary>
    public ThreeDimensionalProgress Register3DProgress( Vector3 hostPostion, float yOffset, Color color, ProgressDataRequestDelegate callback )
    {
        ThreeDimensionalProgress progressLabel = get3DProgress();
        progressLabel.ProgressRequestCallback = callback;
        progressLabel.ProgressLabel.color = color;
        progressLabel.Initialize( hostPostion, yOffset );
        progressLabel.UpdateProgress();
        progressLabel.Visible = true;
        return progressLabel;
    }

    /// <summary>
    /// The button type is passed to get3DButton and also assigned to the returned button.
    /// </summary>
    public ThreeDimensionalButton Register3DButton( ThreeDimensionalButtonTypes buttonType, Vector3 hostPostion, float yOffset )
    {
        ThreeDimensionalButton button = get3DButton( buttonType );
        button.Type = buttonType;
        button.Initialize( hostPostion, yOffset );
        button.Visible = true;
        return button;
    }

    /// <summary>
    /// Hides the label and returns it to the topmost or regular pool, according to its IsTopMost
    /// flag.
    /// </summary>
    public void FreeStatic3DLabel( ThreeDimensionalLabel label )
    {
        label.Visible = false;

		if (label.IsTopMost)
			cachedTopMostThreeDimensionalLabels.Add(label);
		else
			cachedThreeDimensionalLabels.Add(label);
    }

    /// <summary>
    /// Hides the clock and returns it to cachedThreeDimensionalClocks for reuse.
    /// </summary>
    public void FreeStatic3DClock( ThreeDimensionalClock clock )
    {
        clock.Visible = false;
        cachedThreeDimensionalClocks.Add( clock );
    }
}
