/*
 * A record for one row of the bouryaku table. Column holds the column-name strings used for that
 * row. Table resolves the table name through GvGDataStore.getDBTableName, and the constructor
 * fills every field through its property. A row links two daimyo ids, a user and the user's
 * target, and stores its kind as the Type enum along with a start date, a score and a location.
 */
using System;

public class GvGBouryaku
{
	public class Column
	{
		public static string objectId = "objectId";
		public static string userId = "userId";
		public static string targetUserId = "targetUserId";
		public static string bouryakuId = "bouryakuId";
		public static string startDate = "startDate";
		public static string fromGvGDaimyoId = "fromGvGDaimyoId";
		public static string toGvGDaimyoId = "toGvGDaimyoId";
		public static string score = "score";
		public static string location = "location";//場所情報
	}

	/// <summary>
	/// Members carry explicit numbers, so their int values stay fixed if members are reordered;
	/// Dummy is 0, the default of an unset Type.
	/// </summary>
	public enum Type
	{
		Dummy = 0,
		Chouhou = 1,
		Chouryaku = 2,
		Tsuihou = 3,

	}

	private string objectId;
	private string userId;
	private string targetUserId;
	private Type bouryakuId;
	private DateTime startDate;
	private int fromGvGDaimyoId;
	private int toGvGDaimyoId;
	private int score;
	private int location;

	public GvGBouryaku(string ObjectId, string UserId, string TargetUserId, Type BouryakuId, DateTime StartDate, int FromGvGDaimyoId, int ToGvGDaimyoId, int Score, int Location)
	{
		this.ObjectId = ObjectId;
		this.UserId = UserId;
		this.TargetUserId = TargetUserId;
		this.BouryakuId = BouryakuId;
		this.StartDate = StartDate;
		this.FromGvGDaimyoId = FromGvGDaimyoId;
		this.ToGvGDaimyoId = ToGvGDaimyoId;
		this.Score = Score;
		this.Location = Location;
	}

	/// <summary>
	/// Computed again on each access from the base name "gvgBouryaku", so it follows whatever
	/// getDBTableName returns at that time.
	/// </summary>
	public static string Table
	{
		get { return GvGDataStore.getDBTableName("gvgBouryaku"); }
	}

	public string ObjectId { get => objectId; set => objectId = value; }
	public string UserId { get => userId; set => userId = value; }
	public string TargetUserId { get => targetUserId; set => targetUserId = value; }
	public Type BouryakuId { get => bouryakuId; set => bouryakuId = value; }
	public DateTime StartDate { get => startDate; set => startDate = value; }
	public int FromGvGDaimyoId { get => fromGvGDaimyoId; set => fromGvGDaimyoId = value; }
	public int ToGvGDaimyoId { get => toGvGDaimyoId; set => toGvGDaimyoId = value; }
	public int Score { get => score; set => score = value; }
	public int Location { get => location; set => location = value; }
}
