/*
 * Rebuilds the gvgKuniMaster table in the NCMB data store from local KuniInfo. Create has Clear
 * query all rows and start deleting them. Only if that query succeeds does it insert one row per
 * kuni id, from 1 through getCount, each with four daimyo ids. Deletes and saves are started
 * without waiting, so new rows may be written while old ones are still being removed.
 */
using NCMB;
using System.Collections.Generic;
using UnityEngine;


public class GvGKuniMaster
{
	public static string Table = "gvgKuniMaster";
	
	public class Column
	{
		public static string kuniId = "kuniId";
		public static string daimyoId0 = "daimyoId0";
		public static string daimyoId1 = "daimyoId1";
		public static string daimyoId2 = "daimyoId2";
		public static string daimyoId3 = "daimyoId3";
	}
	

	public static void Create()
	{
		Clear(delegate(NCMBException e){
			if (e == null) {
				KuniInfo kuniInfo = new KuniInfo();
				int count = kuniInfo.getCount();
				for (int i = 1; i <= count; i++) {
					Insert (i, kuniInfo.getDaimyoId(i, 0), kuniInfo.getDaimyoId(i, 1), kuniInfo.getDaimyoId(i, 2), kuniInfo.getDaimyoId(i, 3));
				}
			}
		});
	}

	private static void Clear(NCMBCallback callback)
	{
		NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>(Table);
		// On a failed query the error is logged and still passed to the callback, so Create
		// inserts nothing.
		query.FindAsync ((List<NCMBObject> objList, NCMBException e) => {
			if (e != null) {
				Debug.LogError("ClearKuniMaster failed. " + e.ErrorMessage);
			} else {
				foreach(NCMBObject obj in objList) {
					obj.DeleteAsync();
				}
			}
			if (callback != null) {
				callback(e);
			}
		});

	}

	private static void Insert(int kuniId, int daimyoId0, int daimyoId1, int daimyoId2, int daimyoId3)
	{
		NCMBObject obj = new NCMBObject(Table);
		obj[Column.kuniId] = kuniId;
		obj[Column.daimyoId0] = daimyoId0;
		obj[Column.daimyoId1] = daimyoId1;
		obj[Column.daimyoId2] = daimyoId2;
		obj[Column.daimyoId3] = daimyoId3;
		
		obj.SaveAsync();
		
	}
}
