// Stand-in for UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems and UnityEngine.SceneManagement:
// values are kept, nothing is drawn; a click is Engine.Click.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public static partial class SceneManager
	{
		/// <summary>Loads the scene the host registered under that name, at the end of the frame.</summary>
		public static void LoadScene(string sceneName) { Engine.RequestLoad(sceneName); }
		public static Scene GetActiveScene() { return new Scene { name = Engine.ActiveSceneName }; }
	}
}
