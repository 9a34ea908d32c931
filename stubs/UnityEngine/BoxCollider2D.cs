// Stand-in for the Unity engine's BoxCollider2D: values kept, no physics.
namespace UnityEngine
{
	public partial class BoxCollider2D : Collider2D { public Vector2 size { get; set; } = new Vector2(1, 1); }
}
