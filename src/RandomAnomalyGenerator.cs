using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Anomalies;

/// <summary>
/// The root of a generated anomaly field: it builds the field's anomalies from a generator
/// description and a seed, keeps them inside its zone (Center, half sizes HWD), and saves the
/// description and seed so a loaded field comes back the same.
/// </summary>
public class RandomAnomalyGenerator : CachedMonoBehaviour
{
	private const byte version = 0;

	[HideInInspector]
	public Vector3 Center;
	/// <summary>Half the zone's width, height and depth.</summary>
	[HideInInspector]
	public Vector3 HWD;

	private RandomAnomalyGeneratorServer description;
	private int seed;
	private List<RandomAnomaly> anomalies = new List<RandomAnomaly>();

	/// <summary>
	/// Builds an inactive field: its anomalies get their properties before they wake on activation.
	/// </summary>
	public static GameObject Create(string name, RandomAnomalyGeneratorServer description, int seed)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		RandomAnomalyGenerator generator = go.AddComponent<RandomAnomalyGenerator>();
		generator.description = description;
		generator.seed = seed;

		System.Random random = new System.Random(seed);
		int count = random.Next(description.MinAnomalies, description.MaxAnomalies + 1);
		for (int i = 0; i < count; i++)
		{
			GameObject child = new GameObject(name + " " + i);
			// Ignore Raycast: an anomaly is a zone, not an obstacle.
			child.layer = 2;
			child.transform.parent = go.transform;

			float radius = Mathf.Lerp(description.MinRadius, description.MaxRadius, (float)random.NextDouble());
			BoxCollider box = child.AddComponent<BoxCollider>();
			box.isTrigger = true;
			box.size = new Vector3(radius * 2f, description.Height, radius * 2f);

			RandomAnomaly anomaly = child.AddComponent<RandomAnomaly>();
			anomaly.Type = description.Type;
			anomaly.Collision = box;
			List<UniversalAnomalyProperty> properties = description.PickProperties(random);
			for (int j = 0; j < properties.Count; j++)
				anomaly.ApplyProperty(properties[j]);

			generator.anomalies.Add(anomaly);
		}

		return go;
	}

	/// <summary>
	/// Gives the anomalies the zone as their bounds and scatters them in it.
	/// </summary>
	public void ReCenter()
	{
		for (int i = 0; i < anomalies.Count; i++)
		{
			RandomAnomaly anomaly = anomalies[i];
			anomaly.Center = Center;
			anomaly.LowBounds = Center - HWD;
			anomaly.HighBounds = Center + HWD;
			anomaly.ReCenter();
			anomaly.RandomizePosition();
		}
	}

	void OnDestroy()
	{
		for (int i = 0; i < anomalies.Count; i++)
			RandomAnomaly.AnomaliesList.Remove(anomalies[i]);
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(CachedGameObject.name);
		description.Save(writer);
		writer.Write(seed);
		UsefulServer.SerializeVector3(writer, Center);
		UsefulServer.SerializeVector3(writer, HWD);
	}

	/// <summary>
	/// Rebuilds a saved field, inactive and placed in its zone.
	/// </summary>
	public static GameObject Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		string name = reader.ReadString();
		RandomAnomalyGeneratorServer description = new RandomAnomalyGeneratorServer();
		description.Load(reader);
		int seed = reader.ReadInt32();

		GameObject go = Create(name, description, seed);
		RandomAnomalyGenerator generator = go.GetComponent<RandomAnomalyGenerator>();
		generator.Center = UsefulServer.DeSerializeVector3(reader);
		generator.HWD = UsefulServer.DeSerializeVector3(reader);
		generator.CachedTransform.position = generator.Center;
		generator.ReCenter();
		return go;
	}
}
