using System.Collections.Generic;
using UnityEngine;
using Shared;

/// <summary>
/// Makes the contracts that the boards offer, from the templates of TasksGeneratorSettingsReal.
/// </summary>
public static class TasksGenerator
{
	private static List<TasksGeneratorSettingsReal.ContractTemplate> tempTemplates = new List<TasksGeneratorSettingsReal.ContractTemplate>();

	public static int GetContractsLimit(Player player)
	{
		return TasksGeneratorSettingsReal.S.ContractsLimit;
	}

	/// <summary>
	/// A new offer from one of the location's templates chosen at random, with a count in the
	/// template's range. Rewards grow with the count, and the count's place in the range gives the
	/// difficulty: the lowest third easy, the highest hard.
	/// </summary>
	public static TaskData GenerateTask(Player player, int locationID)
	{
		TasksGeneratorSettingsReal settings = TasksGeneratorSettingsReal.S;
		tempTemplates.Clear();
		for (int index = 0; index < settings.Templates.Count; index++)
		{
			if (settings.Templates[index].LocationID == locationID)
			{
				tempTemplates.Add(settings.Templates[index]);
			}
		}

		TasksGeneratorSettingsReal.ContractTemplate template = tempTemplates[Random.Range(0, tempTemplates.Count)];
		int count = Random.Range(template.MinCount, template.MaxCount + 1);
		TaskData task = new TaskData(player, locationID, template.Type, template.TargetID, count);
		task.Difficulty = (count - template.MinCount) * 3 / (template.MaxCount - template.MinCount + 1);
		task.TimeLimit = settings.ContractTimeLimit;
		task.ContractBoardExpirationDate = ServerTime.S.DateTime.AddSeconds(settings.OfferLifetime);
		task.RewardsData.Experience = count * template.ExperiencePerObject;
		task.RewardsData.Money = count * template.MoneyPerObject;
		return task;
	}
}
