using Soomla.Store;

using UnityEngine;



/// <summary>
/// Класс для настройки виджетов, которые отображают магазины.
/// </summary>
public class ShopItemsListConfigurator : UIListItemConfigurator<UIShopItem>
{
	/// <summary>
	/// Данные магазина.
	/// </summary>
	public ShopData Shop;

	/// <summary>
	/// Выбранный для отображения предмет.
	/// </summary>
	public Item CurrentItem;

	/// <summary>
	/// Выбранный для отображения рецепт.
	/// </summary>
	public BlueprintData CurrentBlueprint;

	/// <summary>
	/// Данные о выбранной для отображения упаковке.
	/// </summary>
	public IAPContainer CurrentIAPContainer;

	/// <summary>
	/// Данные о компенченте рецепта.
	/// </summary>
	public RecipeData Recipe;

    public Soomla.Store.VirtualGood IAPProductData;

	/// <summary>
	/// Владелец виджетов (окно магазина).
	/// </summary>
	public IShopOwner Owner;



	/// <summary>
	/// Обновление данных с их отображением.
	/// </summary>
	/// <param name="control">
	/// Элемент, в котором необходимо выполнить обновление данных.
	/// </param>
	/// <param name="bForced">
	/// Если true, то происходит принудительное обновление данных.
	/// </param>
	public override void UpdateData(UIShopItem control, bool bForced)
	{
		base.UpdateData(control, bForced);

		// The forced flag is only ever set here, never cleared; clearing it is left to the
		// control.
		if (bForced)
		{
			control.ForcedUpdate = true;
		}

		control.Shop = Shop;
		control.Owner = Owner;
		control.Recipe = Recipe;

        control.IAPProductData = IAPProductData;

		// Only one display target is assigned, in priority order: item, then blueprint, then IAP
		// container. The other fields on the control are left as they were.
		if (CurrentItem != null)
		{
			control.CurrentItem = CurrentItem;
		}
		else if (CurrentBlueprint != null)
		{
			control.CurrentBlueprint = CurrentBlueprint;
		}
		else
		{
			// When neither an item nor a blueprint is set, the IAP container is assigned even if
			// it is null.
			control.CurrentIAPContainer = CurrentIAPContainer;
		}
	}
}
