/// <summary>
/// Creates the skill for a group, as PlayerSkills reads them back.
/// </summary>
public static class SkillsFactory
{
	public static Skill CreateSkill(Skill.Groups group)
	{
		return new Skill(group);
	}
}
