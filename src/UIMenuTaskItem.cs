/*
 * A menu list row that shows exactly one of four things: a global task, a quest task, an
 * adventure, or an adventure requirement. Each setter stores its value, clears the other three,
 * and rebuilds the title, the progress text, the task button, the completion icon and the
 * background phase. The Visible setter works out completion again from whichever source is set.
 * ShowFakeEmptyElement turns the row into a background-only placeholder, and Reset clears it
 * before the row is reused.
 */
using UnityEngine;

public class UIMenuTaskItem : UIControl
{
	public UISprite Background;
	public UISprite CompletionIcon;
	public UICustomButton TaskButton;
	public UILabel TitleLabel;
	public UILabel ProgressLabel;

	/// <summary>
	/// The values of this enum are used as Background.Phase indices.
	/// </summary>
	private enum BackgroundStates
	{
		DEFAULT,
		COMPLETED,
		FAKE
	}

	private GlobalTaskData globalTask;
	private QuestTaskData questTask;
	private BaseTaskData curTask;
	private MapDescription adventure;
	private AdventureRequirement adventureRequirement;
	private bool bFakeElement;
	/// <summary>
	/// The color is captured in Awake so that setters can restore it after an unmet requirement has
	/// turned the title red.
	/// </summary>
	private Color defaultTitleColor = Color.white;



	protected override void Awake()
	{
		base.Awake();

		defaultTitleColor	= TitleLabel.color;
	}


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
				bVisible			= value;
				// Completion comes from the adventure's record if an adventure is set, otherwise
				// from the requirement's IsMet, otherwise from the task's state.
				bool isCompleted	= curTask != null && curTask.State == BaseTaskData.States.COMPLETED;

				if (adventure != null)
				{
					isCompleted		= GlobalPlayerData.S.IsAdventureCompleted(adventure.ID);
				}
				else if (adventureRequirement != null)
				{
					isCompleted		= adventureRequirement.IsMet;
				}

				Background.Visible				= bVisible;
				CompletionIcon.Visible			= bVisible && isCompleted;
				TaskButton.Visible				= bVisible && adventure == null;
				TitleLabel.Visible				= bVisible;
				// Progress is hidden for requirements and for completed items. A quest also needs
				// visible progress, a type other than LEARN_RECIPE or REACH_ZONE, and more than
				// one target. For example, a quest with a single target shows no count.
				ProgressLabel.Visible			= bVisible && adventureRequirement == null && !isCompleted && (questTask == null || (!questTask.IsProgressHidden && questTask.Type != TaskTypes.LEARN_RECIPE && questTask.Type != TaskTypes.REACH_ZONE && questTask.TargetObjectsCount > 1));
				
				// An adventure's progress label shows its difficulty, so it stays visible even
				// when the adventure is completed.
				if (adventure != null && bVisible)
				{
					ProgressLabel.Visible = true;
				}
				
				BoxCollision.enabled			= bVisible;

				onVisibilityChange();
			}
		}
	}

	public GlobalTaskData CurrentGlobalTask
	{
		get
		{
			return globalTask;
		}

		set
		{
			// Assigning the same object again skips the redraw. Reset clears the stored
			// references, so the same task can be redrawn afterwards.
			if (globalTask != value)
			{
				globalTask					= value;

				curTask						= value;
				questTask					= null;
				adventure					= null;
				adventureRequirement		= null;

				bool completed				= globalTask.State == BaseTaskData.States.COMPLETED;

				UI.ConfigureTaskButton(TaskButton, globalTask, false);
				TaskButton.Visible			= true;

				TitleLabel.text				= globalTask.Description;
				TitleLabel.color			= defaultTitleColor;
				TitleLabel.Visible			= true;

				// Global task progress is split over two lines, for example "<label>\n3 / 10".
				// Quest progress below uses a space instead.
				ProgressLabel.text			= Locale.Instance.Get("UI/GlobalTasks/Progress") + "\n" +
											  globalTask.CurrentAmount + " / " + globalTask.TargetObjectsCount;
				ProgressLabel.Visible		= !completed;

				CompletionIcon.Visible		= completed;

				Background.Phase			= completed ? (int)BackgroundStates.COMPLETED : (int)BackgroundStates.DEFAULT;
			}
		}
	}

	public QuestTaskData CurrentQuestTask
	{
		get
		{
			return questTask;
		}

		set
		{
			if (questTask != value)
			{
				questTask				= value;

				curTask					= value;
				globalTask				= null;
				adventure				= null;
				adventureRequirement	= null;

				bool completed			= questTask.State == BaseTaskData.States.COMPLETED;

				UI.ConfigureTaskButton(TaskButton, questTask, false);
				TaskButton.Visible		= true;

				TitleLabel.text			= questTask.Title;
				TitleLabel.color		= defaultTitleColor;
				TitleLabel.Visible		= true;

				// This is the same quest progress rule as in the Visible setter, minus the
				// requirement check, which does not apply here.
				ProgressLabel.Visible	= !completed && !questTask.IsProgressHidden && questTask.Type != TaskTypes.LEARN_RECIPE && questTask.Type != TaskTypes.REACH_ZONE && questTask.TargetObjectsCount > 1;

				if (ProgressLabel.Visible)
				{
					ProgressLabel.text		= Locale.Instance.Get("UI/GlobalTasks/Progress") + " " +
											  questTask.CurrentAmount + " / " + questTask.TargetObjectsCount;
				}

				CompletionIcon.Visible	= completed;

				Background.Phase		= completed ? (int)BackgroundStates.COMPLETED : (int)BackgroundStates.DEFAULT;
			}
		}
	}

	public MapDescription CurrentAdventure
	{
		get
		{
			return adventure;
		}

		set
		{
			if (adventure != value)
			{
				adventure				= value;

				curTask					= null;
				globalTask				= null;
				questTask				= null;
				adventureRequirement	= null;

				bool completed			= GlobalPlayerData.S.IsAdventureCompleted(adventure.ID);

				TaskButton.Visible		= false;

				string adventureName	= MapIdentifiers.S.GetValue(adventure.ID);

				// The title key comes from the map identifier's name. The progress text is looked
				// up with the adventure's difficulty value added to the key.
				TitleLabel.text			= Locale.Instance.Get("Adventures/" + adventureName + "/Title");
				TitleLabel.color		= defaultTitleColor;
				TitleLabel.Visible		= true;

				ProgressLabel.text		= Locale.Instance.Get("Adventues/Difficulty/" + adventure.Difficulty);
				ProgressLabel.Visible	= true;

				CompletionIcon.Visible	= completed;

				Background.Phase		= completed ? (int)BackgroundStates.COMPLETED : (int)BackgroundStates.DEFAULT;
			}
		}
	}

	public AdventureRequirement CurrentAdventureRequirement
	{
		get
		{
			return adventureRequirement;
		}

		set
		{
			if (adventureRequirement != value)
			{
				adventureRequirement		= value;

				curTask						= null;
				globalTask					= null;
				questTask					= null;
				adventure					= null;

				bool completed				= adventureRequirement.IsMet;

				// For a requirement, the button's first texture is unloaded, the quest icon is
				// loaded into the second texture, and layer 0 gets the "dummy" sprite.
				UITexture texture			= TaskButton.GetTexture(0);
				UITexture texture01			= TaskButton.GetTexture(1);
				UITexturesManager.Unload(texture);
				UI.LoadDynamicTexture(texture01, "/Info/QuestIcon");
				TaskButton.SetSpritesForLayer(0, "dummy", null, null, null, null);
				TaskButton.Visible			= true;

				TitleLabel.text				= adventureRequirement.Title;
				// An unmet requirement is shown in red.
				TitleLabel.color			= completed ? defaultTitleColor : Color.red;
				TitleLabel.Visible			= true;

				ProgressLabel.Visible		= false;

				CompletionIcon.Visible		= completed;

				Background.Phase			= completed ? (int)BackgroundStates.COMPLETED : (int)BackgroundStates.DEFAULT;
			}
		}
	}


	/// <summary>
	/// First the setter hides every part. Then bVisible is set directly, without the setter, so
	/// that only the background shows, in the FAKE phase.
	/// </summary>
	public void ShowFakeEmptyElement()
	{
		Visible						= false;
		bVisible					= true;
		Background.Phase			= (int)BackgroundStates.FAKE;
		Background.Visible			= true;
		bFakeElement				= true;
	}

	public void Reset()
	{
		globalTask					= null;
		questTask					= null;
		curTask						= null;
		adventure					= null;
		adventureRequirement		= null;

		// This undoes the placeholder so that a later Visible = true runs the setter again and
		// shows all the parts.
		if (bFakeElement)
		{
			bVisible				= false;
			Background.Visible		= false;
			bFakeElement			= false;
		}
	}
}
