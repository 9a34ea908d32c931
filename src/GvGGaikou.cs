/*
 * A record for one diplomacy row. Column lists the column-name strings, and Table resolves the
 * table name from "gvgGaikou" through GvGDataStore.getDBTableName. The constructor stores every
 * argument through its property. Each row links a from daimyo id and a to daimyo id, the acting
 * user, its kind as the Type enum, a start date, an alliance flag and a score.
 */
using System;

public class GvGGaikou
{
	public class Column
	{
		public static string objectId = "objectId";
		public static string userId = "userId";
		public static string gaikouId = "gaikouId";
		public static string startDate = "startDate";
		public static string fromGvGDaimyoId = "fromGvGDaimyoId";
		public static string toGvGDaimyoId = "toGvGDaimyoId";
		public static string isDoumei = "isDoumei";
		public static string score = "score";
	}

	public enum Type
	{
		Dummy = 0,
		Kousyou = 1,
		Doumei = 2,
		Doumeihaki = 3,
		All = 4
	}

	private string objectId;
	private string userId;
	private Type gaikouId;
	private DateTime startDate;
	private int fromGvGDaimyoId;
	private int toGvGDaimyoId;
	private bool isDoumei;
	private int score;

	public GvGGaikou(string ObjectId, string UserId, Type GaikouId, DateTime StartDate, int FromGvGDaimyoId, int ToGvGDaimyoId, bool isDoumei, int score)
	{
		this.ObjectId = ObjectId;
		this.UserId = UserId;
		this.GaikouId = GaikouId;
		this.StartDate = StartDate;
		this.FromGvGDaimyoId = FromGvGDaimyoId;
		this.ToGvGDaimyoId = ToGvGDaimyoId;
		// The lower-case isDoumei and score parameters shadow the same-named fields, so they are
		// assigned through the IsDoumei and Score properties.
		this.IsDoumei = isDoumei;
		this.Score = score;
	}

	public static string Table
	{
		get { return GvGDataStore.getDBTableName("gvgGaikou"); }
	}

	public string ObjectId { get => objectId; set => objectId = value; }
	public string UserId { get => userId; set => userId = value; }
	public Type GaikouId { get => gaikouId; set => gaikouId = value; }
	public DateTime StartDate { get => startDate; set => startDate = value; }
	public int FromGvGDaimyoId { get => fromGvGDaimyoId; set => fromGvGDaimyoId = value; }
	public int ToGvGDaimyoId { get => toGvGDaimyoId; set => toGvGDaimyoId = value; }
	public bool IsDoumei { get => isDoumei; set => isDoumei = value; }
	public int Score { get => score; set => score = value; }
}
