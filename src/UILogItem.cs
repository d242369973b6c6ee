/// <summary>
/// A log row that fills its label from a LogEntry. The text can be a localized helper message, a
/// quest's completion or delivery message with a title prefix, or a quest description. Showing or
/// hiding the row also toggles its background, texture, label and collider together. Showing an
/// entry that is new marks it as viewed, and the info texture is unloaded when the row is
/// destroyed.
/// </summary>
public class UILogItem : UIControl
{
	public UISprite Background;
	public UITexture DynamicTexture;
	public UILabel DescriptionLabel;


	public override bool Visible
	{
		get
		{
			return bVisible;
		}

		set
		{
			if (bVisible != value)
			{
				bVisible				= value;
				Background.Visible		= bVisible;
				DynamicTexture.Visible	= bVisible;
				DescriptionLabel.Visible= bVisible;
				BoxCollision.enabled	= bVisible;

				onVisibilityChange();
			}
		}
	}


	public void SetData(LogEntry entry)
	{
		// The info texture is chosen by the entry's message type, and this happens before the
		// switch for every entry type.
		UI.LoadInfoTexture(DynamicTexture, entry.MessageType);

		switch (entry.EntryType)
		{
			case LogEntry.EntryTypes.HELPER_MESSAGE:
				// Localized strings hold a literal backslash followed by n. It is replaced with a
				// real line break. The same replacement is done for every message in this switch.
				DescriptionLabel.text	= Locale.Instance.Get(entry.MessageLocalizationKey).Replace("\\n", "\n");


				break;
			case LogEntry.EntryTypes.QUEST_TASK_CONCLUSION:
				// The key is built from the quest identifier's name, for example
				// QuestTasks/<name>/CompletionMessage.
				string questConclusionKey		= "QuestTasks/" + QuestTaskIdentifiers.S.GetValue(entry.ID) + "/CompletionMessage";
				QuestTaskDescriptor questDesc	= QuestTasksSettings.S.GetQuestDescriptor(entry.ID);
				// A task is generated from the descriptor only to read its highlighted title.
				QuestTaskData quest				= questDesc.GenerateTask(GameClient.player, false);

				// A header is added only when the highlighted title is not empty, giving "<title>
				// <prefix>" followed by a blank line and then the message.
				string conclusionDescription	= quest.HilightedTitle.Length > 0 ?
												  quest.HilightedTitle + " " + Locale.Instance.Get("UI/QuestTask/ConclusionPrefix") + "\n\n" :
												  string.Empty;
				DescriptionLabel.text			= conclusionDescription + Locale.Instance.Get(questConclusionKey).Replace("\\n", "\n");
				break;
			case LogEntry.EntryTypes.QUEST_TASK_DELIVERY_MESSAGE:
				string questDeliveryKey		= "QuestTasks/" + QuestTaskIdentifiers.S.GetValue(entry.ID) + "/DeliveryMessage";
				QuestTaskDescriptor questDesc01	= QuestTasksSettings.S.GetQuestDescriptor(entry.ID);
				QuestTaskData quest01			= questDesc01.GenerateTask(GameClient.player, false);
				string deliveryDescription	= quest01.HilightedTitle.Length > 0 ?
											  quest01.HilightedTitle + " " + Locale.Instance.Get("UI/QuestTask/DeliveryPrefix") + "\n\n" :
											  string.Empty;
				DescriptionLabel.text			= deliveryDescription + Locale.Instance.Get(questDeliveryKey).Replace("\\n", "\n");
				break;
			case LogEntry.EntryTypes.QUEST_TASK_DESCRIPTION:
				QuestTaskDescriptor descriptionQuestDesc	= QuestTasksSettings.S.GetQuestDescriptor(entry.ID);
				QuestTaskData descriptionQuest				= (QuestTaskData)descriptionQuestDesc.GenerateTask(GameClient.player, false);
				string descriptionDescription					= descriptionQuest.Description;

				string completionMessageKey	                = "QuestTasks/" + QuestTaskIdentifiers.S.GetValue(entry.ID) + "/CompletionMessage";
				// The description prefix is inserted only when the quest has a highlighted title
				// and a non-empty completion message exists for it.
				if (descriptionQuest.HilightedTitle.Length > 0 && Locale.Instance.ContainsKey(completionMessageKey) && Locale.Instance.Get(completionMessageKey).Length > 0)
				{
					// The prefix goes at the end of the first line. For example, "Line1\nLine2"
					// becomes "Line1 <prefix>\nLine2". A description with no line break is left
					// unchanged.
					int index		= descriptionQuest.Description.IndexOf('\n');

					if (index != -1)
					{
					    descriptionDescription = descriptionDescription.Substring(0, index) + 
				                                        " " + 
				                                        Locale.Instance.Get("UI/QuestTask/DescriptionPrefix") + 
				                                            descriptionDescription.Substring(index, descriptionDescription.Length - index);
					}
					
				}
				DescriptionLabel.text		= descriptionDescription;
				break;
		}

		// The entry is marked viewed as soon as it is displayed.
		if (entry.IsNew)
		{
			GameClient.player.PlayerData.MarkLogEntryAsViewed(entry);
		}
	}

	protected override void OnDestroy()
	{
		UITexturesManager.Unload(DynamicTexture);
	}
}
