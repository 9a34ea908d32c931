/*
 * Rebuilds the `gvgPlayerMaster` table on NCMB. `Create` first clears every row, then inserts one
 * row for each busyo and scenario id 0 to 3 that has a nonzero daimyo id. NCMB calls complete
 * through callbacks, so coroutines wait on shared counters and flags with `WaitUntil`. Errors
 * travel through `NCMBCallback`, and when several calls fail, only the last error recorded is
 * passed on.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using NCMB;

public class GvGPlayerMaster : MonoBehaviour
{
	/// <summary>
	/// Inclusive upper bound, so scenario ids 0, 1, 2 and 3 make four per busyo.
	/// </summary>
	private const int MAX_SCENARIO_ID = 3;
	public static string Table = "gvgPlayerMaster";
	public class Column
	{
		public static string scenarioId = "scenarioId";
	}

	/// <summary>
	/// Collects the ids of rows deleted successfully; the delete-failure log reports whether the
	/// failed id is already in it.
	/// </summary>
	private List<string> listDelete = new List<string>();

	public void Create()
	{
		// Rows are inserted only after Clear reports no error, so a failed count or delete leaves the
		// table without new rows and is logged.
		StartCoroutine (Clear (delegate(NCMBException e) {
			if (e == null) {
				StartCoroutine (CreateAll ());
			} else {
				Debug.LogError ("Create failed: " + e.ErrorMessage);
			}
		}));
	}

	private IEnumerator CreateAll ()
	{
		BusyoInfoGet busyo = new BusyoInfoGet ();

		// 武将IDの最大値を取得
		int max = busyo.getCount();

		// 実行回数(4は大名IDパターンの数)
		int count = (max * 4);

		for (int busyoId = 1; busyoId <= max; busyoId++) {
			for (int scenarioId = 0; scenarioId <= MAX_SCENARIO_ID; scenarioId++) 
			{
				//大名IDを取得
				int daimyoId = busyo.getDaimyoId (busyoId, scenarioId);

				if (daimyoId != 0) {

					Insert (scenarioId, daimyoId, busyoId,
	                        busyo.getGvGHP (busyoId), 
	                        busyo.getGvGAtk (busyoId),
	                        busyo.getGvGDfc (busyoId),
	                        busyo.getGvGSpd (busyoId),
						delegate (NCMBException e) {
							count--;
						});
				} else {
					count--;
				}
				Debug.Log ("CreateAll count:" + count);
				// Spaces out insert requests by 0.2 seconds per pair.
				yield return new WaitForSeconds (0.2f);
			}
		}
		yield return new WaitUntil (() => count == 0);
		Debug.LogError ("CreateAll finished.");
	}

	private IEnumerator Clear(NCMBCallback callback) {
		// Starts at -1 so the wait below cannot pass before `CountAsync` answers; both callback
		// branches later set it to 0.
		int count = -1;
		NCMBException result = null;

		// 全行数を取得
		NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject> (Table);

		query.CountAsync (delegate(int max, NCMBException e) {
			if (e != null) {
				result = e;
				count = 0;
			} else {
				count = max;
				StartCoroutine (ClearLoop(max, delegate(NCMBException e2) {
						if (e2 != null) {
							result = e2;
						}
						count = 0;
					}));
			}
		});

		yield return new WaitUntil (() => count == 0);

		Debug.Log ("Clear finished.");
		if (callback != null) {
			callback (result);
		}

	}

	private IEnumerator ClearLoop(int max, NCMBCallback callback) {
		int batchSize = 10;
		// Rounds up to whole batches of ten; for example, 25 rows give 2 + 1 = 3 batches, and 0
		// rows give none, so the callback gets a null result.
		int loopCount = (max / batchSize) + (max % batchSize > 0 ? 1 : 0);
		int count = loopCount;
		NCMBException result = null;
		bool finished = false;
		for (int i = 0; i < loopCount; i++) {
			finished = false;
			// Each batch waits for its deletes to finish before the next query, so every query
			// fetches the first rows still left. `skip` is used only in the failure log.
			DeleteRecord (batchSize, i * batchSize,
				delegate(NCMBException e2) {
					if (e2 != null) {
						result = e2;
					}
					count--;
					finished = true;
				});
			yield return new WaitUntil (() => finished == true);
		}
		yield return new WaitUntil (() => count == 0);
		doCallback (result, callback);
	}

	private void DeleteRecord(int num, int skip, NCMBCallback callback)
	{
		// DBに登録しているデータを最大num件取得
		NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>(Table);
		query.Limit = num;
		query.FindAsync((List<NCMBObject> list ,NCMBException e) =>{
			if (e != null) {
				Debug.LogError (string.Format ("DeleteRecord failed: num:{0} skip:{1} msg:{2}", num, skip,e.ErrorMessage));
				doCallback (e, callback);
			} else {
				StartCoroutine (DeleteRecordLoop (list, delegate(NCMBException e2) {
					doCallback (e2, callback);
				}));
			}
		});
	}

	private void doCallback (NCMBException e, NCMBCallback callback) {
		if (callback != null) {
			callback (e);
		}
	}

	private IEnumerator DeleteRecordLoop (List<NCMBObject> list, NCMBCallback callback) {
		int count = list.Count;
		NCMBException result = null;

		foreach (NCMBObject obj in list) {
			obj.DeleteAsync (delegate(NCMBException e2) {
				if (e2 != null) {
					result = e2;
					Debug.LogError(string.Format("DeleteRecordLoop failed: id:{0} contain:{1} msg:{2}", obj.ObjectId, listDelete.Contains(obj.ObjectId), e2.ErrorMessage));
				} else {
					listDelete.Add (obj.ObjectId);
				}
				count--;
			}
			);
			// Spaces out delete requests by 0.1 seconds.
			yield return new WaitForSeconds (0.1f);
		}
		yield return new WaitUntil (() => count == 0);

		if (callback != null) {
			callback (result);
		}
	}

	private void Insert(
		int scenarioId,
		int gvgDaimyoId,
		int gvgBusyoId,
		int hp,
		int atk,
		int dfc,
		int spd,
		NCMBCallback callback) {

		// The row carries the scenario id plus the GvG player columns defined on
		// `GvGPlayer.Column`.
		NCMBObject record = new NCMBObject (Table);

		record [Column.scenarioId] = scenarioId;
		record [GvGPlayer.Column.gvgDaimyoId] = gvgDaimyoId;
		record [GvGPlayer.Column.gvgBusyoId] = gvgBusyoId;
		record [GvGPlayer.Column.hp] = hp;
		record [GvGPlayer.Column.atk] = atk;
		record [GvGPlayer.Column.dfc] = dfc;
		record [GvGPlayer.Column.spd] = spd;

		record.SaveAsync (delegate(NCMBException e) {
			if (e != null) {
				Debug.LogError ("Insert: " + e.ErrorMessage);
			}
			if (callback != null) {
				callback (e);
			}
		});
	}
}
