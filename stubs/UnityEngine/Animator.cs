// Stand-in for the Unity engine's Animator: keeps its controller, plays nothing.
namespace UnityEngine
{
	public partial class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
	}
}
