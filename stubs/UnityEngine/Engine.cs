// Stand-in for the Unity player loop: frames, the behaviours' life cycle, coroutines, Invoke, Destroy, Instantiate and scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// What Unity itself does around the game's code. The start registers its scenes here and runs frames.
	/// Not a Unity type: the host's handle on the stand-in.
	/// </summary>
	public static class Engine
	{
		/// <summary>Each frame advances unscaled time by this much, so runs repeat exactly.</summary>
		public const float FrameTime = 1f / 30f;
		const int MaxAuthoredDepth = 6;

		/// <summary>Field types that the editor's saved layout would have filled (widgets, controls ...).</summary>
		public static readonly List<Type> AuthoredTypes = new List<Type>
		{
			typeof(Transform), typeof(GameObject), typeof(Collider), typeof(Renderer), typeof(Light), typeof(AudioSource), typeof(ParticleSystem)
		};
		/// <summary>Types never filled as authored references (controllers, windows, singletons).</summary>
		public static readonly List<Type> NotAuthoredTypes = new List<Type>();
		/// <summary>Kinds of component an object carries one of at most: a placeholder adds no second.</summary>
		public static readonly List<Type> ExclusiveTypes = new List<Type>();

		public static bool BuildingScene { get; private set; }
		public static bool QuitRequested { get; internal set; }

		static readonly Assembly stubsAssembly = typeof(Engine).Assembly;
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static readonly List<Behaviour> startQueue = new List<Behaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
		static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
		static int suspendDepth;
		static int creationCounter;
		static string pendingScene;
		static AsyncOperation pendingLoad;
		static int loadFramesLeft;
		static double fixedAccumulator;

		internal static double GameTime;
		internal static double UnscaledTime;
		internal static double FixedTime;
		internal static double LevelLoadTime;
		internal static bool InFixedStep;

		class InvokeEntry
		{
			public MonoBehaviour Owner;
			public string Method;
			public double At;
			public float Rate;
			public bool Cancelled;
		}

		#region SCENES
		public static void RegisterScene(string name, Action build)
		{
			scenes.RemoveAll(s => s.Key == name);
			scenes.Add(new KeyValuePair<string, Action>(name, build));
		}

		public static int SceneIndex(string name) { return scenes.FindIndex(s => s.Key == name); }
		public static string SceneName(int index) { return index >= 0 && index < scenes.Count ? scenes[index].Key : null; }
		public static int SceneCount { get { return scenes.Count; } }

		/// <summary>Loads a scene at once (the first scene, or a test's).</summary>
		public static void LoadScene(string name)
		{
			pendingScene = name;
			pendingLoad = pendingLoad ?? new AsyncOperation();
			DoPendingLoad();
		}

		/// <summary>
		/// A load happens at the end of the frame; an asynchronous one takes one frame more, with its
		/// progress half way meanwhile.
		/// </summary>
		internal static AsyncOperation RequestLoad(string name, bool asynchronous)
		{
			if (SceneIndex(name) < 0)
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return null;
			}
			pendingScene = name;
			pendingLoad = new AsyncOperation { progress = asynchronous ? 0.5f : 0f };
			loadFramesLeft = asynchronous ? 1 : 0;
			return pendingLoad;
		}

		internal static bool IsLoading { get { return pendingScene != null; } }

		static void DoPendingLoad()
		{
			string name = pendingScene;
			AsyncOperation operation = pendingLoad;
			pendingScene = null;
			pendingLoad = null;
			int index = SceneIndex(name);
			if (index < 0)
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			foreach (GameObject root in RootObjects())
			{
				if (!root.keepOnLoad)
					DestroyNow(root);
			}
			Application.loadedLevelNameValue = name;
			Application.loadedLevelValue = index;
			LevelLoadTime = GameTime;
			suspendDepth++;
			BuildingScene = true;
			try
			{
				scenes[index].Value();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				BuildingScene = false;
				suspendDepth--;
			}
			ActivatePending();
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.live && FindMethod(b.GetType(), "OnLevelWasLoaded", 1) != null)
					Call(b, "OnLevelWasLoaded", index);
			}
			if (operation != null)
			{
				operation.isDone = true;
				operation.progress = 1f;
			}
		}
		#endregion

		#region FRAMES
		/// <summary>Runs one frame of 1/30 s (scaled by Time.timeScale).</summary>
		public static void Frame()
		{
			Time.frameCountValue++;
			Time.deltaTimeValue = FrameTime * Time.timeScale;
			GameTime += Time.deltaTimeValue;
			UnscaledTime += FrameTime;
			Input.BeginFrame();

			RunStarts();
			fixedAccumulator += Time.deltaTimeValue;
			// Unity keeps Time.deltaTime at or below Time.maximumDeltaTime, which bounds the fixed
			// steps a frame can run, but nothing here caps the frame's time. For example, with
			// timeScale 3 a frame adds 0.1 s, and at a fixedDeltaTime of 0.02 this loop runs
			// FixedUpdate and the physics step five times in that one frame.
			while (fixedAccumulator >= Time.fixedDeltaTime - 1e-7)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				FixedTime += Time.fixedDeltaTime;
				InFixedStep = true;
				CallAll("FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				ResumeCoroutines(y => y is WaitForFixedUpdate);
				InFixedStep = false;
			}
			CallAll("Update");
			NavMeshAgent.StepAll(Time.deltaTimeValue);
			ResumeCoroutines(IsReady);
			RunInvokes();
			CallAll("LateUpdate");
			ResumeCoroutines(y => y is WaitForEndOfFrame);
			RunDestroyQueue();
			if (pendingScene != null && loadFramesLeft-- <= 0)
				DoPendingLoad();
			behaviours.RemoveAll(b => b.destroyed);
			coroutines.RemoveAll(c => c.Done);
		}

		/// <summary>The application quits: every live behaviour hears OnApplicationQuit, as Unity sends it.</summary>
		public static void Quit()
		{
			QuitRequested = true;
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.live && !b.destroyed)
					Call(b, "OnApplicationQuit", null);
			}
		}

		/// <summary>Runs frames for that much game time (at least one frame when seconds > 0).</summary>
		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / FrameTime);
			for (int i = 0; i < frames && !QuitRequested; i++)
				Frame();
		}

		static void RunStarts()
		{
			while (startQueue.Count > 0)
			{
				Behaviour[] queued = startQueue.ToArray();
				startQueue.Clear();
				foreach (Behaviour b in queued)
				{
					if (b.destroyed || b.started)
						continue;
					if (!b.live)
					{
						continue;
					}
					b.started = true;
					MonoBehaviour mb = b as MonoBehaviour;
					if (mb != null)
					{
						IEnumerator routine = Call(mb, "Start", null) as IEnumerator;
						if (routine != null)
							StartCoroutine(mb, routine, "Start");
					}
				}
			}
		}

		static void CallAll(string message)
		{
			foreach (MonoBehaviour b in behaviours.ToArray())
			{
				if (b.live && b.started && !b.destroyed)
				{
					MethodInfo m = FindMethod(b.GetType(), message, 0);
					if (m != null)
						Invoke(b, m, null);
				}
			}
		}
		#endregion

		#region OBJECTS
		internal static void Register(GameObject go)
		{
			go.creationOrder = ++creationCounter;
			if (go.isAsset)
				return;
			go.pending = suspendDepth > 0;
			objects.Add(go);
			go.notifiedActive = !go.pending && go.activeInHierarchy;
		}

		/// <summary>Every object of the scene (and of those kept across loads), in creation order.</summary>
		public static GameObject[] AllObjects() { return objects.Where(o => !o.destroyed).ToArray(); }

		public static GameObject[] RootObjects() { return objects.Where(o => !o.destroyed && o.transform.parent == null).ToArray(); }

		internal static IEnumerable<GameObject> SceneObjects() { return AllObjects(); }

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (type == typeof(Transform))
				return go.transform;
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.ContainsGenericParameters)
			{
				Debug.LogError("AddComponent asking for invalid type " + type.Name);
				return null;
			}
			foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
				{
					if (required != null && !go.components.Any(c => !c.destroyed && required.IsInstanceOfType(c)))
						AddComponent(go, required);
				}
			}
			Component component = (Component)Activator.CreateInstance(type, true);
			component.gameObject = go;
			go.components.Add(component);
			component.OnAttached();
			MonoBehaviour mb = component as MonoBehaviour;
			if (mb != null)
				behaviours.Add(mb);
			if (go.authored)
				FillAuthored(component);
			Behaviour behaviour = component as Behaviour;
			if (behaviour != null && go.notifiedActive)
				Activate(behaviour);
			return component;
		}

		internal static Component AddPlaceholderComponent(GameObject go, Type type)
		{
			if (type == typeof(Collider))
				type = typeof(BoxCollider);
			else if (type == typeof(Renderer))
				type = typeof(MeshRenderer);
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface || type.ContainsGenericParameters)
				return null;
			foreach (Type kind in ExclusiveTypes)
			{
				if (kind.IsAssignableFrom(type) && go.components.Any(c => !c.destroyed && kind.IsInstanceOfType(c)))
					return null;
			}
			return AddComponent(go, type);
		}

		static void Activate(Behaviour b)
		{
			if (b.destroyed)
				return;
			MonoBehaviour mb = b as MonoBehaviour;
			if (!b.awoken)
			{
				b.awoken = true;
				if (mb != null)
					Call(mb, "Awake", null);
			}
			if (b.enabled && !b.live && !b.destroyed && b.gameObject.notifiedActive)
			{
				b.live = true;
				if (mb != null)
					Call(mb, "OnEnable", null);
				if (!b.started)
					startQueue.Add(b);
			}
		}

		static void Deactivate(Behaviour b)
		{
			if (!b.live)
				return;
			b.live = false;
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb != null)
				Call(mb, "OnDisable", null);
		}

		internal static void RefreshEnabled(Behaviour b)
		{
			if (b.gameObject == null || !b.gameObject.notifiedActive)
				return;
			if (b.enabled)
				Activate(b);
			else
				Deactivate(b);
		}

		/// <summary>Tells the behaviours of an object and its children of a change in their active state.</summary>
		internal static void RefreshActivation(GameObject go)
		{
			if (go.destroyed)
				return;
			bool now = go.activeInHierarchy && !go.pending;
			if (now != go.notifiedActive)
			{
				go.notifiedActive = now;
				foreach (Component c in go.components.ToArray())
				{
					Behaviour b = c as Behaviour;
					if (b == null || b.destroyed)
						continue;
					if (now)
						Activate(b);
					else
					{
						Deactivate(b);
						MonoBehaviour mb = b as MonoBehaviour;
						if (mb != null)
							StopCoroutines(mb, co => true);
					}
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
				RefreshActivation(child.gameObject);
		}

		internal static void OnParentChanged(GameObject go, bool wasRoot)
		{
			RefreshActivation(go);
		}

		static void ActivatePending()
		{
			foreach (GameObject go in objects.ToArray())
				go.pending = false;
			foreach (GameObject root in RootObjects())
				RefreshActivation(root);
		}

		/// <summary>Fills a component's null authored references with blank children, as a saved layout would.</summary>
		static void FillAuthored(Component component)
		{
			GameObject go = component.gameObject;
			for (Type t = component.GetType(); t != null && t.Assembly != stubsAssembly; t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (field.IsInitOnly || !IsSerialized(field))
						continue;
					Type ft = field.FieldType;
					object value = field.GetValue(component);
					if (IsAuthoredType(ft))
					{
						Object current = value as Object;
						if (current == null && go.authoredDepth < MaxAuthoredDepth)
							field.SetValue(component, CreateAuthoredChild(go, field.Name, ft));
					}
					else if (value == null)
					{
						if (ft == typeof(string))
							field.SetValue(component, "");
						else if (ft.IsArray)
							field.SetValue(component, Array.CreateInstance(ft.GetElementType(), 0));
						else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
							field.SetValue(component, Activator.CreateInstance(ft));
						else if (IsSerializableClass(ft) && ft.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
							field.SetValue(component, Activator.CreateInstance(ft, true));
					}
				}
			}
		}

		static bool IsSerialized(FieldInfo field)
		{
			if (field.IsStatic || field.IsLiteral || (field.Attributes & FieldAttributes.NotSerialized) != 0 || typeof(Delegate).IsAssignableFrom(field.FieldType))
				return false;
			return field.IsPublic || field.IsDefined(typeof(SerializeField), true);
		}

		static bool IsSerializableClass(Type t)
		{
			return t.IsClass && !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);
		}

		static bool IsAuthoredType(Type t)
		{
			if (!typeof(Object).IsAssignableFrom(t) || NotAuthoredTypes.Any(n => n.IsAssignableFrom(t)))
				return false;
			return AuthoredTypes.Any(a => a.IsAssignableFrom(t));
		}

		/// <summary>
		/// A blank child carrying a component (or a GameObject, or a Transform), as a saved layout
		/// holds it: for the start's prefab layouts.
		/// </summary>
		public static Object AddLayoutChild(GameObject parent, string name, Type type)
		{
			return CreateAuthoredChild(parent, name, type);
		}

		static Object CreateAuthoredChild(GameObject parent, string name, Type type)
		{
			GameObject child = new GameObject(name, parent.isAsset);
			child.authored = true;
			child.authoredDepth = parent.authoredDepth + 1;
			// A GameObject reference stands for a prefab or an object of unknown make: a placeholder.
			child.placeholder = parent.placeholder || type == typeof(GameObject);
			child.transform.SetParent(parent.transform, false);
			if (type == typeof(GameObject))
				return child;
			if (type == typeof(Transform))
				return child.transform;
			return AddPlaceholderComponent(child, type);
		}

		/// <summary>A new blank object standing for missing art (a prefab that has no file here).</summary>
		internal static GameObject CreatePlaceholderAsset(string name)
		{
			GameObject go = new GameObject(name, true);
			go.placeholder = true;
			go.authored = true;
			return go;
		}
		#endregion

		#region INSTANTIATE
		internal static Object Instantiate(Object original, Vector3? position, Quaternion? rotation, Transform parent)
		{
			if (original == null)
				throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				Object copy = original.CloneAsset();
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			suspendDepth++;
			GameObject clone;
			try
			{
				clone = CloneObject(source, map, true);
				foreach (KeyValuePair<Object, Object> pair in map.ToArray())
				{
					if (pair.Key is Component)
						CopyFields(pair.Key, pair.Value, map);
				}
				foreach (Object copied in map.Values)
				{
					Component c = copied as Component;
					if (c != null && !(c is Transform))
						c.OnAttached();
				}
				if (parent != null)
					clone.transform.SetParent(parent, false);
				if (position.HasValue)
					clone.transform.position = position.Value;
				if (rotation.HasValue)
					clone.transform.rotation = rotation.Value;
			}
			finally
			{
				suspendDepth--;
			}
			foreach (Object copied in map.Values)
			{
				GameObject go = copied as GameObject;
				if (go != null)
					go.pending = suspendDepth > 0;
			}
			if (suspendDepth == 0)
				RefreshActivation(clone);
			return original is GameObject ? clone : map[original];
		}

		static GameObject CloneObject(GameObject source, Dictionary<Object, Object> map, bool isRoot)
		{
			GameObject go = new GameObject(isRoot ? source.name + "(Clone)" : source.name, false);
			go.tag = source.tag;
			go.layer = source.layer;
			go.isStatic = source.isStatic;
			go.activeState = source.activeState;
			go.placeholder = source.placeholder;
			go.authored = source.authored;
			go.authoredDepth = source.authoredDepth;
			map[source] = go;
			map[source.transform] = go.transform;
			foreach (Component c in source.components.Skip(1))
			{
				if (c.destroyed)
					continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.gameObject = go;
				go.components.Add(copy);
				MonoBehaviour mb = copy as MonoBehaviour;
				if (mb != null)
					behaviours.Add(mb);
				Behaviour b = copy as Behaviour;
				if (b != null)
					b.enabled = ((Behaviour)c).enabled;
				map[c] = copy;
			}
			foreach (Transform child in source.transform.children)
			{
				GameObject childCopy = CloneObject(child.gameObject, map, false);
				childCopy.transform.SetParent(go.transform, false);
			}
			return go;
		}

		static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			for (Type t = source.GetType(); t != null && t != typeof(Object); t = t.BaseType)
			{
				bool stubType = t.Assembly == stubsAssembly;
				foreach (FieldInfo field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (field.IsInitOnly || (field.Attributes & FieldAttributes.NotSerialized) != 0 || typeof(Delegate).IsAssignableFrom(field.FieldType))
						continue;
					if (!stubType && !IsSerialized(field))
						continue;
					object copy;
					if (CopyValue(field.GetValue(source), map, 0, out copy))
						field.SetValue(target, copy);
				}
			}
		}

		/// <summary>A serialized value as a clone holds it: references inside the copied tree point into the copy.</summary>
		static bool CopyValue(object value, Dictionary<Object, Object> map, int depth, out object copy)
		{
			copy = value;
			if (value == null)
				return true;
			Object unityObject = value as Object;
			if (unityObject != null)
			{
				Object mapped;
				if (map.TryGetValue(unityObject, out mapped))
					copy = mapped;
				return true;
			}
			Type vt = value.GetType();
			if (vt.IsPrimitive || vt.IsEnum || vt.IsValueType || value is string)
				return true;
			if (depth > 7)
				return false;
			Array array = value as Array;
			if (array != null)
			{
				Array newArray = Array.CreateInstance(vt.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
				{
					object element;
					if (CopyValue(array.GetValue(i), map, depth + 1, out element))
						newArray.SetValue(element, i);
				}
				copy = newArray;
				return true;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(vt);
				foreach (object item in (IList)value)
				{
					object element;
					list.Add(CopyValue(item, map, depth + 1, out element) ? element : null);
				}
				copy = list;
				return true;
			}
			if (IsSerializableClass(vt))
			{
				object instance = Activator.CreateInstance(vt, true);
				for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
				{
					foreach (FieldInfo field in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					{
						object element;
						if (!field.IsInitOnly && IsSerialized(field) && CopyValue(field.GetValue(value), map, depth + 1, out element))
							field.SetValue(instance, element);
					}
				}
				copy = instance;
				return true;
			}
			return false;
		}
		#endregion

		#region DESTROY
		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (obj == null)
				return;
			destroyQueue.Add(new KeyValuePair<Object, double>(obj, GameTime + delay));
		}

		static void RunDestroyQueue()
		{
			KeyValuePair<Object, double>[] due = destroyQueue.Where(d => d.Value <= GameTime + 1e-9).ToArray();
			destroyQueue.RemoveAll(d => d.Value <= GameTime + 1e-9);
			foreach (KeyValuePair<Object, double> entry in due)
				DestroyNow(entry.Key);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj == null)
				return;
			GameObject go = obj as GameObject;
			Component component = obj as Component;
			if (go != null)
			{
				DestroyGameObject(go);
				Transform parent = go.transform.parent;
				if (parent != null)
					parent.children.Remove(go.transform);
			}
			else if (component is Transform)
				Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (component != null)
			{
				DestroyComponent(component);
				component.gameObject.components.Remove(component);
			}
			else
				obj.destroyed = true;
		}

		static void DestroyGameObject(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				Behaviour b = c as Behaviour;
				if (b != null)
					Deactivate(b);
			}
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is Transform))
					DestroyComponent(c);
			}
			foreach (Transform child in go.transform.children.ToArray())
				DestroyGameObject(child.gameObject);
			go.transform.destroyed = true;
			go.destroyed = true;
			objects.Remove(go);
		}

		static void DestroyComponent(Component c)
		{
			if (c.destroyed)
				return;
			Behaviour b = c as Behaviour;
			MonoBehaviour mb = c as MonoBehaviour;
			if (b != null)
				Deactivate(b);
			if (mb != null)
			{
				StopCoroutines(mb, co => true);
				CancelInvokes(mb, null);
				if (mb.awoken)
					Call(mb, "OnDestroy", null);
			}
			c.OnDetached();
			c.destroyed = true;
		}
		#endregion

		#region COROUTINES
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (routine == null)
			{
				Debug.LogError("StartCoroutine: the routine is null");
				return null;
			}
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { Owner = owner, Root = routine, MethodName = methodName };
			co.Stack.Push(routine);
			coroutines.Add(co);
			Step(co);
			return co;
		}

		static void Step(Coroutine co)
		{
			while (!co.Done)
			{
				IEnumerator top = co.Stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					co.Done = true;
					return;
				}
				if (co.Done)
					return;
				if (!moved)
				{
					co.Stack.Pop();
					if (co.Stack.Count == 0)
						co.Done = true;
					continue;
				}
				object yielded = top.Current;
				IEnumerator nested = yielded as IEnumerator;
				if (nested != null)
				{
					co.Stack.Push(nested);
					continue;
				}
				co.Waiting = yielded;
				co.ResumeFrame = Time.frameCountValue;
				WaitForSeconds wait = yielded as WaitForSeconds;
				if (wait != null)
					co.ResumeAt = GameTime + wait.Seconds;
				return;
			}
		}

		static bool IsReady(object yielded)
		{
			if (yielded is WaitForEndOfFrame || yielded is WaitForFixedUpdate)
				return false;
			Coroutine other = yielded as Coroutine;
			if (other != null)
				return other.Done;
			AsyncOperation operation = yielded as AsyncOperation;
			if (operation != null)
				return operation.isDone;
			return true;
		}

		static void ResumeCoroutines(Func<object, bool> ready)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.Done || co.Owner.destroyed)
					continue;
				if (co.Waiting == null && co.ResumeFrame >= Time.frameCountValue)
					continue;
				WaitForSeconds wait = co.Waiting as WaitForSeconds;
				if (wait != null ? (!(ready(wait)) || GameTime + 1e-9 < co.ResumeAt) : !ready(co.Waiting))
					continue;
				Step(co);
			}
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine co in coroutines)
			{
				if (co.Owner == (object)owner && which(co))
					co.Done = true;
			}
		}
		#endregion

		#region INVOKE AND MESSAGES
		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			invokes.Add(new InvokeEntry { Owner = owner, Method = method, At = GameTime + time, Rate = rate });
		}

		internal static void CancelInvokes(MonoBehaviour owner, string method)
		{
			foreach (InvokeEntry entry in invokes)
			{
				if (entry.Owner == (object)owner && (method == null || entry.Method == method))
					entry.Cancelled = true;
			}
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			return invokes.Any(e => !e.Cancelled && e.Owner == (object)owner && (method == null || e.Method == method));
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry entry in invokes.ToArray())
			{
				if (entry.Cancelled || entry.Owner.destroyed || GameTime + 1e-9 < entry.At)
					continue;
				if (entry.Rate > 0f)
					entry.At += entry.Rate;
				else
					entry.Cancelled = true;
				if (entry.Owner.gameObject.activeInHierarchy)
					Call(entry.Owner, entry.Method, null);
			}
			invokes.RemoveAll(e => e.Cancelled || e.Owner.destroyed);
		}

		internal static bool SendMessage(GameObject go, string methodName, object value)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb == null || mb.destroyed)
					continue;
				MethodInfo m = FindMethod(mb.GetType(), methodName, value == null ? -1 : 1) ?? FindMethod(mb.GetType(), methodName, 0);
				if (m == null)
					continue;
				received = true;
				Invoke(mb, m, m.GetParameters().Length == 0 ? null : new[] { value });
			}
			return received;
		}

		/// <summary>Calls a method by name, as Invoke, StartCoroutine(string) and messages do.</summary>
		internal static object CallByName(MonoBehaviour target, string methodName, object value)
		{
			MethodInfo m = (value != null ? FindMethod(target.GetType(), methodName, 1) : null) ?? FindMethod(target.GetType(), methodName, 0);
			if (m == null)
			{
				Debug.LogError("Trying to call method " + target.GetType().Name + "." + methodName + " that does not exist");
				return null;
			}
			return Invoke(target, m, m.GetParameters().Length == 0 ? null : new[] { value });
		}

		static object Call(MonoBehaviour target, string message, object value)
		{
			MethodInfo m = FindMethod(target.GetType(), message, value == null ? 0 : 1);
			return m == null ? null : Invoke(target, m, value == null ? null : new[] { value });
		}

		static object Invoke(MonoBehaviour target, MethodInfo method, object[] args)
		{
			try
			{
				return method.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (ArgumentException e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		static readonly Dictionary<Tuple<Type, string, int>, MethodInfo> methodCache = new Dictionary<Tuple<Type, string, int>, MethodInfo>();

		/// <summary>The method a message reaches: the most derived one of that name, with that many parameters (-1: one or none).</summary>
		static MethodInfo FindMethod(Type type, string name, int parameterCount)
		{
			Tuple<Type, string, int> key = Tuple.Create(type, name, parameterCount);
			MethodInfo found;
			if (methodCache.TryGetValue(key, out found))
				return found;
			for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				found = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
					.FirstOrDefault(m => m.Name == name && !m.ContainsGenericParameters
						&& (parameterCount < 0 ? m.GetParameters().Length <= 1 : m.GetParameters().Length == parameterCount));
				if (found != null)
					break;
			}
			methodCache[key] = found;
			return found;
		}

		internal static void SendToBehaviours(GameObject go, string message, object argument)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.live && !mb.destroyed)
				{
					MethodInfo m = FindMethod(mb.GetType(), message, 1);
					if (m != null)
						Invoke(mb, m, new[] { argument });
				}
			}
		}
		#endregion

		#region RESET
		/// <summary>Back to a fresh start: no objects, time zero, no scene (for a test's fresh run).</summary>
		public static void Reset()
		{
			foreach (GameObject root in RootObjects())
				DestroyNow(root);
			objects.Clear();
			behaviours.Clear();
			startQueue.Clear();
			coroutines.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			pendingScene = null;
			pendingLoad = null;
			fixedAccumulator = 0;
			GameTime = UnscaledTime = FixedTime = LevelLoadTime = 0;
			Time.frameCountValue = 0;
			Time.timeScale = 1f;
			QuitRequested = false;
			Application.loadedLevelNameValue = "";
			Application.loadedLevelValue = -1;
			Resources.ClearCache();
			Input.Reset();
			Physics.Reset();
			Random.Reset();
		}
		#endregion
	}
}
