/*
 * Base behaviour for placed constructions that tracks how far away the player is, fades an outline
 * with that distance and checks whether the player can see it. Awake caches the outline shader
 * property ID, a property block and the renderer's default outline width. Start takes the player's
 * references and, when no item is assigned yet but a manual item ID is set, looks up that item and
 * initializes from it. Update does its work at most once per 0.1 s: it measures distance, sets the
 * outline, hands the squared distance to subclasses through OnUpdate and refreshes
 * IsVisibleByPlayer. Update reads player fields that are set in Start.
 */
using UnityEngine;

public abstract class Construction : CachedMonoBehaviour, IInteractiveEntity
{
	protected Construction() {}

	[System.NonSerialized, HideInInspector]
	public bool IsVisibleByPlayer;	//Updated every 0.1s

	protected MaterialPropertyBlock propertyBlock;

	[HideInInspector, SerializeField]
	public MeshRenderer meshRenderer;

	protected FPSPlayer fpsPlayer;
	protected Transform playerTransform;
	protected float halfPlayerCollisionHeight;
	protected float nextVisibilityCheckTime;

	[System.NonSerialized, HideInInspector]
	public bool IsPlacedManually;

#region Construction

	[HideInInspector, SerializeField]
	public int ManualConstructionItemID = -1;	//Useful for constucts which can be placed manually, so we need an item ID to initialize it in Start()
	public bool AllowOutline = true;			//Outline might not be allowed for, e.g., campfires, because it needs an expensive MaterialPropertyBlock

	[System.NonSerialized, HideInInspector]
	public int ItemID = -1;

	[System.NonSerialized, HideInInspector]
	public string PrefabName = string.Empty;

#endregion

	private float defaultOutlineWidth = 0.003f;

#region Initialization

	public abstract void Initialize(Item item);

	private static int shaderOutlinePropertyID = -1;
	protected virtual void Awake()
	{
		// The property ID is static and shared by every construction, and -1 marks that it has not
		// been looked up yet.
		if (shaderOutlinePropertyID == -1)
		{
			shaderOutlinePropertyID = Shader.PropertyToID("_Outline");
		}

		if (AllowOutline)
		{
			propertyBlock = new MaterialPropertyBlock();
		}

		// A renderer assigned in the inspector wins; otherwise the renderer on this object is
		// used, then the first one found in its children.
		if (meshRenderer == null)
		{
			meshRenderer = GetComponent<MeshRenderer>();
			if (meshRenderer == null)
			{
				meshRenderer = GetComponentInChildren<MeshRenderer>();
			}
		}

#region ShaderProperties

		if (AllowOutline)
		{
			// This needs a renderer, and the width read here is the full outline width used at
			// close range.
			defaultOutlineWidth = meshRenderer.sharedMaterial.GetFloat(shaderOutlinePropertyID);
		}
#endregion
	}

	protected virtual void Start()
	{
		fpsPlayer				= FPSPlayer.Instance;
		playerTransform			= fpsPlayer.CachedTransform;
		halfPlayerCollisionHeight = fpsPlayer.Collision.bounds.size.y * 0.5f;

		// An ItemID of -1 means nothing has called Initialize before Start.
		if (ItemID == -1 && ManualConstructionItemID != -1) //Try to load up construction manually
		{
			Item item = ShopsManager.S.GetAnyShopItem(ManualConstructionItemID);
			if (item != null)
			{
				Initialize(item);
				IsPlacedManually = true;
				OnPlacedManually();
			}
			else
			{
				Debug.LogError("Manually placed construction " + CachedGameObject.name + " can't be initialized - invalid item ID!");
			}
		}
	}

	protected virtual void OnPlacedManually() {}
#endregion

	protected virtual void OnUpdate(float sqrDistanceToPlayer) {}

	/// <summary>
	/// It starts at float.MaxValue so the construction counts as far away until the first check
	/// runs.
	/// </summary>
	[System.NonSerialized, HideInInspector]
	public float SquareDistanceToPlayer = float.MaxValue;
	protected virtual void Update()
	{
		if (Time.time >= nextVisibilityCheckTime)
		{
			//Do NOT use trans.position.y for first Y coords in distance calcs
			Vector3 playerXZPos = CachedTransform.position;
			// If the heights differ by no more than half the player's collider height, the height
			// difference is dropped and only horizontal distance counts. For example, with a half
			// height of 0.9 and the player 0.5 higher, Y is taken from the player.
			if (Mathf.Abs(playerTransform.position.y - playerXZPos.y) <= halfPlayerCollisionHeight)
			{
				playerXZPos.y = playerTransform.position.y;
			}
			SquareDistanceToPlayer = (playerXZPos - playerTransform.position).sqrMagnitude;

#region Outline
			if (AllowOutline)
			{
				float outlineWidth = 0f;
				if (SquareDistanceToPlayer <= GameSettings.S.SqrMaxOutlineVisibilityDistance)
				{
					outlineWidth = defaultOutlineWidth;
				}
				else if (SquareDistanceToPlayer <= GameSettings.S.SqrTotalOutlineVisibilityDistance)
				{
					// The width fades linearly in squared distance. With a max of 25, a total of
					// 100 and a squared distance of 62.5, the factor is 1 - 37.5/75 = 0.5, which
					// gives half the width. Beyond the total distance the width stays 0.
					outlineWidth = (defaultOutlineWidth * (1f - (SquareDistanceToPlayer - GameSettings.S.SqrMaxOutlineVisibilityDistance)
						/ (GameSettings.S.SqrTotalOutlineVisibilityDistance - GameSettings.S.SqrMaxOutlineVisibilityDistance)));
				}

				// Clearing the block first means it holds only the outline value.
				propertyBlock.Clear();
				propertyBlock.SetFloat(shaderOutlinePropertyID, outlineWidth);
				meshRenderer.SetPropertyBlock(propertyBlock);
			}
#endregion
			OnUpdate(SquareDistanceToPlayer);

			//Checking visibility by raycast attempts within 10m
			if (SquareDistanceToPlayer <= 100f)
			{
				RaycastHit hit;
				LayerMask layerMask = 12 << 8;

				Vector3 pos0 = CachedTransform.position + Vector3.up * 0.5f, pos1 = playerTransform.position;
				pos1.y = pos0.y;
				// The player counts as visible only if the first masked collider hit within 10
				// units is the player's collider. The ray starts half a unit above the
				// construction's pivot, and the squared limit of 100 above matches this 10-unit
				// ray length.
				IsVisibleByPlayer = Physics.Raycast(pos0, playerTransform.position - pos0, out hit, 10f, layerMask.value) && hit.collider == fpsPlayer.Collision;
			}
			else
			{
				IsVisibleByPlayer = false;
			}

			// This throttles all of the above to one run every 0.1 s.
			nextVisibilityCheckTime = Time.time + 0.1f;
		}
	}
}
