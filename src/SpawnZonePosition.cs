/// <summary>
/// One object a spawn zone generated: what it is (type and id, or prefab) and where its ID comes
/// from.
/// </summary>
public class SpawnZonePosition
{
	public ObjectType type;
	public int id = -1;
	public string prefab = string.Empty;
	public LootGroupVariant.SourceTypes sourceType = LootGroupVariant.SourceTypes.SHOPS;
	public bool IgnoreGrid;
}
