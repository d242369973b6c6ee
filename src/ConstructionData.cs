/*
 * Holds one construction's transform, squared distance to the player, type and active flag as a
 * value struct. GetArrowColor maps the type to an arrow tint.
 */
using UnityEngine;
using System;

/**
 * Various data regarding a construction.
 **/
public struct ConstructionData
{
	/// <summary>
	/// The values count up from 0 in declaration order, so inserting a member shifts every value
	/// after it.
	/// </summary>
	public enum ConstructionTypes : int
	{
		ANVIL = 0,
		CAMPFIRE,
		FIREPLACE,
		FUMATORY,
		POT_STILL,
		SANCTUARY,
		TRAP,
		WAREHOUSE,
		WORKBENCH,
		SPAWNER_CONSTRUCT,
		STOVE,
		TURRET,
		METAL_WORKBENCH,
	}
	
	public Transform Trans;
	public float SquareDistanceToPlayer;
	public ConstructionTypes Type;
	public bool IsActive;
	
	public ConstructionData(Transform trans, float squareDistanceToPlayer, ConstructionTypes type, bool bActive)
	{
		this.Trans					= trans;
		this.SquareDistanceToPlayer	= squareDistanceToPlayer;
		this.Type					= type;
		this.IsActive				= bActive;
	}
	
	public Color GetArrowColor()
	{
		// Only campfire, fireplace, fumatory, spawner and stove change the colour. Every other
		// type keeps white.
		Color color = Color.white;
		switch (Type)
		{
		case ConstructionTypes.CAMPFIRE:
		case ConstructionTypes.FIREPLACE:
		case ConstructionTypes.FUMATORY:
		case ConstructionTypes.SPAWNER_CONSTRUCT:
		case ConstructionTypes.STOVE:
			color = UIColors.Instance.CommodityConstructionsColor;
			break;
		case ConstructionTypes.SANCTUARY:
		case ConstructionTypes.WAREHOUSE:
			break;
		case ConstructionTypes.ANVIL:
		case ConstructionTypes.POT_STILL:
		case ConstructionTypes.WORKBENCH:
		case ConstructionTypes.METAL_WORKBENCH:
			break;
		case ConstructionTypes.TRAP:
		case ConstructionTypes.TURRET:
			break;
		}
		return color;
	}
}
