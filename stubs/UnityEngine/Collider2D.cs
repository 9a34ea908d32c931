// Stand-in for the Unity engine's Collider2D: no physics.
namespace UnityEngine
{
	public partial class Collider2D : Behaviour { }
}
