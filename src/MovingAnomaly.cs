using UnityEngine;

/// <summary>
/// An anomaly that wanders inside its bounds: it heads for a random point in them at a random
/// speed, then picks the next one.
/// </summary>
public class MovingAnomaly : CripplingAnomaly
{
	public float MinSpeed = 0.2f;
	public float MaxSpeed = 1f;

	public Vector3 Center;
	public Vector3 LowBounds;
	public Vector3 HighBounds;

	private Vector3 target;
	private float speed;
	private bool bHasTarget;

	public override bool IsMovingAnomaly
	{
		get { return true; }
	}

	/// <summary>
	/// Puts the anomaly at the centre of its bounds and makes that its home.
	/// </summary>
	public void ReCenter()
	{
		CachedTransform.position = Center;
		myOrigPosition = Center;
		bHasTarget = false;
	}

	/// <summary>
	/// Puts the anomaly at a random point of its bounds, at the centre's height.
	/// </summary>
	public void RandomizePosition()
	{
		CachedTransform.position = randomPoint();
		bHasTarget = false;
	}

	private Vector3 randomPoint()
	{
		return new Vector3(Random.Range(LowBounds.x, HighBounds.x), Center.y, Random.Range(LowBounds.z, HighBounds.z));
	}

	protected override void MoveMe(float? _realTime = null)
	{
		if (!bHasTarget || CachedTransform.position == target)
		{
			target = randomPoint();
			speed = Random.Range(MinSpeed, MaxSpeed);
			bHasTarget = true;
		}

		CachedTransform.position = Vector3.MoveTowards(CachedTransform.position, target, speed * Time.deltaTime);
	}
}
