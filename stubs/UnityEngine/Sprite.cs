// Stand-in for the Unity engine's Sprite: a blank one, nothing drawn.
namespace UnityEngine
{
	public partial class Sprite : Object { }
}
