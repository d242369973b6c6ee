// Stand-in for UnityEngine.GameObject: name, tag, layer, active state, components, messages and Find.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal readonly List<Component> components = new List<Component>();
		[NonSerialized] internal bool activeState = true;
		/// <summary>An asset (a loaded prefab): outside the scene, its behaviours never run.</summary>
		[NonSerialized] internal bool isAsset;
		/// <summary>A blank placeholder for missing art: GetComponent adds the component asked for.</summary>
		[NonSerialized] internal bool placeholder;
		/// <summary>Stands for an object laid out in the editor: added components get their authored references.</summary>
		[NonSerialized] internal bool authored;
		[NonSerialized] internal int authoredDepth;
		[NonSerialized] internal bool keepOnLoad;
		/// <summary>The active state its behaviours were last told of.</summary>
		[NonSerialized] internal bool notifiedActive;
		[NonSerialized] internal int creationOrder;
		/// <summary>Made while a scene or a clone is being built: its behaviours wake when the build ends.</summary>
		[NonSerialized] internal bool pending;

		public string tag = "Untagged";
		public int layer;
		public bool isStatic;

		public GameObject() : this("New Game Object") { }

		public GameObject(string name) : this(name, false) { }

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components)
				AddComponent(t);
		}

		internal GameObject(string name, bool asAsset)
		{
			this.name = name;
			isAsset = asAsset;
			authored = Engine.BuildingScene && !asAsset;
			components.Add(new Transform { gameObject = this });
			Engine.Register(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }

		public bool activeSelf { get { return activeState; } }

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed || isAsset || !activeState)
					return false;
				Transform parent = transform.parent;
				return parent == null || parent.gameObject.activeInHierarchy;
			}
		}

		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (activeState == value)
				return;
			activeState = value;
			Engine.RefreshActivation(this);
		}

		/// <summary>
		/// A tag that is not defined just gives false in this stub, unlike Unity, which logs an
		/// error.
		/// </summary>
		public bool CompareTag(string value) { return tag == value; }

		#region COMPONENTS
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component AddComponent(Type componentType)
		{
			return Engine.AddComponent(this, componentType);
		}

		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c))
					return c;
			}
			return placeholder ? Engine.AddPlaceholderComponent(this, type) : null;
		}

		public Component GetComponent(string type)
		{
			return components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);
		}

		public T[] GetComponents<T>() { return GetComponents(typeof(T)).Cast<T>().ToArray(); }

		public Component[] GetComponents(Type type)
		{
			return components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }

		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }

		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			Component found = FindInChildren(type, includeInactive);
			return found ?? (placeholder ? Engine.AddPlaceholderComponent(this, type) : null);
		}

		Component FindInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy && !isAsset)
				return null;
			foreach (Component c in components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c))
					return c;
			}
			foreach (Transform child in transform.children)
			{
				Component found = child.gameObject.FindInChildren(type, includeInactive);
				if (found != null)
					return found;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> found = new List<Component>();
			CollectInChildren(type, includeInactive, found);
			return found.ToArray();
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !activeInHierarchy && !isAsset)
				return;
			found.AddRange(components.Where(c => !c.destroyed && type.IsInstanceOfType(c)));
			foreach (Transform child in transform.children)
				child.gameObject.CollectInChildren(type, includeInactive, found);
		}

		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = transform; t != null; t = t.parent)
			{
				Component found = t.gameObject.components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
				if (found != null)
					return found;
			}
			return null;
		}
		#endregion

		#region SHORTCUTS OF UNITY 4
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
		#endregion

		#region MESSAGES
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			bool received = Engine.SendMessage(this, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>
		/// The options argument is ignored here, so nothing is logged when no object in the
		/// hierarchy receives the message, unlike Unity, which logs an error under RequireReceiver.
		/// </summary>
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			Engine.SendMessage(this, methodName, value);
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.BroadcastMessage(methodName, value, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// The options argument is ignored here, so nothing is logged when no object up the chain
		/// receives the message, unlike Unity, which logs an error under RequireReceiver.
		/// </summary>
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			for (Transform t = transform; t != null; t = t.parent)
				Engine.SendMessage(t.gameObject, methodName, value);
		}
		#endregion

		#region FIND
		/// <summary>An active scene object by name, or by path from a root ("Root/Child").</summary>
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string path = name.TrimStart('/');
				string rootName = path.Split('/')[0];
				foreach (GameObject root in Engine.SceneObjects().Where(g => g.transform.parent == null && g.name == rootName && g.activeInHierarchy))
				{
					Transform found = path.Length == rootName.Length ? root.transform : root.transform.Find(path.Substring(rootName.Length + 1));
					if (found != null && found.gameObject.activeInHierarchy)
						return found.gameObject;
				}
				return null;
			}
			return Engine.SceneObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		}

		public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return Engine.SceneObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			return Engine.SceneObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray();
		}

		/// <summary>
		/// This stub adds no MeshFilter and gives cylinders, planes and quads a BoxCollider, unlike
		/// Unity, which adds a MeshFilter, a CapsuleCollider for a cylinder and a MeshCollider for
		/// a plane or quad.
		/// </summary>
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			GameObject go = new GameObject(type.ToString());
			go.AddComponent<MeshRenderer>();
			if (type == PrimitiveType.Sphere)
				go.AddComponent<SphereCollider>();
			else if (type == PrimitiveType.Capsule)
				go.AddComponent<CapsuleCollider>();
			else
				go.AddComponent<BoxCollider>();
			return go;
		}
		#endregion
	}
}
