using System;
using UnityEngine;
using Debuffs;

/// <summary>
/// The schedule of anomaly outbursts on a map: from FirstOutburstDay on, every OutburstPeriodDays
/// days, an outburst starts OutburstHour game hours after the day's start and lasts
/// OutburstDurationHours. During it the player takes PSI damage each second unless inside a
/// sanctuary that protects from surges.
/// </summary>
public class OutburstController : CachedMonoBehaviour
{
	private static OutburstController instance;

	public static OutburstController S
	{
		get { return instance; }
	}

	public static bool isInstantiated()
	{
		return instance != null;
	}

	public int FirstOutburstDay = 2;
	public int OutburstPeriodDays = 2;
	public float OutburstHour = 12f;
	public float OutburstDurationHours = 1f;
	public float DamagePerSecond = 2f;

	public Action OutburstEndCallback;

	private bool bWasInOutburst;
	private float nextDamageTime;

	public bool IsStarted
	{
		get { return DayController.S != null; }
	}

	public bool IsInOutburst
	{
		get
		{
			float start = currentOutburstStart();
			return start >= 0f && DayController.S.CurrentFullTime < start + OutburstDurationHours * 60f;
		}
	}

	public float SecondsTillOutburst
	{
		get
		{
			if (!IsStarted)
			{
				return -1f;
			}
			float now = DayController.S.CurrentFullTime;
			float first = outburstStart(0);
			float next = now < first ? first : outburstStart(Mathf.FloorToInt((now - first) / periodMinutes) + 1);
			return toRealSeconds(next - now);
		}
	}

	/// <summary>
	/// Real seconds left in the current outburst, or -1 outside one.
	/// </summary>
	public float OutburstSecondsLeft
	{
		get
		{
			if (!IsInOutburst)
			{
				return -1f;
			}
			return toRealSeconds(currentOutburstStart() + OutburstDurationHours * 60f - DayController.S.CurrentFullTime);
		}
	}

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	void Update()
	{
		bool bInOutburst = IsStarted && IsInOutburst;
		if (bInOutburst && Time.time >= nextDamageTime && FPSPlayer.Instance != null && !isPlayerProtected())
		{
			nextDamageTime = Time.time + 1f;
			FPSPlayer.Instance.ApplyDamage(null, DamagePerSecond, DamageType.PSI, DeathReason.ANOMALY, false);
		}
		if (bWasInOutburst && !bInOutburst && OutburstEndCallback != null)
		{
			OutburstEndCallback();
		}
		bWasInOutburst = bInOutburst;
	}

	private static bool isPlayerProtected()
	{
		foreach (Sanctuary sanctuary in Sanctuary.AllSanctuaries)
		{
			if (sanctuary.IsPlayerInside && sanctuary.OffersSurgeProtection)
			{
				return true;
			}
		}
		return false;
	}

	private float periodMinutes
	{
		get { return Mathf.Max(1, OutburstPeriodDays) * DayController.MinutesPerDay; }
	}

	private float outburstStart(int index)
	{
		return FirstOutburstDay * DayController.MinutesPerDay + index * periodMinutes + (DayController.S.StartTime + OutburstHour) * 60f;
	}

	/// <summary>
	/// Start of the latest outburst that has begun, or -1 before the first.
	/// </summary>
	private float currentOutburstStart()
	{
		if (!IsStarted)
		{
			return -1f;
		}
		float now = DayController.S.CurrentFullTime;
		float first = outburstStart(0);
		return now < first ? -1f : outburstStart(Mathf.FloorToInt((now - first) / periodMinutes));
	}

	private static float toRealSeconds(float gameMinutes)
	{
		return gameMinutes * DayController.S.DayLength / DayController.MinutesPerDay;
	}
}
