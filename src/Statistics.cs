/// <summary>
/// Counts the session and playthrough events in the player's lifetime statistics.
/// </summary>
public static class Statistics
{
	public static void OnNewSession()
	{
		GameClient.player.PlayerStatistics.GameSessionsCount++;
	}

	/// <summary>
	/// Each survived day sends the player's score to the leaderboard (when Game Center is there).
	/// </summary>
	public static void OnDaySurvived()
	{
		GameClient.player.ReportGameCenterHighscore();
	}

	public static void OnAchievement()
	{
		GameClient.player.PlayerStatistics.TotalAchievements++;
	}

	public static void OnCompletedMainTask(QuestTaskData questTask)
	{
		GameClient.player.PlayerStatistics.TotalCompletedMainTasks++;
	}

	public static void OnCompletedOptionalTask(QuestTaskData questTask)
	{
		GameClient.player.PlayerStatistics.TotalCompletedOptionalTasks++;
	}
}
