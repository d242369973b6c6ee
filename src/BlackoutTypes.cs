/// <summary>
/// Two blackout kinds, and DEFAULT is 0, so it is also the unset value.
/// </summary>
public enum BlackoutTypes
{
  DEFAULT,
  VIRUS,
}
