// Stand-in for the Unity engine's Physics2D: no physics, so a point overlaps nothing.
namespace UnityEngine
{
	public static partial class Physics2D
	{
		public static Collider2D[] OverlapPointAll(Vector2 point) { return new Collider2D[0]; }
	}
}
