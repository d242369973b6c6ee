/// <summary>
/// Completion kinds, with Undefined at 0 as the unset value, then Craft through MonsterKilled
/// numbered 1 to 5.
/// </summary>
public enum CompletionType
{
  Undefined,
  Craft,
  Building,
  DaySurvived,
  Achievement,
  MonsterKilled,
}
