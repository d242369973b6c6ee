using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A world object that the player's range activation manages (mobs, trees, bushes, rocks ...). Dispose
/// hides it until it respawns RespawnDelay seconds later; moving to the cache and restoring from it
/// keep its state while it is out of the world.
/// </summary>
public abstract class RespawnableObject : CachedMonoBehaviour
{
	public enum Types
	{
		OBJECT,
		MOB
	}

	/// <summary>
	/// The live objects in the world: not disposed and not cached.
	/// </summary>
	public static HashSet<RespawnableObject> ActiveObjectsSet = new HashSet<RespawnableObject>();

	private static List<RespawnableObject> disposedObjects = new List<RespawnableObject>();

	/// <summary>
	/// Seconds until a disposed object comes back; a negative delay never brings it back.
	/// </summary>
	public float RespawnDelay = 600f;

	private float respawnTime;

	public bool IsDisposed { get; private set; }

	public Transform transformRef { get { return CachedTransform; } }

	public GameObject gameObjectRef { get { return CachedGameObject; } }

	/// <summary>
	/// Brings back the disposed objects whose time has come; the spawner calls it every frame.
	/// </summary>
	public static void ProcessRespawns()
	{
		for (int i = disposedObjects.Count - 1; i >= 0; i--)
		{
			RespawnableObject obj = disposedObjects[i];
			if (obj == null)
			{
				disposedObjects.RemoveAt(i);
			}
			else if (obj.RespawnDelay >= 0f && Time.time >= obj.respawnTime)
			{
				disposedObjects.RemoveAt(i);
				obj.respawn();
			}
		}
	}

	protected virtual void Awake()
	{
		ActiveObjectsSet.Add(this);
	}

	protected virtual void OnDestroy()
	{
		ActiveObjectsSet.Remove(this);
		disposedObjects.Remove(this);
	}

	/// <summary>
	/// A mob is an object that an AI drives.
	/// </summary>
	public Types GetObjectType()
	{
		return GetComponent<BetterAI>() != null || GetComponent<AI>() != null ? Types.MOB : Types.OBJECT;
	}

	/// <summary>
	/// Mobs stay active whatever their distance: their AI maintains them.
	/// </summary>
	public bool CanBeDeactivated()
	{
		return GetObjectType() != Types.MOB;
	}

	public bool IsInvisibleMob()
	{
		BetterAI ai = GetComponent<BetterAI>();
		return ai != null && ai.Invisible.UseInvisibility;
	}

	public void GetAudioSources(ref BetterList<AudioSource> list)
	{
		list.Clear();
		AudioSource[] sources = GetComponentsInChildren<AudioSource>(true);
		for (int i = 0; i < sources.Length; i++)
		{
			list.Add(sources[i]);
		}
	}

	/// <summary>
	/// Takes the object out of the world until it respawns.
	/// </summary>
	public void Dispose()
	{
		if (IsDisposed)
		{
			return;
		}
		IsDisposed = true;
		respawnTime = Time.time + RespawnDelay;
		ActiveObjectsSet.Remove(this);
		disposedObjects.Add(this);
		OnBeforeStateChange(false);
		CachedGameObject.SetActive(false);
	}

	/// <summary>
	/// Gives a newly spawned object its fresh settings, dropping any disposal it was cloned with.
	/// </summary>
	public void OverrideDefaults()
	{
		if (IsDisposed)
		{
			IsDisposed = false;
			disposedObjects.Remove(this);
			ActiveObjectsSet.Add(this);
		}
		OnResetSettings();
	}

	private void respawn()
	{
		IsDisposed = false;
		OnResetSettings();
		ActiveObjectsSet.Add(this);
		OnBeforeStateChange(true);
		CachedGameObject.SetActive(true);
	}

	public virtual IRespawnableObjectState OnMovedToCache()
	{
		ActiveObjectsSet.Remove(this);
		return null;
	}

	/// <summary>
	/// A null state is a fresh object rather than a cached one.
	/// </summary>
	public virtual void OnRestoredFromCache(IRespawnableObjectState state)
	{
		IsDisposed = false;
		disposedObjects.Remove(this);
		ActiveObjectsSet.Add(this);
	}

	/// <summary>
	/// Called before the range activation shows or hides the object.
	/// </summary>
	public virtual void OnBeforeStateChange(bool bActive)
	{
	}

	/// <summary>
	/// Swaps between the close and the distant look instead of hiding; false when it cannot.
	/// </summary>
	public virtual bool SwapLOD(bool active)
	{
		return false;
	}

	protected virtual void OnResetSettings()
	{
	}
}
