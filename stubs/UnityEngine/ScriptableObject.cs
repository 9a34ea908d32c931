// Stand-in for the Unity engine's ScriptableObject: data assets that Resources.Load reads from JSON.
namespace UnityEngine
{
	public partial class ScriptableObject : Object { }
}
