using Debuffs;

/// <summary>
/// Creates an empty debuff of a type, to be filled by FromParams.
/// </summary>
public static class DebuffsFactory
{
	/// <summary>
	/// Null for NONE and NOTYETIMPLEMENTED.
	/// </summary>
	public static BaseDebuff GetDebuffByType(DebuffType type)
	{
		switch (type)
		{
			case DebuffType.DOTDAMAGE:
			case DebuffType.DOTAOE:
				DotDamage dotDamage = new DotDamage();
				dotDamage.type = type;
				return dotDamage;
			case DebuffType.DOTHEAL: return new DotHeal();
			case DebuffType.PERIODICHEAL: return new PeriodicHeal();
			case DebuffType.CANCELLER: return new DebuffsCanceller();
			case DebuffType.MORALE: return new DotMoraleChange();
			case DebuffType.SATIATION: return new DotSatiationChange();
			case DebuffType.RADIATION: return new RadiationDamage();
			case DebuffType.SLOWDOWN: return new SlowdownDebuff();
			case DebuffType.BLACKOUT: return new BlackoutDebuff();
			default: return null;
		}
	}
}
