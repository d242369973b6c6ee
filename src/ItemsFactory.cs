/*
 * Builds inventory items from their type. The enum overload maps each Item.Types value to its
 * concrete Item subclass and passes the type and index through unchanged, while the generic
 * overload just instantiates a given subclass. A type with no case gives the caller null.
 */
using UnityEngine;

public static class ItemsFactory
{
	/// <summary>
	/// Instantiates T through its parameterless constructor, so no type or type index reaches the
	/// base Item constructor; callers that need those should use the enum overload.
	/// </summary>
	public static T CreateItem<T>() where T : Item, new()
	{
		return new T();
	}

	/// <summary>
	/// Creates item by type index
	/// </summary>
	/// <param name="type">Item type</param>
	/// <param name="typeIndex">Item type index</param>
	/// <returns>Item</returns>
	public static Item CreateItem(Item.Types type, int typeIndex = 0)
	{
		// Stays null unless a case matches, so an unlisted type produces null after the error log
		// rather than an exception.
		Item item = null;

		switch (type)
		{
			// Each case forwards both arguments unchanged; typeIndex defaults to 0, so
			// CreateItem(Item.Types.FOOD) builds FoodItem(FOOD, 0).
			case Item.Types.AMMO: item = new AmmoItem(type, typeIndex); break;
			case Item.Types.ANOMALY_DETECTOR: item = new AnomalyDetectorItem(type, typeIndex); break;
			case Item.Types.ANVIL: item = new AnvilItem(type, typeIndex); break;
			case Item.Types.ARMOR: item = new ArmorItem(type, typeIndex); break;
			case Item.Types.ARTIFACT: item = new ArtifactItem(type, typeIndex); break;
			case Item.Types.BACKPACK: item = new BackpackItem(type, typeIndex); break;
			case Item.Types.BLUEPRINT: item = new BlueprintItem(type, typeIndex); break;
			case Item.Types.BOOK: item = new BookItem(type, typeIndex); break;
			case Item.Types.CAMPFIRE: item = new CampfireItem(type, typeIndex); break;
			case Item.Types.COLLECTIBLE: item = new CollectibleItem(type, typeIndex); break;
			case Item.Types.DEMOLITION_CHARGE: item = new DemolitionChargeItem(type, typeIndex); break;
			case Item.Types.DRINK: item = new DrinkItem(type, typeIndex); break;
			case Item.Types.EXPLOSIVE: item = new ExplosiveItem(type, typeIndex); break;
			// FIREPLACE has no class of its own and is built as a CampfireItem, but the FIREPLACE
			// value itself is still passed as the type argument.
			case Item.Types.FIREPLACE: item = new CampfireItem(type, typeIndex); break;
			case Item.Types.FIREWOOD: item = new FirewoodItem(type, typeIndex); break;
			case Item.Types.FLASHLIGHT_BATTERY: item = new FlashlightBatteryItem(type, typeIndex); break;
			case Item.Types.FOOD: item = new FoodItem(type, typeIndex); break;
			case Item.Types.FUMATORY: item = new FumatoryItem(type, typeIndex); break;
			case Item.Types.HEALTH_KIT: item = new HealthKitItem(type, typeIndex); break;
			case Item.Types.METAL_WORKBENCH: item = new MetalWorkbenchItem(type, typeIndex); break;
			case Item.Types.OPENABLE_QUEST_ITEM: item = new OpenableQuestItem(type, typeIndex); break;
			case Item.Types.PACKED: item = new PackedItem(type, typeIndex); break;
			case Item.Types.PLASM_COLLECTOR: item = new PlasmCollectorItem(type, typeIndex); break;
			case Item.Types.POT_STILL: item = new PotStillItem(type, typeIndex); break;
			case Item.Types.QUEST: item = new QuestItem(type, typeIndex); break;
			case Item.Types.REMEDY: item = new RemedyItem(type, typeIndex); break;
			case Item.Types.SANCTUARY: item = new SanctuaryItem(type, typeIndex); break;
			case Item.Types.SIMPLE_CONSTRUCTION: item = new SimpleConstructionItem(type, typeIndex); break;
			case Item.Types.SIREN: item = new SirenItem(type, typeIndex); break;
			case Item.Types.SLEEPING_BAG: item = new SleepingBagItem(type, typeIndex); break;
			case Item.Types.SPAWN_CONSTRUCT: item = new SpawnConstructItem(type, typeIndex); break;
			case Item.Types.SPECIAL: item = new SpecialItem(type, typeIndex); break;
			// STOVE also maps to CampfireItem, making three enum values that share that class.
			case Item.Types.STOVE: item = new CampfireItem(type, typeIndex); break;
			case Item.Types.THROWABLE: item = new ThrowableItem(type, typeIndex); break;
			case Item.Types.TRAP: item = new TrapItem(type, typeIndex); break;
			case Item.Types.TURRET: item = new TurretItem(type, typeIndex); break;
			case Item.Types.VIP: item = new VIPItem(type, typeIndex); break;
			case Item.Types.WAREHOUSE: item = new WarehouseItem(type, typeIndex); break;
			case Item.Types.WEAPON: item = new WeaponItem(type, typeIndex); break;
			case Item.Types.WEAPON_MODIFIER: item = new WeaponModifierItem(type, typeIndex); break;
			case Item.Types.WORKBENCH: item = new WorkbenchItem(type, typeIndex); break;
				
			// Reached for any enum value without a case; it only logs, and the method then returns
			// null.
			default: Debug.LogError("Failed to create item of type " + type + " - type is unknown!"); break;
		}

		return item;
    }
}
