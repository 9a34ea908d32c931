// Stand-in for the Unity engine's Rigidbody2D: values kept, nothing simulated.
namespace UnityEngine
{
	public partial class Rigidbody2D : Component
	{
		public RigidbodyConstraints2D constraints { get; set; }
	}
}
