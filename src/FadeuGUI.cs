using UnityEngine;

/// <summary>
/// メッセージなどの uGUI を一定時間出した後に消す。止めて出したままにする時は enabled = false にする
/// </summary>
public class FadeuGUI : MonoBehaviour
{
	private const float SHOW_SEC = 2.0f;

	private float time = 0;

	void Update()
	{
		time += Time.deltaTime;
		if (time >= SHOW_SEC) {
			Destroy(gameObject);
		}
	}
}
