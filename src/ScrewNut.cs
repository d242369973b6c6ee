/// <summary>
/// A thrown screw nut (tag "ScrewNut"): anomalies react to it and destroy it.
/// </summary>
public class ScrewNut : CachedMonoBehaviour
{
}
