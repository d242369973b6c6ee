using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// One object that a spawn zone places (or that was registered by hand): what it is, where it may
/// go, and the live object once spawned. Saved with the scene by SpawnRandomizerServer.
/// </summary>
public class StreamingObject
{
	private const byte VERSION = 0;

	#region Description
	public ObjectType type;
	public LootGroupVariant.SourceTypes sourceType;
	public int id;
	public string prefab = string.Empty;
	public string Name = string.Empty;
	public int Amount = 1;
	public SpecObjTypes SpecObjType = SpecObjTypes.None;
	public int SpawnerID = -1;
	public int ZoneID = -1;
	public float StartAgression;
	#endregion

	#region Placement
	/// <summary>The spawn zone's box: its centre and width, height and depth.</summary>
	public Vector3 Center;
	public Vector3 WHD;
	public float MaxHeight = float.MaxValue;
	public float HeightMargin;
	public LayerMask LayersMask;
	public float CollisionModifier = 1f;
	public bool IgnoreGrid;
	public bool RotateYAxis = true;
	public bool JustSpawnItThere;
	/// <summary>Candidate positions and rotations (Euler angles), tried in order.</summary>
	public List<Vector3> Positions = new List<Vector3>();
	public List<Vector3> Rotations = new List<Vector3>();
	/// <summary>The streaming chunk of each candidate position.</summary>
	public List<int> Xs = new List<int>();
	public List<int> Zs = new List<int>();
	#endregion

	#region Life time
	public bool ShouldDestroy;
	public int DayToDestroy;
	public int TimeToDestroy;
	public int RemovalQuestID = -1;
	public bool NoSave;
	/// <summary>Objects closer than this (squared) or inside the view cone count as seen.</summary>
	public float MinDisappearSqrDist;
	public float MaxDotValue = 0.7f;
	#endregion

	public bool IsSpawned;
	public GameObject myObj;

	/// <summary>
	/// Fills count random candidate places inside the zone's box (kept dotSize / 2 away from its
	/// sides when the prefab casts a shadow of that size), with a random turn about Y when
	/// RotateYAxis is set, and their chunks when streaming.
	/// </summary>
	public void GeneratePositions(int count, int dotSize, bool isStreaming)
	{
		Positions.Clear();
		Rotations.Clear();
		Xs.Clear();
		Zs.Clear();

		float margin = dotSize > 0 ? dotSize * 0.5f : 0f;
		float halfX = Mathf.Max(WHD.x * 0.5f - margin, 0f);
		float halfZ = Mathf.Max(WHD.z * 0.5f - margin, 0f);
		for (int i = 0; i < count; i++)
		{
			// Rays are cast down from the top of the box, so the height is found on the ground.
			Vector3 position = new Vector3(Center.x + Random.Range(-halfX, halfX), Center.y + WHD.y * 0.5f, Center.z + Random.Range(-halfZ, halfZ));
			Positions.Add(position);
			Rotations.Add(new Vector3(0f, RotateYAxis ? Random.Range(0f, 360f) : 0f, 0f));

			int x = 0, z = 0;
			if (isStreaming)
			{
				GridStreaming.S.GetPosition(position, out x, out z);
			}
			Xs.Add(x);
			Zs.Add(z);
		}
	}

	/// <summary>
	/// Destroys the live object, if any.
	/// </summary>
	public void DestroySelf()
	{
		if (myObj != null)
		{
			Object.Destroy(myObj);
		}
		myObj = null;
	}

	#region Serialization
	/// <summary>
	/// A spawned object is saved at the place its live object stands now; one still waiting keeps
	/// its candidate places (with their chunks when streaming).
	/// </summary>
	public void Save(BinaryWriter writer, bool isStreaming)
	{
		writer.Write(VERSION);
		writer.Write((byte)type);
		writer.Write((byte)sourceType);
		writer.Write(id);
		writer.Write(prefab);
		writer.Write(Name);
		writer.Write(Amount);
		writer.Write((byte)SpecObjType);
		writer.Write(SpawnerID);
		writer.Write(ZoneID);
		writer.Write(StartAgression);

		UsefulServer.SerializeVector3(writer, Center);
		UsefulServer.SerializeVector3(writer, WHD);
		writer.Write(MaxHeight);
		writer.Write(HeightMargin);
		writer.Write(LayersMask.value);
		writer.Write(CollisionModifier);
		UsefulServer.SerializeBoolsToByte(writer, IgnoreGrid, RotateYAxis, JustSpawnItThere, ShouldDestroy, NoSave, isStreaming);

		bool bLive = myObj != null;
		int count = bLive ? 1 : Positions.Count;
		writer.Write(count);
		for (int i = 0; i < count; i++)
		{
			UsefulServer.SerializeVector3(writer, bLive ? myObj.transform.position : Positions[i]);
			UsefulServer.SerializeVector3(writer, bLive ? myObj.transform.eulerAngles : Rotations[i]);
			if (isStreaming)
			{
				writer.Write(i < Xs.Count ? Xs[i] : 0);
				writer.Write(i < Zs.Count ? Zs[i] : 0);
			}
		}

		writer.Write(DayToDestroy);
		writer.Write(TimeToDestroy);
		writer.Write(RemovalQuestID);
		writer.Write(MinDisappearSqrDist);
		writer.Write(MaxDotValue);
	}

	/// <summary>
	/// Reads what Save wrote. A special object is the scene's own object of that name, so it is
	/// found again here; any other object is created later from this description.
	/// </summary>
	public void Load(BinaryReader reader)
	{
		byte version = reader.ReadByte();
		type = (ObjectType)reader.ReadByte();
		sourceType = (LootGroupVariant.SourceTypes)reader.ReadByte();
		id = reader.ReadInt32();
		prefab = reader.ReadString();
		Name = reader.ReadString();
		Amount = reader.ReadInt32();
		SpecObjType = (SpecObjTypes)reader.ReadByte();
		SpawnerID = reader.ReadInt32();
		ZoneID = reader.ReadInt32();
		StartAgression = reader.ReadSingle();

		Center = UsefulServer.DeSerializeVector3(reader);
		WHD = UsefulServer.DeSerializeVector3(reader);
		MaxHeight = reader.ReadSingle();
		HeightMargin = reader.ReadSingle();
		LayersMask = reader.ReadInt32();
		CollisionModifier = reader.ReadSingle();
		bool[] flags = UsefulServer.DeSerializeBoolsToByte(reader);
		IgnoreGrid = flags[0];
		RotateYAxis = flags[1];
		JustSpawnItThere = flags[2];
		ShouldDestroy = flags[3];
		NoSave = flags[4];
		bool isStreaming = flags[5];

		Positions.Clear();
		Rotations.Clear();
		Xs.Clear();
		Zs.Clear();
		int count = reader.ReadInt32();
		for (int i = 0; i < count; i++)
		{
			Positions.Add(UsefulServer.DeSerializeVector3(reader));
			Rotations.Add(UsefulServer.DeSerializeVector3(reader));
			Xs.Add(isStreaming ? reader.ReadInt32() : 0);
			Zs.Add(isStreaming ? reader.ReadInt32() : 0);
		}

		DayToDestroy = reader.ReadInt32();
		TimeToDestroy = reader.ReadInt32();
		RemovalQuestID = reader.ReadInt32();
		MinDisappearSqrDist = reader.ReadSingle();
		MaxDotValue = reader.ReadSingle();

		IsSpawned = false;
		myObj = SpecObjType != SpecObjTypes.None ? GameObject.Find(Name) : null;
	}
	#endregion
}
