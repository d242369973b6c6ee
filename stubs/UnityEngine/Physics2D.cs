// Stand-in for UnityEngine's 2D box collider (NGUI's widget colliders): holds its size and offset; nothing collides in 2D here.
namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public Vector2 offset;
	}

	public class PolygonCollider2D : Collider2D
	{
	}
}
