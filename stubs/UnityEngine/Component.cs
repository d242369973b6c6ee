// Stand-in for UnityEngine's Component, Behaviour and MonoBehaviour, with coroutines and Invoke.
using System;
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject attachedTo;

		public GameObject gameObject
		{
			get { return attachedTo; }
			internal set { attachedTo = value; }
		}

		public Transform transform { get { return attachedTo.transform; } }

		public override string name
		{
			get { return attachedTo != null ? attachedTo.name : base.name; }
			set { if (attachedTo != null) attachedTo.name = value; else base.name = value; }
		}

		public string tag { get { return attachedTo.tag; } set { attachedTo.tag = value; } }

		public bool CompareTag(string value) { return attachedTo.tag == value; }

		public T GetComponent<T>() { return attachedTo.GetComponent<T>(); }
		public Component GetComponent(Type type) { return attachedTo.GetComponent(type); }
		public T[] GetComponents<T>() { return attachedTo.GetComponents<T>(); }
		public Component[] GetComponents(Type type) { return attachedTo.GetComponents(type); }
		public T GetComponentInChildren<T>() { return attachedTo.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return attachedTo.GetComponentInChildren<T>(includeInactive); }
		public Component GetComponentInChildren(Type type) { return attachedTo.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T>() { return attachedTo.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return attachedTo.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return attachedTo.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { attachedTo.SendMessage(methodName); }
		public void SendMessage(string methodName, object value) { attachedTo.SendMessage(methodName, value); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { attachedTo.SendMessage(methodName, value, options); }
		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { attachedTo.BroadcastMessage(methodName, value, options); }

		public Rigidbody rigidbody { get { return attachedTo.rigidbody; } }
		public Collider collider { get { return attachedTo.collider; } }
		public Renderer renderer { get { return attachedTo.renderer; } }
		public AudioSource audio { get { return attachedTo.audio; } }
		public Camera camera { get { return attachedTo.camera; } }
		public Light light { get { return attachedTo.light; } }
		public ParticleSystem particleSystem { get { return attachedTo.particleSystem; } }

		/// <summary>Called once the component sits on its object, before any message.</summary>
		internal virtual void OnAttached() { }
		/// <summary>Called when the component is destroyed.</summary>
		internal virtual void OnDetached() { }
	}

	public class Behaviour : Component
	{
		[NonSerialized] bool enabledState = true;
		[NonSerialized] internal bool awoken;
		/// <summary>Enabled on an active object and told so (OnEnable called, OnDisable not yet).</summary>
		[NonSerialized] internal bool live;
		[NonSerialized] internal bool started;

		public bool enabled
		{
			get { return enabledState; }
			set
			{
				if (enabledState == value)
					return;
				enabledState = value;
				Engine.RefreshEnabled(this);
			}
		}

		public bool isActiveAndEnabled { get { return live; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public bool useGUILayout = true;

		public static void print(object message) { Debug.Log(message); }

		#region COROUTINES
		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			IEnumerator routine = Engine.CallByName(this, methodName, value) as IEnumerator;
			return routine == null ? null : Engine.StartCoroutine(this, routine, methodName);
		}

		public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(this, c => c.Root == routine); }
		public void StopCoroutine(Coroutine routine) { Engine.StopCoroutines(this, c => c == routine); }
		public void StopCoroutine(string methodName) { Engine.StopCoroutines(this, c => c.MethodName == methodName); }
		public void StopAllCoroutines() { Engine.StopCoroutines(this, c => true); }
		#endregion

		#region INVOKE
		public void Invoke(string methodName, float time) { Engine.AddInvoke(this, methodName, time, -1f); }
		/// <summary>
		/// Invoke passes a rate of -1, and RunInvokes treats any rate of zero or less as a single
		/// call. Unity instead rejects an InvokeRepeating rate at or below 0.00001 with an error.
		/// </summary>
		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke() { Engine.CancelInvokes(this, null); }
		public void CancelInvoke(string methodName) { Engine.CancelInvokes(this, methodName); }
		public bool IsInvoking() { return Engine.IsInvoking(this, null); }
		public bool IsInvoking(string methodName) { return Engine.IsInvoking(this, methodName); }
		#endregion
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour Owner;
		internal IEnumerator Root;
		internal string MethodName;
		internal readonly System.Collections.Generic.Stack<IEnumerator> Stack = new System.Collections.Generic.Stack<IEnumerator>();
		internal object Waiting;
		internal double ResumeAt;
		internal int ResumeFrame;
		internal bool Done;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float Seconds;
		public WaitForSeconds(float seconds) { Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public int priority { get; set; }
		/// <summary>
		/// Nothing in this stub reads this flag, so a load finishes either way. Unity holds an
		/// asynchronous load at progress 0.9 while it is false.
		/// </summary>
		public bool allowSceneActivation { get; set; } = true;
	}
}
