using System;
using UnityEngine;

/// <summary>
/// The game clock of a map scene. Game time runs from Time at 1440 game minutes per DayLength real
/// seconds and is kept in PlayerData.GameTime as minutes since midnight before day 0, so day N
/// begins at N * 1440 + StartTime * 60. When a day ends the player is told (FinishCurrentDay);
/// listeners hear when the time of the day changes.
/// </summary>
public class DayController : CachedMonoBehaviour
{
	public const float MinutesPerDay = 1440f;
	public const float DefaultDayLength = 1200f;

	public static DayController S { get; private set; }

	/// <summary>
	/// Real seconds per game day.
	/// </summary>
	public float DayLength = DefaultDayLength;
	/// <summary>
	/// The hour each game day begins at.
	/// </summary>
	public int StartTime = 8;
	public byte NightStartHour = 22;
	public byte NightEndHour = 6;

	public event Action<TimeOfTheDay> OnTimeOfTheDayChanged;

	private TimeOfTheDay lastTimeOfTheDay;
	private int finishedDay = -1;

	/// <summary>
	/// Game minutes since midnight before day 0.
	/// </summary>
	public float CurrentFullTime
	{
		get
		{
			if (!GameClient.HasPlayer)
			{
				return MinutesPerDay + StartTime * 60f;
			}
			PlayerData data = GameClient.player.PlayerData;
			return data.GameTime >= 0f ? data.GameTime : data.Day * MinutesPerDay + StartTime * 60f;
		}
	}

	/// <summary>
	/// Game minutes since midnight.
	/// </summary>
	public float curMinutes
	{
		get { return CurrentFullTime % MinutesPerDay; }
	}

	public byte CurrentHour
	{
		get { return (byte)(curMinutes / 60f); }
	}

	public TimeOfTheDay CurrentDayTime
	{
		get
		{
			byte hour = CurrentHour;
			return hour >= NightStartHour || hour < NightEndHour ? TimeOfTheDay.Night : TimeOfTheDay.Day;
		}
	}

	void Awake()
	{
		S = this;
		lastTimeOfTheDay = CurrentDayTime;
	}

	void OnDestroy()
	{
		if (S == this)
		{
			S = null;
		}
	}

	void Update()
	{
		if (!GameClient.HasPlayer)
		{
			return;
		}

		PlayerData data = GameClient.player.PlayerData;
		data.GameTime = CurrentFullTime + Time.deltaTime * MinutesPerDay / DayLength;

		TimeOfTheDay timeOfTheDay = CurrentDayTime;
		if (timeOfTheDay != lastTimeOfTheDay)
		{
			lastTimeOfTheDay = timeOfTheDay;
			if (OnTimeOfTheDayChanged != null)
			{
				OnTimeOfTheDayChanged(timeOfTheDay);
			}
		}

		// A day reported before a save is still waiting for its window, so it is not finished twice.
		if (data.ReportDaySurvival)
		{
			finishedDay = data.Day;
		}
		if (finishedDay != data.Day && data.GameTime >= (data.Day + 1) * MinutesPerDay + StartTime * 60f && FPSPlayer.Instance != null)
		{
			finishedDay = data.Day;
			FPSPlayer.Instance.FinishCurrentDay();
		}
	}

	/// <summary>
	/// Moves the clock on by the slept hours and lets everything that runs on time catch up.
	/// </summary>
	public void SleepHours(int hours)
	{
		if (!GameClient.HasPlayer)
		{
			return;
		}
		GameClient.player.PlayerData.GameTime = CurrentFullTime + hours * 60f;
		GameClient.player.OnSkippedHours((byte)hours);
	}

	/// <summary>
	/// Real seconds that the game hours take.
	/// </summary>
	public static float GHoursToRSeconds(float hours)
	{
		return hours * (S != null ? S.DayLength : DefaultDayLength) / 24f;
	}

	/// <summary>
	/// Real seconds as "m:ss", or "h:mm:ss" from an hour on; negative time shows as "0:00".
	/// </summary>
	public static string RSecondsToString(float seconds)
	{
		int total = Mathf.Max(0, Mathf.CeilToInt(seconds));
		int hours = total / 3600;
		int minutes = total / 60 % 60;
		return hours > 0 ? string.Format("{0}:{1:00}:{2:00}", hours, minutes, total % 60) : string.Format("{0}:{1:00}", minutes, total % 60);
	}
}
