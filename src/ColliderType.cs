/// <summary>
/// The collider shape a saved trigger is rebuilt with; written as a byte.
/// </summary>
public enum ColliderType : byte
{
	Box,
	Sphere,
	Capsule
}
