/// <summary>
/// Workbench construction: while the player stands at one they can see, the workbench recipes can be
/// made.
/// </summary>
public class Workbench : WorkStation<Workbench>
{
	public static System.Collections.Generic.HashSet<Workbench> AllWorkbenches { get { return All; } }

	protected override ConstructionData.ConstructionTypes ConstructionType { get { return ConstructionData.ConstructionTypes.WORKBENCH; } }

	protected override void SetPlayerNear(PlayerData data, bool bNear)
	{
		data.IsNearWorkbench = bNear;
	}

	/// <summary>
	/// Adds the workbenches between the two squared flat distances from the player (both inclusive).
	/// </summary>
	public static void GetWorkbenches(float minSquareDistance, float maxSquareDistance, ref BetterList<ConstructionData> objectsList)
	{
		GetStations(minSquareDistance, maxSquareDistance, ref objectsList);
	}
}
