using System.IO;
using UnityEngine;
using Shared;

/// <summary>
/// One visual of an anomaly (a particle system, a distortion ...): a prefab shown at the anomaly's
/// centre whose size follows the anomaly's growth along a curve.
/// </summary>
[System.Serializable]
public class AnomalyVisualData : ISerializable
{
	private byte version { get { return 0; } }

	public string PrefabName = string.Empty;
	/// <summary>Size of the visual for the anomaly's growth (0 to 1).</summary>
	public AnimationCurve SizeCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);

	[System.NonSerialized]
	private Transform instance;

	/// <summary>
	/// Creates the visual under the anomaly's transform.
	/// </summary>
	public void Instantiate(Transform parent)
	{
		GameObject prefab = Resources.Load<GameObject>(PrefabName);
		if (prefab == null)
			return;

		instance = ((GameObject)Object.Instantiate(prefab)).transform;
		instance.parent = parent;
		instance.localPosition = Vector3.zero;
		instance.localRotation = Quaternion.identity;
	}

	/// <summary>
	/// Sizes the visual for the anomaly's growth. The anomaly's own scale is divided out, so the
	/// visual keeps the size its curve gives however the anomaly is stretched.
	/// </summary>
	public void Apply(float grow, Vector3 scale)
	{
		if (instance == null)
			return;

		float size = SizeCurve.Evaluate(grow);
		instance.localScale = new Vector3(size / scale.x, size / scale.y, size / scale.z);
	}

	/// <summary>
	/// A copy of the description, without the created visual.
	/// </summary>
	public AnomalyVisualData Clone()
	{
		AnomalyVisualData copy = new AnomalyVisualData();
		copy.PrefabName = PrefabName;
		copy.SizeCurve = SizeCurve;
		return copy;
	}

	public void Save(BinaryWriter writer)
	{
		writer.Write(version);
		writer.Write(PrefabName);
		UsefulServer.SerializeCurve(writer, SizeCurve);
	}

	public void Load(BinaryReader reader)
	{
		byte loadedVersion = reader.ReadByte();
		PrefabName = reader.ReadString();
		SizeCurve = UsefulServer.DeSerializeCurve(reader);
	}
}
