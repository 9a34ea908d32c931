/*
 * Exposes the active scene's name as a property.
 */
using UnityEngine.SceneManagement;

public static class SceneManagerHelper
{
	/// <summary>
	/// 今のシーン名
	/// </summary>
	public static string ActiveSceneName
	{
		get { return SceneManager.GetActiveScene().name; }
	}
}
