/// <summary>
/// The state a RespawnableObject hands back when it is moved to the cache, given back to it when it
/// is restored.
/// </summary>
public interface IRespawnableObjectState
{
}
