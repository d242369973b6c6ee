using UnityEngine;

/// <summary>
/// Sways its object along one local axis (Vertical: up and down, else side to side) in step with
/// the player's walking speed; Ironsights holds one of each.
/// </summary>
public class HeadBob : CachedMonoBehaviour
{
	public bool Vertical = true;
	public float Amplitude = 0.05f;
	public float StepsPerUnit = 0.6f;

	private Rigidbody body;
	private Vector3 basePosition;
	private float phase;

	void Awake()
	{
		body = GetComponentInParent<Rigidbody>();
		basePosition = CachedTransform.localPosition;
	}

	void Update()
	{
		Vector3 velocity = body != null ? body.velocity : Vector3.zero;
		velocity.y = 0f;
		float speed = velocity.magnitude;
		phase = speed > 0.1f ? phase + speed * StepsPerUnit * Mathf.PI * Time.deltaTime : 0f;
		setOffset(Vertical ? Mathf.Abs(Mathf.Sin(phase)) * Amplitude : Mathf.Sin(phase) * Amplitude);
	}

	void OnDisable()
	{
		setOffset(0f);
	}

	private void setOffset(float offset)
	{
		Vector3 position = CachedTransform.localPosition;
		if (Vertical)
		{
			position.y = basePosition.y + offset;
		}
		else
		{
			position.x = basePosition.x + offset;
		}
		CachedTransform.localPosition = position;
	}
}
