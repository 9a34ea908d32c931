using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 残り時間 (秒) を数え下げ、同じオブジェクトの Text に "時間:分:秒" で出す (例: 93600 秒は "26:00:00")
/// </summary>
public class CountdownTimer : MonoBehaviour
{
	public double timer;

	private Text text;

	void Start()
	{
		text = GetComponent<Text>();
	}

	void Update()
	{
		timer = Math.Max(0, timer - Time.deltaTime);
		TimeSpan remain = TimeSpan.FromSeconds(Math.Floor(timer));
		text.text = string.Format("{0}:{1:D2}:{2:D2}", (int)remain.TotalHours, remain.Minutes, remain.Seconds);
	}
}
