// Stand-in for the Unity engine's RuntimeAnimatorController (an asset that Resources.Load gives).
namespace UnityEngine
{
	public partial class RuntimeAnimatorController : Object { }
}
