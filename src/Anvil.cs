/// <summary>
/// Anvil construction: while the player stands at one they can see, the anvil recipes can be made.
/// </summary>
public class Anvil : WorkStation<Anvil>
{
	public static System.Collections.Generic.HashSet<Anvil> AllAnvils { get { return All; } }

	protected override ConstructionData.ConstructionTypes ConstructionType { get { return ConstructionData.ConstructionTypes.ANVIL; } }

	protected override void SetPlayerNear(PlayerData data, bool bNear)
	{
		data.IsNearAnvil = bNear;
	}

	/// <summary>
	/// Adds the anvils between the two squared flat distances from the player (both inclusive).
	/// </summary>
	public static void GetAnvils(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		GetStations(minSquareDistance, maxSquareDistance, ref objectsList);
	}
}
