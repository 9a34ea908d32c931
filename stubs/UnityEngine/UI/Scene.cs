// Stand-in for UnityEngine.SceneManagement's Scene.
namespace UnityEngine.SceneManagement
{
	public partial struct Scene
	{
		public string name { get; internal set; }
	}
}
