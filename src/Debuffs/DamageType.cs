namespace Debuffs
{
	/// <summary>
	/// Kind of damage; NOTYPE damage skips resistances and armour.
	/// </summary>
	public enum DamageType
	{
		NOTYPE,
		PHYSICAL,
		BIO,
		CHEMICAL,
		ELECTRIC,
		PSI,
		RADIATION,
		TERMAL,
	}
}
