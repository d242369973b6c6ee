/*
 * Shows a localized message when an object on layer 11 enters its trigger area, either as a
 * blocking info box or as a timed HUD message. If the UI is busy at entry, the message is marked
 * as pending. OnTriggerStay then retries it on each physics step while the object stays inside.
 * Only instances built by Load, which sets isLoaded, survive Start. A single-shot trigger turns
 * itself off after showing once, and Save stores that state so it persists.
 */
using UnityEngine;

public class MessageTrigger : CachedMonoBehaviour
{
    public bool IsSingleShot = true;
    public bool IsBlocking;

    public int LinkedQuestID = -1;

    public string LocalizationKey = string.Empty;
    public Helper.MessageTypes BlockingMessageType = Helper.MessageTypes.QUEST;
    public float InfoMessageDuration = 4f;

    /// <summary>
    /// Pending flag. It is set when the entry conditions passed but the UI was busy, and cleared
    /// once the message is shown.
    /// </summary>
    private bool bShowMessage;
    /// <summary>
    /// Cleared after the first showing of a single-shot trigger; areConditionsMet then rejects
    /// every later entry.
    /// </summary>
    private bool bActive = true;
    private bool isLoaded;

    private byte version = 1;

    void Start()
    {
        if (!this.isLoaded)
        {
            Destroy(this.CachedGameObject);
            return;
        }
    }

    void OnTriggerEnter(Collider col)
    {
        if (this.isLoaded && col.gameObject.layer == 11 && this.areConditionsMet())
        {
            if (this.canMessageBeShown())
            {
                this.bShowMessage = false;
                this.showMessage();
            }
            else
            {
                // The message is deferred, not dropped: OnTriggerStay shows it once
                // canMessageBeShown turns true. The flag stays set after leaving, so a later stay
                // can still show it.
                this.bShowMessage = true;
            }
        }
    }
    void OnTriggerStay(Collider col)
    {
        // Conditions are not checked again here, because the pending flag is set only after they
        // passed on entry.
        if (this.isLoaded && this.bShowMessage && col.gameObject.layer == 11 && this.canMessageBeShown())
        {
            this.bShowMessage = false;
            this.showMessage();
        }
    }

    private bool areConditionsMet()
    {
        if (!this.bActive)
            return false;
        // A linked quest must appear among the player's quest tasks; a negative ID skips this
        // test.
        if (this.LinkedQuestID >= 0)
        {
            bool bQuestExist = false;
            foreach (QuestTaskData qt in GameClient.player.tasksManager.QuestTasks)
            {
                if (qt.ID == this.LinkedQuestID)
                {
                    bQuestExist = true;
                    break;
                }
            }

            if (!bQuestExist)
                return false;
        }

        return true;
    }

    private bool canMessageBeShown()
    {
        // Every check must pass. No window may be animating or open, and no quick-time, craft or
        // placement controller may be running. A HUD must exist with no info message showing, and
        // the player must be initialized and not in battle mode.
        return !UIWindowsManager.IsAnimating && UIWindowsManager.TopWindow == null && UIWindowsManager.IsStackEmpty &&
            QTEController.Instance == null && CraftController.Instance == null && PlaceholderPlacementController.Instance == null &&
            HUD.Instance != null && !HUD.Instance.IsInfoMessageBeingShown() && FPSPlayer.Instance != null && FPSPlayer.Instance.IsInitialized && !FPSPlayer.Instance.IsInBattleMode;
    }

    private void showMessage()
    {
        if (this.IsBlocking)
        {
            UI.ShowSimpleInfoBox(Locale.Instance.Get(this.LocalizationKey), this.BlockingMessageType, UIInfoBox.BackgroundTypes.DEFAULT);
        }
        else
        {
            HUD.Instance.ShowInfoMessage(Locale.Instance.Get(this.LocalizationKey), this.InfoMessageDuration);
        }

        // Repeatable triggers keep bActive set and show the message again on each new entry.
        if (this.IsSingleShot)
        {
            this.bActive = false;
        }
    }

    public void Save(System.IO.BinaryWriter writer)
    {
        writer.Write(version);

        NewStringSaver.Save(base.name, writer);

        UsefulServer.SerializeVector3(writer, this.CachedTransform.position);
        UsefulServer.SerializeVector3(writer, this.CachedTransform.eulerAngles);

        BoxCollider col = this.gameObject.GetComponent<BoxCollider>();

        UsefulServer.SerializeVector3(writer, col.center);
        UsefulServer.SerializeVector3(writer, col.size);

        // Five flags are packed into one byte in this order. Load reads them back by index 0 to 4,
        // so both lists must change together.
        UsefulServer.SerializeBoolsToByte(writer, new bool[] { this.IsSingleShot, this.IsBlocking, this.bShowMessage, this.bActive,
            col.isTrigger});

        writer.Write(this.LinkedQuestID);
        NewStringSaver.Save(this.LocalizationKey, writer);
        writer.Write((byte)this.BlockingMessageType);
        writer.Write(this.InfoMessageDuration);
    }

    public static MessageTrigger Load(System.IO.BinaryReader reader)
    {
        byte version = reader.ReadByte();

        // From version 1 on, NewStringSaver is used for both the name and the localization key.
        GameObject go = new GameObject(version >= 1 ? NewStringSaver.Load(reader) : ObsoleteStringSaver.Load(reader));

        Transform goTransform = go.transform;
        goTransform.position = UsefulServer.DeSerializeVector3(reader);
        goTransform.eulerAngles = UsefulServer.DeSerializeVector3(reader);

        BoxCollider col = go.AddComponent<BoxCollider>();
        col.center = UsefulServer.DeSerializeVector3(reader);
        col.size = UsefulServer.DeSerializeVector3(reader);

        MessageTrigger trigger = go.AddComponent<MessageTrigger>();
        bool[] bits = UsefulServer.DeSerializeBoolsToByte(reader);
        trigger.IsSingleShot = bits[0];
        trigger.IsBlocking = bits[1];
        trigger.bShowMessage = bits[2];
        trigger.bActive = bits[3];
        col.isTrigger = bits[4];

        trigger.LinkedQuestID = reader.ReadInt32();
        trigger.LocalizationKey = version >= 1 ? NewStringSaver.Load(reader) : ObsoleteStringSaver.Load(reader);
        trigger.BlockingMessageType = (Helper.MessageTypes)reader.ReadByte();
        trigger.InfoMessageDuration = reader.ReadSingle();
        // Set last; Start runs after Load returns, sees the flag and keeps the object.
        trigger.isLoaded = true;

        // Randomized prefab can't use other transforms as parents
        SpawnRandomizerServer.LockedTransforms.Add(goTransform);

        return trigger;
    }
}
