// Stand-in for the Unity engine's Behaviour: a component that can be enabled.
namespace UnityEngine
{
	public partial class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}
}
