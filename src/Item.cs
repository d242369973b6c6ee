/*
 * Base class for inventory items: shared catalog data (identity, pricing, weight, grade,
 * properties), stack rules, timed expiration and durability, UI characteristic rows and binary
 * persistence. Subclasses supply GetCharacteristics, cloneItem and any action overrides, and call
 * the protected Add helpers to build rows from locale strings and the current shop or recipe
 * window. Expiration runs on Time.time: Activate sets an absolute ExpirationTime, and durability,
 * damage and prices are derived from the time left. Save stores the remaining seconds rather than
 * the deadline, and Load rebases them onto the current clock. Save and Load must write and read
 * fields in exactly the same order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

/// <summary>You should add new parameters-members to Save and Load function in child classes...</summary>
[Serializable]
public abstract class Item : ISerializable
{
	/// <summary>
	/// Save, Load and Clone in this class never touch this field, so it keeps its SHOPS default on
	/// each new instance.
	/// </summary>
	[NonSerialized, HideInInspector]
	public LootGroupVariant.SourceTypes sourceType = LootGroupVariant.SourceTypes.SHOPS;

	public int ID = -1;
	public int ServerID = -1;

	/// <summary>
	/// Save writes this byte first. Load reads it into a local variable: below 2 there is no
	/// BaseCost, below 3 there is an extra boolean to discard, and below 1 there is no IsPremium.
	/// Raising it needs a matching branch in Load.
	/// </summary>
	private byte version = 3;

	public string IconName = string.Empty;
	public Types Type = Types.UNKNOWN;
	public int TypeIndex = 0;
	public bool AlwaysStacks = false;	// Items that always should be showed separated from other items (durability loss, expiration, etc)

	public string PrefabName = string.Empty;

	public EquipmentTypes EquipmentType = EquipmentTypes.OTHER;

	public int Weight = 0;  // In grams
	public int BaseCost = 0;  // Game currency (coins) sum, that player gives away when use a skill point

	public ShopInfo ShopInfo = null;

	public int Grade = 1;
	public List<int> Properties = new List<int>();

	public long BasePrice = 1;
	public long RealPrice = 0;
	public CurrencyTypes CurrencyType = CurrencyTypes.Ingame;

	public bool IsSellable = true;
	public bool IsStackable = false;
	/// <summary>
	/// Depends only on Type and is separate from the IsStackable flag; seven types qualify.
	/// </summary>
	public bool CanStack
	{
		get {return Type == Types.AMMO || Type == Types.EXPLOSIVE || 
			Type == Types.HEALTH_KIT || Type == Types.REMEDY || Type == Types.SIREN || 
			Type == Types.COLLECTIBLE || Type == Types.PACKED;}
	}

	public int SlotID = -1;

	protected string title = string.Empty;
	/// <summary>
	/// Looked up once from the "Items/" locale key and cached. Because an empty string means "not
	/// loaded yet", an empty translation is fetched again on every access.
	/// </summary>
	public virtual string Title
	{
		get
		{
			if (title.Length == 0)
				title = Locale.Instance.Get("Items/" + ItemIdentifiers.S.GetValue(ID), string.Empty);
			return title;
		}
	}

	private string informationString = null;
	/// <summary>
	/// Cached on first read and never reset, so later changes to the item do not show here.
	/// </summary>
	public string Information
	{
		get
		{
			if (informationString == null)
				informationString = getInformationString(true);
			return informationString;
		}
	}

	// Returns item required components and their availability state
	public string RequiredCharacteristics
	{
		// Ingredients come from the open recipe if there is one, otherwise from ShopInfo's map.
		// Each ingredient is resolved through the shops and then the artifact descriptions, and
		// unresolved ones are skipped. Titles get a lowercased first letter, and ingredients the
		// player lacks are wrapped in a red tag closed by "[-]". Example: "Iron", need 3, own 1
		// gives "[red]iron x3[-]".
		get
		{
			if (ShopWindow.Instance == null)
				return string.Empty;

			string colorPrefix = "[" + NGUIText.EncodeColor(Color.red) + "]";
			Dictionary<int, int> requiredIngredients = null;

			if (ItemInfoWindow.CurrentItemRecipe != null)
				requiredIngredients = ItemInfoWindow.CurrentItemRecipe.RequiredIngredientsMap;
			else if (ShopInfo != null && ShopInfo.RequiredCollectiblesMap.Count > 0)
				requiredIngredients = ShopInfo.RequiredCollectiblesMap;

			if (requiredIngredients != null)
			{
				string rims = string.Empty;

				RecipeData recipe = ItemInfoWindow.CurrentItemRecipe;
				// Recipe types other than CONSTRUCTION and NONE get a localized type label in
				// front, tinted unless its color is white.
				if (recipe != null && recipe.Type != RecipeData.Types.CONSTRUCTION 
					&& recipe.Type != RecipeData.Types.NONE)
				{
					Color color = RecipeData.GetColor(recipe.Type);
					if (color != Color.white)
						rims = rims + "[" + NGUIText.EncodeColor(color) + "]";

					rims += Locale.Instance.Get("UI/Constructions/" + recipe.Type);

					if (color != Color.white)
						rims += "[-]";
				}

				foreach (KeyValuePair<int, int> kvp in requiredIngredients)
				{
					Item item = ShopsManager.S.GetAnyShopItem(kvp.Key);
					if (item == null)
						item = ArtifactsDescriptions.S.GetItemByID(kvp.Key);

					if (item != null)
					{
						if (rims.Length > 0)
							rims += ", ";

						bool sufficient = GameClient.player.Inventory.GetTotalAmount(kvp.Key) >= kvp.Value;
						if (!sufficient)
							rims += colorPrefix;

						rims = rims + item.Title.Substring(0, 1).ToLower() + 
									item.Title.Substring(1, item.Title.Length - 1);

						if (kvp.Value > 1)
							rims = rims + " x" + kvp.Value;

						if (!sufficient)
							rims += "[-]";
					}
				}

				return rims.Length > 0 ?
					Locale.Instance.Get("UI/Characteristics/RequiredCollectibles") + " " + rims : string.Empty;
			}

			return string.Empty;
		}
	}

	/// <summary>
	/// Receives the item, the previous amount and the new amount. It is raised only when the value
	/// actually changes, and Load and Clone assign through the setter too.
	/// </summary>
	public Action<Item, int, int> OnAmountChange;
	private int amount;
	public int Amount
	{
		get {return amount;}
		set
		{
			if (amount != value)
			{
				int prevAmount = amount;
				amount = value;
				if (OnAmountChange != null)
					OnAmountChange(this, prevAmount, value);
			}
		}
	}

	/// <summary>
	/// In-game price is double BasePrice (50 gives 100); Real uses RealPrice; any other currency
	/// gives 0.
	/// </summary>
	public long PurchasePrice
	{
		get
		{
			long price = 0;
			switch (CurrencyType)
			{
				case CurrencyTypes.Ingame: price = BasePrice * 2; break;
				case CurrencyTypes.Real: price = RealPrice; break;
			}
			return price;
		}
	}

	/// <summary>
	/// 20% of BasePrice scaled by the durability left, with a floor of 1. BasePrice 100 and
	/// DamageFactor 0.5 give 10; fully damaged gives 1.
	/// </summary>
	public long SalePrice
	{
		get {return (long)Math.Round(Math.Max(1d, (double)(1f - DamageFactor) * BasePrice * 0.2f));}
	}

	/// <summary>
	/// A fixed 5% plus up to 95% scaled by damage. BasePrice 200 at DamageFactor 0.5 gives 105;
	/// undamaged gives 10.
	/// </summary>
	public long RepairPrice
	{
		get {return (long)Math.Round((double)(DamageFactor * 0.95f + 0.05f) * BasePrice);}
	}

	public bool IsPremium = false;

	/// <summary>
	/// After activation, durability stays full for ExpirationDelay seconds, then falls linearly
	/// over ExpirationDuration. ExpirationTime stays at -1 until Activate sets it.
	/// </summary>
	public bool Expires = false;
	public float ExpirationDelay = 0;
	public float ExpirationDuration = 0;
	public float DurabilityThreshold = 0;
	public float ExpirationTime = -1;
	public bool HasExpired = false;
	/// <summary>
	/// Set only by Activate, Load and Clone. It gates IsBroken, DamageFactor and the expiration
	/// rows.
	/// </summary>
	private bool bActivated = false;

	public virtual bool IsBroken
	{
		get {return Expires && bActivated ? CurrentDurabilityFactor <= DurabilityThreshold : false;}
	}

	public virtual long ActivationPrice
	{
		get {return 0;}
	}

	public virtual float DamageFactor
	{
		get {
			return Expires && bActivated ? 1f - CurrentDurabilityFactor : 0f;
		}
	}

	/// <summary>
	/// Example: Delay 60 and Duration 100, activated at t=0, gives ExpirationTime 160. At t=30, 130
	/// seconds remain, which is at least 100, so the result is 1. At t=110 it is 0.5, and from
	/// t=160 it is 0. With the default ExpirationTime of -1 it returns 0, so callers check
	/// bActivated first.
	/// </summary>
	public virtual float CurrentDurabilityFactor
	{
		get
		{
			if (!Expires)
				return 1;

			if (Time.time >= ExpirationTime)
				return 0;

			float timeBeforeExpiration = ExpirationTime - Time.time;
			if (timeBeforeExpiration >= ExpirationDuration)
				return 1;

			return timeBeforeExpiration / ExpirationDuration;
		}
	}

	/// <summary>
	/// A live expiring ARTIFACT uses the share of its whole lifetime left, delay included. In the
	/// example above, at t=30 that is 130/160 = 0.8125, so BaseCost 80 gives 65. Any item with a
	/// positive BaseCost costs at least 1.
	/// </summary>
	public virtual int CostInSkillPoints
	{
		get
		{
			if (BaseCost > 0)
			{
				float durabilityRest = 0;
				if (Type == Types.ARTIFACT && Expires &&
					Time.time < ExpirationTime)
				{
					durabilityRest = (ExpirationTime - Time.time) / (ExpirationDelay + ExpirationDuration);
				}
				else
				{
					// An expiring item not yet activated has no expiration time and keeps its full value.
					durabilityRest = bActivated ? CurrentDurabilityFactor : 1f;
				}
				return Mathf.Max(Mathf.RoundToInt(BaseCost * durabilityRest), 1);
			}
			return 0;
		}
	}

	public virtual string TimeBeforeExpiration
	{
		get
		{
			// Only meaningful after Activate; AddExpirationCharacteristics reads it only for
			// activated items.
			return DayController.RSecondsToString(ExpirationTime - Time.time);
		}
	}

	public override string ToString()
	{
		return PrefabName + "(Type: " + Type + ", Type index: " + TypeIndex + ")";
	}

	public int TypeKey
	{
		// Most Types values are 100 apart, but some gaps are smaller (AMMO 0, ARMOR 50). Keys stay
		// distinct only while TypeIndex is below the gap, so AMMO with index 50 equals ARMOR with
		// index 0.
		get {return (int)Type + TypeIndex;}
	}

	public Item()
        {}

	public Item(Types type, int typeIndex = 0)
	{
		Type = type;
		TypeIndex = typeIndex;
	}

	/// <summary>
	/// Weight is shown in kilograms: 1500 g gives "1.50". When comparing, Value holds the other
	/// item's weight and OldValue this one's.
	/// </summary>
	protected void AddWeightCharacterisitc(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		ItemCharacteristic weigthCharacterisitc = new ItemCharacteristic();
		weigthCharacterisitc.Title = Locale.Instance.Get("UI/Characteristics/Weight");

		string weightString = (Weight / 1000f).ToString("0.00");
		string anotherItemWeigthString = anotherItem != null ? 
			(anotherItem.Weight / 1000f).ToString("0.00") : string.Empty;
		weigthCharacterisitc.Value = anotherItem != null ? anotherItemWeigthString : weightString;
		weigthCharacterisitc.OldValue = anotherItem != null ? weightString : string.Empty;

		characteristicsList.Add(weigthCharacterisitc);
	}

	/// <summary>
	/// Uses the same recipe-or-ShopInfo source as RequiredCharacteristics, but with no coloring or
	/// recipe label and the whole list in Title. The row is added whenever a map was found, even if
	/// no entry resolved.
	/// </summary>
	protected void AddRequiredCollectiblesCharacterisitc(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		if (ShopWindow.Instance != null)
		{
			Dictionary<int, int> requiredIngredients = null;

			if (ItemInfoWindow.CurrentItemRecipe != null)
				requiredIngredients = ItemInfoWindow.CurrentItemRecipe.RequiredIngredientsMap;
			else if (ShopInfo != null && ShopInfo.RequiredCollectiblesMap.Count > 0)
				requiredIngredients = ShopInfo.RequiredCollectiblesMap;

			if (requiredIngredients != null)
			{
				ItemCharacteristic requiredCollectiblesCharacterisitc = new ItemCharacteristic();

				string riss = string.Empty;
				foreach (KeyValuePair<int, int> kvp in requiredIngredients)
				{
					Item item = ShopsManager.S.GetAnyShopItem(kvp.Key);
					if (item == null)
						item = ArtifactsDescriptions.S.GetItemByID(kvp.Key);

					if (item != null)
					{
						if (riss.Length > 0)
							riss += ", ";
						
						riss = riss + item.Title.Substring(0, 1).ToLower() + 
									item.Title.Substring(1, item.Title.Length - 1);

						if (kvp.Value > 1)
							riss = riss + " x" + kvp.Value;
					}
				}

				requiredCollectiblesCharacterisitc.Title = Locale.Instance.Get("UI/Characteristics/RequiredCollectibles") + " " + riss;
				requiredCollectiblesCharacterisitc.Value = string.Empty;
				requiredCollectiblesCharacterisitc.OldValue = string.Empty;

				characteristicsList.Add(requiredCollectiblesCharacterisitc);
			}
		}
	}

	/// <summary>
	/// Activated items show the time left; items not yet activated show the full lifetime, so Delay
	/// 60 and Duration 100 show 160 seconds.
	/// </summary>
	protected void AddExpirationCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		// Excluding stacking items
		if (InventoryWindow.IsStackSelected)
			return;

		if (Expires)
		{
			if (bActivated)
			{
				ItemCharacteristic timeBeforeExpirationCharacterisitc = new ItemCharacteristic();
				timeBeforeExpirationCharacterisitc.Title = Locale.Instance.Get("UI/Characteristics/TimeBeforeExpiration");

				timeBeforeExpirationCharacterisitc.Value = TimeBeforeExpiration;
				timeBeforeExpirationCharacterisitc.OldValue = string.Empty;

				characteristicsList.Add(timeBeforeExpirationCharacterisitc);
			}
			else
			{
				ItemCharacteristic expirationTimeCharacterisitc = new ItemCharacteristic();
				expirationTimeCharacterisitc.Title = Locale.Instance.Get("UI/Characteristics/ExpirationTime");
				expirationTimeCharacterisitc.Value = DayController.RSecondsToString(ExpirationDelay + ExpirationDuration);
				expirationTimeCharacterisitc.OldValue = string.Empty;

				characteristicsList.Add(expirationTimeCharacterisitc);
			}
		}
	}

	/// <summary>
	/// Describes anotherItem when given, otherwise this item. The skill-point conversion note needs
	/// a non-premium, sellable item worth points that is armor, an artifact, a weapon or an
	/// expiring item.
	/// </summary>
	protected void AddDescriptionCharacteristic(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null)
	{
		Item itemRef = anotherItem != null ? anotherItem : this;

		string description = "UI/Descriptions/" + ItemIdentifiers.S.GetValue(itemRef.ID);
		if (Locale.Instance.ContainsKey(description))
		{
			ItemCharacteristic descriptionCharacterisitc = new ItemCharacteristic();
			descriptionCharacterisitc.Title = Locale.Instance.Get(description);
		
			characteristicsList.Add(descriptionCharacterisitc);
		}

		if (!itemRef.IsPremium && itemRef.IsSellable &&
			itemRef.CostInSkillPoints > 0)
		{
			if (itemRef.Type == Types.ARMOR ||
				itemRef.Type == Types.ARTIFACT ||
				itemRef.Type == Types.WEAPON ||
				itemRef.Expires)
			{
				ItemCharacteristic retreatToSkillsCharacteristic = new ItemCharacteristic();
				retreatToSkillsCharacteristic.Title = Locale.Instance.Get("UI/Characteristics/ConvertedToPointsItemDescription");
				retreatToSkillsCharacteristic.Value = string.Empty;
				retreatToSkillsCharacteristic.OldValue = string.Empty;
				
				characteristicsList.Add(retreatToSkillsCharacteristic);
			}
		}
	}

	public abstract void GetCharacteristics(ref BetterList<ItemCharacteristic> characteristicsList, Item anotherItem = null);

	///
	/// Return false if use was not successful.
	///
	public virtual bool Use()
	{
		return false;
	}

	///
	/// Return false if failed to build a construction.
	///
	public virtual bool Construct(GameObject construction)
	{
		return false;
	}

	public virtual void Equip()
	{
	}

	public virtual void UnEquip()
	{
	}

	///
	/// Return false if failed to repair.
	///
	public virtual bool Repair()
	{
		return false;
	}

	/// <summary>
	/// Only the first call has an effect. At t=10 with Delay 60 and Duration 100, ExpirationTime
	/// becomes 170. AlwaysStacks is also cleared.
	/// </summary>
	public virtual void Activate()
	{
		if (!bActivated)
		{
			ExpirationTime = Time.time + ExpirationDelay + ExpirationDuration;
			AlwaysStacks = false;
			bActivated = true;
		}
	}

	/// <summary>
	/// Rescales only the time left. With 40 s left and multiplier 0.5, slowing gives 60 s and
	/// speeding up gives about 26.7 s. CheckIfExpired runs first so an item already past its
	/// deadline is latched as expired and left unchanged.
	/// </summary>
	public void ChangeExpirationRate(bool bSlowdownExpiration, float multiplier)
	{
		if (!bActivated)
		{
			Debug.LogError("Items expiration logic failure - expiration rate can't be changed for non-activated items!");
			return;
		}

		CheckIfExpired();
		if (HasExpired) return;

		float timeBeforeExpiration = ExpirationTime - Time.time;
		if (bSlowdownExpiration)
			ExpirationTime = Time.time + timeBeforeExpiration * (1f + multiplier);
		else
			ExpirationTime = Time.time + timeBeforeExpiration / (1f + multiplier);
	}

	/// <summary>
	/// Check if this artifact expires and sets <c>HasExpired</c> value  
	/// </summary>
	public virtual void CheckIfExpired()
	{
		// Latches: once true, only Load or Clone can assign HasExpired again.
		if (!HasExpired)
			HasExpired = Time.time >= ExpirationTime;
	}

	/// <summary>
	/// Moves the deadline earlier by the skipped time, so skipped time counts against the item's
	/// lifetime.
	/// </summary>
	public void OnTimeSkipped(float skippedRealTime)
	{
		if (Expires)
			ExpirationTime -= skippedRealTime;
	}

	protected virtual string getInformationString(bool bAddPrefix = true)
	{
		return string.Empty;
	}

	/// <summary>
	/// cloneItem supplies the concrete instance and this method copies the base fields onto it.
	/// ShopInfo is cloned and Properties copied into the clone's own list. ServerID, SlotID, the
	/// cached strings, OnAmountChange and sourceType are not copied here. ExpirationTime is copied
	/// as an absolute value, so the clone shares the deadline.
	/// </summary>
	public Item Clone()
	{
		Item newItem = cloneItem();

		newItem.ID = ID;
		newItem.IconName = IconName;
		newItem.EquipmentType = EquipmentType;

		newItem.Weight = Weight;

		newItem.BaseCost = BaseCost;

		newItem.IsSellable = IsSellable;
		newItem.IsStackable = IsStackable;

		newItem.CurrencyType = CurrencyType;
		newItem.BasePrice = BasePrice;
		newItem.RealPrice = RealPrice;

		newItem.Type = Type;
		newItem.TypeIndex = TypeIndex;

		newItem.Amount = Amount;
		newItem.AlwaysStacks = AlwaysStacks;

		newItem.PrefabName = PrefabName;

		newItem.ShopInfo = ShopInfo != null ? ShopInfo.Clone() : null;

		newItem.Grade = Grade;
		newItem.Properties.Clear();
		newItem.Properties.AddRange(Properties);

		newItem.IsPremium = IsPremium;
		newItem.Expires = Expires;
		newItem.ExpirationDelay = ExpirationDelay;
		newItem.ExpirationDuration = ExpirationDuration;
		newItem.DurabilityThreshold = DurabilityThreshold;
		newItem.ExpirationTime = ExpirationTime;
		newItem.HasExpired = HasExpired;
		newItem.bActivated = bActivated;

		return newItem;
	}

	protected abstract Item cloneItem();

	public virtual void Save(BinaryWriter writer)
	{
		writer.Write(version);	// Version

		writer.Write(ID);
		writer.Write(ServerID);

		writer.Write(IconName);
		writer.Write((byte)EquipmentType);

		writer.Write(Weight);

		writer.Write(BaseCost);

		writer.Write(IsSellable);
		writer.Write(IsStackable);

		writer.Write((byte)CurrencyType);
		writer.Write(BasePrice);
		writer.Write(RealPrice);

		// SlotID is narrowed to a byte, and Load reads it back as sbyte, so -1 becomes 255 on disk
		// and -1 again on load.
		writer.Write((byte)SlotID);

		writer.Write(Amount);

		writer.Write(PrefabName);

		writer.Write(AlwaysStacks);

		bool bHasSI = ShopInfo != null;
		writer.Write(bHasSI);
		if (bHasSI)	ShopInfo.Save(writer);

		writer.Write(Grade);

		int propertiesCount = Properties.Count;
		writer.Write(propertiesCount);
		for (int i = 0; i < propertiesCount; i ++)
		{
			writer.Write(Properties[i]);
		}

		writer.Write(IsPremium);

		writer.Write(Expires);
		if (Expires)
		{
			writer.Write(ExpirationDelay);
			writer.Write(ExpirationDuration);
			writer.Write(DurabilityThreshold);
			writer.Write(bActivated);
			writer.Write(HasExpired);
			// Remaining seconds are stored instead of ExpirationTime because Time.time counts from
			// the current session.
			if (bActivated && !HasExpired)
			{
				float timeBeforeExpiration = ExpirationTime - Time.time;
				writer.Write(timeBeforeExpiration);
			}
		}
	}

	/// <summary>
	/// When the ShopInfo flag is false, or Expires is false, the matching fields keep whatever
	/// values this instance already had.
	/// </summary>
	public virtual void Load(BinaryReader reader)
	{
		byte version = reader.ReadByte();	// Version

		ID = reader.ReadInt32();
		ServerID = reader.ReadInt32();

		IconName = reader.ReadString();
		EquipmentType = (EquipmentTypes)reader.ReadByte();

		Weight = reader.ReadInt32();

		if (version >= 2)
		{
			BaseCost = reader.ReadInt32();	
		}

		// Older layouts carried one more boolean here; it is read and discarded to keep the stream
		// aligned.
		if (version < 3)
		{
			reader.ReadBoolean();	// Removed item IsAffectPlayersWeight field
		}

		IsSellable = reader.ReadBoolean();
		IsStackable = reader.ReadBoolean();

		CurrencyType = (CurrencyTypes)reader.ReadByte();
		BasePrice = reader.ReadInt64();
		RealPrice = reader.ReadInt64();

		SlotID = (sbyte)reader.ReadByte();

		Amount = reader.ReadInt32();

		PrefabName = reader.ReadString();

		AlwaysStacks = reader.ReadBoolean();

		bool bHasSI = reader.ReadBoolean();
		if (bHasSI)
		{
			ShopInfo = new ShopInfo();
			ShopInfo.Load(reader);
		}

		Grade = reader.ReadInt32();
		
		int propertiesCount = reader.ReadInt32();
		Properties.Clear();
		for (int i = 0; i < propertiesCount; i ++)
		{
			int property = reader.ReadInt32();
			Properties.Add(property);
		}

		if (version >= 1)
		{
			IsPremium = reader.ReadBoolean();
		}

		Expires = reader.ReadBoolean();
		if (Expires)
		{
			ExpirationDelay = reader.ReadSingle();
			ExpirationDuration = reader.ReadSingle();
			DurabilityThreshold = reader.ReadSingle();
			bActivated = reader.ReadBoolean();
			HasExpired = reader.ReadBoolean();
			if (bActivated && !HasExpired)
			{
				float timeBeforeExpiration = reader.ReadSingle();
				// Rebases the saved remaining time onto the current clock.
				ExpirationTime = Time.time + timeBeforeExpiration;
			}
		}
	}

	#region Enums

	/// <summary>
	/// Written as a single byte by Save, so values must stay within 0-255; OTHER is pinned at 32.
	/// </summary>
	public enum EquipmentTypes
	{
		ANOMALY_DETECTOR,
		ARTIFACT,
		BELT_ITEM,
		HEAVY_WEAPON,
		HELMET,
		KNIFE,
		LIGHT_WEAPON,
		VEST,
        FLASHLIGHT,
        PLASMA_COLLECTOR,
		FARMING_TOOLS,
		BOOTS,
		BACKPACK,

		OTHER = 32
	}

	/// <summary>
	/// TypeKey adds TypeIndex to these values, so new entries need enough room before the next
	/// value.
	/// </summary>
	public enum Types
	{
		AMMO = 0,
		ARMOR = 50,
		ARTIFACT = 100,
		DRINK = 200,
		FLASHLIGHT_BATTERY = 300,
		FOOD = 400,
		HEALTH_KIT = 500,
		WEAPON = 600,
		SIREN = 800,
		EXPLOSIVE = 900,
		REMEDY = 1000,
		ANOMALY_DETECTOR = 1100,
		COLLECTIBLE = 1200,
		WEAPON_MODIFIER = 1300,
		BLUEPRINT = 1400,
		QUEST = 1500,
		PLASM_COLLECTOR = 1600,
		SPECIAL = 1700,
		VIP = 1880,
		BOOK = 1900,

		CAMPFIRE = 2000,
		WAREHOUSE = 2100,
		FIREWOOD = 2200,
		SANCTUARY = 2300,
		THROWABLE = 2400,
		TRAP = 2500,
		BACKPACK = 2600,
		SLEEPING_BAG = 2700,
		ANVIL = 2800,
		FIREPLACE = 2900,
		FUMATORY = 3000,
		WORKBENCH = 3100,
		POT_STILL = 3200,
		DEMOLITION_CHARGE = 3300,
		SPAWN_CONSTRUCT = 3400,
		PACKED = 3500,
		STOVE = 3600,
		TURRET = 3700,
		SIMPLE_CONSTRUCTION = 3800,
		METAL_WORKBENCH = 3900,
		OPENABLE_QUEST_ITEM = 4000,

		UNKNOWN = 999999
	}

	/// <summary>
	/// Saved as a byte; PurchasePrice chooses between BasePrice and RealPrice by this value.
	/// </summary>
	public enum CurrencyTypes
	{
		Ingame,
		Real
	}

	#endregion
}
