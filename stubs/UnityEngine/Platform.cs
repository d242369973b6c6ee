// Stand-in for UnityEngine's phone bridges (AndroidJavaObject/Class: never reached on this desktop platform) and Social (Game Center: never authenticated).
using System;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args)
		{
			throw new PlatformNotSupportedException("The Android bridge is not reachable on this platform: " + className);
		}

		public void Call(string methodName, params object[] args) { }
		public T Call<T>(string methodName, params object[] args) { return default(T); }
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
		public T Get<T>(string fieldName) { return default(T); }
		public T GetStatic<T>(string fieldName) { return default(T); }
		public virtual void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class Social
	{
		public static ILocalUser localUser { get; } = new LocalUser();

		/// <summary>No Game Center here: the report fails.</summary>
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (callback != null)
				callback(false);
		}

		public static void ReportScore(long score, string board, Action<bool> callback)
		{
			if (callback != null)
				callback(false);
		}

		class LocalUser : ILocalUser
		{
			public bool authenticated { get { return false; } }
			/// <summary>
			/// Sign-in always fails and authenticated stays false here, whereas on a Game Center
			/// platform Unity's local user signs in for real.
			/// </summary>
			public void Authenticate(Action<bool> callback) { if (callback != null) callback(false); }
		}
	}

	public interface ILocalUser
	{
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine.Cloud.Analytics
{
	using System.Collections.Generic;

	public enum AnalyticsResult { Ok = 0, NotInitialized = 1 }

	/// <summary>Stand-in for Unity Cloud Analytics: logs each event and sends nothing.</summary>
	public static class UnityAnalytics
	{
		public static AnalyticsResult SendCustomEvent(string customEventName, IDictionary<string, object> eventData = null)
		{
			Debug.Log("Analytics event: " + customEventName + (eventData == null ? "" : " " + string.Join(", ", eventData)));
			return AnalyticsResult.Ok;
		}

		public static AnalyticsResult SendCustomEvent(string customEventName, string key, object value)
		{
			return SendCustomEvent(customEventName, new Dictionary<string, object> { { key, value } });
		}
	}
}
