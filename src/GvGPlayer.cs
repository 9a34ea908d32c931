/*
 * Holds one GvG player row: column names, the table name, and stats for a user or a CPU-controlled
 * busyo. Every int and bool property passes the value through the inherited Mask on both set and
 * get, so the backing fields keep the masked form and reads should go through the properties. The
 * constructor derives RankId from KunkouAcm through GvGRank and flags CPU players by user id,
 * giving them the busyo's name. IsLogin and GetTotalHP compute their results from the current
 * state.
 */
using System;

public class GvGPlayer : SecureValue
{
	public class Column
	{
		public static string objectId = "objectId";
		public static string userId = "userId";
		public static string userName = "userName";
		public static string gvgDaimyoId = "gvgDaimyoId";
		public static string gvgBusyoId = "gvgBusyoId";
		public static string hp = "hp";
		public static string hpNow = "hpNow";
		public static string atk = "atk";
		public static string dfc = "dfc";
		public static string spd = "spd";
		public static string sakuLv = "sakuLv";
		public static string senpouLv = "senpouLv";
		public static string kunkou = "kunkou";
		public static string kunkouAcm = "kunkouAcm";
		public static string lastLogin = "lastLogin";
		public static string kassenKuniId = "kassenKuniId";
		public static string inKassen = "inKassen";
		public static string isDead = "isDead";
		public static string stagePlaceId = "stagePlaceId";
		public static string stageJinkeiId = "stageJinkeiId";
		public static string betray = "betray";
		public static string kunkouKassen = "kunkouKassen";
		public static string rewardFlag = "rewardFlag";
		public static string kassenDoumeiDaimyoId = "kassenDoumeiDaimyoId";
		public static string location = "location";//場所情報
	}

	private string objectId;
	private string userId;
	private string userName;
	private int gvgDaimyoId;
	private int gvgBusyoId;
	/// <summary>
	/// Not a column; set in the constructor and not updated when KunkouAcm changes later.
	/// </summary>
	private int rankId;
	private int hp;
	private int hpNow;
	private int atk;
	private int dfc;
	private int spd;
	private int sakuLv;
	private int senpouLv;
	private int kunkou;
	private int kunkouAcm;
	private DateTime lastLogin;
	private int kassenKuniId;
	/// <summary>
	/// Filled from the stageJinkeiId constructor argument and exposed as JinkeiId.
	/// </summary>
	private int jinkeiId;     // 城ID(京)
	private int stagePlaceId; //駅ID
	private int betray;       //裏切り
	private int kunkouKassen; // 価値
	private bool rewardFlag;
	private int kassenDoumeiDaimyoId; // 攻め込んでいる同盟の大名ID
	private int location;       //場所情報
	/// <summary>
	/// enemyGuildId, isAttack and isSoudaisyo have no column and are not set by the constructor.
	/// </summary>
	private int enemyGuildId;   //狙われている大名
	private bool isAttack;      //攻撃中の有無
	private bool isSoudaisyo;	//総大将の有無

	private bool isCPU; 		//CPU

	public GvGPlayer(string ObjectId, string UserId, string UserName, int GvGDaimyoId, int GvGBusyoId, int HP, int HPNow, int ATK, int DFC, int SPD, int SenpouLv, int SakuLv, int Kunkou, int KunkouAcm, DateTime LastLogin, int KassenKuniId,
		int stagePlaceId = 0, int stageJinkeiId = 0, int betray = 0, int kunkouKassen = 0, bool rewardFlag = false, int kassenDoumeiDaimyoId = 0, int location = 0)
	{
		this.ObjectId = ObjectId;
		this.UserId = UserId;

		this.UserName = UserName;

		this.GvGDaimyoId = GvGDaimyoId;
		this.GvGBusyoId = GvGBusyoId;

		GvGRank rank = new GvGRank();
		// Uses the raw KunkouAcm argument, since the KunkouAcm property is assigned further down.
		this.RankId = rank.getRankId(KunkouAcm);

		this.HP = HP;
		this.HPNow = HPNow;
		this.ATK = ATK;
		this.DFC = DFC;
		this.SPD = SPD;
		this.SenpouLv = SenpouLv;
		this.SakuLv = SakuLv;
		this.Kunkou = Kunkou;
		this.KunkouAcm = KunkouAcm;
		this.LastLogin = LastLogin;
		this.KassenKuniId = KassenKuniId;

		// UserId must be non-null here, because isCheckCpuByUserId reads its Length.
		this.IsCPU = isCheckCpuByUserId(UserId);
		this.StagePlaceId = stagePlaceId;
		this.JinkeiId = stageJinkeiId;
		this.Betray = betray;
		this.KunkouKassen = kunkouKassen;
		this.RewardFlag = rewardFlag;
		this.KassenDoumeiDaimyoId = kassenDoumeiDaimyoId;
		this.Location = location;

		// Runs after GvGBusyoId is set and overwrites the caller's UserName with the busyo name
		// for the current language.
		if (IsCPU)
		{
			BusyoInfoGet busyoInfoGet = new BusyoInfoGet();
			this.UserName = busyoInfoGet.getName(GvGBusyoId, AppUtil.getLangId() );
		}
	}

	public static string Table
	{
		get { return GvGDataStore.getDBTableName("gvgPlayer"); }
	}

	public string ObjectId { get => objectId; set => objectId = value; }
	public string UserId { get => userId; set => userId = value; }
	public string UserName { get => userName; set => userName = value; }
	public int GvGDaimyoId { get => Mask(gvgDaimyoId); set => gvgDaimyoId = Mask(value); }
	public int GvGBusyoId { get => Mask(gvgBusyoId); set => gvgBusyoId = Mask(value); }
	public int RankId { get => Mask(rankId); set => rankId = Mask(value); }
	public int HP { get => Mask(hp); set => hp = Mask(value); }
	public int HPNow { get => Mask(hpNow); set => hpNow = Mask(value); }
	public int ATK { get => Mask(atk); set => atk = Mask(value); }
	public int DFC { get => Mask(dfc); set => dfc = Mask(value); }
	public int SPD { get => Mask(spd); set => spd = Mask(value); }
	public int SakuLv { get => Mask(sakuLv); set => sakuLv = Mask(value); }
	public int SenpouLv { get => Mask(senpouLv); set => senpouLv = Mask(value); }
	public int Kunkou { get => Mask(kunkou); set => kunkou = Mask(value); }
	public int KunkouAcm { get => Mask(kunkouAcm); set => kunkouAcm = Mask(value); }
	public DateTime LastLogin { get => lastLogin; set => lastLogin = value; }
	public int KassenKuniId { get => Mask(kassenKuniId); set => kassenKuniId = Mask(value); }
	public int EnemyGuildId { get => Mask(enemyGuildId); set => enemyGuildId = Mask(value); }
	public bool IsAttack { get => Mask(isAttack); set => isAttack = Mask(value); }
	public int JinkeiId { get => Mask(jinkeiId); set => jinkeiId = Mask(value); }
	public int StagePlaceId { get => Mask(stagePlaceId); set => stagePlaceId = Mask(value); }
	public int Betray { get => Mask(betray); set => betray = Mask(value); }
	public bool IsSoudaisyo { get => Mask(isSoudaisyo); set => isSoudaisyo = Mask(value); }
	public bool IsCPU { get => Mask(isCPU); private set => isCPU = Mask(value); }
	public int KunkouKassen { get => Mask(kunkouKassen); set => kunkouKassen = Mask(value); }
	public bool RewardFlag { get => Mask(rewardFlag); set => rewardFlag = Mask(value); }
	public int KassenDoumeiDaimyoId { get => Mask(kassenDoumeiDaimyoId); set => kassenDoumeiDaimyoId = Mask(value); }
	public int Location { get => Mask(location); set => location = Mask(value); }

	/// <summary>
	/// CPUか
	/// </summary>
	/// <param name="userId"></param>
	/// <returns></returns>
	public static bool isCheckCpuByUserId(string userId)
	{
		int userIdLength = userId.Length;
		// A user counts as CPU when the id is empty, or exactly 8 characters long and starting
		// with "cpu". "cpu00001" counts; "cpu0001" (7 characters) and "xcpu0001" do not.
		return (userIdLength == 0 || (userIdLength == 8 && userId.IndexOf("cpu") == 0));
	}

	/// <summary>
	/// オンライン
	/// </summary>
	/// <returns></returns>
	public bool IsLogin()
	{
		// Counts whole minutes since LastLogin: 59 min 59 s gives 59 and is online, while 60 min
		// gives 60 and is not. A LastLogin in the future gives zero or a negative count, which is
		// also online.
		long tick = DateTime.Now.Ticks - this.LastLogin.Ticks;
		long outTicks = TimeSpan.TicksPerMinute;
		long outCount = tick / outTicks;

		bool isOnline = (outCount < 60);//60分以内

		return isOnline;
	}

	public int GetTotalHP()
	{
		GvGRank rank = new GvGRank();
		// Recomputes the rank from the current KunkouAcm instead of reading RankId, so later
		// changes to KunkouAcm are reflected.
		int rankId = rank.getRankId(KunkouAcm);

		int childHp = rank.getTotalChildHp(rankId, HP);
		// The total is the child HP that GvGRank gives for this rank and HP, plus the player's own
		// HP.
		return childHp + HP;
	}
}
