/*
 * Stores items for an entity that tracks a timed craft of one recipe, working out the remaining
 * time from Unity's Time.time.
 */
using UnityEngine;
using System.IO;

public class ConstructionPlaceholder : ItemsStorage, IInteractiveEntity
{
    public int RecipeID = -1;
    public int ItemID = -1;
    public float CraftStartTime;
    public float CraftTimeBeforePause;
    private RecipeData recipe;
    private bool bCraftPaused = false;

    public RecipeData Recipe
    {
        // Looks up the recipe once and caches it, so a later change to RecipeID is not seen here.
        get { return this.recipe ?? (this.recipe = RecipesManager.S[RecipeID]); }
    }

    public float TTL
    {
        get
        {
            // While running, with start 100, craft time 30 and Time.time 110, the result is 20.
            // While paused, with elapsed 10, it is 30 − 10 = 20. Negative values are clamped to 0.
            float result = bCraftPaused
                               ? Recipe.ActualCraftTime - CraftTimeBeforePause
                               : CraftStartTime + Recipe.ActualCraftTime - Time.time;
            return Mathf.Max(result, 0f);
        }
    }

    public bool IsCraftPaused
    {
        get { return bCraftPaused; }
        set
        {
            if (bCraftPaused != value)
            {
                bCraftPaused = value;

                if (bCraftPaused)
                {
                    // Pausing records the time already spent, and the player's movement block
                    // count goes down by one.
                    CraftTimeBeforePause = Time.time - CraftStartTime;
                    CraftStartTime = Time.time;
                    GameClient.player.PlayerData.MovementBlocksCount--;
                }
                else
                {
                    // Resuming moves the start back by the time already spent, so the countdown
                    // carries on: elapsed 10 at time 200 gives start 190.
                    CraftStartTime = Time.time - CraftTimeBeforePause;
                    CraftTimeBeforePause = 0;
                    GameClient.player.PlayerData.MovementBlocksCount++;
                }
            }
        }
    }

    private byte innerVersion;
    public override void Save(BinaryWriter writer)
    {
        base.Save(writer);

        writer.Write(innerVersion);
        writer.Write(RecipeID);
        writer.Write(ItemID);
        // The start is stored relative to the current time, so Load can rebase it on the loading
        // session's clock.
        writer.Write(CraftStartTime - Time.time);
        writer.Write(bCraftPaused);
        if (bCraftPaused)
            writer.Write(CraftTimeBeforePause);
    }

    public override void Load(BinaryReader reader)
    {
        base.Load(reader);

        byte innerVersion = reader.ReadByte();
        RecipeID = reader.ReadInt32();
        ItemID = reader.ReadInt32();
        CraftStartTime = Time.time + reader.ReadSingle();
        bCraftPaused = reader.ReadBoolean();
        if (bCraftPaused)
            CraftTimeBeforePause = reader.ReadSingle();
    }

    public bool IsConstructionInProgress()
    {
        // In progress only when a start time is set and ItemID is non-negative.
        return CraftStartTime != 0 && ItemID >= 0;
    }
}
