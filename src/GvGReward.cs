/*
 * Holds one reward master row: an inclusive rank range, a reward group, a quantity and a grade,
 * plus the table and column names used to read it. The properties pass values through without
 * checks, so a RankFrom above RankTo is stored as given.
 */
using PreviewLabs;

/// <summary>
/// GvGの報酬情報を保持するクラス
/// </summary>
public class GvGReward
{
	/// <summary>
	/// テーブル名
	/// </summary>
	public static string Table = "gvgRewardMaster";

	/// <summary>
	/// カラム
	/// </summary>
	public class Column
	{
		// ObjectId
		public static string objectId = "objectId";
		public static string rankFrom = "rankFrom";
		public static string rankTo = "rankTo";
		public static string grp = "grp";
		public static string qty = "qty";
		public static string rank = "rank";
	}

	/// <summary>
	/// Member names are also prefab names in GvGPopup.addItemSlot, so renaming a member changes
	/// which prefab is loaded.
	/// </summary>
	public enum GrpTyp
	{
		Dummy = 0,
		Shiro = 1,
		Busyo = 2,
		Kaho  = 3,
		Syokaijyo = 4,
		Money = 5,
		Stone = 6,
	}

	/// <summary>
	/// For most groups the member name is shown as the grade text, so names are visible to players.
	/// </summary>
	public enum RankTyp
	{
		Dummy = 0,
		S = 1,
		A = 2,
		B = 3,
		C = 4,
	}

	// 属性
	private string objectId;
	private int qty;
	private GrpTyp grp;		// 報酬物
	/// <summary>
	/// Both ends are inclusive; a row matches a rank r when RankFrom &lt;= r &lt;= RankTo.
	/// </summary>
	private int rankFrom;	// 順位の開始点
	private int rankTo;		// 順位の終了点
	private RankTyp rank;		// ランク

	public string ObjectId {
		get { return objectId; }
		set { objectId = value; }
	}

	public int RankFrom {
		get {
			return rankFrom;
		}
		set {
			rankFrom = value;
		}
	}

	public int RankTo {
		get {
			return rankTo;
		}
		set {
			rankTo = value;
		}
	}

	public GrpTyp Grp {
		get {
			return grp;
		}
		set {
			grp = value;
		}
	}

	public int Qty {
		get {
			return qty;
		}
		set {
			qty = value;
		}
	}

	public RankTyp Rank {
		get { return rank; }
		set { rank = value; }
	}

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public GvGReward(string ObjectId, int RankFrom, int RankTo, GrpTyp Grp, int Qty, RankTyp Rank)
	{
		this.ObjectId = ObjectId;
		this.RankFrom = RankFrom;
		this.RankTo = RankTo;
		this.Grp = Grp;
		this.Qty = Qty;
		this.Rank = Rank;
	}
}
