// Stand-in for the Unity engine's RigidbodyConstraints2D.
namespace UnityEngine
{
	public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezeAll = 7 }
}
