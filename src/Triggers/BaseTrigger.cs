/*
 * Runs a trigger volume: when a collider on an allowed layer enters, it fires a virtual activation
 * hook with a set percent chance, and when a collider on an allowed layer leaves, it fires a
 * deactivation hook. Two private flags drive this cycle. Entry can fire only while the trigger is
 * armed, exit hooks run only after a successful activation, and TriggerOnce decides whether the
 * exit re-arms it. Start and Load both parent the object under a shared "Triggers" scene object,
 * creating it if it is absent. Save writes the settings, the transform and a box, sphere or
 * capsule collider shape to a binary stream, and Load reads them back in the same order.
 */
using System.IO;
using UnityEngine;
using Shared;

namespace Triggers
{
	public class BaseTrigger : CachedMonoBehaviour, ISerializable
	{
		/// <summary>
		/// Set by a successful activation and cleared on exit; OnTriggerExit does nothing while it
		/// is false.
		/// </summary>
		private bool wasActivated = false;

		/// <summary>
		/// Cleared on activation, so further entries are ignored while the trigger is active; the
		/// exit re-arms it only when TriggerOnce is false.
		/// </summary>
		private bool canActivate = true;

		/// <summary>
		/// Filled by Load from the stream's version byte, while Save writes the version property
		/// instead.
		/// </summary>
		protected byte CurVersion;

		/// <summary>
		/// Percent chance compared against Random.Range(0, 100): 30 activates about 30% of
		/// qualifying entries, 0 activates none, and 100 or more activates every one.
		/// </summary>
		public float Probability = 30.0f;

		public bool TriggerOnce = true;

		/// <summary>
		/// The default mask holds only layer 11 (1 &lt;&lt; 11 = 2048).
		/// </summary>
		public LayerMask ActivateOnLayers = (1 << 11);

		public virtual void OnTriggerActivation(Collider col)
		{
		}

		public virtual void OnTriggerDeactivation(Collider col)
		{
		}

		public void OnTriggerEnter(Collider col)
		{
			// The layer becomes a single-bit mask; for example, layer 11 gives 2048, and the AND
			// equals checkLayer only if that bit is set in ActivateOnLayers.
			int checkLayer = 1 << col.gameObject.layer;
			if (canActivate && (checkLayer & ActivateOnLayers.value) == checkLayer)
			{
				// The roll happens once per entry, and a failed roll leaves the trigger armed, so
				// a later entry rolls again.
				if (Random.Range(0f, 100f) < Probability)
				{
					canActivate = false;
					wasActivated = true;
					OnTriggerActivation(col);
				}
			}
		}

		public void OnTriggerExit(Collider col)
		{
			int checkLayer = 1 << col.gameObject.layer;
			// Any allowed-layer collider that exits while the trigger is active ends the
			// activation, not only the one that started it.
			if (wasActivated && (checkLayer & ActivateOnLayers.value) == checkLayer)
			{
				OnTriggerDeactivation(col);
				canActivate = !TriggerOnce;
				wasActivated = false;
			}
		}

		public virtual void Start()
		{
			// Looks up the shared parent by name, so every trigger ends up under one "Triggers"
			// object.
			GameObject triggersParent = GameObject.Find("Triggers");
			if (triggersParent == null)
			{
				triggersParent = new GameObject();
				triggersParent.name = "Triggers";
			}
			CachedTransform.parent = triggersParent.transform;
		}

		protected byte version
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Writes a leading bool that tells Load whether a full record follows; a missing collider
		/// or a MeshCollider writes only false, which matches Load's early return.
		/// </summary>
		public virtual void Save(BinaryWriter writer)
		{
			Collider col = collider;
			if (col == null)
			{
				writer.Write(false);
				Debug.LogError("Could not save base trigger " + name + " because it has no collider");
				return;
			}
			if (col.GetType() == typeof(MeshCollider))
			{
				writer.Write(false);
				Debug.LogError("Mesh colliders are not supprted for triggers at " + name);
				return;
			}
			writer.Write(true);
			writer.Write(version);
			writer.Write(name);
			writer.Write(Probability);
			writer.Write(TriggerOnce);
			writer.Write(ActivateOnLayers.value);
			// Rotation is stored as Euler angles, and Load rebuilds it with Quaternion.Euler.
			UsefulServer.SerializeVector3(writer, CachedTransform.position);
			UsefulServer.SerializeVector3(writer, CachedTransform.rotation.eulerAngles);
			var colliderType = col.GetType();
			if (colliderType == typeof(BoxCollider))
			{
				writer.Write((byte) ColliderType.Box);
				var boxCol = (BoxCollider) (object) col;
				UsefulServer.SerializeVector3(writer, boxCol.center);
				UsefulServer.SerializeVector3(writer, boxCol.size);
			}
			else if (colliderType == typeof(SphereCollider))
			{
				writer.Write((byte) ColliderType.Sphere);
				SphereCollider sphereCol = (SphereCollider)col;
				UsefulServer.SerializeVector3(writer, sphereCol.center);
				writer.Write(sphereCol.radius);
			}
			else if (colliderType == typeof(CapsuleCollider))
			{
				writer.Write((byte) ColliderType.Capsule);
				var capsuleCollider = (CapsuleCollider)col;
				writer.Write(capsuleCollider.direction);
				UsefulServer.SerializeVector3(writer, capsuleCollider.center);
				writer.Write(capsuleCollider.height);
				writer.Write(capsuleCollider.radius);
			}
			else
			{
				Debug.LogError("Unknown collider type used at " + name);
			}
		}

		/// <summary>
		/// Reads fields in exactly the order Save writes them, so a change to either method must be
		/// mirrored in the other.
		/// </summary>
		public virtual void Load(BinaryReader reader)
		{
			var status = reader.ReadBoolean();
			if (!status)
			{
				Debug.LogError("Using broken trigger description.");
				return;
			}
			CurVersion = reader.ReadByte();
			name = reader.ReadString();
			Probability = reader.ReadSingle();
			TriggerOnce = reader.ReadBoolean();
			// The int read here converts implicitly to a LayerMask.
			ActivateOnLayers = reader.ReadInt32();
			CachedTransform.position = UsefulServer.DeSerializeVector3(reader);
			CachedTransform.rotation = Quaternion.Euler(UsefulServer.DeSerializeVector3(reader));
			var colliderType = (ColliderType)reader.ReadByte();
			switch(colliderType)
			{
				case ColliderType.Box:
					// Each shape case adds a new collider component and marks it isTrigger, so it
					// raises the enter and exit events the handlers above rely on.
					var boxCol = CachedGameObject.AddComponent<BoxCollider>();
					boxCol.center = UsefulServer.DeSerializeVector3(reader);
					boxCol.size = UsefulServer.DeSerializeVector3(reader);
					boxCol.isTrigger = true;
					break;
				case ColliderType.Sphere:
					var sphereCol = CachedGameObject.AddComponent<SphereCollider>();
					sphereCol.center = UsefulServer.DeSerializeVector3(reader);
					sphereCol.radius = reader.ReadSingle();
					sphereCol.isTrigger = true;
					break;
				case ColliderType.Capsule:
				{
					var capsuleCol = CachedGameObject.AddComponent<CapsuleCollider>();
					capsuleCol.direction = reader.ReadInt32();
					capsuleCol.center = UsefulServer.DeSerializeVector3(reader);
					capsuleCol.height = reader.ReadSingle();
					capsuleCol.radius = reader.ReadSingle();
					capsuleCol.isTrigger = true;
					break;
				}
				default:
					Debug.LogError("Unknown collider used at" + name);
					Destroy(CachedGameObject);
					break;
			}
			// Adds a gravity-free Rigidbody; Unity raises trigger events only when at least one
			// object in the pair has a Rigidbody.
			var rigidBody = CachedGameObject.AddComponent<Rigidbody>();
			rigidBody.useGravity = false;
			GameObject triggersParent = GameObject.Find("Triggers");
			if (triggersParent == null)
			{
				triggersParent = new GameObject();
				triggersParent.name = "Triggers";
			}
			CachedTransform.parent = triggersParent.transform;
		}
	}
}
