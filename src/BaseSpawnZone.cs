/*
 * Holds spawn-zone settings edited on a scene object and turns them into a BaseSpawnZoneServer.
 * InitSpawner gets that object from the overridable NewSelf, then copies every sizing and
 * collision field, plus the transform's position and name, onto it. Awake destroys the component
 * itself.
 */
using System;
using UnityEngine;

public class BaseSpawnZone : CachedMonoBehaviour
{
	public BaseSpawnZone()
	{
	}

	/// <summary>
	/// Subclasses override this to return a derived server type, which InitSpawner then fills with
	/// the shared fields.
	/// </summary>
	protected virtual BaseSpawnZoneServer NewSelf()
	{
		return new BaseSpawnZoneServer();
	}

	public virtual BaseSpawnZoneServer InitSpawner()
	{
		BaseSpawnZoneServer baseSpawnZoneServer = this.NewSelf();
		baseSpawnZoneServer.Width = this.Width;
		baseSpawnZoneServer.Depth = this.Depth;
		baseSpawnZoneServer.Height = this.Height;
		baseSpawnZoneServer.SpawnIterationsCount = this.SpawnIterationsCount;
		baseSpawnZoneServer.MaxHeight = this.MaxHeight;
		baseSpawnZoneServer.MaxHeightIsOffset = this.MaxHeightIsOffset;
		baseSpawnZoneServer.HeightMargin = this.HeightMargin;
		baseSpawnZoneServer.ConsiderCollision = this.ConsiderCollision;
		// Position is read at call time, so later moves of the transform do not reach the returned
		// server object.
		baseSpawnZoneServer.position = this.CachedTransform.position;
		baseSpawnZoneServer.name = this.CachedTransform.name;
		return baseSpawnZoneServer;
	}

	protected virtual void Awake()
	{
		// Removes only this component, not its GameObject.
		UnityEngine.Object.Destroy(this);
	}

	public float Width = 10f;

	public float Depth = 10f;

	public float Height = 2f;

	public int SpawnIterationsCount = 3;

	public float MaxHeight = 20f;

	public bool MaxHeightIsOffset;

	public float HeightMargin = 0.1f;

	public Color GizmoColor = Color.cyan;

	public bool ConsiderCollision = true;

	private const float _Height = 2f;
}
