using UnityEngine;

/// <summary>
/// 効果音 ("SEController" の AudioSource を鳴らす。無いシーンでは鳴らさない)
/// </summary>
public static class SoundSE
{
	/// <summary>
	/// 値は SEController の AudioSource の番号
	/// </summary>
	public enum Type
	{
		Taiko_YES = 9,
	}

	public static void Play(Type type)
	{
		GameObject seController = GameObject.Find("SEController");
		if (seController) {
			seController.GetComponents<AudioSource>()[(int)type].Play();
		}
	}
}
