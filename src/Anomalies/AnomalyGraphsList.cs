using System.Collections.Generic;
using System.IO;
using Shared;

namespace Anomalies
{
	/// <summary>
	/// The graphs anomalies are generated from, by number, loaded from updatable data and held as a
	/// lazy singleton. A walk through a graph picks the properties of one anomaly.
	/// </summary>
	public class AnomalyGraphsList : ISerializable
	{
		private const string DATA_FILE = "Data";

		byte version;
		public List<Graph> Graphs = new List<Graph>();

		/// <summary>
		/// Nodes that each hold an anomaly property and link to the nodes that may follow it.
		/// </summary>
		public class Graph : ISerializable
		{
			private byte version { get { return 0; } }
			public List<Node> Nodes = new List<Node>();

			public void Save(BinaryWriter writer)
			{
				writer.Write(version);
				writer.Write(Nodes.Count);
				for (int i = 0; i < Nodes.Count; i++)
				{
					writer.Write(Nodes[i].PropertyID);
					writer.Write(Nodes[i].Links.Count);
					for (int j = 0; j < Nodes[i].Links.Count; j++)
						writer.Write(Nodes[i].Links[j]);
				}
			}

			public void Load(BinaryReader reader)
			{
				byte loadedVersion = reader.ReadByte();
				Nodes.Clear();
				int count = reader.ReadInt32();
				for (int i = 0; i < count; i++)
				{
					Node node = new Node();
					node.PropertyID = reader.ReadInt32();
					int linksCount = reader.ReadInt32();
					for (int j = 0; j < linksCount; j++)
						node.Links.Add(reader.ReadInt32());
					Nodes.Add(node);
				}
			}
		}

		public class Node
		{
			public int PropertyID = -1;
			/// <summary>Indices of the nodes that may follow this one.</summary>
			public List<int> Links = new List<int>();
		}

		#region INSTANCE
		static AnomalyGraphsList instance = null;

		public static AnomalyGraphsList S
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
		/// Reloads in place when loaded, so existing references to S see the new graphs.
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
			instance = new AnomalyGraphsList();
			instance.LoadData();
		}
		#endregion

		/// <summary>
		/// The graph with this number, or null when there is none.
		/// </summary>
		public Graph GetGraph(int number)
		{
			return number >= 0 && number < Graphs.Count ? Graphs[number] : null;
		}

		#region SERIALIZATION
		protected bool LoadData()
		{
			return Useful.LoadUpdatableData(StorageNames.AnomalyGraphs, DATA_FILE, this);
		}

		public void Save(BinaryWriter writer)
		{
			writer.Write(version);
			writer.Write(Graphs.Count);
			for (int index = 0; index < Graphs.Count; index++)
			{
				Graphs[index].Save(writer);
			}
		}

		public void Load(BinaryReader reader)
		{
			byte loadedVersion = reader.ReadByte();

			// Cleared before reading so a reload replaces the graphs instead of appending.
			Graphs.Clear();
			int count = reader.ReadInt32();
			for (int index = 0; index < count; index++)
			{
				Graph graph = new Graph();
				graph.Load(reader);
				Graphs.Add(graph);
			}
		}
		#endregion
	}
}
