using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Shared;

/// <summary>
/// A quest task of the current map, made from its QuestTaskDescriptor. Its texts come from the
/// locale key "QuestTasks/NAME", written "Title{TitleEnd}Body".
/// </summary>
public class QuestTaskData : BaseTaskData, ISerializable
{
	private const string TITLE_END = "{TitleEnd}";
	private static readonly Regex colorTags = new Regex(@"\[[0-9A-Fa-f]{6}\]|\[-\]");

	private byte version = 0;

	#region FROM THE DESCRIPTOR
	public bool IsPrimaryQuest;
	public bool IsTutorialQuest;
	public bool IsGeneratedQuest;
	public bool IsIndicationForbidden;
	/// <summary>
	/// The zone a completed quest must be brought to; -1 when none.
	/// </summary>
	public int CompletionZoneID = -1;
	public long MonetaryReward;
	public int ExperienceReward;
	public int SkillPointsReward;
	public ItemsStorage RewardsChest;
	/// <summary>
	/// The locations whose boards offer the quest; empty means all.
	/// </summary>
	public List<int> LinkedLocations = new List<int>();
	public List<int> UnlockedRecipeIDsList = new List<int>();
	#endregion

	#region STATE
	public bool IsTaken;
	public int TakenLocationID = -1;
	public bool IsDelivered;
	public bool IsDescriptionShown;
	public bool HasPlayerDiedAfterCompletion;
	#endregion

	#region SESSION ONLY
	/// <summary>
	/// Real times at which the activation and completion sounds end; 0 before they play.
	/// </summary>
	public float ActivationTime;
	public float DeactivationTime;
	public bool ShowUnlockedRecipes;
	public Action onProgressChanged;
	#endregion

	#region TEXTS
	public string Title
	{
		get { return GetTitle(ID); }
	}

	public string HilightedTitle
	{
		get { return GetHilightedTitle(ID); }
	}

	/// <summary>
	/// The highlighted title on the first line (when there is one), then the body.
	/// </summary>
	public string Description
	{
		get
		{
			string text = getText(ID);
			int index = text.IndexOf(TITLE_END);
			if (index < 0)
			{
				return text;
			}
			return HilightedTitle + "\n" + text.Substring(index + TITLE_END.Length);
		}
	}

	public static string GetTitle(int questID)
	{
		string text = getText(questID);
		int index = text.IndexOf(TITLE_END);
		return index >= 0 ? text.Substring(0, index) : string.Empty;
	}

	public static string GetHilightedTitle(int questID)
	{
		string title = GetTitle(questID);
		return title.Length > 0 ? "[" + NGUIText.EncodeColor(UIColors.Instance.QuestTitleColor) + "]" + title + "[-]" : string.Empty;
	}

	private static string getText(int questID)
	{
		return Locale.Instance.Get("QuestTasks/" + QuestTaskIdentifiers.S.GetValue(questID)).Replace("\\n", "\n");
	}

	/// <summary>
	/// The description with the target mob's name highlighted (for KILL_MOB quests); each place of
	/// that name on the label goes into offsets. Places are measured on the label with the text set,
	/// each character taken as wide as the label's widest line allows.
	/// </summary>
	public string GetEnhancedDescription(UILabel label, int locationID, ref BetterList<OffsetData> offsets)
	{
		offsets.Clear();
		string description = Description;
		string keyword = Type == TaskTypes.KILL_MOB ? Locale.Instance.Get("ID/" + MobIdentifiers.S.GetValue(TargetID)) : string.Empty;
		if (keyword.Length == 0)
		{
			return description;
		}

		label.text = description;
		Vector2 size = label.printedSize;
		string[] lines = colorTags.Replace(description, string.Empty).Split('\n');
		int longest = 1;
		for (int line = 0; line < lines.Length; line++)
		{
			longest = Mathf.Max(longest, lines[line].Length);
		}
		float charWidth = size.x / longest;
		float lineHeight = size.y / lines.Length;
		Vector3 origin = label.cachedTransform.localPosition;
		for (int line = 0; line < lines.Length; line++)
		{
			for (int index = lines[line].IndexOf(keyword); index >= 0; index = lines[line].IndexOf(keyword, index + keyword.Length))
			{
				OffsetData offset = new OffsetData();
				offset.MobID = TargetID;
				offset.Size = new Vector2(keyword.Length * charWidth, lineHeight);
				offset.Position = origin + new Vector3((index + keyword.Length * 0.5f) * charWidth, -(line + 0.5f) * lineHeight, 0f);
				offsets.Add(offset);
			}
		}
		return description.Replace(keyword, "[" + NGUIText.EncodeColor(UIColors.Instance.TaskKeyWordsHilightColor) + "]" + keyword + "[-]");
	}
	#endregion

	#region SERIALIZATION
	/// <summary>
	/// Only the state is saved; the rest comes again from the descriptor on loading. A running
	/// countdown is kept as the seconds left.
	/// </summary>
	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		saveProgress(writer);
		writer.Write(IsTaken);
		writer.Write(TakenLocationID);
		writer.Write(IsDelivered);
		writer.Write(IsDescriptionShown);
		writer.Write(HasPlayerDiedAfterCompletion);
		writer.Write(CompletionTime > 0f ? CompletionTime - Time.time : 0f);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		loadProgress(reader);
		IsTaken = reader.ReadBoolean();
		TakenLocationID = reader.ReadInt32();
		IsDelivered = reader.ReadBoolean();
		IsDescriptionShown = reader.ReadBoolean();
		HasPlayerDiedAfterCompletion = reader.ReadBoolean();
		float timeLeft = reader.ReadSingle();
		CompletionTime = timeLeft > 0f ? Time.time + timeLeft : 0f;

		QuestTaskDescriptor descriptor = QuestTasksSettings.S.GetQuestDescriptor(ID);
		if (descriptor != null)
		{
			descriptor.Describe(this);
		}
	}
	#endregion
}
