/// <summary>
/// What a spawn zone entry places. The group and zone kinds are expanded into single objects by
/// SpawnZonesDescriptions before anything spawns. Saved as a byte.
/// </summary>
public enum ObjectType : byte
{
	ITEM,
	ARTIFACT,
	DROPLIST,
	MONSTER,
	PREFAB,
	ANOMALY,
	MOBGROUP,
	PREFABGROUP,
	SPAWNZONE
}
