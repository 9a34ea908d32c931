// Stand-in for the Unity engine's PolygonCollider2D: values kept, no physics.
namespace UnityEngine
{
	public partial class PolygonCollider2D : Collider2D { }
}
