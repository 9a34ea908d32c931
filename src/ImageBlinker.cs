/*
 * Each frame sets the attached Image's alpha from a timer that wraps every CYCLE_SEC, so the mark
 * fades and comes back once per cycle.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 付いている Image のアルファを点滅させる (選択中の印)
/// 外した側が色を戻す
/// </summary>
public class ImageBlinker : MonoBehaviour
{
	private const float CYCLE_SEC = 1.0f; // 消えて戻るまでの秒数
	private const float MIN_ALPHA = 0.2f;

	private Image image;
	private float time = 0;

	void Start()
	{
		image = GetComponent<Image>();
	}

	void Update()
	{
		time = (time + Time.deltaTime) % CYCLE_SEC;
		// 1 → MIN_ALPHA → 1 と行き来する
		float rate = System.Math.Abs(time / CYCLE_SEC * 2 - 1);
		Color color = image.color;
		// At time 0.25 the rate is 0.5, so alpha is 0.2 + 0.8 * 0.5 = 0.6.
		color.a = MIN_ALPHA + (1 - MIN_ALPHA) * rate;
		image.color = color;
	}
}
