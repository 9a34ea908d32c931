// Stand-in for UnityEngine.SceneManagement's SceneManager: the host's registered scenes (Engine).
namespace UnityEngine.SceneManagement
{
	public static partial class SceneManager
	{
		/// <summary>Loads the scene the host registered under that name, at the end of the frame.</summary>
		public static void LoadScene(string sceneName) { Engine.RequestLoad(sceneName); }
		public static Scene GetActiveScene() { return new Scene { name = Engine.ActiveSceneName }; }
	}
}
