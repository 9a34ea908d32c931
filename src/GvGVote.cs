/*
 * Data holder for one row of the gvgVote table, with column-name constants and static helpers over
 * vote lists. The helpers find a user's vote and sum kokudaka by agree flag, which
 * GvGDoumeiConfirm uses to decide doumei.
 */
using NCMB;
using System.Collections.Generic;

public class GvGVote {

    private string objectId;
	private VoteType type;
	private string userId;
	private string userName;
	private int gvgBusyoId;
	private int gvgDaimyoId;
	private int kokudaka;
	private bool isAgree;
	private string targetObjId;
	private int targetType;

	public GvGVote(string objectId, VoteType type, string targetObjId, int targetType, string userId, string userName, int gvgBusyoId, int gvgDaimyoId, int kokudaka, bool isAgree)
	{
		this.ObjectId = objectId;
		this.Type = type;
		this.TargetObjId = targetObjId;
		this.TargetType = targetType;
		this.UserId = userId;
		this.UserName = userName;
		this.GvGBusyoId = gvgBusyoId;
		this.GvGDaimyoId = gvgDaimyoId;
		this.Kokudaka = kokudaka;
		this.IsAgree = isAgree;
	}

	/// <summary>
	/// Resolves the table name through GvGDataStore rather than using a fixed string.
	/// </summary>
	public static string Table {
		get {
			return GvGDataStore.getDBTableName ("gvgVote");
		}
	}

	public string ObjectId {
		get {
			return this.objectId;
		}
		set {
			this.objectId = value;
		}
	}

	public VoteType Type {
		get {
			return this.type;
		}
		set {
			this.type = value;
		}
	}

	public string UserId {
		get {
			return this.userId;
		}
		set {
			this.userId = value;
		}
	}

	public string UserName {
		get {
			return this.userName;
		}
		set {
			this.userName = value;
		}
	}

	public int GvGBusyoId {
		get {
			return this.gvgBusyoId;
		}
		set {
			this.gvgBusyoId = value;
		}
	}

	public int GvGDaimyoId {
		get {
			return this.gvgDaimyoId;
		}
		set {
			this.gvgDaimyoId = value;
		}
	}

	public int Kokudaka {
		get {
			return this.kokudaka;
		}
		set {
			this.kokudaka = value;
		}
	}

	public bool IsAgree {
		get {
			return this.isAgree;
		}
		set {
			this.isAgree = value;
		}
	}

	public string TargetObjId {
		get {
			return this.targetObjId;
		}
		set {
			this.targetObjId = value;
		}
	}

	public int TargetType {
		get {
			return this.targetType;
		}
		set {
			this.targetType = value;
		}
	}

	/// <summary>
	/// Column names used when reading and writing vote rows; each matches its property name.
	/// </summary>
	public class Column {
		public static string objectId = "objectId";
		public static string type = "type";
		public static string userId = "userId";
		public static string userName = "userName";
		public static string gvgBusyoId = "gvgBusyoId";
		public static string gvgDaimyoId = "gvgDaimyoId";
		public static string kokudaka = "kokudaka";
		public static string isAgree = "isAgree";
		public static string targetObjId = "targetObjId";
		public static string targetType = "targetType";
	}

	/// <summary>
	/// Linear scan by user id; an empty list gives false, and a null list throws when foreach runs.
	/// </summary>
	public static bool isExistVote (List<GvGVote> list, string userId) {
		foreach (GvGVote vote in list) {
			if (vote.userId == userId) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the first matching vote, or null if the user has no vote in the list.
	/// </summary>
	public static GvGVote getPlayerVote (List<GvGVote> list, string userId) {
		foreach (GvGVote vote in list) {
			if (vote.userId == userId) {
				return vote;
			}
		}
		return null;
	}

	/// <summary>
	/// Sums Kokudaka of the votes whose IsAgree equals the flag, starting from myKokudaka, then
	/// returns sum*100/max. Example: 200 agree and 100 disagree with max 600 and isAgree true gives
	/// 20000/600, about 33.3. The multiply is done in int before the cast, and max 0 yields
	/// infinity or NaN instead of throwing.
	/// </summary>
	public static float getPercentVote (List<GvGVote> list, int max, bool isAgree, int myKokudaka = 0) {
		int kokudaka = myKokudaka;
		foreach (GvGVote vote in list) {
			if (vote.IsAgree == isAgree) {
				kokudaka += vote.Kokudaka;
			}
		}
		return (float)(kokudaka * 100) / max;
	}

	/// <summary>
	/// Dummy takes value 0, so Doumei is 2 when cast to int.
	/// </summary>
	public enum VoteType {
		Dummy,
		Tsuihou,
		Doumei,
		Doumeihaki,
	}
}
