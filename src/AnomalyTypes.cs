/// <summary>
/// Seven anomaly kinds, numbered implicitly from ELECTRO at 0 to COMET at 6.
/// </summary>
public enum AnomalyTypes
{
  ELECTRO,
  FIRE,
  GRAVI,
  RADIATION,
  ACID,
  PSI,
  COMET,
}
