/*
 * A quest button that sizes itself to its title. Setting CurrentQuest to a different value loads
 * the quest's task icon and shows the highlighted title for primary quests or the plain title
 * otherwise. It then widens the background by the text width and the collider by twice that
 * amount. BackgroundWidth applies the same collider rule to an explicit width. Awake caches the
 * default sizes that both paths build on.
 */
using UnityEngine;

public class UIQuestButton : UICustomButton
{
	private QuestTaskData currentQuest;
	private UISprite background;
	private UILabel label;
	private float defaultCollisionWidth;
	private int defaultBackgroundWidth;


	public QuestTaskData CurrentQuest
	{
		get
		{
			return currentQuest;
		}

		set
		{
			if (currentQuest != value)
			{
				currentQuest				= value;

				if (currentQuest != null)
				{
					string iconName			= string.Empty;
					// The helper also writes the icon subfolder into the inherited
					// DynamicIconSubFolder field. Its iconName output is not used here.
					string taskIcon			= UI.GetTaskIcon(currentQuest.Type, currentQuest.TargetID, out DynamicIconSubFolder, out iconName);

					DynamicIcon				= taskIcon;
					Text					= currentQuest.IsPrimaryQuest ? currentQuest.HilightedTitle : currentQuest.Title;

					int textWidth			= Mathf.RoundToInt(label.printedSize.x);

					// Example with a default background of 60, a default collider of 80 and text
					// 50 wide: the background becomes 110 and the collider 180. Setting
					// BackgroundWidth to 110 gives the same 180.
					background.width		= defaultBackgroundWidth + textWidth;

					BoxCollider2D boxCollider = BoxCollision;

					float width				= defaultCollisionWidth + textWidth * 2;

					UI.ResizeBoxColliderX(boxCollider, width);
					changeDefaultBoxColliderWidth(width);
				}
				else
				{
					DynamicIcon				= null;
				}

				// While the button is hidden, the icon texture is forced hidden, whatever the icon
				// assignment did to it.
				if (!Visible)
				{
					GetTexture(0).Visible	= false;
				}
			}
		}
	}

	public int BackgroundWidth
	{
		get
		{
			return background.width;
		}

		set
		{
			background.width			= value;

			BoxCollider2D boxCollider	= BoxCollision;

			float width					= defaultCollisionWidth + (value - defaultBackgroundWidth) * 2;
			UI.ResizeBoxColliderX(boxCollider, width);
			changeDefaultBoxColliderWidth(width);
		}
	}

	protected override void Awake()
	{
		base.Awake();

		background				= GetSprite(0);
		label					= GetLabel(0);
		// These widths must be cached before the first resize, because every later width is
		// computed from them.
		defaultBackgroundWidth	= background.width;
		defaultCollisionWidth	= BoxCollision.size.x;
	}
}
