/// <summary>
/// A mob in the player's range with its squared distance; Comparator sorts the nearest first.
/// </summary>
public class MobDistanceData
{
	public static readonly System.Comparison<MobDistanceData> Comparator = (a, b) => a.SquareDistance.CompareTo(b.SquareDistance);

	public RespawnableObject Controller;
	public float SquareDistance;

	public MobDistanceData(RespawnableObject controller, float squareDistance)
	{
		Controller = controller;
		SquareDistance = squareDistance;
	}
}
