using UnityEngine;



/// <summary>
/// Класс для настройки кнопок отображения одного ингридиента рецепта.
/// </summary>
public class ShopIngredientsListConfigurator : UIListItemConfigurator<UIShopIngredientButton>
{
	/// <summary>
	/// Объект окна, в котором отображается ингридиенты рецепта.
	/// </summary>
	public ShopWindow Owner;

	/// <summary>
	/// Данные стека предметов.
	/// </summary>
	public BetterList<Item> ItemsStack = new BetterList<Item>();



	/// <summary>
	/// Обновление данных с их отображением.
	/// </summary>
	/// <param name="control">Элемент, в котором необходимо выполнить обновление данных.</param>
	/// <param name="bForced">Если true, то происходит принудительное обновление данных.</param>
	public override void UpdateData(UIShopIngredientButton control, bool bForced)
	{
		// Owner and stack are assigned before Refresh, so the button draws from the current data.
		base.UpdateData(control, bForced);

		control.Owner = this.Owner;
		// The configurator's list is passed on, not duplicated, so the control shares the same
		// list object.
		control.ItemsStack = this.ItemsStack;
		control.Refresh();
	}
}
