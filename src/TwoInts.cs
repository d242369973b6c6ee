/// <summary>
/// A pair of grid coordinates (a streaming chunk's x and z).
/// </summary>
public class TwoInts
{
	public int x;
	public int z;

	public TwoInts(int x, int z)
	{
		this.x = x;
		this.z = z;
	}
}
