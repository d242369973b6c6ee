/// <summary>
/// Extra items of one kind that a spawn zone hands out once, on top of its own loot.
/// </summary>
public class ExtraItemSpawn
{
	public int ZoneID;
	public int ItemID;
	public int Amount;
}
