/*
 * A shop row for a stack of items. Refresh shows the first item's icon, information and title
 * together with the stack's total amount and total weight. The info button opens item information
 * for the first item. Awake localizes both button texts, points dynamic icons at the Items folder,
 * and turns off clicks on the row itself. ItemsStack must be assigned before Refresh or any button
 * click runs.
 */
using UnityEngine;

public class UIShopIngredientButton : UICheckButton
{
	public UILabel AmountLabel;
	public UILabel InfoLabel;
	public UILabel TitleLabel;
	public UILabel WeightLabel;
	public UICustomButton ActionButton;
	public UICustomButton InfoButton;

	public BetterList<Item> ItemsStack;

	public ShopWindow Owner;

	public bool DisableDragAndDrop;


	public override bool Visible
	{
		get
		{
			return base.Visible;
		}

		set
		{
			if (base.Visible != value)
			{
				base.Visible				= value;
				AmountLabel.Visible			= value;
				InfoLabel.Visible			= value;
				TitleLabel.Visible			= value;
				WeightLabel.Visible			= value;
				ActionButton.Visible		= value;
				InfoButton.Visible			= value;
				BoxCollision.enabled		= value;

				onVisibilityChange();
			}
		}
	}


	public void Refresh()
	{
		Item firstItemInStack				= ItemsStack.size > 0 ? ItemsStack[0] : null;
		// The icon is cleared when the stack is empty or the first item has no icon name.
		DynamicIcon							= firstItemInStack != null && firstItemInStack.IconName.Length > 0 ? firstItemInStack.IconName : null;

		int totalAmount						= 0;
		int totalWeight						= 0;

		for (int i = 0; i < ItemsStack.size; i++)
		{
			Item item						= ItemsStack[i];
			totalAmount						+= item.Amount;
			totalWeight						+= item.Weight;
		}

		// Amounts and weights are summed over the whole stack. For example, amounts 3 and 2 with
		// weights 1500 and 250 show "x5" and "1.75" followed by the localized kilogram unit. An
		// empty stack shows no amount and "0.00".
		AmountLabel.text					= totalAmount > 1 ? "x" + totalAmount : string.Empty;
		InfoLabel.text						= firstItemInStack != null ? firstItemInStack.Information : string.Empty;
		WeightLabel.text					= (totalWeight / 1000f).ToString("0.00") + " " + Locale.Instance.Get("UI/Characteristics/Kg");

		// The title comes from the item's own title, then from the localized identifier name when
		// the ID is 0 or more, and is otherwise left empty.
		if (firstItemInStack != null && firstItemInStack.Title.Length > 0)
		{
			TitleLabel.text					= firstItemInStack.Title;
		}
		else if (firstItemInStack != null && firstItemInStack.ID >= 0)
		{
			TitleLabel.text					= Locale.Instance.Get("ID/" + ItemIdentifiers.S.GetValue(firstItemInStack.ID));
		}
		else
		{
			TitleLabel.text					= string.Empty;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		ActionButton.Text					= Locale.Instance.Get("UI/Craft/InsertIngredient");
		ActionButton.onClickAction			= onActionButtonClick;
		InfoButton.onClickAction			= onInfoButtonClick;
		InfoButton.Text						= Locale.Instance.Get("UI/Inventory/Info");
		// With this set, DynamicIcon names are looked up in the Items folder.
		DynamicIconSubFolder				= "Items";

		IsClickable							= false;
	}

	private void onActionButtonClick(UICustomButton button)
	{
		if (ItemsStack.size > 0)
		{

		}
	}

	private void onInfoButtonClick(UICustomButton button)
	{
		if (ItemsStack.size > 0)
		{
			UI.ShowItemInformationWindow(ItemsStack[0]);
		}
	}

	public override void onDrag(GameObject draggedObject, Vector2 delta)
	{
		if (DisableDragAndDrop || ItemsStack.size == 0)
		{
			return;
		}
	}
}
