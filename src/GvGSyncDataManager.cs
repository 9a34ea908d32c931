/*
 * Polls the shared sync row in a coroutine started from Start and keeps the last value seen for
 * each counter. When a counter changes, it runs every callback registered for that column. The
 * static methods find the instance through the GameObject named "GvGSyncDataManager", and
 * RegisterCallback does nothing if that object is absent. IncrementData needs the objectId saved
 * by a successful poll, so a call made before one is logged and dropped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using NCMB;

public class GvGSyncDataManager: MonoBehaviour {
	public float intervalCheckSecond = 1.0f;

	public delegate void Callback();

	/// <summary>
	/// Static so IncrementData can reach it; it stays empty until the first successful poll.
	/// </summary>
	private static string objectId = string.Empty;

	private Dictionary<string, int> dicCounter = new Dictionary<string, int>();

	private List<CallbackInfo> listCallbackInfo = new List<CallbackInfo>();

	[System.Serializable]private class CallbackInfo {
		public string column;
		public Callback callback;

		public CallbackInfo(string column, Callback callback) {
			this.column = column;
			this.callback = callback;
		}
	}

	// 静的メソッド追加
	private static GvGSyncDataManager getInstance() {
		GameObject gameobject = GameObject.Find("GvGSyncDataManager");
		if(gameobject) {
			return gameobject.GetComponent<GvGSyncDataManager>();
		} else {
			return null;
		}
	}


	private void Start() {
		StartCoroutine(CheckUpdate());
	}


	public static void RegisterCallback(string column, Callback callback) {
		GvGSyncDataManager instance = getInstance();
		if(instance == null) {
			return;
		}

		instance.listCallbackInfo.Add(new CallbackInfo(column, callback));
		// The callback runs once right away, before any change is seen, so the caller can set its
		// starting state.
		if(callback != null) {
			callback();
		}
	}

	private IEnumerator CheckUpdate() {
		do {
			bool isEnd = false;
			GvGDataStore.CallbackGetGvGSyncData checkCallback = new GvGDataStore.CallbackGetGvGSyncData((NCMBException e, GvGSyncData gvgSyncData) => {
				// Unity's null check on this skips the update if the component was destroyed while
				// the request was pending.
				if(e == null && gvgSyncData != null && this != null) {
					objectId = gvgSyncData.ObjectId;
					CheckCounter(GvGSyncData.Column.kassen, gvgSyncData.Kassen);
					CheckCounter(GvGSyncData.Column.chouryaku, gvgSyncData.Chouryaku);
					CheckCounter(GvGSyncData.Column.tsuihou, gvgSyncData.Tsuihou);
					CheckCounter(GvGSyncData.Column.doumei, gvgSyncData.Doumei);
					CheckCounter(GvGSyncData.Column.doumeihaki, gvgSyncData.Doumeihaki);
				}
				// Set even on error or null data, so the loop keeps going and tries again next
				// round.
				isEnd = true;
			});
			GvGDataStore.GetGvGSyncData(checkCallback);

			yield return new WaitUntil(() => {
				return isEnd;
			});

			// Each wait begins after the response arrives, so polls are spaced by request time
			// plus intervalCheckSecond; the loop stops once the component is destroyed.
			yield return new WaitForSeconds(intervalCheckSecond);

		} while(this);
	}


	public static void IncrementData(string column, NCMBCallback callback = null) {
		if(objectId == string.Empty) {
			Debug.LogError ("IncrementData: objectId is empty!");
			return;
		}

		GvGDataStore.incrementGvGSyncData(objectId, column, callback);
	}


	private void CheckCounter(string column, int data) {
		bool isNewValue = false;
		// The first value only sets a baseline: seeing 3 first stores it silently, and a later 4
		// fires the callbacks and then stores 4.
		if(false == dicCounter.ContainsKey(column)) {
			isNewValue = true;
		} else if(dicCounter[column] != data) {
			isNewValue = true;
			CallbackFunction(column);
		}

		if(isNewValue) {
			dicCounter[column] = data;
		}
	}

	private void CallbackFunction(string column) {
		foreach(CallbackInfo info in this.listCallbackInfo) {
			if(info.column == column && info.callback != null) {
				info.callback();
			}
		}
	}
}
