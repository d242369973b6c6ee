using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;
using Soomla.Store;

/// <summary>
/// The in-app purchase containers, as a lazy singleton.
/// </summary>
public class IAPData : ISerializable
{
	private const string DATA_FILE = "Data";

	byte version;
	public Dictionary<int, IAPContainer> ContainersMap = new Dictionary<int, IAPContainer>();

	#region INSTANCE
	static IAPData instance = null;

	public static IAPData S
	{
		get
		{
			if (instance == null)
			{
				createInstance();
			}

			return instance;
		}
	}

	/// <summary>
	/// Reloads in place when loaded, so existing references to S see the new data.
	/// </summary>
	public static void Reload()
	{
		if (instance != null)
		{
			instance.LoadData();
		}
		else
		{
			createInstance();
		}
	}

	static void createInstance()
	{
		instance = new IAPData();
		instance.LoadData();
	}
	#endregion

	public IAPContainer this[int containerID]
	{
		get
		{
			IAPContainer container;
			return ContainersMap.TryGetValue(containerID, out container) ? container : null;
		}
	}

	/// <summary>
	/// The store's goods: one good for each container sold for real money, named by the
	/// container's identifier and paid on the market.
	/// </summary>
	public VirtualGood[] CreateVirtualGoods()
	{
		List<VirtualGood> goods = new List<VirtualGood>();
		foreach (KeyValuePair<int, IAPContainer> pair in ContainersMap)
		{
			IAPContainer container = pair.Value;
			if (container.CurrencyType != IAPContainer.CurrencyTypes.REAL_MONEY)
				continue;

			goods.Add(new LifetimeVG(container.Title, string.Empty, IAPIdentifiers.S.GetValue(pair.Key),
				new PurchaseWithMarket(container.ProductID, container.Price)));
		}
		return goods.ToArray();
	}

	#region SERIALIZATION
	protected bool LoadData()
	{
		return Useful.LoadUpdatableData(StorageNames.IAP, DATA_FILE, this);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(ContainersMap.Count);
		foreach (KeyValuePair<int, IAPContainer> pair in ContainersMap)
		{
			pair.Value.Save(writer);
		}
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();

		// Cleared before reading so a reload replaces the data instead of adding to it.
		ContainersMap.Clear();
		int count = reader.ReadInt32();
		for (int index = 0; index < count; index++)
		{
			IAPContainer data = new IAPContainer();
			data.Load(reader);
			ContainersMap[data.ID] = data;
		}
	}
	#endregion
}
