/*
 * Keeps one persistent timer object that loads the battle time slots in Awake and answers whether
 * now falls in a slot and which slot comes next. Until the load succeeds, Now is DateTime.MinValue
 * and the slot list is empty. Callers can check IsInitialized and isExistKassenTimeInfo before
 * asking about slots.
 */
using System;
using System.Collections.Generic;
using NCMB;
using UnityEngine;

/// <summary>
/// GvGの時計と合戦時間 (gvgKassenTime の開始時刻と長さ)
/// 必要になった時に作られ、シーンを移っても残る (合戦時間は作られた時に一度読む)
/// </summary>
public class GvGMainTimer : MonoBehaviour
{
	private static GvGMainTimer instance;
	private List<GvGKassenTime> kassenTimeList = new List<GvGKassenTime>(); // 開始時刻順
	private bool isInitialized = false;

	public bool isDebugEnableKassenAnytime = false; // いつでも合戦できる (デバッグ)
	public float debugKassenRemainSecond = 0; // その時の合戦の残り秒数 (デバッグ)

	public static GvGMainTimer getInstance()
	{
		if (instance == null) {
			GameObject obj = new GameObject("GvGMainTimer");
			// Survives scene changes, so the slot list is loaded once for as long as this object
			// lives.
			DontDestroyOnLoad(obj);
			instance = obj.AddComponent<GvGMainTimer>();
		}
		return instance;
	}

	void Awake()
	{
		GvGDataStore.getGvGKassenTime((NCMBException e, List<GvGKassenTime> list) => {
			if (e == null) {
				kassenTimeList = list;
				isInitialized = true;
			}
		});
	}

	public bool IsInitialized
	{
		get { return isInitialized; }
	}

	/// <summary>
	/// 今の時刻。合戦時間を読み込むまでは DateTime.MinValue
	/// </summary>
	public DateTime Now
	{
		get { return isInitialized ? DateTime.Now : DateTime.MinValue; }
	}

	public bool isExistKassenTimeInfo()
	{
		return kassenTimeList.Count > 0;
	}

	public bool isInKassenTime()
	{
		return getInKassenTime() != null;
	}

	/// <summary>
	/// 今が入っている合戦時間。合戦時間外なら null
	/// </summary>
	public GvGKassenTime getInKassenTime()
	{
		DateTime now = Now;
		foreach (GvGKassenTime kassenTime in kassenTimeList) {
			// Each slot's start is rebuilt on now's date. Example: a slot at 2300 lasting 120
			// minutes matches at 23:30, but at 00:30 its start is rebuilt as 23:00 that same day,
			// which is still ahead, so it does not match.
			if (kassenTime.getStartDateTime(now) <= now && now < kassenTime.getEndDateTime(now)) {
				return kassenTime;
			}
		}
		return null;
	}

	/// <summary>
	/// 次に始まる合戦時間。今日の分が全て始まっていれば翌日の最初
	/// </summary>
	public GvGKassenTime getNextKassenTime()
	{
		DateTime now = Now;
		foreach (GvGKassenTime kassenTime in kassenTimeList) {
			// Relies on the list being in start order. Example: with slots 1200 and 2100, at 15:00
			// the result is 2100; at 22:00 neither start is ahead, so the 1200 slot is returned,
			// meaning tomorrow's.
			if (now < kassenTime.getStartDateTime(now)) {
				return kassenTime;
			}
		}
		return kassenTimeList[0];
	}
}
