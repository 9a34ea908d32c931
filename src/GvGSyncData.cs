/*
 * Holds one synced row as read-only values: an objectId plus five integer counters, all set once
 * by the constructor. The nested Column constants give the field names used to pick a counter. The
 * Table property resolves the row's table name through GvGDataStore.
 */
using UnityEngine;
using NCMB;

public class GvGSyncData
{
	public class Column
	{
		public static string objectId = "objectId";
		public static string kassen = "kassen";
		public static string chouryaku = "chouryaku";
		public static string tsuihou = "tsuihou";
		public static string doumei = "doumei";
		public static string doumeihaki = "doumeihaki";
	}

	/// <summary>
	/// The name is looked up again through GvGDataStore.getDBTableName on every access, not cached.
	/// </summary>
	public static string Table{
		get{
			return GvGDataStore.getDBTableName("gvgSyncData");
		}
	}

	private string objectId;
	public string ObjectId {
		get {
			return objectId;
		}
	}

	private int kassen;
	public int Kassen {
		get {
			return kassen;
		}
	}

	private int chouryaku;
	public int Chouryaku {
		get {
			return chouryaku;
		}
	}

	private int tsuihou;
	public int Tsuihou {
		get {
			return tsuihou;
		}
	}

	private int doumei;
	public int Doumei {
		get {
			return doumei;
		}
	}

	private int doumeihaki;
	public int Doumeihaki {
		get {
			return doumeihaki;
		}
	}

	public GvGSyncData (string objectId, int kassen, int chouryaku, int tsuihou, int doumei, int doumeihaki)
	{
		this.objectId = objectId;
		this.kassen = kassen;
		this.chouryaku = chouryaku;
		this.tsuihou = tsuihou;
		this.doumei = doumei;
		this.doumeihaki = doumeihaki;
	}
}
