using UnityEngine;

/// <summary>
/// メッセージのポップアップを一定時間後に消す。無効にすると消えずに残る。
/// </summary>
public class FadeuGUI : MonoBehaviour
{
	// 消えるまでの秒数
	public float fadeTime = 3.0f;
	private float time = 0;

	void Update ()
	{
		time += Time.deltaTime;
		if (time >= fadeTime) {
			Destroy (gameObject);
		}
	}
}
