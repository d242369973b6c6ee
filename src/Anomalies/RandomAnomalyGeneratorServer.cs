using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Shared;

namespace Anomalies
{
	/// <summary>
	/// Describes an anomaly field: its type, how many anomalies of what size it holds, and the graph
	/// (with its start nodes) whose walks pick each anomaly's properties.
	/// </summary>
	public class RandomAnomalyGeneratorServer : ISerializable
	{
		protected byte version { get { return 0; } }

		public AnomalyTypes Type = AnomalyTypes.GRAVI;
		public int GraphID = -1;
		public List<int> StartPoints = new List<int>();
		public int MinAnomalies = 1;
		public int MaxAnomalies = 1;
		public float MinRadius = 2f;
		public float MaxRadius = 4f;
		public float Height = 3f;

		public RandomAnomalyGeneratorServer Clone()
		{
			RandomAnomalyGeneratorServer copy = (RandomAnomalyGeneratorServer)MemberwiseClone();
			copy.StartPoints = new List<int>(StartPoints);
			return copy;
		}

		/// <summary>
		/// Builds a new field of anomalies from this description; it comes inactive.
		/// </summary>
		public GameObject GenerateAndSpawn(string name)
		{
			return RandomAnomalyGenerator.Create(name, this, Random.Range(0, int.MaxValue));
		}

		/// <summary>
		/// Walks the graph from one of the start nodes, taking each node's property and going on
		/// along one of its links at random, until a node without links or one already taken. A
		/// property with a subgraph walks that graph from one of its own start nodes first.
		/// </summary>
		public List<UniversalAnomalyProperty> PickProperties(System.Random random)
		{
			List<UniversalAnomalyProperty> properties = new List<UniversalAnomalyProperty>();
			walk(GraphID, StartPoints, random, properties);
			return properties;
		}

		private static void walk(int graphNumber, List<int> startPoints, System.Random random, List<UniversalAnomalyProperty> properties)
		{
			AnomalyGraphsList.Graph graph = AnomalyGraphsList.S.GetGraph(graphNumber);
			if (graph == null || startPoints.Count == 0)
				return;

			HashSet<int> visited = new HashSet<int>();
			int nodeIndex = startPoints[random.Next(startPoints.Count)];
			while (nodeIndex >= 0 && nodeIndex < graph.Nodes.Count && visited.Add(nodeIndex))
			{
				AnomalyGraphsList.Node node = graph.Nodes[nodeIndex];
				UniversalAnomalyProperty property = PossibleAnomalyProperties.S.GetProperty(node.PropertyID);
				if (property != null)
				{
					properties.Add(property);
					if ((property.Type & AnomalyPropertyType.SUBGRAPH) != 0 && property.SubgraphNum != graphNumber)
						walk(property.SubgraphNum, property.StartPoints, random, properties);
				}
				nodeIndex = node.Links.Count > 0 ? node.Links[random.Next(node.Links.Count)] : -1;
			}
		}

		public void Save(BinaryWriter writer)
		{
			writer.Write(version);
			writer.Write((byte)Type);
			writer.Write(GraphID);
			writer.Write(StartPoints.Count);
			for (int i = 0; i < StartPoints.Count; i++)
				writer.Write(StartPoints[i]);
			writer.Write(MinAnomalies);
			writer.Write(MaxAnomalies);
			writer.Write(MinRadius);
			writer.Write(MaxRadius);
			writer.Write(Height);
		}

		public void Load(BinaryReader reader)
		{
			byte loadedVersion = reader.ReadByte();
			Type = (AnomalyTypes)reader.ReadByte();
			GraphID = reader.ReadInt32();
			StartPoints.Clear();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
				StartPoints.Add(reader.ReadInt32());
			MinAnomalies = reader.ReadInt32();
			MaxAnomalies = reader.ReadInt32();
			MinRadius = reader.ReadSingle();
			MaxRadius = reader.ReadSingle();
			Height = reader.ReadSingle();
		}
	}
}
