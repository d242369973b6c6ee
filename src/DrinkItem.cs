using System;

/// <summary>
/// A drink: drinking it applies its effects to the player, as eating food does.
/// </summary>
[Serializable]
public class DrinkItem : FoodItem
{
	public DrinkItem():base()
	{
	}

	public DrinkItem(Types type, int typeIndex = 0):base(type, typeIndex)
	{
	}

	protected override Item cloneItem()
	{
		DrinkItem newItem = new DrinkItem();

		newItem.MyEffects = MyEffects.Clone();

		return newItem;
	}
}
