// Stand-in for Unity's physics, plainly: collider bounds, trigger overlap messages, raycasts on bounds, Rigidbody/CharacterController movers, NavMeshAgent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		internal override void OnAttached() { Physics.colliders.Add(this); }
		internal override void OnDetached() { Physics.colliders.Remove(this); }

		internal bool IsLive { get { return enabled && !destroyed && gameObject != null && gameObject.activeInHierarchy; } }

		/// <summary>The collider's box in its object's space.</summary>
		internal virtual Bounds LocalBox { get { return new Bounds(Vector3.zero, Vector3.one); } }

		/// <summary>The world axis-aligned box around the collider.</summary>
		public Bounds bounds
		{
			get
			{
				Bounds local = LocalBox;
				Transform t = transform;
				if (this is CharacterController)
				{
					// A character's capsule stands upright over its position whatever the object's rotation.
					Vector3 scale = t.lossyScale;
					scale = new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z));
					return new Bounds(t.position + Vector3.Scale(local.center, scale), Vector3.Scale(local.size, scale));
				}
				Bounds world = new Bounds(t.TransformPoint(local.center), Vector3.zero);
				Vector3 e = local.extents;
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = local.center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
					world.Encapsulate(t.TransformPoint(corner));
				}
				return world;
			}
		}

		public Rigidbody attachedRigidbody { get { return gameObject.GetComponentInParent<Rigidbody>(); } }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			return Physics.RaycastCollider(this, ray, maxDistance, out hitInfo);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		internal override Bounds LocalBox { get { return new Bounds(center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override Bounds LocalBox { get { return new Bounds(center, Vector3.one * radius * 2f); } }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		/// <summary>The axis of the height: 0 x, 1 y, 2 z.</summary>
		public int direction = 1;

		internal override Bounds LocalBox
		{
			get
			{
				Vector3 size = Vector3.one * radius * 2f;
				size[direction] = Mathf.Max(height, radius * 2f);
				return new Bounds(center, size);
			}
		}
	}

	/// <summary>
	/// A MeshCollider here has no mesh, so it keeps the base LocalBox, a unit cube at its object's
	/// origin shaped by the transform, whereas Unity's mesh collider follows the assigned mesh.
	/// </summary>
	public class MeshCollider : Collider
	{
		public bool convex;
	}

	[Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

	public class CharacterController : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2f;
		/// <summary>
		/// slopeLimit, stepOffset and detectCollisions are only stored and Move never reads them,
		/// whereas Unity's controller uses the first two to climb slopes and steps.
		/// </summary>
		public float slopeLimit = 45f;
		public float stepOffset = 0.3f;
		public bool detectCollisions = true;

		public bool isGrounded { get; private set; }
		public Vector3 velocity { get; private set; }
		public CollisionFlags collisionFlags { get; private set; }

		internal override Bounds LocalBox { get { return new Bounds(center, new Vector3(radius * 2f, Mathf.Max(height, radius * 2f), radius * 2f)); } }

		/// <summary>Moves, stopped by solid colliders axis by axis; grounded when stopped going down.</summary>
		public CollisionFlags Move(Vector3 motion)
		{
			Vector3 applied;
			collisionFlags = Physics.MoveBlocked(this, motion, out applied);
			isGrounded = (collisionFlags & CollisionFlags.Below) != 0;
			velocity = Time.deltaTime > 0f ? applied / Time.deltaTime : Vector3.zero;
			return collisionFlags;
		}

		/// <summary>
		/// The y part of speed is kept here and added to gravity, unlike Unity's SimpleMove, which
		/// ignores the y part of speed.
		/// </summary>
		public bool SimpleMove(Vector3 speed)
		{
			Move((speed + Physics.gravity) * Time.deltaTime);
			return isGrounded;
		}
	}

	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	public enum CollisionDetectionMode { Discrete = 0, Continuous = 1, ContinuousDynamic = 2 }

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic;
		public bool freezeRotation;
		public bool detectCollisions = true;
		public RigidbodyConstraints constraints;
		public CollisionDetectionMode collisionDetectionMode;

		internal override void OnAttached() { Physics.bodies.Add(this); }
		internal override void OnDetached() { Physics.bodies.Remove(this); }

		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

		public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }

		/// <summary>
		/// The velocity changes at once, so reading it right after the call already shows the push,
		/// while Unity applies added forces during the next physics step.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (isKinematic)
				return;
			switch (mode)
			{
				case ForceMode.Force: velocity += force / mass * Time.fixedDeltaTime; break;
				case ForceMode.Impulse: velocity += force / mass; break;
				case ForceMode.VelocityChange: velocity += force; break;
				case ForceMode.Acceleration: velocity += force * Time.fixedDeltaTime; break;
			}
		}

		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z)); }

		/// <summary>A push away from the point, weaker with distance, none beyond the radius.</summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
		{
			Vector3 away = position - (explosionPosition - Vector3.up * upwardsModifier);
			float distance = away.magnitude;
			if (explosionRadius > 0f && distance > explosionRadius)
				return;
			float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
			AddForce((distance > 0f ? away / distance : Vector3.up) * explosionForce * falloff, mode);
		}

		/// <summary>
		/// mode is ignored and the torque is divided by mass, whereas Unity divides by the inertia
		/// tensor and honors the mode; Step never turns angularVelocity into rotation either.
		/// </summary>
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { if (!isKinematic) angularVelocity += torque / mass; }
		/// <summary>
		/// MovePosition and MoveRotation set the transform at once, while Unity moves the body
		/// there during the next physics step.
		/// </summary>
		public void MovePosition(Vector3 newPosition) { position = newPosition; }
		public void MoveRotation(Quaternion newRotation) { rotation = newRotation; }
		/// <summary>
		/// Sleep only zeroes the velocities, so gravity moves the body again on the next Step, and
		/// WakeUp does nothing, unlike Unity, where a sleeping body stays at rest until woken.
		/// </summary>
		public void Sleep() { velocity = Vector3.zero; angularVelocity = Vector3.zero; }
		public void WakeUp() { }

		internal void Step(float dt)
		{
			if (isKinematic || !gameObject.activeInHierarchy)
				return;
			if (useGravity)
				velocity += Physics.gravity * dt;
			velocity *= 1f / (1f + drag * dt);
			if ((constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0f;
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0f;
			Collider own = gameObject.GetComponents<Collider>().FirstOrDefault(c => c.IsLive && !c.isTrigger);
			if (own == null)
			{
				position += velocity * dt;
				return;
			}
			Physics.Depenetrate(own);
			Vector3 applied;
			Physics.MoveBlocked(own, velocity * dt, out applied);
			if (dt > 0f)
			{
				Vector3 wanted = velocity * dt;
				if (!Mathf.Approximately(applied.x, wanted.x)) velocity.x = 0f;
				if (!Mathf.Approximately(applied.y, wanted.y)) velocity.y = 0f;
				if (!Mathf.Approximately(applied.z, wanted.z)) velocity.z = 0f;
			}
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
		public Rigidbody rigidbody { get { return collider.attachedRigidbody; } }
		public Vector3 relativeVelocity { get; internal set; }
	}

	public struct LayerMask
	{
		static readonly List<string> names = new List<string>(new string[32]);

		static LayerMask()
		{
			names[0] = "Default";
			names[1] = "TransparentFX";
			names[2] = "Ignore Raycast";
			names[4] = "Water";
			names[5] = "UI";
		}

		public int value { get; set; }

		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int intVal) { return new LayerMask { value = intVal }; }

		public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? names[layer] ?? "" : ""; }

		/// <summary>A layer's number; a name not yet known takes the next free user layer (8 and up).</summary>
		public static int NameToLayer(string layerName)
		{
			// Unity returns -1 for a name that no layer has; this stub instead claims the next
			// empty slot from 8 on, so GetMask of an unknown name also sets a bit.
			int index = names.IndexOf(layerName);
			if (index >= 0)
				return index;
			for (int i = 8; i < 32; i++)
			{
				if (names[i] == null)
				{
					names[i] = layerName;
					return i;
				}
			}
			return -1;
		}

		public static int GetMask(params string[] layerNames)
		{
			int mask = 0;
			foreach (string n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer >= 0)
					mask |= 1 << layer;
			}
			return mask;
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = -1;

		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		internal static readonly List<Collider> colliders = new List<Collider>();
		internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();
		static readonly bool[,] ignoredLayers = new bool[32, 32];
		static HashSet<Tuple<Collider, Collider>> triggerPairs = new HashSet<Tuple<Collider, Collider>>();
		static HashSet<Tuple<Collider, Collider>> collisionPairs = new HashSet<Tuple<Collider, Collider>>();

		public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			ignoredLayers[layer1, layer2] = ignore;
			ignoredLayers[layer2, layer1] = ignore;
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return ignoredLayers[layer1, layer2]; }

		internal static void Reset()
		{
			colliders.Clear();
			bodies.Clear();
			triggerPairs.Clear();
			collisionPairs.Clear();
		}

		static bool HasBody(Collider c) { return c is CharacterController || c.attachedRigidbody != null; }

		static bool SameBody(Collider a, Collider b)
		{
			if (a.gameObject == b.gameObject)
				return true;
			Rigidbody ra = a.attachedRigidbody;
			return ra != null && ra == b.attachedRigidbody;
		}

		/// <summary>One fixed step: bodies move, then overlaps send the trigger and collision messages.</summary>
		internal static void Step(float dt)
		{
			foreach (Rigidbody body in bodies.ToArray())
			{
				if (!body.destroyed)
					body.Step(dt);
			}
			Collider[] live = colliders.Where(c => c.IsLive).ToArray();
			Bounds[] boxes = live.Select(c => c.bounds).ToArray();
			HashSet<Tuple<Collider, Collider>> triggers = new HashSet<Tuple<Collider, Collider>>();
			HashSet<Tuple<Collider, Collider>> collisions = new HashSet<Tuple<Collider, Collider>>();
			for (int i = 0; i < live.Length; i++)
			{
				for (int j = i + 1; j < live.Length; j++)
				{
					Collider a = live[i], b = live[j];
					if (ignoredLayers[a.gameObject.layer, b.gameObject.layer] || SameBody(a, b) || !(HasBody(a) || HasBody(b)))
						continue;
					if (!boxes[i].Intersects(boxes[j]))
						continue;
					if (a.isTrigger || b.isTrigger)
						triggers.Add(Tuple.Create(a, b));
					else if ((a.attachedRigidbody != null && !a.attachedRigidbody.isKinematic) || (b.attachedRigidbody != null && !b.attachedRigidbody.isKinematic))
						collisions.Add(Tuple.Create(a, b));
				}
			}
			Notify(triggerPairs, triggers, "OnTriggerEnter", "OnTriggerStay", "OnTriggerExit", false);
			Notify(collisionPairs, collisions, "OnCollisionEnter", "OnCollisionStay", "OnCollisionExit", true);
			triggerPairs = triggers;
			collisionPairs = collisions;
		}

		static void Notify(HashSet<Tuple<Collider, Collider>> before, HashSet<Tuple<Collider, Collider>> now, string enter, string stay, string exit, bool collision)
		{
			foreach (Tuple<Collider, Collider> pair in now)
				Send(pair, before.Contains(pair) ? stay : enter, collision);
			foreach (Tuple<Collider, Collider> pair in before)
			{
				if (!now.Contains(pair) && pair.Item1.IsLive && pair.Item2.IsLive)
					Send(pair, exit, collision);
			}
		}

		static void Send(Tuple<Collider, Collider> pair, string message, bool collision)
		{
			SendTo(pair.Item1, pair.Item2, message, collision);
			SendTo(pair.Item2, pair.Item1, message, collision);
		}

		static void SendTo(Collider receiver, Collider other, string message, bool collision)
		{
			if (!receiver.IsLive || !other.IsLive)
				return;
			// relativeVelocity stays zero here and this Collision carries no contact points,
			// unlike the Collision that Unity passes.
			object argument = collision ? (object)new Collision { collider = other } : other;
			Engine.SendToBehaviours(receiver.gameObject, message, argument);
			Rigidbody body = receiver.attachedRigidbody;
			if (body != null && body.gameObject != receiver.gameObject)
				Engine.SendToBehaviours(body.gameObject, message, argument);
		}

		/// <summary>Moves a collider's object by motion, axis by axis, stopping where a solid collider is in the way.</summary>
		internal static CollisionFlags MoveBlocked(Collider mover, Vector3 motion, out Vector3 applied)
		{
			CollisionFlags flags = CollisionFlags.None;
			applied = Vector3.zero;
			Transform t = mover.transform;
			foreach (int axis in new[] { 1, 0, 2 })
			{
				if (motion[axis] == 0f)
					continue;
				Vector3 step = Vector3.zero;
				step[axis] = motion[axis];
				Bounds moved = mover.bounds;
				moved.center += step;
				bool blocked = colliders.Any(c => c != mover && c.IsLive && !c.isTrigger && !SameBody(c, mover)
					&& !ignoredLayers[c.gameObject.layer, mover.gameObject.layer] && Embedded(c.bounds, moved) && !Embedded(c.bounds, mover.bounds));
				if (blocked)
				{
					if (axis == 1)
						flags |= motion.y < 0f ? CollisionFlags.Below : CollisionFlags.Above;
					else
						flags |= CollisionFlags.Sides;
					continue;
				}
				t.position += step;
				applied += step;
			}
			return flags;
		}

		/// <summary>A body sunk into a solid is pushed out the shortest way, as the engine separates them.</summary>
		internal static void Depenetrate(Collider body)
		{
			foreach (Collider c in colliders.Where(c => c != body && c.IsLive && !c.isTrigger && !SameBody(c, body) && !ignoredLayers[c.gameObject.layer, body.gameObject.layer]).ToArray())
			{
				Bounds mine = body.bounds, solid = c.bounds;
				if (!Embedded(solid, mine))
					continue;
				Vector3 push = Vector3.zero;
				float shortest = float.MaxValue;
				for (int axis = 0; axis < 3; axis++)
				{
					float up = solid.max[axis] - mine.min[axis], down = mine.max[axis] - solid.min[axis];
					float depth = Mathf.Min(up, down);
					if (depth < shortest)
					{
						shortest = depth;
						push = Vector3.zero;
						push[axis] = up <= down ? up : -down;
					}
				}
				body.transform.position += push;
			}
		}

		/// <summary>Overlapping by more than touching: a mover already inside a solid is not held by it.</summary>
		static bool Embedded(Bounds solid, Bounds mover)
		{
			mover.Expand(-0.002f);
			return solid.Intersects(mover);
		}

		#region QUERIES
		internal static bool RaycastCollider(Collider c, Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			// Every collider is hit on its world axis-aligned box, so a ray can strike the empty
			// corner of a sphere or capsule, or the padding around a rotated box, whereas Unity
			// tests the real shape.
			Bounds box = c.bounds;
			float distance;
			if (box.Contains(ray.origin) || !box.IntersectRay(ray, out distance) || distance > maxDistance)
				return false;
			Vector3 point = ray.GetPoint(distance);
			hit = new RaycastHit { collider = c, distance = distance, point = point, normal = FaceNormal(box, point) };
			return true;
		}

		static Vector3 FaceNormal(Bounds box, Vector3 point)
		{
			Vector3 local = point - box.center;
			Vector3 e = box.extents;
			float dx = e.x - Mathf.Abs(local.x), dy = e.y - Mathf.Abs(local.y), dz = e.z - Mathf.Abs(local.z);
			if (dy <= dx && dy <= dz)
				return new Vector3(0f, Mathf.Sign(local.y), 0f);
			if (dx <= dz)
				return new Vector3(Mathf.Sign(local.x), 0f, 0f);
			return new Vector3(0f, 0f, Mathf.Sign(local.z));
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (Collider c in colliders.ToArray())
			{
				RaycastHit hit;
				if (c.IsLive && (layerMask & (1 << c.gameObject.layer)) != 0 && RaycastCollider(c, ray, maxDistance, out hit))
					hits.Add(hit);
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(new Ray(origin, direction), maxDistance, layerMask);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(ray, out hit, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Raycast(new Ray(origin, direction), out hit, maxDistance, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(start, end - start, out hitInfo, (end - start).magnitude, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Linecast(start, end, out hit, layerMask);
		}

		/// <summary>Colliders whose bounds come within the radius of the point.</summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			// As with raycasts, the distance is measured to the box around each collider, not to
			// its real shape as in Unity.
			return colliders.Where(c => c.IsLive && (layerMask & (1 << c.gameObject.layer)) != 0 && c.bounds.SqrDistance(position) <= radius * radius).ToArray();
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
		{
			return OverlapSphere(position, radius, layerMask).Length > 0;
		}
		#endregion
	}

	#region NAVIGATION
	public struct NavMeshHit
	{
		public Vector3 position { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public bool hit { get; set; }
	}

	/// <summary>No baked mesh here: every point is walkable.</summary>
	public static class NavMesh
	{
		public const int AllAreas = -1;

		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
		{
			// Every point counts as found at distance zero, whatever maxDistance and areaMask are,
			// whereas Unity returns false when no mesh lies within maxDistance.
			hit = new NavMeshHit { position = sourcePosition, normal = Vector3.up, distance = 0f, hit = true };
			return true;
		}
	}

	public class NavMeshPath
	{
		public Vector3[] corners { get; internal set; } = new Vector3[0];
	}

	/// <summary>Walks straight to its destination at its speed.</summary>
	public class NavMeshAgent : Behaviour
	{
		static readonly List<NavMeshAgent> agents = new List<NavMeshAgent>();

		public float speed = 3.5f;
		/// <summary>
		/// angularSpeed, acceleration, autoBraking, radius, height and baseOffset are only stored:
		/// Step moves at full speed from the first frame and faces the target at once, whereas
		/// Unity's agent speeds up, slows down and turns at angularSpeed.
		/// </summary>
		public float angularSpeed = 120f;
		public float acceleration = 8f;
		public float stoppingDistance;
		public float radius = 0.5f;
		public float height = 2f;
		public float baseOffset;
		public bool autoBraking = true;
		public bool updatePosition = true;
		public bool updateRotation = true;
		public bool isStopped;

		Vector3 destinationValue;

		internal override void OnAttached() { agents.Add(this); }
		internal override void OnDetached() { agents.Remove(this); }

		public bool hasPath { get; private set; }
		public bool pathPending { get { return false; } }
		public bool isOnNavMesh { get { return true; } }
		public Vector3 velocity { get; private set; }
		public Vector3 nextPosition { get; set; }
		public NavMeshPath path { get; } = new NavMeshPath();
		public Vector3 steeringTarget { get { return hasPath ? destinationValue : transform.position; } }
		public float remainingDistance { get { return hasPath ? Vector3.Distance(transform.position, destinationValue) : 0f; } }

		public Vector3 destination
		{
			get { return destinationValue; }
			set { SetDestination(value); }
		}

		public bool SetDestination(Vector3 target)
		{
			destinationValue = target;
			hasPath = true;
			path.corners = new[] { transform.position, target };
			return true;
		}

		public void Stop() { isStopped = true; velocity = Vector3.zero; }
		public void Stop(bool stopUpdates) { Stop(); }
		public void Resume() { isStopped = false; }
		public void ResetPath() { hasPath = false; path.corners = new Vector3[0]; velocity = Vector3.zero; }

		public bool Warp(Vector3 newPosition)
		{
			transform.position = newPosition;
			nextPosition = newPosition;
			return true;
		}

		internal static void StepAll(float dt)
		{
			foreach (NavMeshAgent agent in agents.ToArray())
			{
				if (agent.live && !agent.destroyed)
					agent.Step(dt);
			}
		}

		void Step(float dt)
		{
			Vector3 position = transform.position;
			Vector3 toTarget = destinationValue - position;
			if (!hasPath || isStopped || toTarget.magnitude <= Mathf.Max(stoppingDistance, 0.01f))
			{
				velocity = Vector3.zero;
				nextPosition = position;
				return;
			}
			float step = Mathf.Min(speed * dt, toTarget.magnitude - stoppingDistance);
			velocity = toTarget.normalized * speed;
			nextPosition = position + toTarget.normalized * Mathf.Max(step, 0f);
			path.corners = new[] { position, destinationValue };
			if (updatePosition)
				transform.position = nextPosition;
			Vector3 flat = new Vector3(toTarget.x, 0f, toTarget.z);
			if (updateRotation && flat.sqrMagnitude > 0f)
				transform.rotation = Quaternion.LookRotation(flat);
		}
	}
	#endregion
}
