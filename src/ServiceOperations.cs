/// <summary>
/// The paid operations of shops and the warehouse, priced by Player.GetOperationPrice.
/// </summary>
public enum ServiceOperations
{
	BUY_ITEM,
	SELL_ITEM,
	REPAIR_ITEM,
	ACTIVATE_ARTIFACT,
	SPEEDUP_ARTIFACT_ACTIVATION,
	TRANSMUTE_ARTIFACT,
	UPGRADE_ARMOR,
	UPGRADE_WEAPON
}
