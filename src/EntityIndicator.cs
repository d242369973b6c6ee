/*
 * Shows up to two indicator objects over an entity while the player is nearby and turns them
 * toward the player. Awake caches transforms and renderers and hides the additional indicator.
 * Start needs FPSPlayer.Instance and places the indicators above IgnoreParentRotationCollision
 * when it is set. Update rechecks visibility every 0.1 seconds and rotates the visible indicators
 * every frame. A FarmingController on the same object can suppress both indicators and decides
 * whether the additional one is shown.
 */
using UnityEngine;

public class EntityIndicator : CachedMonoBehaviour {
	public GameObject Indicator;
	public GameObject AdditionalIndicator;
	public Collider IgnoreParentRotationCollision;
	public float IgnoreParentRotationHeightOffset = 0.2f;
	public bool AllowLookAt = true;
	public bool UseTransformUpVector = true;
	public float VisibilityDistance = 10f;
	
	private FarmingController farmingController;
	private Transform indicatorTransform;
	private Transform additionalIndicatorTransform;
	private Transform playerTransform;
	private Renderer indicatorRenderer;
	private Renderer additionalIndicatorRenderer;
	private float halfPlayerCollisionHeight;
	private float nextVisibilityCheckTime;
	private float sqrVisibilityDistance;
	private bool bVisible = true;
	private bool bShowAdditionalIndicator;
	/// <summary>
	/// When set, the next visibility check hides both indicators.
	/// </summary>
	[HideInInspector] public bool IsHidden;

	void Awake()
	{
		farmingController = GetComponent<FarmingController>();

		if (Indicator != null)
		{
			indicatorTransform = Indicator.transform;

			if (IgnoreParentRotationCollision != null)
			{
				// Renderers are cached only when the collider is set, since only Start's placement
				// reads their bounds.
				indicatorRenderer = Indicator.renderer;
			}
		}

		if (AdditionalIndicator != null)
		{
			additionalIndicatorTransform = AdditionalIndicator.transform;
			AdditionalIndicator.SetActive(false);

			if (IgnoreParentRotationCollision != null)
			{
				additionalIndicatorRenderer = AdditionalIndicator.renderer;
			}
		}

		sqrVisibilityDistance = VisibilityDistance * VisibilityDistance;
	}
	
	void Start()
	{
		playerTransform = FPSPlayer.Instance.CachedTransform;
		halfPlayerCollisionHeight = FPSPlayer.Instance.Collision.bounds.size.y * 0.5f;

		if (Indicator != null && IgnoreParentRotationCollision != null)
		{
			// Half the collider height plus half the indicator height plus the offset: a 2-unit
			// collider, a 0.4 indicator and 0.2 offset put its center 1.4 above the collider
			// center.
			float halfCollisionHeight = IgnoreParentRotationCollision.bounds.size.y * 0.5f + indicatorRenderer.bounds.size.y * 0.5f + IgnoreParentRotationHeightOffset;
			Vector3 collisionCenter = IgnoreParentRotationCollision.bounds.center + Vector3.up * halfCollisionHeight;
			indicatorTransform.position = collisionCenter;
		}

		if (AdditionalIndicator != null && IgnoreParentRotationCollision != null)
		{
			float halfCollisionHeight = IgnoreParentRotationCollision.bounds.size.y * 0.5f + additionalIndicatorRenderer.bounds.size.y * 0.5f + IgnoreParentRotationHeightOffset;
			Vector3 collisionCenter = IgnoreParentRotationCollision.bounds.center + Vector3.up * halfCollisionHeight;
			additionalIndicatorTransform.position = collisionCenter;
		}
	}
	
	void Update()
	{
		if (Time.time >= nextVisibilityCheckTime)
		{
			if (IsHidden || (farmingController != null && !farmingController.CanShowIndicator))
			{
				bVisible = false;
			}
			else
			{
				Vector3 toPoint = CachedTransform.position;

				// If we're not that far away from playe on y axis, take it into account
				if (Mathf.Abs(playerTransform.position.y - toPoint.y) <= halfPlayerCollisionHeight)
				{
					// Same vertical flattening as the entity progress bar: small height gaps are
					// ignored so only horizontal distance counts.
					toPoint.y = playerTransform.position.y;
				}

				float sqrDistance = (toPoint - playerTransform.position).sqrMagnitude;
				bVisible = sqrDistance <= sqrVisibilityDistance;
			}

			if (Indicator != null && Indicator.activeSelf != bVisible)
			{
				Indicator.SetActive(bVisible);
			}

			if (AdditionalIndicator != null)
			{
				// The extra indicator appears only when visible and a FarmingController reports
				// CanDropItemsOnHit.
				bShowAdditionalIndicator = bVisible && farmingController != null && farmingController.CanDropItemsOnHit;

				if (AdditionalIndicator.activeSelf != bShowAdditionalIndicator)
				{
					AdditionalIndicator.SetActive(bShowAdditionalIndicator);
				}
			}

			nextVisibilityCheckTime = Time.time + 0.1f;
		}

		if (bVisible && AllowLookAt)
		{
			Vector3 target = playerTransform.position;
			Vector3 upVector = UseTransformUpVector ? CachedTransform.up : Vector3.up;

			if (Indicator != null)
			{
				// The target is raised to the indicator's own height, so with a world-up vector
				// the indicator only turns around its vertical axis.
				target.y = indicatorTransform.position.y;

				if (IgnoreParentRotationCollision != null)
				{
					// With a separate collider the direction is taken from the entity's position
					// at the indicator's height, not from the indicator's own position.
					Vector3 youValue = CachedTransform.position;
					youValue.y = target.y;
					indicatorTransform.rotation = Quaternion.LookRotation(target - youValue, upVector);
				}
				else
				{
					indicatorTransform.LookAt(target, upVector);
				}
			}

			if (AdditionalIndicator != null)
			{
				target.y = additionalIndicatorTransform.position.y;

				if (IgnoreParentRotationCollision != null)
				{
					Vector3 youValue = CachedTransform.position;
					youValue.y = target.y;
					additionalIndicatorTransform.rotation = Quaternion.LookRotation(target - youValue, upVector);
				}
				else
				{
					additionalIndicatorTransform.LookAt(target, upVector);
				}
			}
		}
	}
}
