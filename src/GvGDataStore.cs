/*
 * Wraps the NCMB backend tables used by the GvG mode (players, kuni, shiro, toride, bouryaku,
 * gaikou, votes, chat, notifications, info, sync counters and rewards) behind one scene object
 * that is found or created by name. A battle is set up in stages: getMyGvGPlayer loads the local
 * record into myGvGPlayer, getGvGKuni or getGvGKuniForUpdate fills GvGKuniList, KassenKuniId is
 * set, and getKassenPlayerList then pages through candidate players, picks who joins, assigns
 * stage place and jinkei ids, and writes those back. clearKassenParam,
 * recoveryCPUPlayerHPForKassen and growUpCPUBusyo later act on whatever KassenKuniId holds at call
 * time. Large reads use the same paging pattern: pages of MAX_QUERY_LIMIT records, with Skip
 * advanced, repeated while a full page returns. Multi-write operations run as coroutines that wait
 * on counters decremented by save or delete callbacks, and report the last error seen.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using NCMB;
using System.Linq;

/// <summary>
/// Gvgデータストアクラス.
/// Gvgの各テーブルを扱う処理を記載
/// </summary>
public class GvGDataStore : MonoBehaviour
{
	#region シングルトンの実装.
	/// <summary>
	/// Written only when getInstance has to create the object; getInstance never reads it before
	/// searching the scene.
	/// </summary>
	private static GvGDataStore instance;
	/// <summary>
	/// Looks up the scene object named "GvGDataStore" on every call. If one exists, its component
	/// is returned; otherwise a new object with that name is created, so later calls find it by
	/// name.
	/// </summary>
	public static GvGDataStore getInstance() {
		GameObject obj = GameObject.Find("GvGDataStore");
		if (obj != null) {
			return obj.GetComponent<GvGDataStore>();
		} else {
			instance = new GameObject("GvGDataStore").AddComponent<GvGDataStore>();
		}
		return instance;
	}
    #endregion

    /// <summary>
    /// Per-daimyo CPU cap used in makeKassenPlayerList; CPUs already on the battle kuni and newly
    /// selected CPUs both count toward it.
    /// </summary>
    public int MAX_CPU_PLAYER = 12;
	public int maxGuildPlayer = 2;
	public int maxGuildNum = 3;
	public int testStartBusyoId = 1; // テスト時に作る武将のスタートid

    /// <summary>
    /// Read by clearKassenParamSyncLoop: when set, a dead player whose hpNow is below hp gets hpNow
    /// restored to hp during the clear.
    /// </summary>
    public bool isDebugAutoHpFull = true; // 戦死した武将の兵力を全回復する

    /// <summary>
    /// Row limit for the single-page lookups by user name and by user id list; those lookups do not
    /// page further.
    /// </summary>
    public const int GVG_PLAYER_LIMIT = 1000; // GvGのプレイヤー最大値
    public const int GVG_TORIDE_LIMIT = 1000; // GvGの通行止め最大値
	
    /// <summary>
    /// Created in Start and used by setKassenPlaceJinkeiId to find each daimyo's own busyo, so
    /// battle lists can only be built after Start has run.
    /// </summary>
    private Daimyo daimyo;
	/// <summary>
	/// Every player record fetched for the current battle, whether selected or not; the callbacks
	/// of getKassenPlayerList and updateKassenPlayerListForNextWave return this list.
	/// </summary>
	private List<GvGPlayer> listKassenAllPlayerInfo;
    /// <summary>
    /// Players chosen to take part in the battle, with assigned place and jinkei ids.
    /// </summary>
    private List<GvGPlayer> listKassenPlayerInfo;
    /// <summary>
    /// User ids of the chosen players, added in the same order as listKassenPlayerInfo.
    /// </summary>
    private List<string> listKassenPlayerId;
    private bool isDataLoaded = false;

    private string localPlayerId;
	private GvGPlayer localPlayerInfo;

	/// <summary>
	/// setKassenPlaceJinkeiId copies this field, not any method argument, onto every placed player.
	/// KassenKuniId must therefore be set before getKassenPlayerList or
	/// updateKassenPlayerListForNextWave runs.
	/// </summary>
	private int kassenKuniId; //自分が関わる、参戦する合戦地 (合戦地だけを見て色んな判断を行うので一番重要なパラメータ)
	/// <summary>
	/// Maps each kuni to the daimyo that owns it. It stays null until getGvGKuni or
	/// getGvGKuniForUpdate runs. Ownership checks, doumei checks and location helpers all scan it.
	/// </summary>
	public List<GvGKuni> GvGKuniList;
	/// <summary>
	/// Owner of the battle kuni. getKassenPlayerList sets it, and the next-wave rebuild uses it to
	/// decide which side each player is on.
	/// </summary>
	private int kassenTargetDaimyoId; //合戦地を治める大名のID
	private GvGInfo gvgInfo;
	private GvGShiro kassenShiro;
	private List<GvGToride> listKassenToride;

	/// <summary>
	/// Set false when getGvGKuni starts and true only after a successful load, so callers can poll
	/// it.
	/// </summary>
	private bool isInitGvGKuni = false;
	public bool IsInitGvGKuni {
		get { return isInitGvGKuni; }
	}

    /// <summary>
    /// Stays -1 until getMyGvGPlayer succeeds, then holds how many records matched the user id; 0
    /// means the user has no GvG record yet.
    /// </summary>
    public int gvgMyPlayerCount = -1; // 自分のレコードの数

    private GvGPlayer myGvGPlayer;
    public GvGPlayer MyGvGPlayer {
		get { return myGvGPlayer; }
	}

    /// <summary>
    /// Shared with clearKassenParamSyncLoop: starts at -1 so the wait cannot pass before the query
    /// answers, then counts down one per finished save.
    /// </summary>
    private int clearKassenParamSyncCountPlayer;
    /// <summary>
    /// Last error from the clear query or any of its saves; null if every step succeeded.
    /// </summary>
    private NCMBException clearKassenParamSyncResult;

    /// <summary>
    /// Outstanding player updates in destroyDaimyoLoop; destroyDaimyo waits until this reaches 0.
    /// </summary>
    private int destroyDaimyoCount;
    /// <summary>
    /// Last error seen during a daimyo wipe.
    /// </summary>
    private NCMBException destroyDaimyoResult;
    /// <summary>
    /// Per-daimyo count of human players, filled by getGvGPlayerCountByDaimyoLoop. It is never
    /// cleared there, so each call adds to the counts from earlier calls.
    /// </summary>
    public Dictionary<int, int> dic = new Dictionary<int, int>();

    /// <summary>
    /// Ally daimyo list saved by checkKassenStatus and its Photon variant and read by
    /// isDoumeiDaimyoIdForKassen.
    /// </summary>
    private List<int> listDoumeiDaimyoIdForKassen;
    public bool isUseDebugTableSetting = false; // テストでテーブルを書き換えて使うかどうか
    private bool isUseDebugTable = false; // テストでテーブルを書き換えて使うかどうか
    public bool IsUseDebugTable {
        get { return isUseDebugTable; }
    }

    /// <summary>
    /// Resolves a table name through the singleton's debug flag; reaching getInstance may create
    /// the store object.
    /// </summary>
    public static string getDBTableName(string name)
    {
        bool isUseDebugTable = getInstance().IsUseDebugTable;
        return getDBTableName(isUseDebugTable, name);
    }

    /// <summary>
    /// With the flag on, the fixed prefix is prepended: name "X" becomes "testX"; with it off the
    /// name is returned unchanged.
    /// </summary>
    public static string getDBTableName(bool isUseDebugTable, string name)
    {
        return (isUseDebugTable) ? (PREFIX_DEBUG_TABLE + name) : name;
    }

    public List<GvGPlayer> ListKassenAllPlayerInfo {
        get { return listKassenAllPlayerInfo; }
    }

    public List<GvGPlayer> ListKassenPlayerInfo
    {
        get { return listKassenPlayerInfo; }
    }
    public List<string> ListKassenPlayerId
    {
        get { return listKassenPlayerId; }
    }

    public bool isLoaded()
    {
        return isDataLoaded;
    }

    /// <summary>
    /// Setting the id also refreshes LocalPlayerInfo from ListKassenAllPlayerInfo through
    /// registerLocalPlayerId.
    /// </summary>
    public string LocalPlayerId
    {
        get
        {
            return localPlayerId;
        }
        set
        {
            registerLocalPlayerId(value);
        }
    }

    public GvGPlayer LocalPlayerInfo
    {
        get
        {
            return localPlayerInfo;
        }
    }

    public int KassenKuniId
    {
        get
        {
            return kassenKuniId;
        }
        set
        {
            kassenKuniId = value;
        }
    }

    public int KassenTargetDaimyoId
    {
        get
        {
            return kassenTargetDaimyoId;
        }
        set
        {
            kassenTargetDaimyoId = value;
        }
    }

    public GvGInfo GvGInfo
    {
        get
        {
            return gvgInfo;
        }
        set
        {
            gvgInfo = value;
        }
    }

    public GvGShiro KassenShiro
    {
        get
        {
            return kassenShiro;
        }
        set
        {
            kassenShiro = value;
        }
    }

    public List<GvGToride> ListKassenToride
    {
        get
        {
            return listKassenToride;
        }
        set
        {
            listKassenToride = value;
        }
    }

    /// <summary>
    /// Page size for paged queries. A page with exactly this many rows is taken as a sign that more
    /// may follow.
    /// </summary>
    private static int MAX_QUERY_LIMIT = 1000;
    // 上記を使っている箇所はループにて nest処理で回してる
    private static float INTERVAL_DB_UPDATE = 0.02f; // DBアクセスのインターバル
    /// <summary>
    /// Multiplier used to pack a daimyo id and a player count into one int: daimyo 7 with 1 player
    /// becomes 7 * 1000 + 1 = 7001. This decodes correctly only while the count stays below 1000.
    /// </summary>
    private static int RATE_MERGE_DAIMYO_ID = 1000; // daimyoid + playernum を作る際の係数

    /// <summary>
    /// Prefix prepended to table names when debug tables are used.
    /// </summary>
    private static string PREFIX_DEBUG_TABLE = "test"; // デバック用テーブルのプレフィクス

    // Use this for initialization
    void Awake()
    { }

	/// <summary>
	/// Creates the Daimyo helper that setKassenPlaceJinkeiId depends on.
	/// </summary>
	void Start () {
        daimyo = new Daimyo();
    }
	
    // Update is called once per frame
	void Update () {
		
	}

    /// <summary>
    /// Starts building the battle roster for one kuni. MyGvGPlayer must already be loaded. The
    /// three roster lists are replaced with new empty instances before the first page is requested,
    /// so references taken earlier keep their old contents. The callback receives
    /// ListKassenAllPlayerInfo, not the selected list.
    /// </summary>
    public void getKassenPlayerList(int kassenKuniId, int kuniDaimyoId, int kassenDoumeiDaimyoId, GvGDataStoreCallback callback)
    {
        // The setter looks the id up in the previous all-player list; the next statement then sets
        // localPlayerInfo straight to MyGvGPlayer, so the result does not depend on that stale
        // list.
        LocalPlayerId = MyGvGPlayer.UserId;
        localPlayerInfo = MyGvGPlayer;
        // Saved for the next-wave rebuild, which has no owner argument of its own.
        KassenTargetDaimyoId = kuniDaimyoId;

        listKassenPlayerId = new List<string>();
        listKassenPlayerInfo = new List<GvGPlayer>();
        listKassenAllPlayerInfo = new List<GvGPlayer>();

        getKassenPlayerListLoop(0, null, kassenKuniId, kuniDaimyoId, kassenDoumeiDaimyoId, callback);
    }

    /// <summary>
    /// Fetches one page of candidate players and calls itself for the next page. The accumulated
    /// raw records travel in the list argument, which is created on the first answer.
    /// </summary>
    private void getKassenPlayerListLoop(int skip, List<NCMBObject> list, int kassenKuniId,
                        int kuniDaimyoId, int kassenDoumeiDaimyoId, GvGDataStoreCallback callback)
    {
        int limit = MAX_QUERY_LIMIT;
        List<NCMBQuery<NCMBObject>> queries = new List<NCMBQuery<NCMBObject>>();
        // First branch of the OR: every player of the local player's daimyo.
        NCMBQuery<NCMBObject> myQuery = new NCMBQuery<NCMBObject>(GvGPlayer.Table);
        myQuery.WhereEqualTo(GvGPlayer.Column.gvgDaimyoId, myGvGPlayer.GvGDaimyoId);
        queries.Add(myQuery);
        // The defender's players are added as a second branch only when the local daimyo does not
        // own the kuni; otherwise the first branch already covers them.
        if (myGvGPlayer.GvGDaimyoId != kuniDaimyoId)
        {     
            NCMBQuery<NCMBObject> enemyQuery = new NCMBQuery<NCMBObject>(GvGPlayer.Table);
            enemyQuery.WhereEqualTo(GvGPlayer.Column.gvgDaimyoId, kuniDaimyoId);
            queries.Add(enemyQuery);
        }
        // Last branch: everyone flagged in battle on this kuni. With own daimyo 3, owner 5 and
        // kuni 12, the combined query matches daimyo 3 OR daimyo 5 OR (inKassen and kassenKuniId
        // 12).
        NCMBQuery<NCMBObject> KassenKuniQuery = new NCMBQuery<NCMBObject>(GvGPlayer.Table);
        KassenKuniQuery.WhereEqualTo(GvGPlayer.Column.inKassen, true);
        KassenKuniQuery.WhereEqualTo(GvGPlayer.Column.kassenKuniId, kassenKuniId);
        queries.Add(KassenKuniQuery);
        NCMBQuery<NCMBObject> mainQuery = NCMBQuery<NCMBObject>.Or(queries);
        mainQuery.Limit = limit;
        mainQuery.Skip = skip;
        mainQuery.FindAsync((List<NCMBObject> objList, NCMBException e) =>
        {
            // On a query error the callback gets the all-player list, which is still empty because
            // it is filled only in makeKassenPlayerList.
            if (e != null)
            {
                Debug.Log("Ther is no user : exception");
                Debug.Log(e.ErrorMessage);
                if (callback != null)
                {
                    callback(e, listKassenAllPlayerInfo);
                }
                return;
            }

            if (list == null)
            {
                list = new List<NCMBObject>();
            }
            int count = objList.Count;
            // Skip grows by the rows actually received. Pages of 1000, 1000 and 240 mean requests
            // at skip 0, 1000 and 2000, and 2240 records in total.
            skip += count;
            list.AddRange(objList);
            Debug.Log(string.Format("limit:{0} skip:{1} count:{2} listcount:{3}", limit, skip, count, list.Count));
            // A full page triggers another request; a short page means the data is complete, and
            // processing moves to a coroutine because the write-back step yields between saves.
            if (objList.Count == limit)
            {
                getKassenPlayerListLoop(skip, list, kassenKuniId, kuniDaimyoId, kassenDoumeiDaimyoId, callback);
            }
            else
            {
                StartCoroutine(makeKassenPlayerList(list, kuniDaimyoId, kassenKuniId, kassenDoumeiDaimyoId, callback));
            }
        });
    }

    /// <summary>
    /// Turns the raw records into the battle roster in stages. It records place and jinkei ids
    /// already used on this kuni, clears stranded CPUs of the local daimyo, selects participants,
    /// trims CPUs over the cap, makes sure each newly joining daimyo has a soudaisyo, and then
    /// saves every participant's slot one by one. The callback runs only after all saves have
    /// answered.
    /// </summary>
    private IEnumerator makeKassenPlayerList(List<NCMBObject> objList, int kuniDaimyoId,
                                                int kassenKuniId, int kassenDoumeiDaimyoId, GvGDataStoreCallback callback)
    {
        int currentPlayerDaimyoId = MyGvGPlayer.GvGDaimyoId;
        int placeIdCounter = 1;
        bool isMyPlayerAttack = MyGvGPlayer.IsAttack;
        Dictionary<int, int> dicPlaceId = new Dictionary<int, int>();
        // The defending daimyo is seeded with place 0 so attackers get places from 1 upward.
        dicPlaceId.Add(kuniDaimyoId, 0);
        Dictionary<int, int> dicJinkeiId = new Dictionary<int, int>();
        List<int> listInKassenDaimyo = new List<int>();
        // A nonzero ally daimyo id means the local player joins as an ally of another daimyo,
        // which changes the selection rules below.
        bool isDoumei = (kassenDoumeiDaimyoId != 0);
        int playerDaimyoId;

        //合戦中と、同じ大名と、敵対して国盗り中でたい国の大名が含まれる
        foreach (NCMBObject gvgObj in objList)
        {
            GvGPlayer gvgPlayer = createGvGPlayer(gvgObj);
            listKassenAllPlayerInfo.Add(gvgPlayer);
            playerDaimyoId = gvgPlayer.GvGDaimyoId;
            // Only players already fighting on this kuni seed the dictionaries, so newly added
            // players continue numbering from what is already on the field.
            if (gvgPlayer.KassenKuniId == kassenKuniId)
            {
                bool isRollbckPre = false;
                // A daimyo's place id comes from the first of its records met here; later records
                // of the same daimyo do not change it.
                if (!dicPlaceId.ContainsKey(gvgPlayer.GvGDaimyoId))
                {
                    dicPlaceId.Add(gvgPlayer.GvGDaimyoId, gvgPlayer.StagePlaceId);
                    if (placeIdCounter <= gvgPlayer.StagePlaceId)
                    {
                        placeIdCounter = gvgPlayer.StagePlaceId + 1;
                    }
                    isRollbckPre = true;
                } 
                // Keeps the highest jinkei id seen per daimyo. If members already hold 0 and 2,
                // the stored value is 2 and setKassenPlaceJinkeiId gives the next new member 3.
                if (!dicJinkeiId.ContainsKey(gvgPlayer.GvGDaimyoId))
                {
                    dicJinkeiId.Add(gvgPlayer.GvGDaimyoId, gvgPlayer.JinkeiId);
                    isRollbckPre = true;
                } else if (dicJinkeiId[gvgPlayer.GvGDaimyoId] < gvgPlayer.JinkeiId) {
                    dicJinkeiId[gvgPlayer.GvGDaimyoId] = gvgPlayer.JinkeiId;
                    isRollbckPre = true;
                }
                // The flag only decides whether the dictionaries are logged after a change.
                if (isRollbckPre)
                {
                    Debug.Log("PRE dicJinkeiId:" + dicJinkeiId.ToStringFull() + "\nPRE dicPlaceId :" + dicPlaceId.ToStringFull());
                }
            }
        }

        // Runs before selection so that local-daimyo CPUs stranded on a kuni with no human left
        // are treated as free (kuni 0) and can be picked.
        checkAndRepairCPUBusyo(listKassenAllPlayerInfo, currentPlayerDaimyoId);
        HashSet<int> hashDaimyoId = new HashSet<int>();
        Dictionary<int, int> dicCPUCount = new Dictionary<int, int>();

        // Selection. Free players are kept only if they belong to the local daimyo or the kuni
        // owner. Other engaged players are never re-added; they are only counted. The local player
        // is always considered.
        foreach (GvGPlayer gvgPlayer in listKassenAllPlayerInfo)
        {
            playerDaimyoId = gvgPlayer.GvGDaimyoId;
            //自分と、自分と同じ大名を探す
            if (gvgPlayer.KassenKuniId == 0)
            {
                // Free players of a third daimyo are not part of this battle.
                if (playerDaimyoId != currentPlayerDaimyoId && playerDaimyoId != kuniDaimyoId)
                {
                    continue;
                }
            } else
            {
                // Someone else's record that is already engaged somewhere is skipped. If it is
                // engaged on this kuni, its daimyo is marked as already present, and CPUs are also
                // counted toward the cap.
                if (gvgPlayer.UserId != MyGvGPlayer.UserId)
                {
                    if (gvgPlayer.KassenKuniId == kassenKuniId && gvgPlayer.IsCPU)
                    {
                        if (dicCPUCount.ContainsKey(playerDaimyoId))
                        {
                            ++dicCPUCount[playerDaimyoId];
                        } else
                        {
                            dicCPUCount[playerDaimyoId] = 1;
                        }
                        Debug.Log(gvgPlayer.UserName + " is already in battlearea. " + dicCPUCount[playerDaimyoId]);
                        if (!listInKassenDaimyo.Contains(playerDaimyoId))
                        {
                            listInKassenDaimyo.Add(playerDaimyoId);
                        }
                    } else if (gvgPlayer.KassenKuniId == kassenKuniId) {
                        if (!listInKassenDaimyo.Contains(playerDaimyoId))
                        {
                            listInKassenDaimyo.Add(playerDaimyoId);
                        }
                    }
                    continue;
                }
            }
            // Teammates of the local daimyo: humans join on their own, so only CPUs are taken. No
            // teammates are taken when joining as an ally.
            if (currentPlayerDaimyoId == playerDaimyoId && gvgPlayer.UserId != MyGvGPlayer.UserId)
            {
                if (!gvgPlayer.IsCPU)
                {
                    Debug.Log("skip - same daimyo & no cpu");
                    continue;
                }  else
                {
                    if (isDoumei)
                    {
                        Debug.Log("skip - same daimyo & cpu for doumei");
                        continue;
                    }
                    if (isMyPlayerAttack)
                    {
                        Debug.Log("select:same daimyo & cpu");
                    }
                    else
                    {
                        Debug.Log("select:same daimyo & cpu");
                    }
                }
            }
            // Records of other daimyo: none when joining as an ally, and only CPUs, only when the
            // local player is attacking.
            if (currentPlayerDaimyoId != playerDaimyoId)
            {
                if (isDoumei)
                {
                    Debug.Log("skip - enemy for doumei");
                    continue;
                } else if (gvgPlayer.IsCPU && isMyPlayerAttack)
                {
                    Debug.Log("select:target cpu");
                } else
                {
                    Debug.Log("skip - enemy & (no_cpu or attack)");
                    continue;
                }
            }

            // Anyone not belonging to the kuni owner is an attacker. In ally mode the local player
            // keeps the stored side and carries the ally daimyo id.
            gvgPlayer.IsAttack = !(kuniDaimyoId == playerDaimyoId);
            if (isDoumei && (gvgPlayer.UserId == MyGvGPlayer.UserId))
            {
                gvgPlayer.IsAttack = MyGvGPlayer.IsAttack;
                gvgPlayer.KassenDoumeiDaimyoId = kassenDoumeiDaimyoId;
            }
            // Assigns jinkei, place, enemy, kuni and soudaisyo values on the in-memory record.
            setKassenPlaceJinkeiId(dicPlaceId, dicJinkeiId, gvgPlayer, kuniDaimyoId);
            listKassenPlayerId.Add(gvgPlayer.UserId);
            listKassenPlayerInfo.Add(gvgPlayer);

            // Swaps the cached local record for this updated instance so later reads see the
            // assigned slot.
            if (MyGvGPlayer.UserId == gvgPlayer.UserId)
            {
                myGvGPlayer = gvgPlayer;
                localPlayerInfo = gvgPlayer;
            }
            // Daimyo that got at least one new participant; only these go through the cap and
            // soudaisyo steps.
            hashDaimyoId.Add(playerDaimyoId);
            // Adds to the count of CPUs already on this kuni. With 10 already fighting and 5
            // selected for daimyo 3, the total is 15, above 12, so 3 are removed.
            if (gvgPlayer.IsCPU)
            {
                if (dicCPUCount.ContainsKey(playerDaimyoId))
                {
                    ++dicCPUCount[playerDaimyoId];
                }
                else
                {
                    dicCPUCount[playerDaimyoId] = 1;
                }
            }
        }

        foreach (int daimyoId in hashDaimyoId)
        {
            // Removal works only on listKassenPlayerInfo, so CPUs already on the field are never
            // dropped here.
            if (dicCPUCount.ContainsKey(daimyoId) && dicCPUCount[daimyoId] > MAX_CPU_PLAYER)
            {
                removeOverCPUBusyo(daimyoId, dicCPUCount[daimyoId] - MAX_CPU_PLAYER, listKassenPlayerInfo);
            }
            // Daimyo already fighting on this kuni skip the soudaisyo election and keep their
            // current arrangement.
            if (listInKassenDaimyo.Contains(daimyoId))
            {
                continue;
            }
            bool isExistSoudaisyoCPU = false;
            List<GvGPlayer> listCPUPlayer = new List<GvGPlayer>();

            foreach (GvGPlayer gvgPlayer in listKassenPlayerInfo)
            {
                if (gvgPlayer.IsCPU && gvgPlayer.GvGDaimyoId == daimyoId)
                {
                    if (gvgPlayer.IsSoudaisyo)
                    {
                        isExistSoudaisyoCPU = true;
                    }
                    else
                    {
                        listCPUPlayer.Add(gvgPlayer);
                    }
                }
            }
            // When no selected CPU of the daimyo is soudaisyo, the candidate with the highest
            // accumulated kunkou is promoted; on a tie the earlier one in the list wins.
            if (!isExistSoudaisyoCPU)
            {
                GvGPlayer controlSoudaisyoBusyo = null;
                if (daimyoId == myGvGPlayer.GvGDaimyoId)
                {
                    // The local player becomes a candidate when the daimyo is the local one, even
                    // though the record is not a CPU.
                    listCPUPlayer.Add(myGvGPlayer);
                }
                foreach (GvGPlayer cpuGvGPlayer in listCPUPlayer)
                {
                    if (controlSoudaisyoBusyo == null)
                    {
                        controlSoudaisyoBusyo = cpuGvGPlayer;
                    }
                    else if (controlSoudaisyoBusyo.KunkouAcm < cpuGvGPlayer.KunkouAcm)
                    {
                        controlSoudaisyoBusyo = cpuGvGPlayer;
                    }
                }
                controlSoudaisyoBusyo.IsSoudaisyo = true;
            }
        }
        // The counter starts at the number of participants and each save callback lowers it. The
        // coroutine waits for 0, so the callback never fires while writes are still pending.
        NCMBException eResult = null;
        int count = listKassenPlayerInfo.Count;
        foreach (GvGPlayer gvgPlayer in listKassenPlayerInfo)
        {
            if (gvgPlayer.IsSoudaisyo)
            {
                // A soudaisyo's jinkei id is replaced by the slot index GvGPlayerInstance gives
                // for its stage place.
                gvgPlayer.JinkeiId = GvGPlayerInstance.getIndexForSoudaisyo(gvgPlayer.StagePlaceId);
            }
            updateKassenInfo(gvgPlayer.ObjectId, kassenKuniId,
                                gvgPlayer.StagePlaceId, gvgPlayer.JinkeiId,
                                gvgPlayer.KassenDoumeiDaimyoId, (NCMBException e) =>
                              {
                                  if (e != null)
                                  {
                                      eResult = e;
                                  }
                                  --count;
                              });
            // Spaces the saves 0.02 s apart, so 50 participants take about one second just to
            // issue.
            yield return new WaitForSeconds(INTERVAL_DB_UPDATE);
        }
        // With no participants the counter is already 0 and the wait ends at once.
        yield return new WaitUntil(() => count == 0);
        if (callback != null)
        {
            callback(eResult, listKassenAllPlayerInfo);
        } 
    }

    /// <summary>
    /// Removes up to removeCount randomly chosen non-soudaisyo CPUs of one daimyo from the given
    /// list. It stops early when fewer are eligible: asked for 3 with 2 eligible, it removes 2.
    /// </summary>
    private void removeOverCPUBusyo(int daimyoId, int removeCount, List<GvGPlayer> listPlayer)
    {
        Debug.Log("removeOverCPUBusyo: before " + listPlayer.Count);
        List<GvGPlayer> listCPU = new List<GvGPlayer>();
        bool isExistSoudaisyoCPU = false;
        foreach (GvGPlayer gvgPlayer in listPlayer)
        {
            if (gvgPlayer.IsCPU && gvgPlayer.GvGDaimyoId == daimyoId)
            {
                if (gvgPlayer.IsSoudaisyo)
                {
                    isExistSoudaisyoCPU = true;
                } else
                {
                    listCPU.Add(gvgPlayer);
                }
            }
        }
        for (int count = 0; count < removeCount && listCPU.Count > 0; ++count)
        {
            int index = UnityEngine.Random.Range(0, listCPU.Count);
            GvGPlayer removePlayer = listCPU[index];
            listCPU.Remove(removePlayer);
            listPlayer.Remove(removePlayer);
        }
        Debug.Log("removeOverCPUBusyo: after  " + listPlayer.Count + " cpu:" + listCPU.Count);
    }

    /// <summary>
    /// For each kuni where the given daimyo has CPUs engaged, it checks whether any human other
    /// than the local player is on that kuni. If there is none, those CPUs get KassenKuniId 0 in
    /// memory only; nothing is saved. Example: own CPUs on kuni 4 and 9, with a human only on 4,
    /// means the CPUs on 9 become free.
    /// </summary>
    private void checkAndRepairCPUBusyo(List<GvGPlayer> listAllPlayer, int daimyoId)
    {
        List<GvGPlayer> listCPUPlayer = new List<GvGPlayer>();
        HashSet<int> hashKuniId = new HashSet<int>();
        foreach (GvGPlayer gvgPlayer in listAllPlayer)
        {
            if (gvgPlayer.GvGDaimyoId == daimyoId && gvgPlayer.IsCPU
                && gvgPlayer.KassenKuniId != 0) {
                listCPUPlayer.Add(gvgPlayer);
                hashKuniId.Add(gvgPlayer.KassenKuniId);
            }
        }
        foreach (int kuniId in hashKuniId)
        {
            bool isExistOtherDaimyoPlayer = false;
            foreach (GvGPlayer gvgPlayer in listAllPlayer)
            {
                if (gvgPlayer.KassenKuniId == kuniId
                    && !(gvgPlayer.IsCPU) && (gvgPlayer.UserId != MyGvGPlayer.UserId)) {
                    isExistOtherDaimyoPlayer = true;
                    break;
                }
            }
            if (!isExistOtherDaimyoPlayer)
            {
                foreach (GvGPlayer gvgPlayer in listCPUPlayer)
                {
                    if (kuniId == gvgPlayer.KassenKuniId)
                    {
                        gvgPlayer.KassenKuniId = 0;
                    }
                }
            }
        }
    }


    /// <summary>
    /// Rebuilds the roster for the next wave from everyone currently on KassenKuniId. It reads a
    /// single page of up to 1000 rows and recomputes sides and slots with fresh dictionaries seeded
    /// with the defender at place 0. Each slot is saved without waiting, and the matching entries
    /// in the all-player list are replaced. The roster lists must exist, so getKassenPlayerList has
    /// to have run. On a query error the lists are left as they were and the callback still
    /// receives the error.
    /// </summary>
    public void updateKassenPlayerListForNextWave(GvGDataStoreCallback callback)
    {
        Dictionary<int, int> dicPlaceId = new Dictionary<int, int>();
        dicPlaceId.Add(KassenTargetDaimyoId, 0);
        Dictionary<int, int> dicJinkeiId = new Dictionary<int, int>();

        NCMBQuery<NCMBObject> KassenKuniQuery = new NCMBQuery<NCMBObject>(GvGPlayer.Table);
        KassenKuniQuery.Limit = MAX_QUERY_LIMIT;
        KassenKuniQuery.WhereEqualTo(GvGPlayer.Column.kassenKuniId, KassenKuniId);
        KassenKuniQuery.FindAsync((List<NCMBObject> objList, NCMBException e) =>
        {
            if (e != null)
            {
                UnityEngine.Debug.LogError("updateKassenPlayerListForNextWave:" + e.ErrorMessage);
            }
            else
            {
                listKassenPlayerId.Clear();
                listKassenPlayerInfo.Clear();
                foreach (NCMBObject gvgObj in objList)
                {
                    GvGPlayer gvgPlayer = createGvGPlayer(gvgObj);
                    // An ally id decides the side in place of the own daimyo: with target 5, a
                    // daimyo-3 player allied to 5 counts as a defender.
                    gvgPlayer.IsAttack = !(KassenTargetDaimyoId == gvgPlayer.GvGDaimyoId);
                    if (gvgPlayer.KassenDoumeiDaimyoId != 0)
                    {
                        gvgPlayer.IsAttack = !(KassenTargetDaimyoId == gvgPlayer.KassenDoumeiDaimyoId);
                    }
                    setKassenPlaceJinkeiId(dicPlaceId, dicJinkeiId, gvgPlayer, KassenTargetDaimyoId);
                    // Fire-and-forget save; a failure is only logged inside updateKassenInfo.
                    updateKassenInfo(gvgPlayer.ObjectId, kassenKuniId, 
                                        gvgPlayer.StagePlaceId, gvgPlayer.JinkeiId, 
                                        gvgPlayer.KassenDoumeiDaimyoId, null);
                    listKassenPlayerId.Add(gvgPlayer.UserId);
                    listKassenPlayerInfo.Add(gvgPlayer);
                    // The local record is matched by object id here, whereas the initial build
                    // matches by user id.
                    if (MyGvGPlayer.ObjectId == gvgPlayer.ObjectId)
                    {
                        myGvGPlayer = gvgPlayer;
                        localPlayerInfo = gvgPlayer;
                    }
                    updateListKassenAllPlayerList(gvgPlayer);
                }
            }
            if (callback != null)
            {
                callback(e, listKassenAllPlayerInfo);
            }
        });
    }

    /// <summary>
    /// Gives one player its battle slot. Jinkei ids run per daimyo from 0 (the first member gets 0,
    /// the next 1) or continue after a preloaded maximum. Defenders get place 0 and enemy -1. Each
    /// attacking daimyo gets a place the first time it is seen, equal to the number of daimyo
    /// already in the dictionary: with {5:0}, daimyo 3 gets 1 and then daimyo 8 gets 2. A CPU whose
    /// busyo is its daimyo's own busyo for the current scenario is marked soudaisyo, so GvGInfo
    /// must be loaded.
    /// </summary>
    private void setKassenPlaceJinkeiId(Dictionary<int, int> dicPlaceId, Dictionary<int, int> dicJinkeiId, GvGPlayer gvgPlayer, int kuniDaimyoId)
    {
        int daimyoId = gvgPlayer.GvGDaimyoId;
        bool isAttack = gvgPlayer.IsAttack;
        int enemyGuildId = isAttack ? kuniDaimyoId : -1;
        bool isSoudaisyo = (gvgPlayer.IsCPU && gvgPlayer.GvGBusyoId == daimyo.getDaimyoBusyoId(gvgPlayer.GvGDaimyoId, this.GvGInfo.ScenarioId));

        if (dicJinkeiId.ContainsKey(daimyoId))
        {
            dicJinkeiId[daimyoId]++;
        }
        else
        {
            dicJinkeiId.Add(daimyoId, 0);
        }
        gvgPlayer.JinkeiId = dicJinkeiId[daimyoId];
        int placeId = 0;
        if (isAttack)
        {
            if (!dicPlaceId.ContainsKey(daimyoId))
            {
                dicPlaceId.Add(daimyoId, dicPlaceId.Keys.Count);
            }
            placeId = dicPlaceId[daimyoId];
        }
        Debug.Log("dicJinkeiId:" + dicJinkeiId.ToStringFull() + "\ndicPlaceId :" + dicPlaceId.ToStringFull());
        gvgPlayer.IsAttack = isAttack;
        gvgPlayer.EnemyGuildId = enemyGuildId;
        gvgPlayer.StagePlaceId = placeId;
        gvgPlayer.KassenKuniId = kassenKuniId;
        gvgPlayer.IsSoudaisyo = isSoudaisyo;
        Debug.Log("daimyo:" + daimyoId + "enemyDaimyo:" + enemyGuildId + " isAttack:" + isAttack + " jinkei:" + gvgPlayer.JinkeiId + " place:" + placeId);
    }

    /// <summary>
    /// Sets the kuni in memory and saves only that column, without a callback.
    /// </summary>
    private void setKassenKuniId(GvGPlayer gvgPlayer, int kuniId)
    {
        gvgPlayer.KassenKuniId = kuniId;
        NCMBObject gvgUpdateClass = new NCMBObject(GvGPlayer.Table);
        gvgUpdateClass.ObjectId = gvgPlayer.ObjectId;
        gvgUpdateClass[GvGPlayer.Column.kassenKuniId] = kuniId;
        gvgUpdateClass.SaveAsync();
        Debug.Log("update kassenKuniId:" + kuniId + "(" + gvgPlayer.UserName + ":" + gvgPlayer.UserId +")");
    }

    /// <summary>
    /// Linear search of the all-player list by user id; returns null when the list is not loaded or
    /// has no match.
    /// </summary>
    public GvGPlayer getPlayerInfo(string playerId)
    {
        if (ListKassenAllPlayerInfo != null)
        {
            foreach (GvGPlayer gvgPlayer in ListKassenAllPlayerInfo)
            {
                if (gvgPlayer.UserId == playerId)
                {
                    return gvgPlayer;
                }
            }
        }
        return null;
    }

    public void registerLocalPlayerId(string playerId)
    {
        localPlayerId = playerId;
        localPlayerInfo = getPlayerInfo(playerId);
    }

    private static GvGKuni createGvGKuni(NCMBObject obj) {
		int gvgKuniId = Convert.ToInt32(obj[GvGKuni.Column.gvgKuniId]);
		int gvgKuniDaimyoId = Convert.ToInt32(obj[GvGKuni.Column.gvgDaimyoId]);
		return new GvGKuni(gvgKuniId, gvgKuniDaimyoId);
	}

	/// <summary>
	/// Clears the list and the ready flag at once and fills them asynchronously. Readers see an
	/// empty list until IsInitGvGKuni turns true, and on error the flag stays false.
	/// </summary>
	public void getGvGKuni() {
        isInitGvGKuni = false;
		NCMBQuery<NCMBObject> gvgKuniQuery = new NCMBQuery<NCMBObject>(GvGKuni.Table);

		GvGKuniList = new List<GvGKuni>();

		gvgKuniQuery.FindAsync((List<NCMBObject> objList ,NCMBException e) => {
			if (e != null) {
				Debug.Log("Ther is no user : exception");
			} else {
				foreach (NCMBObject obj in objList) {
					GvGKuni gvgKuni = createGvGKuni(obj);
					GvGKuniList.Add(gvgKuni);
				}
				isInitGvGKuni = true;
			}
		});
	}

	/// <summary>
	/// Unlike getGvGKuni, it builds a new list and swaps it in only on success, so GvGKuniList
	/// stays usable during the request. The callback gets an empty list on error.
	/// </summary>
	public void getGvGKuniForUpdate(GvGDataStoreCallback<GvGKuni> callback) {
		NCMBQuery<NCMBObject> gvgKuniQuery = new NCMBQuery<NCMBObject>(GvGKuni.Table);
		gvgKuniQuery.FindAsync((List<NCMBObject> objList ,NCMBException e) => {
			List<GvGKuni> list = new List<GvGKuni>();
			if (e != null) {
				Debug.Log("getGvGKuniForCheck:" + e.ErrorMessage);
			} else {
				foreach (NCMBObject obj in objList) {
					list.Add(createGvGKuni(obj));
				}
				GvGKuniList = list;
			}
			if (callback != null) {
				callback(e, list);
			}
		});
	}

	/// <summary>
	/// Static variant that leaves GvGKuniList untouched and only hands the result to the callback.
	/// </summary>
	public static void getGvGKuniAsync(GvGDataStoreCallback<GvGKuni> callback) {
		NCMBQuery<NCMBObject> gvgKuniQuery = new NCMBQuery<NCMBObject>(GvGKuni.Table);
		List<GvGKuni> list = new List<GvGKuni>();
		gvgKuniQuery.FindAsync((List<NCMBObject> objList, NCMBException e) => {
			if (e != null) {
				Debug.Log("Ther is no user : exception");
			} else {
				foreach (NCMBObject obj in objList) {
					list.Add(createGvGKuni(obj));
				}
			}
			if (callback != null) {
				callback(e, list);
			}
		});
	}

    /// <summary>
    /// Loads the local user's GvG record. When several records share the user id, the last one
    /// returned wins. On error neither myGvGPlayer nor the count changes, and the callback still
    /// fires.
    /// </summary>
    public void getMyGvGPlayer(string userId, NCMBCallback callback = null) {
		NCMBQuery<NCMBObject> gvgPlayerQuery = new NCMBQuery<NCMBObject>(GvGPlayer.Table);
        gvgPlayerQuery.Limit = MAX_QUERY_LIMIT;
        gvgPlayerQuery.WhereEqualTo("userId", userId);

		gvgPlayerQuery.FindAsync((List<NCMBObject> objList ,NCMBException e) => {
			if (e == null) {
				if(objList.Count > 0) {
					// myGvGPlayer は上書きするので注意
					foreach (NCMBObject obj in objList) {
						myGvGPlayer = createGvGPlayer(obj);
					}
				}
                gvgMyPlayerCount = objList.Count;
			}
			doCallback(e, callback);
		});
	}

	/// <summary>
	/// Returns the default when the column is absent, so records saved before a column existed read
	/// as 0 or false.
	/// </summary>
	private static int getColumnValue(NCMBObject obj, string key, int defaultValue) {
		int result = defaultValue;
		if (obj.ContainsKey(key)) {
			result = Convert.ToInt32(obj[key]);
		}
		return result;
	} 

	private static bool getColumnValue(NCMBObject obj, string key, bool defaultValue) {
		bool result = defaultValue;
		if (obj.ContainsKey(key)) {
			result = Convert.ToBoolean(obj[key]);
		}
		return result;
	}  

	/// <summary>
	/// Columns that may be absent go through getColumnValue with defaults; the remaining columns
	/// are converted directly from the record.
	/// </summary>
	public static GvGPlayer createGvGPlayer(NCMBObject obj) {
		int kassenKuniId = getColumnValue(obj, GvGPlayer.Column.kassenKuniId, 0);
		int stagePlaceId = getColumnValue(obj, GvGPlayer.Column.stagePlaceId, 0);
		int stageJinkeiId = getColumnValue(obj, GvGPlayer.Column.stageJinkeiId, 0);
		int betray = getColumnValue(obj, GvGPlayer.Column.betray, 0);
		int kunkouKassen = getColumnValue(obj, GvGPlayer.Column.kunkouKassen, 0);
		bool rewardFlag = getColumnValue(obj, GvGPlayer.Column.rewardFlag, false);
		int kassenDoumeiDaimyoId = getColumnValue(obj, GvGPlayer.Column.kassenDoumeiDaimyoId, 0);
		int location = getColumnValue(obj, GvGPlayer.Column.location, 0);

		return new GvGPlayer(
			ObjectId:obj.ObjectId, 
			UserId:Convert.ToString(obj[GvGPlayer.Column.userId]),
			UserName:Convert.ToString(obj[GvGPlayer.Column.userName]),
			GvGDaimyoId:Convert.ToInt32(obj[GvGPlayer.Column.gvgDaimyoId]),
			GvGBusyoId:Convert.ToInt32(obj[GvGPlayer.Column.gvgBusyoId]),
			HP:Convert.ToInt32(obj[GvGPlayer.Column.hp]),
			HPNow:Convert.ToInt32(obj[GvGPlayer.Column.hpNow]),
			ATK:Convert.ToInt32(obj[GvGPlayer.Column.atk]),
			DFC:Convert.ToInt32(obj[GvGPlayer.Column.dfc]),
			SPD:Convert.ToInt32(obj[GvGPlayer.Column.spd]),
			SenpouLv:Convert.ToInt32(obj[GvGPlayer.Column.senpouLv]),
			SakuLv:Convert.ToInt32(obj[GvGPlayer.Column.sakuLv]),
			Kunkou:Convert.ToInt32(obj[GvGPlayer.Column.kunkou]),
			KunkouAcm:Convert.ToInt32(obj[GvGPlayer.Column.kunkouAcm]),
			LastLogin:Convert.ToDateTime(obj[GvGPlayer.Column.lastLogin]),
			KassenKuniId: kassenKuniId,
			stagePlaceId : stagePlaceId,
			stageJinkeiId : stageJinkeiId,
			betray : betray,
			kunkouKassen: kunkouKassen,
			rewardFlag: rewardFlag,
			kassenDoumeiDaimyoId : kassenDoumeiDaimyoId,
			location: location
		);
	}

	// ギルドにプレイヤーが何人いるかを数える
	public void getGvGPlayerCountByDaimyo(NCMBCallback callback) {
		// Starts the count from skip 0; the results accumulate in the public dic field.
		getGvGPlayerCountByDaimyoLoop(0, callback);
    }

    /// <summary>
    /// Counts human players per daimyo across all pages. A full page requests the next one and
    /// returns early, so the callback fires once, after the last page or on the first error.
    /// </summary>
    private void getGvGPlayerCountByDaimyoLoop(int skip, NCMBCallback callback) {
        int limit = MAX_QUERY_LIMIT;
        NCMBQuery<NCMBObject> gvgPlayerQuery = new NCMBQuery<NCMBObject>(GvGPlayer.Table);
        gvgPlayerQuery.Limit = limit;
        gvgPlayerQuery.Skip = skip;
		gvgPlayerQuery.FindAsync((List<NCMBObject> objList, NCMBException e) => {
			if (e != null)
			{
				Debug.Log("Ther is no user : exception");
			}
			else
			{
				foreach (NCMBObject obj in objList)
				{
                    // CPU records, recognised by their user id, are left out of the count.
                    if (!GvGPlayer.isCheckCpuByUserId(Convert.ToString(obj[GvGPlayer.Column.userId])))
                    {
                        int daimyoId = Convert.ToInt32(obj["gvgDaimyoId"]);
                        if (dic.ContainsKey(daimyoId))
                        {
                            dic[daimyoId]++;
						}
                        else
                        {
                            dic.Add(daimyoId, 1);
                        }
                    }
				}
                if (objList.Count == limit)
                {
                    skip += limit;
                    getGvGPlayerCountByDaimyoLoop(skip, callback);
                    return;
                }
			}

            if (callback != null)
            {
                callback(e);
            }
        });
	}

	// 新規プレイヤーを作る処理(プレイヤーが戦に参加するときに呼ばれる)
	public void InsertGvGPlayer(string userId,string userName,int busyoId,int daimyoId,int hp,int atk,int dfc, int spd, NCMBCallback callback) {
		// Writes a complete new record with every battle field at its idle value and hpNow equal
		// to hp; levels start at 1 and kunkou at 0.
		NCMBObject gvgPlayerClass = new NCMBObject(GvGPlayer.Table);
		DateTime now = DateTime.Now;
		gvgPlayerClass["userId"] = userId;
		gvgPlayerClass["userName"] = userName;
		gvgPlayerClass["gvgBusyoId"] = busyoId;
		gvgPlayerClass["gvgDaimyoId"] = daimyoId;
		// Stored as the device's local time.
		gvgPlayerClass["lastLogin"] = now;
		gvgPlayerClass["hp"] = hp;
		gvgPlayerClass["hpNow"] = hp;
		gvgPlayerClass["atk"] = atk;
		gvgPlayerClass["dfc"] = dfc;
		gvgPlayerClass["spd"] = spd;
		gvgPlayerClass["sakuLv"] = 1;
		gvgPlayerClass["senpouLv"] = 1;
		gvgPlayerClass["kunkou"] = 0;
		gvgPlayerClass["kunkouAcm"] = 0;
		gvgPlayerClass[GvGPlayer.Column.kassenKuniId] = 0;
		gvgPlayerClass[GvGPlayer.Column.inKassen] = false;
		gvgPlayerClass[GvGPlayer.Column.isDead] = false;
		gvgPlayerClass[GvGPlayer.Column.stagePlaceId] = 0;
		gvgPlayerClass[GvGPlayer.Column.stageJinkeiId] = 0;
		gvgPlayerClass[GvGPlayer.Column.betray] = 0;
		gvgPlayerClass[GvGPlayer.Column.kunkouKassen] = 0;
		gvgPlayerClass[GvGPlayer.Column.rewardFlag] = false;
		gvgPlayerClass[GvGPlayer.Column.kassenDoumeiDaimyoId] = 0;
		gvgPlayerClass.SaveAsync((NCMBException e) => {
			if (callback != null) {
				callback(e);
			}
		});
	}

	/// <summary>
	/// Does nothing when the local record is not loaded; otherwise updates the cached value and
	/// saves that one column without waiting.
	/// </summary>
	public void updateLastLogin() {
		if (MyGvGPlayer == null) {
			return;
		}

		MyGvGPlayer.LastLogin = DateTime.Now;
		NCMBObject gvgUpdateClass = new NCMBObject(GvGPlayer.Table);
		gvgUpdateClass.ObjectId = myGvGPlayer.ObjectId;
		gvgUpdateClass[GvGPlayer.Column.lastLogin] = MyGvGPlayer.LastLogin;

		gvgUpdateClass.SaveAsync();
	}

	/// <summary>
	/// Builds an object carrying only an object id. Each update method assigns just the columns it
	/// changes to such an object before saving.
	/// </summary>
	private static NCMBObject createNCMBObject(string tableName, string objectId) {
		NCMBObject gvgUpdateClass = new NCMBObject(tableName);
		gvgUpdateClass.ObjectId = objectId;
		return gvgUpdateClass;
	}

	private static NCMBObject createNCMBObject(string objectId) {
		return createNCMBObject(GvGPlayer.Table, objectId);
	}

    public void updateInKassen(string objectId, bool inKassen) {
		NCMBObject gvgUpdateClass = createNCMBObject(objectId);
		gvgUpdateClass[GvGPlayer.Column.inKassen] = inKassen;

		gvgUpdateClass.SaveAsync();
	}

	/// <summary>
	/// hpNow is written as 0 whichever flag value is passed.
	/// </summary>
	public void updateIsDead(string objectId, bool isDead) {
		NCMBObject gvgUpdateClass = createNCMBObject(objectId);
		gvgUpdateClass[GvGPlayer.Column.isDead] = isDead;
		gvgUpdateClass[GvGPlayer.Column.hpNow] = 0;
		gvgUpdateClass.SaveAsync();
    }

	/// <summary>
	/// Overwrites hpNow with the given value.
	/// </summary>
	public static void updateHpNow(string objectId, int hpNow, NCMBCallback callback = null) {
		NCMBObject gvgUpdateClass = createNCMBObject(objectId);
		gvgUpdateClass[GvGPlayer.Column.hpNow] = hpNow;

		gvgUpdateClass.SaveAsync((NCMBException e) => {
			if (callback != null) {
				callback(e);
			}
		});
    }

    // hpを回復する+死亡したフラグを下げる
    public void updateForRebirth(NCMBCallback callback) {
        // The cached record is refilled to full HP before the save, so it stays changed even if
        // the save fails.
        MyGvGPlayer.HPNow = MyGvGPlayer.GetTotalHP();
        NCMBObject gvgUpdateClass = createNCMBObject(MyGvGPlayer.ObjectId);
        gvgUpdateClass[GvGPlayer.Column.hpNow] = MyGvGPlayer.HPNow;
        gvgUpdateClass[GvGPlayer.Column.isDead] = false;
        gvgUpdateClass[GvGPlayer.Column.inKassen] = false;

        gvgUpdateClass.SaveAsync((NCMBException e) => {
            if (callback != null)
            {
                callback(e);
            }
        });
    }

	/// <summary>
	/// Saves a player's battle slot. It also clears inKassen and resets kunkouKassen to 0, so
	/// taking a slot discards any running battle kunkou.
	/// </summary>
	public void updateKassenInfo(string objectId, int kassenKuniId,
								int placeId, int jinkeiId, int kassenDoumeiDaimyoId, NCMBCallback callback = null) {
		NCMBObject gvgUpdateClass = createNCMBObject(objectId);
		gvgUpdateClass[GvGPlayer.Column.inKassen] = false;
		gvgUpdateClass[GvGPlayer.Column.kassenKuniId] = kassenKuniId;
		gvgUpdateClass[GvGPlayer.Column.stagePlaceId] = placeId;
		gvgUpdateClass[GvGPlayer.Column.stageJinkeiId] = jinkeiId;
		gvgUpdateClass[GvGPlayer.Column.kassenDoumeiDaimyoId] = kassenDoumeiDaimyoId;
		gvgUpdateClass[GvGPlayer.Column.kunkouKassen] = 0;

		gvgUpdateClass.SaveAsync((NCMBException e) => {
			if (e != null) {
				UnityEngine.Debug.LogError("updateKassenInfo:" + e.ErrorMessage);
			}
			doCallback(e, callback);
		});

		// Logged right after the save is issued, before it completes.
		Debug.Log("updateStagePlaceJinkeiID:" + placeId + "," + jinkeiId);
	}

	public static void updateLocation(string objectId, int kuniId, NCMBCallback callback = null) {
		NCMBObject gvgUpdateClass = createNCMBObject(objectId);
		gvgUpdateClass[GvGPlayer.Column.location] = kuniId;

		gvgUpdateClass.SaveAsync((NCMBException e) => {
			if (callback != null) {
				callback(e);
			}
		});
	}

    /// <summary>
    /// Resets the battle fields of everyone on KassenKuniId. With isNextWave only the per-wave
    /// flags are cleared and the slot stays.
    /// </summary>
    public void clearKassenParam(bool isNextWave = false, NCMBCallback callback = null) {
        Debug.Log("clearKassenParam starrt");
        StartCoroutine(clearKassenParamSync(isNextWave, callback));
    }

    /// <summary>
    /// The query is sent first; without a callback the counter is zeroed at once, so the coroutine
    /// ends immediately while clearKassenParamSyncLoop still issues the saves. With a callback it
    /// waits until the counter, set from the query answer, counts down to 0.
    /// </summary>
    private IEnumerator clearKassenParamSync(bool isNextWave, NCMBCallback callback)
    {
        clearKassenParamSyncCountPlayer = -1;
        clearKassenParamSyncResult = null;
		NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>(GvGPlayer.Table);
        query.Limit = MAX_QUERY_LIMIT;
        query.WhereEqualTo(GvGPlayer.Column.kassenKuniId, KassenKuniId);
        query.FindAsync((List<NCMBObject> objList, NCMBException e) => {
            if (e != null)
            {
                UnityEngine.Debug.Log(e.Message);
                // A failed query sets the counter to 0 so the waiting coroutine ends and reports
                // the error.
                clearKassenParamSyncCountPlayer = 0;
                clearKassenParamSyncResult = e;
                return;
            }
            clearKassenParamSyncCountPlayer = objList.Count;
            StartCoroutine(clearKassenParamSyncLoop(objList, isNextWave));
        });
        if (callback == null)
        {
            clearKassenParamSyncCountPlayer = 0;
        }
        yield return new WaitUntil(() => clearKassenParamSyncCountPlayer == 0);
        // エラーであっても他の処理があるため、callbackを呼ぶ
        if (callback != null)
        {
            callback(clearKassenParamSyncResult);
        }
    }

    /// <summary>
    /// Writes each record back 0.02 s apart. Each save callback lowers the shared counter and keeps
    /// the last error.
    /// </summary>
    private IEnumerator clearKassenParamSyncLoop(List<NCMBObject> objList, bool isNextWave)
    {
        foreach (NCMBObject obj in objList)
        {
            int selectKassenKuniId = getColumnValue(obj, GvGPlayer.Column.kassenKuniId, 0);
            // Records whose stored kuni no longer matches the current KassenKuniId are skipped
            // without a save.
            if (selectKassenKuniId != KassenKuniId)
            {
                continue;
            }
            GvGPlayer gvgPlayer = createGvGPlayer(obj);
            // The debug refill runs first; for CPUs the next step then overwrites hpNow with their
            // full maximum from getPlayerMaxHp.
            if (isDebugAutoHpFull && Convert.ToBoolean(obj[GvGPlayer.Column.isDead]) 
                && (gvgPlayer.HPNow < gvgPlayer.HP) )
            {
                obj[GvGPlayer.Column.hpNow] = obj[GvGPlayer.Column.hp];
            }
            if (gvgPlayer.IsCPU)
            {
                obj[GvGPlayer.Column.hpNow] = getPlayerMaxHp(gvgPlayer);
            }

            // A full clear returns the player to idle with no kuni, slot or ally; a next-wave
            // clear keeps kuni, slot and ally and resets only the in-battle, death and wave kunkou
            // fields.
            if (!isNextWave)
            {
                obj[GvGPlayer.Column.kassenKuniId] = 0;
                obj[GvGPlayer.Column.inKassen] = false;
                obj[GvGPlayer.Column.isDead] = false;
                obj[GvGPlayer.Column.stagePlaceId] = 0;
                obj[GvGPlayer.Column.stageJinkeiId] = 0;
                obj[GvGPlayer.Column.kunkouKassen] = 0;
                obj[GvGPlayer.Column.kassenDoumeiDaimyoId] = 0;
            }
            else
            {
                obj[GvGPlayer.Column.inKassen] = false;
                obj[GvGPlayer.Column.isDead] = false;
                obj[GvGPlayer.Column.kunkouKassen] = 0;
            }
            obj.SaveAsync((NCMBException e) =>
            {
                if (e != null)
                {
                    clearKassenParamSyncResult = e;
                }
                --clearKassenParamSyncCountPlayer;
            });

            yield return new WaitForSeconds(INTERVAL_DB_UPDATE);
        }
    }

    // プレイヤー、CPUの戦武将のMHPを計算するロジック
    public static int getPlayerMaxHp(GvGPlayer gvgPlayer)
    {
        // Maximum HP is the base HP plus the extra HP that GvGRank gives for the rank reached with
        // the accumulated kunkou.
        GvGRank gvgRank = new GvGRank();
        int rankId = gvgRank.getRankId(gvgPlayer.KunkouAcm);
        int childHp = gvgRank.getTotalChildHp(rankId, gvgPlayer.HP);
        return gvgPlayer.HP + childHp;
    }

	public static void updateGvGDaimyoId(string objectId, int gvgDaimyoId, NCMBCallback callback = null) {
		NCMBObject gvgUpdateClass = new NCMBObject(GvGPlayer.Table){ObjectId = objectId};
		gvgUpdateClass[GvGPlayer.Column.gvgDaimyoId] = gvgDaimyoId;
		gvgUpdateClass.SaveAsync((NCMBException e) => {
			if (callback != null) {
				callback(e);
			}
		});
	}

    /// <summary>
    /// Single page of up to GVG_PLAYER_LIMIT matches; on error the callback gets an empty list.
    /// </summary>
    public static void getGvGPlayerListAsyncFromUserName(string userName, GvGDataStoreCallback<GvGPlayer> callback)
    {
        List<GvGPlayer> list = new List<GvGPlayer>();
        NCMBQuery<NCMBObject> gvgPlayerQuery = new NCMBQuery<NCMBObject>(GvGPlayer.Table);
        gvgPlayerQuery.WhereEqualTo("userName", userName);
        gvgPlayerQuery.Limit = GVG_PLAYER_LIMIT;
        gvgPlayerQuery.FindAsync((List<NCMBObject> objList, NCMBException e) => {
            if (e != null)
            {
                Debug.Log(e.ErrorMessage);
            }
            else
            {
                foreach (NCMBObject obj in objList)
                {
                    list.Add(createGvGPlayer(obj));
                }
            }
            if (callback != null)
            {
                callback(e, list);
            }
        });
    }

    public static void updateGvGBusyoId(string objectId, int gvgBusyoId) {
        NCMBObject gvgUpdateClass = new NCMBObject(GvGPlayer.Table){ObjectId = objectId};
		gvgUpdateClass[GvGPlayer.Column.gvgBusyoId] = gvgBusyoId;
        gvgUpdateClass.SaveAsync();
	}

	public static void updateKassenDoumeiDaimyoId(string objectId, int daimyoId, NCMBCallback callback = null) {
		NCMBObject gvgUpdateClass = new NCMBObject(GvGPlayer.Table){ObjectId = objectId};
		gvgUpdateClass[GvGPlayer.Column.kassenDoumeiDaimyoId] = daimyoId;
		gvgUpdateClass.SaveAsync((NCMBException e) => {
			if (callback != null) {
				callback(e);
			}
		});
	}

	/// <summary>
	/// Increment asks the server to add to the stored value rather than overwrite it. The same
	/// amount goes to current, accumulated and per-battle kunkou.
	/// </summary>
	public static void addKunkou(string objectId, int kunkou, NCMBCallback callback = null) {
		NCMBObject gvgUpdateClass = new NCMBObject(GvGPlayer.Table){ObjectId = objectId};
		gvgUpdateClass.Increment(GvGPlayer.Column.kunkou, kunkou);
		gvgUpdateClass.Increment(GvGPlayer.Column.kunkouAcm, kunkou);
		gvgUpdateClass.Increment(GvGPlayer.Column.kunkouKassen, kunkou);

		gvgUpdateClass.SaveAsync((NCMBException e) => {
			if (e != null) {
				UnityEngine.Debug.LogError("addKunkou was failed!");
			}
			if (callback != null) {
				callback(e);
			}
		});
	}

	/// <summary>
	/// The amount is passed to Increment unchanged.
	/// </summary>
	public static void reduceKunkou(string objectId, int kunkou) {
		NCMBObject gvgUpdateClass = new NCMBObject(GvGPlayer.Table){ObjectId = objectId};
		gvgUpdateClass.Increment(GvGPlayer.Column.kunkou, kunkou);

		gvgUpdateClass.SaveAsync();
	}

	/// <summary>
	/// Negates the amount, so passing 50 lowers accumulated kunkou by 50.
	/// </summary>
	public static void reduceKunkouAcm(string objectId, int kunkouAcm, NCMBCallback callback = null) {
		NCMBObject gvgUpdateClass = new NCMBObject(GvGPlayer.Table){ObjectId = objectId};
		gvgUpdateClass.Increment(GvGPlayer.Column.kunkouAcm, -kunkouAcm);
		gvgUpdateClass.SaveAsync(callback);
	}

	public static void addHp(string objectId, int hp) {
		NCMBObject gvgUpdateClass = new NCMBObject(GvGPlayer.Table){ObjectId = objectId};
		gvgUpdateClass.Increment(GvGPlayer.Column.hp, hp);
		gvgUpdateClass.SaveAsync();
	}

    public static void addAtk(string objectId, int atk) {
		NCMBObject gvgUpdateClass = new NCMBObject(GvGPlayer.Table){ObjectId = objectId};
		gvgUpdateClass.Increment(GvGPlayer.Column.atk, atk);
		gvgUpdateClass.SaveAsync();
	}

    public static void addDfc(string objectId, int dfc) {
		NCMBObject gvgUpdateClass = new NCMBObject(GvGPlayer.Table){ObjectId = objectId};
		gvgUpdateClass.Increment(GvGPlayer.Column.dfc, dfc);
		gvgUpdateClass.SaveAsync();
	}

    public static void addSpd(string objectId, int spd) {
		NCMBObject gvgUpdateClass = new NCMBObject(GvGPlayer.Table){ObjectId = objectId};
		gvgUpdateClass.Increment(GvGPlayer.Column.spd, spd);
		gvgUpdateClass.SaveAsync();
	}

    public static void addSenpouLv(string objectId, int senpouLv) {
		NCMBObject gvgUpdateClass = new NCMBObject(GvGPlayer.Table){ObjectId = objectId};
		gvgUpdateClass.Increment(GvGPlayer.Column.senpouLv, senpouLv);
		gvgUpdateClass.SaveAsync();
	}

    public static void addSakuLv(string objectId, int sakuLv) {
		NCMBObject gvgUpdateClass = new NCMBObject(GvGPlayer.Table){ObjectId = objectId};
		gvgUpdateClass.Increment(GvGPlayer.Column.sakuLv, sakuLv);
		gvgUpdateClass.SaveAsync();
	}



	/// <summary>
	/// Adds plus to the betray column; the default adds 1.
	/// </summary>
	public static void addBetray(string objectId, int plus = 1, NCMBCallback callback = null) {
		NCMBObject gvgUpdateClass = new NCMBObject(GvGPlayer.Table){ObjectId = objectId};
		gvgUpdateClass.Increment(GvGPlayer.Column.betray , plus);
		gvgUpdateClass.SaveAsync((NCMBException e) => {
			if (callback != null) {
				callback(e);
			}
		});
	}
 
	// ランクアップしたかどうかの判定
	public bool isRankUp() {
		// Compares the cached rank id with the rank the current accumulated kunkou maps to; any
		// difference returns true, including a lower rank.
		int myRankId = myGvGPlayer.RankId;
		GvGRank gvgRank = new GvGRank();
		int checkRankId = gvgRank.getRankId(myGvGPlayer.KunkouAcm);
		return (myRankId == checkRankId) ? false : true;
	}


	/// <summary>
	/// Pages through every player of one daimyo; a kuniId of 0 drops the location filter. The
	/// accumulated list is passed along the recursion. An error ends the paging, and the callback
	/// gets the partial list together with the error.
	/// </summary>
	public static void getPlayerListAsync(int daimyoId, int kuniId, GvGDataStoreCallback callback, int skip = 0, List<GvGPlayer> list = null)
    {
		int limit = MAX_QUERY_LIMIT;
		NCMBQuery<NCMBObject> gvgPlayerQuery = new NCMBQuery<NCMBObject>(GvGPlayer.Table);
		gvgPlayerQuery.Limit = limit;
		gvgPlayerQuery.Skip = skip;
        gvgPlayerQuery.WhereEqualTo(GvGPlayer.Column.gvgDaimyoId, daimyoId);
        if (kuniId != 0)
        {
            gvgPlayerQuery.WhereEqualTo(GvGPlayer.Column.location, kuniId);
        }

        gvgPlayerQuery.FindAsync((List<NCMBObject> objList, NCMBException e) => {
            if (list == null)
            {
                list = new List<GvGPlayer>();
            }

            if (e != null) {
				Debug.Log("Ther is no user : exception");
				Debug.Log(e.ErrorMessage);
			} else {
				foreach (NCMBObject obj in objList) {
					GvGPlayer playerInfo = createGvGPlayer(obj);
					list.Add(playerInfo);
				}
			
				if (limit == objList.Count)
                {
					skip += limit;
					getPlayerListAsync(daimyoId, kuniId, callback, skip, list);
					return;
				}
			}
            if (callback != null)
            {
                callback(e, list);
            }
		});
	}

    /// <summary>
    /// Same paging as getPlayerListAsync, but matches any daimyo id in the given list.
    /// </summary>
    public static void getPlayerListAsyncDaimyoList(List<int> daimyoList, GvGDataStoreCallback callback, int skip = 0, List<GvGPlayer> list = null)
    {
        int limit = MAX_QUERY_LIMIT;
        NCMBQuery<NCMBObject> gvgPlayerQuery = new NCMBQuery<NCMBObject>(GvGPlayer.Table);
        gvgPlayerQuery.Limit = limit;
        gvgPlayerQuery.Skip = skip;
        gvgPlayerQuery.WhereContainedInArray(GvGPlayer.Column.gvgDaimyoId, daimyoList);

        gvgPlayerQuery.FindAsync((List<NCMBObject> objList, NCMBException e) => {
            if (list == null)
            {
                list = new List<GvGPlayer>();
            }

            if (e != null) {
				Debug.Log("Ther is no user : exception");
				Debug.Log(e.ErrorMessage);
			} else {
				foreach (NCMBObject obj in objList) {
					GvGPlayer playerInfo = createGvGPlayer(obj);
					list.Add(playerInfo);
				}
			
				if (limit == objList.Count)
                {
					skip += limit;
					getPlayerListAsyncDaimyoList(daimyoList, callback, skip, list);
					return;
				}
			}
            if (callback != null)
            {
                callback(e, list);
            }
		});
	}

	private static GvGShiro createGvGShiro(NCMBObject obj) {
		return new GvGShiro(
			ObjectId:obj.ObjectId, 
			GvGKuniId:Convert.ToInt32(obj[GvGShiro.Column.gvgKuniId]),
			GvGStageId:Convert.ToInt32(obj[GvGShiro.Column.gvgStageId]), 
			HP:Convert.ToInt32(obj[GvGShiro.Column.hp]), 
			ATK:Convert.ToInt32(obj[GvGShiro.Column.atk]), 
			DFC:Convert.ToInt32(obj[GvGShiro.Column.dfc]));
	}

	private static GvGToride createGvGToride(NCMBObject obj) {
		return new GvGToride(
			ObjectId:obj.ObjectId, 
			GvGKuniId:Convert.ToInt32(obj[GvGToride.Column.gvgKuniId]),
			GvGStageId:Convert.ToInt32(obj[GvGToride.Column.gvgStageId]), 
			GvGTorideId:Convert.ToInt32(obj[GvGToride.Column.gvgTorideId]),
			GvGTorideName:Convert.ToString(obj[GvGToride.Column.gvgTorideName]),
			HP: Convert.ToInt32(obj[GvGToride.Column.hp]), 
			ATK:Convert.ToInt32(obj[GvGToride.Column.atk]), 
			DFC:Convert.ToInt32(obj[GvGToride.Column.dfc])
		);
	}

	/// <summary>
	/// With isBuiltOnly, castles for which IsBuilt is false are left out; on error the list is
	/// empty.
	/// </summary>
	public static void getShiroListAsync(int kuniId, GvGDataStoreShiroCallback callback, bool isBuiltOnly = false) {
		NCMBQuery<NCMBObject> gvgShiroQuery = new NCMBQuery<NCMBObject>(GvGShiro.Table);
		gvgShiroQuery.WhereEqualTo(GvGShiro.Column.gvgKuniId, kuniId);

		gvgShiroQuery.FindAsync((List<NCMBObject> objList ,NCMBException e) => {
			List<GvGShiro> list = new List<GvGShiro>();
			if (e != null) {
				Debug.Log("Ther is no shiro : exception");
				Debug.Log(e.ErrorMessage);
			} else {
				foreach (NCMBObject obj in objList) {
					GvGShiro shiroInfo = createGvGShiro(obj);
					if (!isBuiltOnly || (isBuiltOnly && shiroInfo.IsBuilt())) {
						list.Add(shiroInfo);
					}
				}
			}
			if (callback != null) {
				callback(e, list);
			}
		});
	}


	/// <summary>
	/// One page of up to MAX_QUERY_LIMIT toride for the kuni.
	/// </summary>
	public static void getTorideListAsync(int kuniId, GvGDataStoreTorideCallback callback) {
		NCMBQuery<NCMBObject> gvgTorideQuery = new NCMBQuery<NCMBObject>(GvGToride.Table);
        gvgTorideQuery.Limit = MAX_QUERY_LIMIT;
		gvgTorideQuery.WhereEqualTo(GvGToride.Column.gvgKuniId, kuniId);

		gvgTorideQuery.FindAsync((List<NCMBObject> objList ,NCMBException e) => {
			List<GvGToride> list = new List<GvGToride>();
			if (e != null) {
				Debug.Log("Ther is no toride : exception");
				Debug.Log(e.ErrorMessage);
			} else {
				foreach (NCMBObject obj in objList) {
					GvGToride torideInfo = createGvGToride(obj);
					list.Add(torideInfo);
				}
			}
			if (callback != null) {
				callback(e, list);
			}
		});
	}

	/// <summary>
	/// Narrows the toride lookup to one stage of the kuni.
	/// </summary>
	public static void getTorideListWithStageIdAsync(int kuniId, int stageId, GvGDataStoreTorideCallback callback) {
		NCMBQuery<NCMBObject> gvgTorideQuery = new NCMBQuery<NCMBObject>(GvGToride.Table);
		gvgTorideQuery.WhereEqualTo(GvGToride.Column.gvgKuniId, kuniId);
		gvgTorideQuery.WhereEqualTo(GvGToride.Column.gvgStageId, stageId);

		gvgTorideQuery.FindAsync((List<NCMBObject> objList ,NCMBException e) => {
			List<GvGToride> list = new List<GvGToride>();
			if (e != null) {
				Debug.Log("Ther is no toride : exception");
				Debug.Log(e.ErrorMessage);
			} else {
				foreach (NCMBObject obj in objList) {
					GvGToride torideInfo = createGvGToride(obj);
					list.Add(torideInfo);
				}
			}
			if (callback != null) {
				callback(e, list);
			}
		});
	}

	// 合戦に勝利したとき、その国は勝利した側の大名国に組み込まれる
	public void addKuniToDaimyo(int daimyoId, int kuniId, NCMBCallback callback = null) {
		// Chain: find the kuni record, set its owner to the winner and save, then count the kuni
		// the previous owner still holds. If none are left, a chat message and a notification
		// (message 446, with the old and new daimyo ids) are sent, and destroyDaimyo moves the old
		// members to daimyo 0. The callback fires after each kuni record's chain finishes.
		NCMBQuery<NCMBObject> gvgKuniQuery = new NCMBQuery<NCMBObject>(GvGKuni.Table);
		gvgKuniQuery.WhereEqualTo(GvGKuni.Column.gvgKuniId, kuniId);

		gvgKuniQuery.FindAsync((List<NCMBObject> objList ,NCMBException e) => {
			if (e != null) {
				Debug.Log(e.ErrorMessage);
				doCallback(e, callback);
			} else {
				foreach (NCMBObject obj in objList) {
					int oldDaimyoId = Convert.ToInt32(obj[GvGKuni.Column.gvgDaimyoId]);
					obj[GvGKuni.Column.gvgDaimyoId] = daimyoId;
					obj.SaveAsync((NCMBException e2) => {
						if (e2 != null) {
							Debug.Log(e2.ErrorMessage);
							doCallback(e2, callback);
						} else {
							// 残存国数を取得して武将を追い出す
							getCountKuniWithDaimyo(oldDaimyoId, (NCMBException e3, List<GvGKuni> listKuni) => {
								if (e3 != null) {
									Debug.Log(e3.ErrorMessage);
									doCallback(e3, callback);
								} else if (listKuni == null || listKuni.Count == 0) {
									ChatController.SendNotifyMessage(string.Format(Message.GetMessage(446),
																					Daimyo.getClanName(oldDaimyoId),
																					Daimyo.getClanName(daimyoId)), -1);
									Dictionary<string, object> dic = new Dictionary<string, object>();
									dic.Add(GvGNotification.Key.daimyoId, oldDaimyoId);
									// The second daimyo id is stored under the first key with "2"
									// appended.
									dic.Add(GvGNotification.Key.daimyoId + "2", daimyoId);
									addGvGNotification(446, dic, (NCMBException eNotif) => {
									});
									StartCoroutine(destroyDaimyo(oldDaimyoId, 0, callback));
								} else {
									doCallback(e3, callback);
								}
							});
						}
					});
				}
			}
		});
	}

	/// <summary>
	/// Returns the kuni owned by a daimyo; addKuniToDaimyo treats an empty result as the daimyo
	/// having no territory left.
	/// </summary>
	private void getCountKuniWithDaimyo(int daimyoId, GvGDataStoreCallback<GvGKuni> callback) {
		NCMBQuery<NCMBObject> gvgKuniQuery = new NCMBQuery<NCMBObject>(GvGKuni.Table);
		gvgKuniQuery.WhereEqualTo(GvGKuni.Column.gvgDaimyoId, daimyoId);
		gvgKuniQuery.FindAsync((List<NCMBObject> objList, NCMBException e) => {
			List<GvGKuni> list = new List<GvGKuni>();
			if (e != null) {
				Debug.Log(e.ErrorMessage);
			} else {
				foreach (NCMBObject obj in objList) {
					list.Add(createGvGKuni(obj));
				}
			}
			if (callback != null) {
				callback(e, list);
			}
		});
	}

	/// <summary>
	/// The counter starts at 1 so the wait cannot end before the first page arrives;
	/// destroyDaimyoLoop then sets it to the number of members, and each member finishes by
	/// lowering it.
	/// </summary>
	private IEnumerator destroyDaimyo(int daimyoId, int newDaimyoId, NCMBCallback callback) {
		destroyDaimyoCount = 1;
		destroyDaimyoResult = null;
		destroyDaimyoLoop(daimyoId, newDaimyoId, callback, 0, null);
		yield return new WaitUntil(() => destroyDaimyoCount == 0);
		doCallback(destroyDaimyoResult, callback);
	}

	/// <summary>
	/// Collects every member of the daimyo across pages, then moves each to newDaimyoId with
	/// accumulated kunkou halved and rounded up (7 becomes ceil(3.5) = 4). After each save it runs
	/// DeleteRecordForChangeDaimyoAsync, and the counter drops only when that cleanup reports back.
	/// </summary>
	private void destroyDaimyoLoop(int daimyoId, int newDaimyoId, NCMBCallback callback, int skip = 0, List<NCMBObject> list = null) {
		int limit = MAX_QUERY_LIMIT;
		NCMBQuery<NCMBObject> gvgPlayerQuery = new NCMBQuery<NCMBObject>(GvGPlayer.Table);
		gvgPlayerQuery.Limit = limit;
		gvgPlayerQuery.Skip = skip;
		gvgPlayerQuery.WhereEqualTo(GvGPlayer.Column.gvgDaimyoId, daimyoId);

		gvgPlayerQuery.FindAsync((List<NCMBObject> objList ,NCMBException e) => {
			if(e != null) {
				Debug.Log("Ther is no user : exception");
				destroyDaimyoResult = e;
				destroyDaimyoCount = 0;
			} else {
				if (list == null)
                {
					list = new List<NCMBObject>();
				}
				list.AddRange(objList);
				if (limit == objList.Count)
                {
					skip += limit;
					destroyDaimyoLoop(daimyoId, newDaimyoId, callback, skip, list);
					return;
				}
				// With no members the counter becomes 0 here and destroyDaimyo finishes at once.
				this.destroyDaimyoCount = list.Count;

				foreach (NCMBObject obj in list) {
					obj[GvGPlayer.Column.gvgDaimyoId] = newDaimyoId;
					GvGPlayer gvgPlayer = createGvGPlayer(obj);
					obj[GvGPlayer.Column.kunkouAcm] = Mathf.CeilToInt(gvgPlayer.KunkouAcm / 2f);
					obj.SaveAsync((NCMBException e2) => {
						if (e2 != null)
						{
							destroyDaimyoResult = e2;
						}
						// 大名が滅亡して、新しい大名に所属する場合、対戦相手への対戦表明レコード、合戦を申し入れるレコード、忍びの術レコードを削除
						DeleteRecordForChangeDaimyoAsync(gvgPlayer, (NCMBException e3) => {
							if (e3 != null)
							{
								destroyDaimyoResult = e3;
							}
							--destroyDaimyoCount;
						});
						
					});
					
				}
			}
		});
	}

	/// <summary>
	/// Counts players engaged in battles, grouped by kuni, relative to the local daimyo: own
	/// players attacking others (dicAttack), other players attacking own kuni (dicDefence), and
	/// battles an ally takes part in (the two doumei maps). It reads one page of up to 1000 engaged
	/// players, and kuni ownership comes from GvGKuniList, which must be loaded.
	/// </summary>
	public void checkKassenStatus(CheckKassenStatusCallback callback) {
		Dictionary<int, int> dicDefence = new Dictionary<int, int>();
		Dictionary<int, int> dicAttack = new Dictionary<int, int>();
		Dictionary<int, int> dicDefenceDoumei = new Dictionary<int, int>();
		Dictionary<int, int> dicAttackDoumei = new Dictionary<int, int>();
		if (MyGvGPlayer == null) {
			callback(null, dicDefence, dicAttack, dicDefenceDoumei, dicAttackDoumei);
			return;
		}
		long startTime = DateTime.Now.Ticks;
		int myDaimyoId = MyGvGPlayer.GvGDaimyoId;
		getDoumeiDaimyoList(MyGvGPlayer.GvGDaimyoId, (NCMBException e2, List<int> listDoumeiDaimyoId) => {
			if (e2 != null) {
				callback(e2, dicDefence, dicAttack, dicDefenceDoumei, dicAttackDoumei);
			} else {
				this.listDoumeiDaimyoIdForKassen = listDoumeiDaimyoId;
				NCMBQuery<NCMBObject> mainQuery = new NCMBQuery<NCMBObject>(GvGPlayer.Table);
				mainQuery.Limit = MAX_QUERY_LIMIT;
				mainQuery.WhereNotEqualTo(GvGPlayer.Column.kassenKuniId, 0);
				mainQuery.FindAsync((List<NCMBObject> objList, NCMBException e) => {
					if (e != null) {
						Debug.Log(e.ErrorMessage);
					} else {
						foreach (NCMBObject obj in objList) {
							GvGPlayer gvgPlayer = createGvGPlayer(obj);
							int playerDaimyoId = gvgPlayer.GvGDaimyoId;
							int attackKuniId = gvgPlayer.KassenKuniId;
							int defenceDaimyoId = getDaimyoIdByKuniId(attackKuniId, GvGKuniList);
							// Own players on a kuni the local daimyo does not own count as
							// attacks; others on a kuni the local daimyo owns count as defence.
							if (playerDaimyoId  == myDaimyoId) {
								if (defenceDaimyoId != myDaimyoId) {
									if (!dicAttack.ContainsKey(attackKuniId)) {
										dicAttack.Add(attackKuniId, 1);
									} else {
										dicAttack[attackKuniId]++;
									}
								}
							} else if (defenceDaimyoId == myDaimyoId) {
								if (!dicDefence.ContainsKey(attackKuniId)) {
									dicDefence.Add(attackKuniId, 1);
								} else {
									dicDefence[attackKuniId]++;
								}
							}
							// The first qualifying player stores a packed number (daimyo * 1000 +
							// 1), and later players on the same kuni add 1. Ally daimyo 7 with two
							// players gives 7002, which decodes to daimyo 7 and count 2. The
							// daimyo part is that of the first player counted.
							if (isDoumeiDaimyoId(playerDaimyoId, listDoumeiDaimyoId) && isCanSansenForDoumeiKuni(attackKuniId, playerDaimyoId, listDoumeiDaimyoId)) {
								if (!dicAttackDoumei.ContainsKey(attackKuniId)) {
									dicAttackDoumei.Add(attackKuniId, getMergeNumberDaimyoIdAndPlayerNum(playerDaimyoId, 1));
								} else {
									dicAttackDoumei[attackKuniId]++;
								}
							}
							// Same packing for battles where the defending owner is an ally.
							if (isDoumeiDaimyoId(defenceDaimyoId, listDoumeiDaimyoId) && isCanSansenForDoumeiKuni(attackKuniId, playerDaimyoId, listDoumeiDaimyoId)) {
								if (!dicDefenceDoumei.ContainsKey(attackKuniId)) {
									dicDefenceDoumei.Add(attackKuniId, getMergeNumberDaimyoIdAndPlayerNum(playerDaimyoId, 1));
								} else {
									dicDefenceDoumei[attackKuniId]++;
								}
							}
						}

					}
					Debug.Log(string.Format("checkKassenStatus finished {0}ms", (DateTime.Now.Ticks - startTime)/ TimeSpan.TicksPerMillisecond));
					if (callback != null) {
						callback(e, dicDefence, dicAttack, dicDefenceDoumei, dicAttackDoumei);
					}
				});
			}
		});
	}

	/// <summary>
	/// Same counting as checkKassenStatus, limited to the listed kuni through an OR of per-kuni
	/// queries. An empty list returns empty maps at once.
	/// </summary>
	public void checkKassenStatusForPhoton(List<int> listKuniId, CheckKassenStatusCallback callback) {
		Dictionary<int, int> dicDefence = new Dictionary<int, int>();
		Dictionary<int, int> dicAttack = new Dictionary<int, int>();
		Dictionary<int, int> dicDefenceDoumei = new Dictionary<int, int>();
		Dictionary<int, int> dicAttackDoumei = new Dictionary<int, int>();
		if (MyGvGPlayer == null || listKuniId.Count == 0) {
			callback(null, dicDefence, dicAttack, dicDefenceDoumei, dicAttackDoumei);
			return;
		}
		long startTime = DateTime.Now.Ticks;
		int myDaimyoId = MyGvGPlayer.GvGDaimyoId;
		getDoumeiDaimyoList(MyGvGPlayer.GvGDaimyoId, (NCMBException e2, List<int> listDoumeiDaimyoId) => {
			if (e2 != null) {
				callback(e2, dicDefence, dicAttack, dicDefenceDoumei, dicAttackDoumei);
			} else {
				this.listDoumeiDaimyoIdForKassen = listDoumeiDaimyoId;
				List<NCMBQuery<NCMBObject>> queries = new List<NCMBQuery<NCMBObject>>();
				foreach (int kuniId in listKuniId){
					NCMBQuery<NCMBObject> myQuery = new NCMBQuery<NCMBObject>(GvGPlayer.Table);
					myQuery.WhereEqualTo(GvGPlayer.Column.kassenKuniId, kuniId);
					queries.Add(myQuery);
				}
				NCMBQuery<NCMBObject> mainQuery = NCMBQuery<NCMBObject>.Or(queries);
				mainQuery.Limit = MAX_QUERY_LIMIT;
				mainQuery.WhereNotEqualTo(GvGPlayer.Column.kassenKuniId, 0);

				mainQuery.FindAsync((List<NCMBObject> objList, NCMBException e) => {
					if (e != null) {
						Debug.Log(e.ErrorMessage);
					} else {
						foreach (NCMBObject obj in objList) {
							GvGPlayer gvgPlayer = createGvGPlayer(obj);
							int playerDaimyoId = gvgPlayer.GvGDaimyoId;
							int attackKuniId = gvgPlayer.KassenKuniId;
							int defenceDaimyoId = getDaimyoIdByKuniId(attackKuniId, GvGKuniList);
							if (playerDaimyoId  == myDaimyoId) {
								if (defenceDaimyoId != myDaimyoId) {
									if (!dicAttack.ContainsKey(attackKuniId)) {
										dicAttack.Add(attackKuniId, 1);
									} else {
										dicAttack[attackKuniId]++;
									}
								}
							} else if (defenceDaimyoId == myDaimyoId) {
								if (!dicDefence.ContainsKey(attackKuniId)) {
									dicDefence.Add(attackKuniId, 1);
								} else {
									dicDefence[attackKuniId]++;
								}
							}
							if (isDoumeiDaimyoId(playerDaimyoId, listDoumeiDaimyoId) && isCanSansenForDoumeiKuni(attackKuniId, playerDaimyoId, listDoumeiDaimyoId)) {
								if (!dicAttackDoumei.ContainsKey(attackKuniId)) {
									dicAttackDoumei.Add(attackKuniId, getMergeNumberDaimyoIdAndPlayerNum(playerDaimyoId, 1));
								} else {
									dicAttackDoumei[attackKuniId]++;
								}
							}
							if (isDoumeiDaimyoId(defenceDaimyoId, listDoumeiDaimyoId) && isCanSansenForDoumeiKuni(attackKuniId, playerDaimyoId, listDoumeiDaimyoId)) {
								if (!dicDefenceDoumei.ContainsKey(attackKuniId)) {
									dicDefenceDoumei.Add(attackKuniId, getMergeNumberDaimyoIdAndPlayerNum(playerDaimyoId, 1));
								} else {
									dicDefenceDoumei[attackKuniId]++;
								}
							}
						}
					}
					Debug.Log(string.Format("checkKassenStatus finished {0}ms", (DateTime.Now.Ticks - startTime)/ TimeSpan.TicksPerMillisecond));
					if (callback != null) {
						callback(e, dicDefence, dicAttack, dicDefenceDoumei, dicAttackDoumei);
					}
				});
			}
		});
	}

	/// <summary>
	/// daimyoId 12, num 3 gives 12003.
	/// </summary>
	private static int getMergeNumberDaimyoIdAndPlayerNum(int daimyoId, int num) {
		return daimyoId * RATE_MERGE_DAIMYO_ID + num;
	}

	/// <summary>
	/// 12003 % 1000 gives 3.
	/// </summary>
	public static int getPlayerNumFromMergeNumber(int number) {
		return number % RATE_MERGE_DAIMYO_ID;
	}

	/// <summary>
	/// (12003 - 3) / 1000 gives 12.
	/// </summary>
	public static int getDaimyoIdFromMergeNumber(int number) {
		int playerNum = getPlayerNumFromMergeNumber(number);
		return (number - playerNum) / RATE_MERGE_DAIMYO_ID;
	}

	public bool isDoumeiDaimyoId(int daimyoId, List<int> listDoumeiDaimyoId) {
		return listDoumeiDaimyoId.Contains(daimyoId);
	}

	/// <summary>
	/// Uses the ally list saved by the last checkKassenStatus call.
	/// </summary>
	public bool isDoumeiDaimyoIdForKassen(int daimyoId) {
		return isDoumeiDaimyoId(daimyoId, listDoumeiDaimyoIdForKassen);
	}

	/// <summary>
	/// Returns the owner from the given list, or 0 (with an error log) when the kuni is not listed.
	/// </summary>
	public static int getDaimyoIdByKuniId(int kuniId, List<GvGKuni> list) {
		foreach(GvGKuni gvgKuni in list) {
			if(gvgKuni.gvgKuniId == kuniId) {
				return gvgKuni.gvgDaimyoId;
			}
		}
		Debug.LogError("getDaimyoIdByKuniId : return 0! kuniId=" + kuniId);
		return 0;
	}

	public int getDaimyoIdByKuniId(int kuniId) {
		return getDaimyoIdByKuniId(kuniId, GvGKuniList);
	}

	/// <summary>
	/// The shiro and toride stat helpers below add to one column with Increment and save without a
	/// callback.
	/// </summary>
	public static void addGvGShiroHp(string objectId, int hp) {
		NCMBObject gvgUpdateClass = new NCMBObject(GvGShiro.Table){ObjectId = objectId};
		gvgUpdateClass.Increment(GvGShiro.Column.hp, hp);
		gvgUpdateClass.SaveAsync();
	}

	public static void addGvGShiroAtk(string objectId, int atk) {
		NCMBObject gvgUpdateClass = new NCMBObject(GvGShiro.Table){ObjectId = objectId};
		gvgUpdateClass.Increment(GvGShiro.Column.atk, atk);
		gvgUpdateClass.SaveAsync();
	}

	public static void addGvGShiroDfc(string objectId, int dfc) {
		NCMBObject gvgUpdateClass = new NCMBObject(GvGShiro.Table){ObjectId = objectId};
		gvgUpdateClass.Increment(GvGShiro.Column.dfc, dfc);
		gvgUpdateClass.SaveAsync();
	}

	public static void addGvGTorideHp(string objectId, int hp) {
		NCMBObject gvgUpdateClass = new NCMBObject(GvGToride.Table){ObjectId = objectId};
		gvgUpdateClass.Increment(GvGToride.Column.hp, hp);
		gvgUpdateClass.SaveAsync();
	}

	public static void addGvGTorideAtk(string objectId, int atk) {
		NCMBObject gvgUpdateClass = new NCMBObject(GvGToride.Table){ObjectId = objectId};
		gvgUpdateClass.Increment(GvGToride.Column.atk, atk);
		gvgUpdateClass.SaveAsync();
	}

	public static void addGvGTorideDfc(string objectId, int dfc) {
		NCMBObject gvgUpdateClass = new NCMBObject(GvGToride.Table){ObjectId = objectId};
		gvgUpdateClass.Increment(GvGToride.Column.dfc, dfc);
		gvgUpdateClass.SaveAsync();
	}

	/// <summary>
	/// The callback receives the object id the backend assigned, read after the save has answered.
	/// </summary>
	public static void InsertTorideAsync(int gvgKuniId,int gvgStageId,int gvgTorideId, string gvgTorideName,int hp,int atk,int dfc,TorideCallback callback) {
		NCMBObject gvgTorideClass = new NCMBObject(GvGToride.Table);
		gvgTorideClass["gvgKuniId"] = gvgKuniId;
		gvgTorideClass["gvgStageId"] = gvgStageId;
		gvgTorideClass["gvgTorideId"] = gvgTorideId;
		gvgTorideClass["gvgTorideName"] = gvgTorideName;
		gvgTorideClass["hp"] = hp;
		gvgTorideClass["atk"] = atk;
		gvgTorideClass["dfc"] = dfc;

		gvgTorideClass.SaveAsync((NCMBException e) => {
			if (e != null) {
				//エラー処理
				Debug.Log("Fail ErrorCode : " + e.ErrorMessage);
			} else {
				//成功時処理
				Debug.Log("Success objectId : " + gvgTorideClass.ObjectId);
			}
			if (callback != null) {
				callback(e, gvgTorideClass.ObjectId);
			}
		});
    }

	public static void InsertShiroAsync(int gvgKuniId,int gvgStageId,int hp, int atk,int dfc,ShiroCallback callback) {
		NCMBObject gvgShiroClass = new NCMBObject(GvGShiro.Table);
		gvgShiroClass["gvgKuniId"] = gvgKuniId;
		gvgShiroClass["gvgStageId"] = gvgStageId;
		gvgShiroClass["hp"] = hp;
		gvgShiroClass["atk"] = atk;
		gvgShiroClass["dfc"] = dfc;
		gvgShiroClass.SaveAsync((NCMBException e) => {
			if (e != null) {
				//エラー処理
				Debug.Log("Fail ErrorCode : " + e.ErrorMessage);
			} else {
				//成功時処理
				Debug.Log("Success objectId : " + gvgShiroClass.ObjectId);
			}
			if (callback != null) {
				callback(e, gvgShiroClass.ObjectId);
			}
		});
	}

	// 上位100位を戻す(国取数)
	public static void getTopPlayerListAsync(topplayerCallback callback) {
		NCMBQuery<NCMBObject> gvgPlayerQuery = new NCMBQuery<NCMBObject>(GvGPlayer.Table);
		gvgPlayerQuery.WhereGreaterThan("kunkouAcm", 0);
		gvgPlayerQuery.OrderByDescending("kunkouAcm");
		gvgPlayerQuery.Limit = 100;

		gvgPlayerQuery.FindAsync((List<NCMBObject> objList ,NCMBException e) => {
			List<GvGPlayer> list = new List<GvGPlayer>();
			if (e != null) {
				Debug.Log("Ther is no user : exception");
				Debug.Log(e.ErrorMessage);
			} else {
				foreach (NCMBObject obj in objList) {
					GvGPlayer playerInfo = createGvGPlayer(obj);
					list.Add(playerInfo);
				}
			}
			if (callback != null) {
				callback (e, list);
			}
		});
	}

	// 自分の順位を戻す
	public static void getMyRank(int myKunkouAcm, myRankCallback callback) {
		// Rank is one more than the number of players with strictly higher positive accumulated
		// kunkou: 3 above you gives rank 4, and equal scores share a rank. On error the rank is 0.
		NCMBQuery<NCMBObject> gvgPlayerQuery = new NCMBQuery<NCMBObject>(GvGPlayer.Table);
		gvgPlayerQuery.WhereGreaterThan("kunkouAcm", 0);
		gvgPlayerQuery.WhereGreaterThan("kunkouAcm", myKunkouAcm);

		gvgPlayerQuery.CountAsync((int count ,NCMBException e) => {
			int myRank = 0;
			if (e != null) {
			} else {
				myRank = count + 1;
			}
			if (callback != null) {
				callback (e, myRank);
			}
		});
	}

	/// <summary>
	/// Fire-and-forget insert. location is written only when nonzero. After a successful save,
	/// chouryaku and tsuihou entries also raise the matching sync counter.
	/// </summary>
	public static void InsertBouryakuAsync(string userId, string targetUserId, GvGBouryaku.Type bouryakuId,
		int fromDaimyoId, int toDaimyoId, int score, int location = 0) {
		NCMBObject gvgBouryakuClass = new NCMB.NCMBObject(GvGBouryaku.Table);
		DateTime now = DateTime.Now;
		gvgBouryakuClass["userId"] = userId;
		gvgBouryakuClass["targetUserId"] = targetUserId;
		gvgBouryakuClass["bouryakuId"] = (int)bouryakuId;
		gvgBouryakuClass["fromGvGDaimyoId"] = fromDaimyoId;
		gvgBouryakuClass["toGvGDaimyoId"] = toDaimyoId;
		gvgBouryakuClass["score"] = score;
		gvgBouryakuClass["startDate"] = now;
		if (location != 0) {
			gvgBouryakuClass["location"] = location;
		}
		gvgBouryakuClass.SaveAsync((NCMBException e) => {
			if (e != null) {
				Debug.Log("Fail ErrorCode : " + e.ErrorMessage);
			} else {
				Debug.Log("Success objectId : " + gvgBouryakuClass.ObjectId);
				// カウントを上げる
				if (bouryakuId == GvGBouryaku.Type.Chouryaku) {
					GvGSyncDataManager.IncrementData(GvGSyncData.Column.chouryaku, null);
				}
				if (bouryakuId == GvGBouryaku.Type.Tsuihou) {
					GvGSyncDataManager.IncrementData(GvGSyncData.Column.tsuihou, null);
				}
			}
		});
	}

	/// <summary>
	/// Each filter applies only when given (empty user id, 0 ids, and any bouryaku type other than
	/// "Chouhou" mean no filter). Entries whose sending or receiving daimyo no longer owns a kuni
	/// in GvGKuniList are dropped.
	/// </summary>
	public void getMyGvGBouryakuList(string userId, int targetDaimyoId,
		int fromDaimyoId, string bouryakuId, int location, BouryakuCallback callback) {
		
		List<GvGBouryaku> list = new List<GvGBouryaku>();
		NCMBQuery<NCMBObject> gvgBouryakuQuery = new NCMBQuery<NCMBObject>(GvGBouryaku.Table);
		gvgBouryakuQuery.Limit = MAX_QUERY_LIMIT;
		if (userId != string.Empty) {
			gvgBouryakuQuery.WhereEqualTo(GvGBouryaku.Column.userId, userId);
		}
		if (bouryakuId == "Chouhou") {
			gvgBouryakuQuery.WhereEqualTo(GvGBouryaku.Column.bouryakuId, (int)GvGBouryaku.Type.Chouhou);
		}
		if (targetDaimyoId != 0) {
			gvgBouryakuQuery.WhereEqualTo(GvGBouryaku.Column.toGvGDaimyoId, targetDaimyoId);
		}
		if (fromDaimyoId != 0) {
			gvgBouryakuQuery.WhereEqualTo(GvGBouryaku.Column.fromGvGDaimyoId, fromDaimyoId);
		}
		if (location != 0) {
			gvgBouryakuQuery.WhereEqualTo(GvGBouryaku.Column.location, location);
		}
		gvgBouryakuQuery.FindAsync((List<NCMBObject> objList ,NCMBException e) => {
			if (e != null) {
				Debug.Log(e.ErrorMessage);
			} else if (objList == null || objList.Count == 0) {
				Debug.Log("no gvg bouryaku");
			} else {
				foreach (NCMBObject obj in objList) {
					GvGBouryaku gvgBouryaku = createGvGBouryaku(obj);
					// 脱退の考慮
					if (isExistDaimyo(gvgBouryaku.FromGvGDaimyoId) && isExistDaimyo(gvgBouryaku.ToGvGDaimyoId)) {
						list.Add(gvgBouryaku);
					}
				}
			}
			if (callback != null) {
				callback(e, list);
			}
		});
	}

	/// <summary>
	/// location defaults to 0 for records saved without it.
	/// </summary>
	public static GvGBouryaku createGvGBouryaku(NCMBObject obj) {
		int location = getColumnValue(obj, GvGBouryaku.Column.location, 0);
		return new GvGBouryaku(
			Convert.ToString(obj.ObjectId), 
			Convert.ToString(obj[GvGBouryaku.Column.userId]), 
			Convert.ToString(obj[GvGBouryaku.Column.targetUserId]),
			(GvGBouryaku.Type)Convert.ToInt32(obj[GvGBouryaku.Column.bouryakuId]),
			Convert.ToDateTime(obj[GvGBouryaku.Column.startDate]),
			Convert.ToInt32(obj[GvGBouryaku.Column.fromGvGDaimyoId]),
			Convert.ToInt32(obj[GvGBouryaku.Column.toGvGDaimyoId]),
			Convert.ToInt32(obj[GvGBouryaku.Column.score]),
			location
		);
	}

	/// <summary>
	/// Chouryaku sent by one daimyo, without entries from daimyo that no longer hold land or
	/// entries sent by CPU users.
	/// </summary>
	public void getChouryakuListForSameDaimyo(int daimyoId, GvGDataStoreCallback<GvGBouryaku> callback) {
		List<GvGBouryaku> list = new List<GvGBouryaku>();

		NCMBQuery<NCMBObject> gvgBouryakuQuery = new NCMBQuery<NCMBObject>(GvGBouryaku.Table);
		gvgBouryakuQuery.WhereEqualTo(GvGBouryaku.Column.bouryakuId, (int)GvGBouryaku.Type.Chouryaku);
		gvgBouryakuQuery.WhereEqualTo(GvGBouryaku.Column.fromGvGDaimyoId, daimyoId);
		gvgBouryakuQuery.Limit = MAX_QUERY_LIMIT;
		gvgBouryakuQuery.FindAsync((List<NCMBObject> objList ,NCMBException e) => {
			if (e != null) {
				Debug.Log(e.ErrorMessage);
			} else if (objList == null || objList.Count == 0) {
				Debug.Log("no gvg chouryaku");
			} else {
				foreach (NCMBObject obj in objList) {
					GvGBouryaku gvgBouryaku = createGvGBouryaku(obj);
					if(!isExistDaimyo(gvgBouryaku.FromGvGDaimyoId) || !isExistDaimyo(gvgBouryaku.ToGvGDaimyoId)) {
						continue;
					}
					if (! GvGPlayer.isCheckCpuByUserId(gvgBouryaku.UserId)) {
						list.Add(gvgBouryaku);
					}
				}
			}
			if (callback != null) {
				callback(e, list);
			}
		});
	}

	// 他の大名から同じ対象に投げられた調略
	public void getChouryakuListForSameUser(string targetUserId, GvGDataStoreCallback<GvGBouryaku> callback) {
		List<GvGBouryaku> list = new List<GvGBouryaku>();

		NCMBQuery<NCMBObject> gvgBouryakuQuery = new NCMBQuery<NCMBObject>(GvGBouryaku.Table);
		gvgBouryakuQuery.WhereEqualTo(GvGBouryaku.Column.bouryakuId, (int)GvGBouryaku.Type.Chouryaku);
		gvgBouryakuQuery.WhereEqualTo(GvGBouryaku.Column.targetUserId, targetUserId);
		gvgBouryakuQuery.Limit = MAX_QUERY_LIMIT;
		gvgBouryakuQuery.FindAsync((List<NCMBObject> objList ,NCMBException e) => {
			if (e != null) {
				Debug.Log(e.ErrorMessage);
			} else if (objList == null || objList.Count == 0) {
				Debug.Log("no gvg chouryaku");
			} else {
				foreach (NCMBObject obj in objList) {
					GvGBouryaku gvgBouryaku = createGvGBouryaku(obj);
					if(!isExistDaimyo(gvgBouryaku.FromGvGDaimyoId) || !isExistDaimyo(gvgBouryaku.ToGvGDaimyoId)) {
						continue;
					}
					list.Add(gvgBouryaku);
				}
			}
			if (callback != null) {
				callback(e, list);
			}
		});
	}

	public static void deleteBouryakuRecordAsync(GvGBouryaku gvgBouryaku, NCMBCallback callback) {
		NCMBObject gvgObj = createNCMBObject(GvGBouryaku.Table, gvgBouryaku.ObjectId);
		gvgObj.DeleteAsync((NCMBException e) => {
			if (e != null) {
				Debug.Log(e.ErrorMessage);
			}
			if (callback != null) {
				callback(e);
			}
		});
	}

	public static void addChouraykuKokudaka(string objectId, int plus) {
		NCMBObject gvgUpdateClass = createNCMBObject(GvGBouryaku.Table, objectId);
		gvgUpdateClass.Increment(GvGBouryaku.Column.score, plus);
		gvgUpdateClass.SaveAsync();
	}

	// 自大名に向けられた追放
	public void getTsuihouListForSameDaimyo(int daimyoId, GvGDataStoreCallback<GvGBouryaku> callback) {
		List<GvGBouryaku> list = new List<GvGBouryaku>();

		NCMBQuery<NCMBObject> gvgBouryakuQuery = new NCMBQuery<NCMBObject>(GvGBouryaku.Table);
		gvgBouryakuQuery.WhereEqualTo(GvGBouryaku.Column.bouryakuId, (int)GvGBouryaku.Type.Tsuihou);
		gvgBouryakuQuery.WhereEqualTo(GvGBouryaku.Column.toGvGDaimyoId, daimyoId);

		gvgBouryakuQuery.FindAsync((List<NCMBObject> objList ,NCMBException e) => {
			if (e != null) {
				Debug.Log(e.ErrorMessage);
			} else if (objList == null || objList.Count == 0) {
				Debug.Log("no gvg chouryaku");
			} else {
				foreach (NCMBObject obj in objList) {
					GvGBouryaku gvgBouryaku = createGvGBouryaku(obj);
					if(!isExistDaimyo(gvgBouryaku.FromGvGDaimyoId) || !isExistDaimyo(gvgBouryaku.ToGvGDaimyoId)) {
						continue;
					}
					if (! GvGPlayer.isCheckCpuByUserId(gvgBouryaku.TargetUserId)) {
						list.Add(gvgBouryaku);
					}
				}
			}
			if (callback != null) {
				callback(e, list);
			}
		});
	}

    public static GvGInfo createGvGInfo(NCMBObject obj) {
        return new GvGInfo(
			obj.ObjectId,
			Convert.ToDateTime(obj[GvGInfo.Column.startDate]),
			Convert.ToDateTime(obj[GvGInfo.Column.endDate]),
			Convert.ToInt32(obj[GvGInfo.Column.scenarioId]),
            Convert.ToBoolean(obj[GvGInfo.Column.isMaintenance]),
            Convert.ToString(obj[GvGInfo.Column.versionIOS]),
            Convert.ToString(obj[GvGInfo.Column.versionAndroid]),
            Convert.ToInt32(obj[GvGInfo.Column.mapUpdateCounter]),
			Convert.ToString(obj[GvGInfo.Column.clearInfo]),
            Convert.ToInt32(obj[GvGInfo.Column.maxAttackKuni])
		);
    }

	/// <summary>
	/// Picks the season whose start is before and end after the device's current time; with several
	/// matches the first returned is used. Outside any season the callback gets null with no error.
	/// </summary>
	public static void getGvGInfo(GvGInfoCallback callback) {
		GvGInfo gvgInfo = null;
		NCMBQuery<NCMBObject> gvgInfoQuery = new NCMBQuery<NCMBObject>(GvGInfo.Table);
		DateTime now = DateTime.Now;
		gvgInfoQuery.WhereLessThan(GvGInfo.Column.startDate, now);
		gvgInfoQuery.WhereGreaterThan(GvGInfo.Column.endDate, now);

		gvgInfoQuery.FindAsync((List<NCMBObject> objList, NCMBException e) => {
			if (e != null) {
				Debug.Log(e.ErrorMessage);
			} else if (objList == null || objList.Count == 0) {
				Debug.Log("getGvGInfo: outside GVG period");
			} else {
				gvgInfo = createGvGInfo(objList[0]);
			}
			if (callback != null) {
				callback(e, gvgInfo);
			}
		});
	}

    public static GvGKassenTime createGvGKassenTime(NCMBObject obj) {
        return new GvGKassenTime(
			Convert.ToInt32(obj[GvGKassenTime.Column.startTime]),
			Convert.ToInt32(obj[GvGKassenTime.Column.kassenMinutes])
		);
    }

	/// <summary>
	/// The list is sorted again locally by start time after the server ordering.
	/// </summary>
	public static void getGvGKassenTime(GvGDataStoreCallback<GvGKassenTime> callback) {
		List<GvGKassenTime> list = new List<GvGKassenTime>();
		NCMBQuery<NCMBObject> gvgKassenTimeQuery = new NCMBQuery<NCMBObject>(GvGKassenTime.Table);
		gvgKassenTimeQuery.OrderByAscending(GvGKassenTime.Column.startTime);
		gvgKassenTimeQuery.FindAsync((List<NCMBObject> objList, NCMBException e) => {
			if (e != null) {
				Debug.Log(e.ErrorMessage);
			} else {
                foreach (NCMBObject obj in objList)
                {
                    list.Add(createGvGKassenTime(obj));
                }
                list.Sort((GvGKassenTime a, GvGKassenTime b) =>
                {
                    return a.StartTime - b.StartTime;
                });
			}
			if (callback != null) {
				callback(e, list);
			}
		});
	}

	/// <summary>
	/// Newest 100 messages of the channel, newest first.
	/// </summary>
	public static void getChat(string chatChannelName, GvGDataStoreCallback<GvGChat> callback) {
		List<GvGChat> list = new List<GvGChat>();
		NCMBQuery<NCMBObject> gvgChatQuery = new NCMBQuery<NCMBObject>(GvGChat.Table);
		gvgChatQuery.WhereEqualTo(GvGChat.Column.chatChannelName, chatChannelName);
		gvgChatQuery.OrderByDescending(GvGChat.Column.createDate);
		gvgChatQuery.Limit = 100;
		gvgChatQuery.FindAsync((List<NCMBObject> objList, NCMBException e) => {
			if (e != null) {
				Debug.Log(e.ErrorMessage);
			} else if (objList == null || objList.Count == 0) {
				Debug.Log("no gvg chat");
			} else {
				foreach (NCMBObject obj in objList) {
                    GvGChat gvgChat = createGvGChat(obj);
					list.Add(gvgChat);
				}
			}
			if (callback != null) {
				callback(e, list);
			}
		});
	}

	public static GvGChat createGvGChat(NCMBObject obj) {
		return new GvGChat(
			Convert.ToString(obj.ObjectId), 
			Convert.ToString(obj[GvGChat.Column.chatChannelName]), 
			Convert.ToString(obj[GvGChat.Column.userId]), 
			Convert.ToString(obj[GvGChat.Column.userName]), 
			Convert.ToInt32(obj[GvGChat.Column.gvgBusyoId]), 
			Convert.ToInt32(obj[GvGChat.Column.gvgDaimyoId]), 
			Convert.ToDateTime(obj[GvGChat.Column.chatDateTime]), 
			Convert.ToString(obj[GvGChat.Column.message]),
			Convert.ToDateTime(obj.CreateDate)
		);
	}

	/// <summary>
	/// The given dateTime is stored as the message time; the backend's own create date is read back
	/// separately in createGvGChat.
	/// </summary>
	public static void insertChatAsync(string chatChannelName, string userId, string userName, 
		int gvgBusyoId, int gvgDaimyoId, string message, DateTime dateTime) {
		NCMBObject gvgChat = new NCMB.NCMBObject(GvGChat.Table);
		DateTime now = dateTime;
		gvgChat["chatChannelName"] = chatChannelName;
		gvgChat["userId"] = userId;
		gvgChat["userName"] = userName;
		gvgChat["gvgBusyoId"] = gvgBusyoId;
		gvgChat["gvgDaimyoId"] = gvgDaimyoId;
		gvgChat["chatDateTime"] = now;
		gvgChat["message"] = message;

		gvgChat.SaveAsync((NCMBException e) => {
			if (e != null) {
				Debug.Log("Fail ErrorCode : " + e.ErrorMessage);
			} else {
				Debug.Log("Success objectId : " + gvgChat.ObjectId);
			}
		});
	}

	/// <summary>
	/// New gaikou records start with isDoumei false. Doumei and doumeihaki entries raise their sync
	/// counters after a successful save.
	/// </summary>
	public static void InsertGaikouAsync(string userId, GvGGaikou.Type gaikouId, int fromDaimyoId, int toDaimyoId, int score = 0) {
		NCMBObject gvgGaikouClass = new NCMB.NCMBObject(GvGGaikou.Table);
		DateTime now = DateTime.Now;
		gvgGaikouClass[GvGGaikou.Column.userId] = userId;
		gvgGaikouClass[GvGGaikou.Column.gaikouId] = (int)gaikouId;
		gvgGaikouClass[GvGGaikou.Column.fromGvGDaimyoId] = fromDaimyoId;
		gvgGaikouClass[GvGGaikou.Column.toGvGDaimyoId] = toDaimyoId;
		gvgGaikouClass[GvGGaikou.Column.startDate] = now;
		gvgGaikouClass[GvGGaikou.Column.isDoumei] = false;
		gvgGaikouClass[GvGGaikou.Column.score] = score;
		gvgGaikouClass.SaveAsync((NCMBException e) => {
			if (e != null) {
				Debug.Log("Fail ErrorCode : " + e.ErrorMessage);
			} else {
				Debug.Log("Success objectId : " + gvgGaikouClass.ObjectId);
				if (gaikouId == GvGGaikou.Type.Doumei) {
					GvGSyncDataManager.IncrementData(GvGSyncData.Column.doumei, null);
				}
				if (gaikouId ==  GvGGaikou.Type.Doumeihaki) {
					GvGSyncDataManager.IncrementData(GvGSyncData.Column.doumeihaki, null);
				}
			}
		});
	}

	/// <summary>
	/// isDoumei and score default to false and 0 when absent.
	/// </summary>
	public static GvGGaikou createGvGGaikou(NCMBObject obj) {
		bool isDoumei = getColumnValue(obj, GvGGaikou.Column.isDoumei, false);
		int score = getColumnValue(obj, GvGGaikou.Column.score, 0);
		return new GvGGaikou(
			Convert.ToString(obj.ObjectId), 
			Convert.ToString(obj[GvGGaikou.Column.userId]),
			(GvGGaikou.Type)Convert.ToInt32(obj[GvGGaikou.Column.gaikouId]),
			Convert.ToDateTime(obj[GvGGaikou.Column.startDate]),
			Convert.ToInt32(obj[GvGGaikou.Column.fromGvGDaimyoId]),
			Convert.ToInt32(obj[GvGGaikou.Column.toGvGDaimyoId]),
			isDoumei,
			score
		);
	}

	/// <summary>
	/// Type Dummy applies no type filter and reads only records sent by the daimyo. All reads both
	/// directions with no type filter. Kousyou and Doumei read both directions of that type. Any
	/// other type reads only sent records of that type. Records involving a daimyo without land are
	/// dropped.
	/// </summary>
	public void getGvGGaikouList(int daimyoId, GvGGaikou.Type type, GaikouCallback callback) {
		List<GvGGaikou> list = new List<GvGGaikou>();

		NCMBQuery<NCMBObject> gvgGaikouQuery = new NCMBQuery<NCMBObject>(GvGGaikou.Table);
		gvgGaikouQuery.WhereEqualTo(GvGGaikou.Column.fromGvGDaimyoId, daimyoId);
		if (type != GvGGaikou.Type.Dummy) {
			if (type != GvGGaikou.Type.All) {
				gvgGaikouQuery.WhereEqualTo(GvGGaikou.Column.gaikouId, (int)type);
			}
			if (type == GvGGaikou.Type.Kousyou || type ==  GvGGaikou.Type.Doumei || type == GvGGaikou.Type.All) {
				NCMBQuery<NCMBObject> anotherGvGGaikouQuery = new NCMBQuery<NCMBObject>(GvGGaikou.Table);
				anotherGvGGaikouQuery.WhereEqualTo(GvGGaikou.Column.toGvGDaimyoId, daimyoId);
				if (type != GvGGaikou.Type.All) {
					anotherGvGGaikouQuery.WhereEqualTo(GvGGaikou.Column.gaikouId, (int)type);
				}
				gvgGaikouQuery = NCMBQuery<NCMBObject>.Or(new List<NCMBQuery<NCMBObject>>(){gvgGaikouQuery, anotherGvGGaikouQuery});
			}
		}
		gvgGaikouQuery.Limit = MAX_QUERY_LIMIT;
		gvgGaikouQuery.FindAsync((List<NCMBObject> objList, NCMBException e) => {
			if (e != null) {
				Debug.Log(e.ErrorMessage);
			} else if (objList == null || objList.Count == 0) {
				Debug.Log("no gvg gaikou");
			} else {
				foreach (NCMBObject obj in objList) {
					GvGGaikou gvgGaikou = createGvGGaikou(obj);
					if (isExistDaimyo(gvgGaikou.FromGvGDaimyoId) && isExistDaimyo(gvgGaikou.ToGvGDaimyoId)) {
						list.Add(gvgGaikou);
					}
				}
			}
			if (callback != null) {
				callback(e, list);
			}
		});
	}
	/// <summary>
	/// One OR query over the given user ids, limited to GVG_PLAYER_LIMIT rows. An empty id list
	/// with a callback answers at once with an empty list.
	/// </summary>
	public static void getGvGPlayerListAsyncFromUserId(List<string> listUserId, GvGDataStoreCallback<GvGPlayer> callback) {
		List<GvGPlayer> list = new List<GvGPlayer>();
		if (listUserId.Count == 0 && callback != null) {
			callback(null, list);
			return;
		}
		List<NCMBQuery<NCMBObject>> queries = new List<NCMBQuery<NCMBObject>>();
		foreach (string userId in listUserId) {
			NCMBQuery<NCMBObject> myQuery = new NCMBQuery<NCMBObject>(GvGPlayer.Table);
			myQuery.WhereEqualTo(GvGPlayer.Column.userId, userId);
			queries.Add(myQuery);
		}
		NCMBQuery<NCMBObject> mainQuery = NCMBQuery<NCMBObject>.Or(queries);
        mainQuery.Limit = GVG_PLAYER_LIMIT;
        mainQuery.FindAsync((List<NCMBObject> objList, NCMBException e) => {
			if (e != null) {
				Debug.Log(e.ErrorMessage);
			} else {
				foreach (NCMBObject obj in objList) {
					list.Add(createGvGPlayer(obj));
				}
			}
			if (callback != null) {
				callback(e, list);
			}
		});
	}

	/// <summary>
	/// Returns the first entry with the user id, or null.
	/// </summary>
	public static GvGPlayer getGvGPlayerFromList(string userId, List<GvGPlayer> list) {
		foreach (GvGPlayer gvgPlayer in list) {
			if (gvgPlayer.UserId == userId) {
				return gvgPlayer;
			}
		}
		return null;
	}

	public static GvGVote createGvGVote(NCMBObject obj) {
		return new GvGVote(
			Convert.ToString(obj.ObjectId),
			(GvGVote.VoteType)Convert.ToInt32(obj[GvGVote.Column.type]),
			Convert.ToString(obj[GvGVote.Column.targetObjId]), 
			Convert.ToInt32(obj[GvGVote.Column.targetType]), 
			Convert.ToString(obj[GvGVote.Column.userId]), 
			Convert.ToString(obj[GvGVote.Column.userName]), 
			Convert.ToInt32(obj[GvGVote.Column.gvgBusyoId]), 
			Convert.ToInt32(obj[GvGVote.Column.gvgDaimyoId]),
			Convert.ToInt32(obj[GvGVote.Column.kokudaka]),
			Convert.ToBoolean(obj[GvGVote.Column.isAgree])
		);
	}

	public static void getGvGVoteWithTargetObjId(GvGVote.VoteType type, string targetObjjId, GvGDataStoreCallback<GvGVote> callback) {
		List<GvGVote> list = new List<GvGVote>();
		NCMBQuery<NCMBObject> gvgVoteQuery = new NCMBQuery<NCMBObject>(GvGVote.Table);
		gvgVoteQuery.WhereEqualTo(GvGVote.Column.type, (int)type);
		gvgVoteQuery.WhereEqualTo(GvGVote.Column.targetObjId, targetObjjId);
		gvgVoteQuery.Limit = MAX_QUERY_LIMIT;

		gvgVoteQuery.FindAsync((List<NCMBObject> objList ,NCMBException e) => {
			if (e != null) {
				Debug.Log(e.ErrorMessage);
			} else if (objList == null || objList.Count == 0) {
				Debug.Log("no gvg vote");
			} else {
				foreach (NCMBObject obj in objList) {
					list.Add(createGvGVote(obj));
				}
			}
			if (callback != null) {
				callback(e, list);
			}
		});

	}

	/// <summary>
	/// The voter's accumulated kunkou is stored as the vote's kokudaka.
	/// </summary>
	public static void InsertGvGVoteAsync(GvGVote.VoteType type, int targetType, string targetObjId, GvGPlayer gvgPlayer, bool isAgree, NCMBCallback callback) {
		NCMBObject gvgObj = new NCMB.NCMBObject(GvGVote.Table);
		gvgObj[GvGVote.Column.type] = (int)type;
		gvgObj[GvGVote.Column.targetObjId] = targetObjId;
		gvgObj[GvGVote.Column.targetType] = targetType;

		gvgObj[GvGVote.Column.userId] = gvgPlayer.UserId;
		gvgObj[GvGVote.Column.userName] = gvgPlayer.UserName;
		gvgObj[GvGVote.Column.kokudaka] = gvgPlayer.KunkouAcm;

		gvgObj[GvGVote.Column.gvgBusyoId] = gvgPlayer.GvGBusyoId;
		gvgObj[GvGVote.Column.gvgDaimyoId] = gvgPlayer.GvGDaimyoId;

		gvgObj[GvGVote.Column.isAgree] = isAgree;
		gvgObj.SaveAsync((NCMBException e) => {
			if (callback != null) {
				callback(e);
			}
		});

	}

	/// <summary>
	/// Outside a battle, the player's battle fields are first cleared while keeping hpNow, and a
	/// failure there stops the chain. Inside a battle this step is skipped. Either way the related
	/// records are then deleted.
	/// </summary>
	public void DeleteRecordForChangeDaimyoAsync(GvGPlayer gvgPlayer, NCMBCallback callback) {
		if (AppUtil.isInGvGKassen()) {
			StartCoroutine(DeleteRecordForChangeDaimyoSync(gvgPlayer, callback));
			return;
		}
		clearBusyoParmForExitKassen((NCMBException e) => {
			if (e != null) {
				doCallback(e, callback);
				return;
			}
			StartCoroutine(DeleteRecordForChangeDaimyoSync(gvgPlayer, callback));
		}, false, gvgPlayer);
	}

	/// <summary>
	/// Deletes the records tied to a player who changes daimyo: tsuihou and chouryaku aimed at
	/// them, chouhou they sent (each together with its votes), and kousyou gaikou they authored.
	/// Both lookups run at once. Their counters start at 1 so neither wait passes before its query
	/// answers.
	/// </summary>
	private IEnumerator DeleteRecordForChangeDaimyoSync(GvGPlayer gvgPlayer, NCMBCallback callback)
	{
		NCMBQuery<NCMBObject> query1 = new NCMBQuery<NCMBObject>(GvGBouryaku.Table);
		query1.WhereEqualTo(GvGBouryaku.Column.bouryakuId, (int)GvGBouryaku.Type.Tsuihou);
		query1.WhereEqualTo(GvGBouryaku.Column.targetUserId, gvgPlayer.UserId);

		NCMBQuery<NCMBObject> query2 = new NCMBQuery<NCMBObject>(GvGBouryaku.Table);
		query2.WhereEqualTo(GvGBouryaku.Column.bouryakuId, (int)GvGBouryaku.Type.Chouryaku);
		query2.WhereEqualTo(GvGBouryaku.Column.targetUserId, gvgPlayer.UserId);

		NCMBQuery<NCMBObject> queryChouhou = new NCMBQuery<NCMBObject>(GvGBouryaku.Table);
		queryChouhou.WhereEqualTo(GvGBouryaku.Column.bouryakuId, (int)GvGBouryaku.Type.Chouhou);
		queryChouhou.WhereEqualTo(GvGBouryaku.Column.userId, gvgPlayer.UserId);


		List<NCMBQuery<NCMBObject>> queries = new List<NCMBQuery<NCMBObject>>();
		queries.Add(query1);
		queries.Add(query2);
		queries.Add(queryChouhou);

		int countBouryaku = 1;
		int countKouhyou = 1;
		NCMBException eResult = null;

		NCMBQuery<NCMBObject> mainQuery = NCMBQuery<NCMBObject>.Or(queries);
		mainQuery.Limit = MAX_QUERY_LIMIT;
		
		mainQuery.FindAsync((List<NCMBObject> objList ,NCMBException e) => {
			if (e != null) {
				eResult = e;
				countBouryaku = 0;
				Debug.Log("DeleteRecordForTsuihou: mainQuery " + e.ErrorMessage);
			} else {
				countBouryaku = objList.Count;
				foreach (NCMBObject obj in objList) {
					GvGBouryaku gvgBouryaku = createGvGBouryaku(obj);
					DeleteRecordBouryakuWithVoteAsync(gvgBouryaku, (NCMBException e2) => {
						if (e2 != null) {
							eResult = e2;
							Debug.Log("DeleteRecordForChangeDaimyoSync: DeleteRecordBouryakuWithVote " + e2.ErrorMessage);
						}
						--countBouryaku;
					});
				}
			}
		});

		NCMBQuery<NCMBObject> queryKousyou = new NCMBQuery<NCMBObject>(GvGGaikou.Table);
        queryKousyou.WhereEqualTo(GvGGaikou.Column.gaikouId, (int)GvGGaikou.Type.Kousyou);
        queryKousyou.WhereEqualTo(GvGGaikou.Column.userId, gvgPlayer.UserId);
		queryKousyou.FindAsync((List<NCMBObject> objList ,NCMBException e) => {
			if (e != null) {
				eResult = e;
				countKouhyou = 0;
				Debug.Log("DeleteRecordForChangeDaimyoSync: mainQuery " + e.ErrorMessage);
			} else {
				countKouhyou = objList.Count;
				foreach (NCMBObject obj in objList) {
					obj.DeleteAsync((NCMBException e2) => {
						if (e2 != null) {
							eResult = e2;
							Debug.Log("DeleteRecordForChangeDaimyoSync: Delete Kousyou " + e2.ErrorMessage);
						}
						--countKouhyou;
					});
				}
			}
		});
		yield return new WaitUntil(() => countBouryaku == 0);
		yield return new WaitUntil(() => countKouhyou == 0);

		doCallback(eResult, callback);
	}

	public void DeleteRecordBouryakuWithVoteAsync(GvGBouryaku gvgBouryaku, NCMBCallback callback) {
		StartCoroutine(DeleteRecordBouryakuWithVote(gvgBouryaku, callback));
	}

	private static void doCallback(NCMBException e, NCMBCallback callback) {
		if (callback != null) {
			callback(e);
		}
	}

	/// <summary>
	/// Deletes one bouryaku record. For types other than tsuihou, only that delete is awaited. For
	/// tsuihou, the tsuihou votes pointing at it are looked up and deleted in parallel, and the
	/// callback waits for both the record delete and every vote delete.
	/// </summary>
	IEnumerator DeleteRecordBouryakuWithVote(GvGBouryaku gvgBouryaku, NCMBCallback callback) {
		string bouryakuObjId =  gvgBouryaku.ObjectId;
		bool isCompleteDeleteBouryaku = false;
		NCMBException eResult = null;
		int countVote = 1;

		NCMBObject bouryakuObj = new NCMBObject(GvGBouryaku.Table);
		bouryakuObj.ObjectId = bouryakuObjId;
		bouryakuObj.DeleteAsync((NCMBException e) => {
			if (e != null) {
				eResult = e;
				UnityEngine.Debug.LogError("DeleteRecordForTsuihou: " + e.ErrorMessage);
			} else {
			}
			isCompleteDeleteBouryaku = true;
		});

		if (gvgBouryaku.BouryakuId != GvGBouryaku.Type.Tsuihou) {
			yield return new WaitUntil(() => isCompleteDeleteBouryaku);
			doCallback(eResult, callback);
			yield break;
		} 

		NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>(GvGVote.Table);
		query.WhereEqualTo(GvGVote.Column.type, (int)GvGVote.VoteType.Tsuihou);
		query.WhereEqualTo(GvGVote.Column.targetObjId, bouryakuObjId);

		query.FindAsync((List<NCMBObject> objList ,NCMBException e) => {
			if (e != null) {
				eResult = e;
				Debug.Log("DeleteRecordForTsuihou: " + e.ErrorMessage);
				countVote = 0;
			} else {
				countVote = objList.Count;
				foreach (NCMBObject obj in objList) {
					obj.DeleteAsync((NCMBException eVote) => {
						if (eVote != null) {
							eResult = eVote;
							UnityEngine.Debug.LogError("DeleteRecordForTsuihou: " + eVote.ErrorMessage);
						}
						--countVote;
					});
				}
			}
		});
		yield return new WaitUntil(() => isCompleteDeleteBouryaku);
		yield return new WaitUntil(() => countVote == 0);

		doCallback(eResult, callback);
	}


	/// <summary>
	/// Finds records of the given type in either direction between the two daimyo, dropping those
	/// that involve a daimyo without land.
	/// </summary>
	public void getGvGGaikouListForCheck(GvGGaikou.Type type, int fromDaimyoId, int toDaimyoId, GvGDataStoreCallback<GvGGaikou> callback) {
		List<GvGGaikou> list = new List<GvGGaikou>();

		NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>(GvGGaikou.Table);
		query.WhereEqualTo(GvGGaikou.Column.gaikouId, (int)type);
		query.WhereEqualTo(GvGGaikou.Column.fromGvGDaimyoId, fromDaimyoId);
		query.WhereEqualTo(GvGGaikou.Column.toGvGDaimyoId, toDaimyoId);

		NCMBQuery<NCMBObject> queryReverse = new NCMBQuery<NCMBObject>(GvGGaikou.Table);
		queryReverse.WhereEqualTo(GvGGaikou.Column.gaikouId, (int)type);
		queryReverse.WhereEqualTo(GvGGaikou.Column.fromGvGDaimyoId, toDaimyoId);
		queryReverse.WhereEqualTo(GvGGaikou.Column.toGvGDaimyoId, fromDaimyoId);

		NCMBQuery<NCMBObject> mainQuery = NCMBQuery<NCMBObject>.Or(new List<NCMBQuery<NCMBObject>>(){query, queryReverse});
		mainQuery.FindAsync((List<NCMBObject> objList, NCMBException e) => {
			if (e != null) {
				Debug.Log("getGvGGaikouListForCheck: query " + e.ErrorMessage);
			} else {
				foreach (NCMBObject obj in objList) {
					GvGGaikou gvgGaikou = createGvGGaikou(obj);
					if (isExistDaimyo(gvgGaikou.FromGvGDaimyoId) && isExistDaimyo(gvgGaikou.ToGvGDaimyoId)) {
						list.Add(gvgGaikou);
					}
				}
			}
			if (callback != null) {
				callback(e, list);
			}
		});
	}

	/// <summary>
	/// Records of one type received by a daimyo, with landless daimyo filtered out.
	/// </summary>
	public void getGaikouListWithToDaimyoId(GvGGaikou.Type type, int toDaimyoId, GvGDataStoreCallback<GvGGaikou> callback) {
		List<GvGGaikou> list = new List<GvGGaikou>();

		NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>(GvGGaikou.Table);
		query.WhereEqualTo(GvGGaikou.Column.gaikouId, (int)type);
		query.WhereEqualTo(GvGGaikou.Column.toGvGDaimyoId, toDaimyoId);

		query.FindAsync((List<NCMBObject> objList, NCMBException e) => {
			if (e != null) {
				Debug.Log("getGaikouListForSameDaimyo: query " + e.ErrorMessage);
			} else {
				foreach (NCMBObject obj in objList) {
					GvGGaikou gvgGaikou = createGvGGaikou(obj);
					if (!isExistDaimyo(gvgGaikou.FromGvGDaimyoId) || !isExistDaimyo(gvgGaikou.ToGvGDaimyoId)) {
						continue;
					}
					list.Add(gvgGaikou);
				}
			}
			if (callback != null) {
				callback(e, list);
			}
		});
	}

	/// <summary>
	/// Records of one type sent by a daimyo, with the same filter.
	/// </summary>
	public void getGaikouListWithFromDaimyoId(GvGGaikou.Type type, int fromDaimyoId, GvGDataStoreCallback<GvGGaikou> callback) {
		List<GvGGaikou> list = new List<GvGGaikou>();

		NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>(GvGGaikou.Table);
		query.WhereEqualTo(GvGGaikou.Column.gaikouId, (int)type);
		query.WhereEqualTo(GvGGaikou.Column.fromGvGDaimyoId, fromDaimyoId);

		query.FindAsync((List<NCMBObject> objList, NCMBException e) => {
			if (e != null) {
				Debug.Log("getGaikouListForSameDaimyo: query " + e.ErrorMessage);
			} else {
				foreach (NCMBObject obj in objList) {
					GvGGaikou gvgGaikou = createGvGGaikou(obj);
					if (!isExistDaimyo(gvgGaikou.FromGvGDaimyoId) || !isExistDaimyo(gvgGaikou.ToGvGDaimyoId)) {
						continue;
					}
					list.Add(gvgGaikou);
				}
			}
			if (callback != null) {
				callback(e, list);
			}
		});
	}

	/// <summary>
	/// A record without the dictionary column gets an empty dictionary.
	/// </summary>
	private static GvGNotification createNotification(NCMBObject obj) {
		string key = GvGNotification.Column.dictionary;
		Dictionary<string, object> dic;
		if (obj.ContainsKey(key)) {
			dic = (Dictionary<string, object>)obj[key];
		} else {
			dic = new Dictionary<string, object>();
		}
		return new GvGNotification(
			Convert.ToString(obj.ObjectId), 
			Convert.ToInt32(obj[GvGNotification.Column.stringId]), 
			dic,
			obj.CreateDate);
	}

	public static void getGvGNotificationData(DateTime? filterDate, GvGDataStoreCallback<GvGNotification> callback) {
		getGvGNotificationDataLoop(filterDate, callback);
	}

	/// <summary>
	/// Pages through notifications newest first. filterDate, when given, keeps only records created
	/// after it. An error ends paging, and the callback gets the partial list with the error.
	/// </summary>
	private static void getGvGNotificationDataLoop(DateTime? filterDate, GvGDataStoreCallback<GvGNotification> callback, int skip = 0, List<GvGNotification> list = null) {
		int limit = MAX_QUERY_LIMIT;
		NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>(GvGNotification.Table);
		if (filterDate != null) {
			query.WhereGreaterThan(GvGNotification.Column.createDate, filterDate);
		}
		query.OrderByDescending(GvGNotification.Column.createDate);
		query.Limit = limit;
		query.Skip = skip;
		query.FindAsync((List<NCMBObject> objList, NCMBException e) => {
			if (list == null) {
				list = new List<GvGNotification>();
			}
			if (e != null) {
				Debug.Log("getNotificationData: query " + e.ErrorMessage);
			} else {
				foreach (NCMBObject obj in objList) {
					list.Add(createNotification(obj));
				}
			}
			if (e == null && limit == objList.Count)
			{
				skip += limit;
				getGvGNotificationDataLoop(filterDate, callback, skip, list);
			} else {
				if (callback != null) {
					callback(e, list);
				}
			}
		});
	}

	public static void addGvGNotification(int stringId, Dictionary<string, object> dic, NCMBCallback callback) {
		NCMBObject gvgObj = new NCMBObject(GvGNotification.Table);
		gvgObj[GvGNotification.Column.stringId] = stringId;
		gvgObj[GvGNotification.Column.dictionary] = dic;
		gvgObj.SaveAsync((NCMBException e) => {
			if (e != null) {
				UnityEngine.Debug.LogError("addGvGNotification:" + e.ErrorMessage);
			}
			doCallback(e, callback);
		});
	}

	public static void deleteRecordAsync(string tableName, string objectId, NCMBCallback callback = null) {
		NCMBObject gvgObj = new NCMBObject(tableName) {ObjectId = objectId};
		gvgObj.DeleteAsync((NCMBException e) => {
			if (callback != null) {
				callback(e);
			}
		});
	}

	public static void updateShiroHP(string objectId, int hp, NCMBCallback callback = null) {
		NCMBObject gvgObj = new NCMBObject(GvGShiro.Table){ObjectId = objectId};
		gvgObj[GvGShiro.Column.hp] = hp;
		gvgObj.SaveAsync((NCMBException e) => {
			if (callback != null) {
				callback(e);
			}
		});
	}

	public static void updateTorideHP(string objectId, int hp, NCMBCallback callback = null) {
		NCMBObject gvgObj = new NCMBObject(GvGToride.Table){ObjectId = objectId};
		gvgObj[GvGToride.Column.hp] = hp;
		gvgObj.SaveAsync((NCMBException e) => {
			if (callback != null) {
				callback(e);
			}
		});
	}


	/// <summary>
	/// Returns one player (the local one when none is given) to idle battle state. hpNow becomes 0
	/// by default, or keeps the in-memory value when isHpNowClear is false.
	/// </summary>
	public void clearBusyoParmForExitKassen(NCMBCallback callback, bool isHpNowClear = true, GvGPlayer gvgPlayer = null) {
		Debug.Log("clearBusyoParmForExitKassen");
		if (gvgPlayer == null) {
			gvgPlayer = MyGvGPlayer;
		}
		NCMBObject gvgObj = createNCMBObject(gvgPlayer.ObjectId);
		int hpNow = 0;
		if (!isHpNowClear) {
			hpNow = gvgPlayer.HPNow;
		}
		gvgObj[GvGPlayer.Column.hpNow] = hpNow;
		gvgObj[GvGPlayer.Column.kassenKuniId] = 0;
		gvgObj[GvGPlayer.Column.inKassen] = false;
		gvgObj[GvGPlayer.Column.isDead] = false;
		gvgObj[GvGPlayer.Column.stagePlaceId] = 0;
		gvgObj[GvGPlayer.Column.stageJinkeiId] = 0;
		gvgObj[GvGPlayer.Column.kunkouKassen] = 0;
		gvgObj[GvGPlayer.Column.kassenDoumeiDaimyoId] = 0;
		gvgObj.SaveAsync((NCMBException e) => {
			if (callback != null) {
				callback(e);
			}
		});

	}

	/// <summary>
	/// Resets the castle to the minimum HP with zero attack and defence. It then starts deleting
	/// the kuni's other castles and all its toride. Those deletes are not awaited, and the callback
	/// only reflects the castle save.
	/// </summary>
	public static void updateShiroForReset(GvGShiro gvgShiro, NCMBCallback callback = null) {
		NCMBObject gvgObj = new NCMBObject(GvGShiro.Table){ObjectId = gvgShiro.ObjectId};
		gvgObj[GvGShiro.Column.hp] = GvGShiro.MIN_HP;
		gvgObj[GvGShiro.Column.atk] = 0;
		gvgObj[GvGShiro.Column.dfc] = 0;
		gvgObj.SaveAsync((NCMBException e) => {
			if (callback != null) {
				callback(e);
			}
		});

		deleteRemainShiro(gvgShiro.GvGKuniId);
		deleteRemainToride(gvgShiro.GvGKuniId);
	}

	// リセットの確実性を上げるため、メイン以外要らないので削除
	public static void deleteRemainShiro(int kuniId) {
		NCMBQuery<NCMBObject> gvgShiroQuery = new NCMBQuery<NCMBObject>(GvGShiro.Table);
		gvgShiroQuery.WhereEqualTo(GvGShiro.Column.gvgKuniId, kuniId);
		gvgShiroQuery.WhereNotEqualTo(GvGShiro.Column.gvgStageId, 10);

		gvgShiroQuery.FindAsync((List<NCMBObject> objList ,NCMBException e) => {
			if (e != null) {
				Debug.Log("deleteRemainShiro: query " + e.ErrorMessage);
			} else {
				foreach (NCMBObject obj in objList) {
					obj.DeleteAsync();
				}
			}
		});
	}

	// 通行止めもすべて削除
	public static void deleteRemainToride(int kuniId) {
		NCMBQuery<NCMBObject> gvgTorideQuery = new NCMBQuery<NCMBObject>(GvGToride.Table);
		gvgTorideQuery.WhereEqualTo(GvGToride.Column.gvgKuniId, kuniId);

		gvgTorideQuery.FindAsync((List<NCMBObject> objList ,NCMBException e) => {
			if (e != null) {
				Debug.Log("deleteRemainToride: query " + e.ErrorMessage);
			} else {
				foreach (NCMBObject obj in objList) {
					obj.DeleteAsync();
				}
			}
		});
	}

	public static void getGvGBouryakuAsync(GvGBouryaku.Type type, int fromDaimyoId, int toDaimyoId, int location, GvGDataStoreCallback<GvGBouryaku> callback) {
		List<GvGBouryaku> list = new List<GvGBouryaku>();

		NCMBQuery<NCMBObject> gvgBouryakuQuery = new NCMBQuery<NCMBObject>(GvGBouryaku.Table);
		gvgBouryakuQuery.Limit = MAX_QUERY_LIMIT;
		if (type != GvGBouryaku.Type.Dummy) {
			gvgBouryakuQuery.WhereEqualTo(GvGBouryaku.Column.bouryakuId, (int)type);
		}
		if (fromDaimyoId != 0) {
			gvgBouryakuQuery.WhereEqualTo(GvGBouryaku.Column.fromGvGDaimyoId, fromDaimyoId);
		}
		if (toDaimyoId != 0) {
			gvgBouryakuQuery.WhereEqualTo(GvGBouryaku.Column.toGvGDaimyoId, toDaimyoId);
		}
		if (location != 0) {
			gvgBouryakuQuery.WhereEqualTo(GvGBouryaku.Column.location, location);
		}
		gvgBouryakuQuery.FindAsync((List<NCMBObject> objList ,NCMBException e) => {
			if (e != null) {
				Debug.Log("getGvGBouryakuAsync: query " + e.ErrorMessage);
			} else {
				foreach (NCMBObject obj in objList) {
					list.Add(createGvGBouryaku(obj));
				}
			}
			if (callback != null) {
				callback(e, list);
			}
		});

	}

	/// <summary>
	/// Replaces the entry with the same user id, or appends one, so the all-player list holds at
	/// most one record per user from this path.
	/// </summary>
	public void updateListKassenAllPlayerList(GvGPlayer gvgPlayer) {
		// ローカルユーザーデータ整合性
		GvGPlayer findGvGPlayer = null;
		foreach (GvGPlayer gvgPlayerLocal in ListKassenAllPlayerInfo) {
			if (gvgPlayerLocal.UserId == gvgPlayer.UserId) {
				findGvGPlayer = gvgPlayerLocal;
				break;
			}
		}
		if (findGvGPlayer != null) {
			ListKassenAllPlayerInfo.Remove(findGvGPlayer);
		}
		ListKassenAllPlayerInfo.Add(gvgPlayer);
	}

	// userIdからプレイヤーを取得する
	public static void getGvGPlayerFromUserId(string userId, GetGvGPlayerFromUserIdCallback callback) {
			NCMBQuery<NCMBObject> gvgPlayerQuery = new NCMBQuery<NCMBObject>(GvGPlayer.Table);
        	gvgPlayerQuery.Limit = MAX_QUERY_LIMIT;
        	gvgPlayerQuery.WhereEqualTo(GvGPlayer.Column.userId, userId);

			gvgPlayerQuery.FindAsync((List<NCMBObject> objList ,NCMBException e) => {
			NCMBObject objResult = null;
			GvGPlayer playerResultInfo = null;
			if (e == null && objList != null && objList.Count > 0) {
				objResult = objList[0];
				playerResultInfo = createGvGPlayer(objResult);
			}
			if (callback != null) {
				callback(e, objResult, playerResultInfo);
			}
		});
	}

	/// <summary>
	/// For everyone on KassenKuniId, CPUs are refilled to full HP, revived, and their wave kunkou
	/// reset. Every record, human or CPU, is saved again, and failures are only logged.
	/// </summary>
	public void recoveryCPUPlayerHPForKassen() {
		NCMBQuery<NCMBObject> mainQuery = new NCMBQuery<NCMBObject>(GvGPlayer.Table);
		mainQuery.Limit = MAX_QUERY_LIMIT;
		mainQuery.WhereEqualTo(GvGPlayer.Column.kassenKuniId, KassenKuniId);

		mainQuery.FindAsync((List<NCMBObject> objList, NCMBException e) => {
			if (e != null) {
				UnityEngine.Debug.LogError(e.Message);
				return;
			}
			foreach (NCMBObject obj in objList) {
				GvGPlayer gvgPlayer = createGvGPlayer(obj);
				if (gvgPlayer.IsCPU) {
					obj[GvGPlayer.Column.hpNow] = getPlayerMaxHp(gvgPlayer);
					obj[GvGPlayer.Column.isDead] = false;
					obj[GvGPlayer.Column.kunkouKassen] = 0;
				}
				obj.SaveAsync((NCMBException e2) => {
					if (e2 != null) {
						UnityEngine.Debug.LogError(e2.Message);
					}
				});
			}
		});
	}

    /// <summary>
    /// Shows the message first, then runs the action after waitTime seconds on this object's
    /// coroutine.
    /// </summary>
    public void StartDelayMethodWithMessage(float waitTime, int msgId, Action action) {
        Message.MakeMessage(msgId);
        StartCoroutine(DelayMethod(waitTime, action));
    }

    public void StartDelayMethod(float waitTime, Action action) {
        StartCoroutine(DelayMethod(waitTime, action));
    }

    IEnumerator DelayMethod(float waitTime, Action action) {
        yield return new WaitForSeconds(waitTime);
        action();
    }

	// マップ更新がスマホ毎バラバラで起こると、登録している座標と番号(DB側)がずれるので、それの対策
	public static void incrementGvGInfoMapCounter(NCMBCallback callback) {
		// Increments the counter on the first GvGInfo record returned, with no date filter; when
		// there is no record, the callback gets the query result as is.
		NCMBQuery<NCMBObject> gvgInfoQuery = new NCMBQuery<NCMBObject>(GvGInfo.Table);
		gvgInfoQuery.FindAsync((List<NCMBObject> objList, NCMBException e) => {
			if (e == null && objList.Count > 0) {
				NCMBObject obj = objList[0];
				obj.Increment(GvGInfo.Column.mapUpdateCounter);
				obj.SaveAsync((NCMBException e2) => {
					doCallback(e2, callback);
				});
			} else {
				doCallback(e, callback);
			}
		});
	}

	/// <summary>
	/// Overwrites the clear info on the current season record, so GvGInfo must be loaded; the save
	/// is not awaited.
	/// </summary>
	public void updateGvGInfoClearInfo(int year, int seasonId, int daimyoId) {
		NCMBObject gvgObj = new NCMBObject(GvGInfo.Table);
		gvgObj.ObjectId = GvGInfo.ObjectId;
		gvgObj[GvGInfo.Column.clearInfo] = GvGInfo.getClearInfoString(year, seasonId, daimyoId);
		gvgObj.SaveAsync();
	}

	// buildテスト用
	private IEnumerator deleteAllRecord(string className, NCMBCallback callback = null) {
		bool isWorking = true;
		bool isEnd = false;
        NCMBException result = null;
        do {
			int count = -1;
			NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>(className);
			query.FindAsync((List<NCMBObject> objList ,NCMBException e) => {
				if (e == null) {
					if (objList.Count == 0) {
						isEnd = true;
					}
					count = objList.Count;
					foreach (NCMBObject obj in objList) {
						obj.DeleteAsync((NCMBException e2) => {
							if (e2 != null) {
								result = e2;
							}
							--count;
						});
					}
				} else {
					result = e;
					count = 0;
				}
			});
			yield return new WaitUntil(() => count == 0);
			if (result != null) {
				break;
			}
		} while(isWorking && !isEnd);
        doCallback(result, callback);
    }

	// CPU武将を国功を使って成長させる
	public void growUpCPUBusyo(NCMBCallback callback) {
		NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>(GvGPlayer.Table);
		query.WhereEqualTo(GvGPlayer.Column.inKassen, true);
		query.WhereEqualTo(GvGPlayer.Column.kassenKuniId, KassenKuniId);
		query.Limit = MAX_QUERY_LIMIT;
		query.FindAsync((List<NCMBObject> objList, NCMBException e) => {
			if (e != null) {
				Debug.Log("growUpCPUBusyo: " + e.ErrorMessage);
				doCallback(e, callback);
				return;
			}
			StartCoroutine(growUpCPUBusyoMain(objList, callback));
		});
	}

	/// <summary>
	/// Each CPU has an 80% chance to raise one random stat among HP, ATK and DFC, if its current
	/// kunkou covers the cost. HP grows by its own unit and ATK or DFC by the normal unit, and the
	/// cost is deducted from kunkou. The counter drops at once for skipped records and on each save
	/// answer, and the callback fires when it reaches 0.
	/// </summary>
	private IEnumerator growUpCPUBusyoMain(List<NCMBObject> objList, NCMBCallback callback) {
		int count = objList.Count;
		NCMBException result = null;
		foreach (NCMBObject obj in objList) {
			GvGPlayer gvgPlayer =createGvGPlayer(obj);
			// Range(0, 100) yields 0 to 99, so values 0 to 79 pass: 80 of 100.
			bool isRoll = UnityEngine.Random.Range(0, 100) < 80;
			LvUp toUpLvKind = (LvUp)UnityEngine.Random.Range(0, (int)LvUp.MAX);
			int currentLv = 0;
			int addUnit = GvGConsts.BusyoParam.AddUnit.normal;
			int useKunkou = 0; // 必要な国功
			string updateKey = string.Empty;
			bool isEnd = false;
			switch (toUpLvKind) {
				case LvUp.HP :
					addUnit = GvGConsts.BusyoParam.AddUnit.hp;
					useKunkou = GvGConsts.BusyoParam.UseKunkou.hp;
					currentLv = gvgPlayer.HP;
					updateKey = GvGPlayer.Column.hp;
					break;
				case LvUp.ATK  :
					useKunkou = GvGConsts.BusyoParam.UseKunkou.atk;
					currentLv = gvgPlayer.ATK;
					updateKey = GvGPlayer.Column.atk;
					break;
				case LvUp.DFC :
					useKunkou = GvGConsts.BusyoParam.UseKunkou.dfc;
					currentLv = gvgPlayer.DFC;
					updateKey = GvGPlayer.Column.dfc;
					break;
			}
			if(!gvgPlayer.IsCPU || !isRoll || gvgPlayer.Kunkou < useKunkou) {
				--count;
				continue;
			}
			if (!isEnd) {
				obj[updateKey] = currentLv + addUnit;
				obj[GvGPlayer.Column.kunkou] = gvgPlayer.Kunkou - useKunkou;
				obj.SaveAsync((NCMBException e2) => {
					if (e2 != null) {
						result = e2;
					}
					--count;
				});
			}
		}
		yield return new WaitUntil(() => count == 0);
		doCallback(result, callback);

    }
    /// <summary>
    /// MAX is the exclusive upper bound for the random pick, so only HP, ATK and DFC are drawn.
    /// </summary>
    private enum LvUp {
        HP,
        ATK,
        DFC,
        MAX
    }

	private static GvGSyncData createGvGSyncData(NCMBObject obj) {
		return new GvGSyncData(
			obj.ObjectId,
			Convert.ToInt32(obj[GvGSyncData.Column.kassen]),
			Convert.ToInt32(obj[GvGSyncData.Column.chouryaku]),
			Convert.ToInt32(obj[GvGSyncData.Column.tsuihou]),
			Convert.ToInt32(obj[GvGSyncData.Column.doumei]),
			Convert.ToInt32(obj[GvGSyncData.Column.doumeihaki])
		);
	}

	/// <summary>
	/// Only the first record is used; missing data logs an error and passes null.
	/// </summary>
	public static void GetGvGSyncData(CallbackGetGvGSyncData callback) {
		NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>(GvGSyncData.Table);
		query.FindAsync((List<NCMBObject> objList ,NCMBException e) => {
			GvGSyncData gvgSyncData = null;
			if (e != null || objList == null || objList.Count == 0) {
				Debug.LogError("GetGvGSyncData: " + (e != null ? e.ErrorMessage : "no record"));
			} else {
				gvgSyncData = createGvGSyncData(objList[0]);
			}
			if (callback != null) {
				callback(e, gvgSyncData);
			}
		});
	}

	/// <summary>
	/// Increments the named column by one on the given record.
	/// </summary>
	public static void incrementGvGSyncData(string objectId, string column, NCMBCallback callback = null) {
		NCMBObject gvgObj = new NCMBObject(GvGSyncData.Table) {ObjectId = objectId};
		gvgObj.Increment(column);
		gvgObj.SaveAsync((NCMBException e) => {
			doCallback(e, callback);
		});
	}

	/// <summary>
	/// Gathers every in-battle record of a nonzero daimyo across all pages, then resets the battle
	/// fields of the CPUs among them; human records are left as they are.
	/// </summary>
	public static void resetInKassenFlag(int skip = 0, List<NCMBObject> list = null) {
		int limit = MAX_QUERY_LIMIT;
		NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>(GvGPlayer.Table);
		query.Limit = limit;
		query.Skip = skip;
		query.WhereEqualTo(GvGPlayer.Column.inKassen, true);
		query.WhereNotEqualTo(GvGPlayer.Column.gvgDaimyoId, 0);
		query.FindAsync((List<NCMBObject> objList, NCMBException e) => {
			if (e != null) {
				UnityEngine.Debug.LogError("resetInKassenFlag: " + e.ErrorMessage);
			} else {
				if (list == null) {
					list = new List<NCMBObject>();
				}
				list.AddRange(objList);
				if (limit == objList.Count)
				{
					skip += limit;
					resetInKassenFlag(skip, list);
				} else {
					foreach (NCMBObject obj in list) {
						GvGPlayer gvgPlayer = createGvGPlayer(obj);
						if (gvgPlayer.IsCPU) {
							obj[GvGPlayer.Column.inKassen] = false;
							obj[GvGPlayer.Column.kassenKuniId] = 0;
							obj[GvGPlayer.Column.isDead] = false;
							obj[GvGPlayer.Column.kunkouKassen] = 0;
							obj[GvGPlayer.Column.kassenDoumeiDaimyoId] = 0;
							obj.SaveAsync();
						}
					}
				}
			}
		});
	}


	/// <summary>
	/// Reports destroyed (true) when the daimyo owns no kuni. On a query error it also reports
	/// true, alongside the error.
	/// </summary>
	public static void getDaimyoDestroyedAsync(int gvgDaimyoId, GvGDaimyoDestroyedCallback callback) {
		NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>(GvGKuni.Table);
		query.WhereEqualTo(GvGKuni.Column.gvgDaimyoId, gvgDaimyoId);
		query.FindAsync((List<NCMBObject> objList ,NCMBException e) => {
			bool result = true;
			if (e != null) {
				Debug.Log("Ther is no kuni with daimyo : exception");
				Debug.Log(e.ErrorMessage);
			} else {
				if (objList.Count > 0) {
					result = false;
				}
			}
			if (callback != null) {
				callback(e, result);
			}

		});
	}

	 /// <summary>
	 /// The list holds the single matching kuni, or is empty when it is missing or on error.
	 /// </summary>
	 public static void getGvGKuni(int kuniId, GvGDataStoreCallback<GvGKuni> callback)
    {
        NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>(GvGKuni.Table);
        query.WhereEqualTo(GvGKuni.Column.gvgKuniId, kuniId);

        query.FindAsync((List<NCMBObject> objList, NCMBException e) =>
        {
            List<GvGKuni> list = new List<GvGKuni>();
            if (e != null || objList == null || objList.Count == 0)
            {
                UnityEngine.Debug.LogError("getGvGKuni:" + (e != null ? e.ErrorMessage : "no record"));
            }
            else
            {
                list.Add(createGvGKuni(objList[0]));
            }
            if (callback != null)
            {
                callback(e, list);
            }
        });
    }

    /// <summary>
    /// All reward rows; an empty list on error.
    /// </summary>
    public static void getRewardListAsync(GvGRewardCallback callback) {
		NCMBQuery<NCMBObject> gvgRewardQuery = new NCMBQuery<NCMBObject>(GvGReward.Table);

		gvgRewardQuery.FindAsync((List<NCMBObject> objList ,NCMBException e) => {
			List<GvGReward> list = new List<GvGReward>();
			if (e != null) {
				Debug.Log("Ther is no shiro : exception");
				Debug.Log(e.ErrorMessage);
			} else {
				foreach (NCMBObject obj in objList) {

					GvGReward reward = createGvGReward(obj);

					list.Add(reward);
				}
			}
			if (callback != null) {
				callback(e, list);
			}
		});
	}

	private static GvGReward createGvGReward(NCMBObject obj) {
		return new GvGReward(
			ObjectId:obj.ObjectId, 
			RankFrom:Convert.ToInt32(obj[GvGReward.Column.rankFrom]),
			RankTo:Convert.ToInt32(obj[GvGReward.Column.rankTo]), 
			Grp:(GvGReward.GrpTyp)Convert.ToInt32(obj[GvGReward.Column.grp]), 
			Qty:Convert.ToInt32(obj[GvGReward.Column.qty]),
			Rank : (GvGReward.RankTyp)Convert.ToInt32(obj[GvGReward.Column.rank]));
	}

	// 同盟の大名一覧を取得する
	public static void getDoumeiDaimyoList(int daimyoId, GvGDataStoreCallback<int> callback) {
		List<int> list = new List<int>();
		NCMBQuery<NCMBObject> queryFrom = new NCMBQuery<NCMBObject>(GvGGaikou.Table);
		queryFrom.WhereEqualTo(GvGGaikou.Column.gaikouId, (int)GvGGaikou.Type.Doumei);
		queryFrom.WhereEqualTo(GvGGaikou.Column.fromGvGDaimyoId, daimyoId);
		queryFrom.WhereEqualTo(GvGGaikou.Column.isDoumei, true);

		NCMBQuery<NCMBObject> queryTo = new NCMBQuery<NCMBObject>(GvGGaikou.Table);
		queryTo.WhereEqualTo(GvGGaikou.Column.gaikouId, (int)GvGGaikou.Type.Doumei);
		queryTo.WhereEqualTo(GvGGaikou.Column.toGvGDaimyoId, daimyoId);
		queryTo.WhereEqualTo(GvGGaikou.Column.isDoumei, true);

		NCMBQuery<NCMBObject> mainQuery = NCMBQuery<NCMBObject>.Or(new List<NCMBQuery<NCMBObject>>(){queryFrom, queryTo});
		mainQuery.FindAsync((List<NCMBObject> objList, NCMBException e) => {
			if (e != null) {
				Debug.Log("getGvGGaikouListForCheck: query " + e.ErrorMessage);
			} else {
				foreach (NCMBObject obj in objList) {
					GvGGaikou gvgGaikou = createGvGGaikou(obj);
					if (gvgGaikou.FromGvGDaimyoId ==  daimyoId) {
						list.Add(gvgGaikou.ToGvGDaimyoId);
					} else {
						list.Add(gvgGaikou.FromGvGDaimyoId);
					}
				}
			}
			if (callback != null) {
				callback(e, list);
			}
		});
	}

	/// <summary>
	/// False when the kuni is the local daimyo's own or the attacker owns it. True when exactly one
	/// of owner and attacker is an ally and the local daimyo holds a kuni next to it. Example: an
	/// ally defending against a non-ally next to own land gives true; two allies fighting gives
	/// false.
	/// </summary>
	public bool isCanSansenForDoumeiKuni(int kuniId, int attackDaimyoId, List<int> listDoumeiDaimyoId) {
		int defenceDaimyoId = getDaimyoIdByKuniId(kuniId);
		if (defenceDaimyoId == MyGvGPlayer.GvGDaimyoId || defenceDaimyoId == attackDaimyoId) {
			return false;
		}
		if (isDoumeiDaimyoId(defenceDaimyoId, listDoumeiDaimyoId) && !isDoumeiDaimyoId(attackDaimyoId, listDoumeiDaimyoId) && isExistNearDaimyoKuni(kuniId, MyGvGPlayer.GvGDaimyoId)) {
			return true;
		}
		if (isDoumeiDaimyoId(attackDaimyoId, listDoumeiDaimyoId) && !isDoumeiDaimyoId(defenceDaimyoId, listDoumeiDaimyoId) && isExistNearDaimyoKuni(kuniId, MyGvGPlayer.GvGDaimyoId)) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Uses the neighbour list from KuniInfo and the ownership in GvGKuniList.
	/// </summary>
	private bool isExistNearDaimyoKuni(int kuniId, int daimyoId) {
		KuniInfo kuniInfo = new KuniInfo();
		List<int> listNearKuniId = kuniInfo.getMappingKuni(kuniId);
		foreach (int nearKuniId in listNearKuniId) {
			if (getDaimyoIdByKuniId(nearKuniId) ==  daimyoId) {
				return true;
			}
		}
		return false;
	}

	public void deleteDoumeiHakiRecordAsyncStart(GvGGaikou gvgGaikou, NCMBCallback callback) {
		StartCoroutine(deleteDoumeiHakiRecordAsync(gvgGaikou, callback));
	}

	/// <summary>
	/// Deletes the doumeihaki record and its doumeihaki votes in parallel and waits for both. The
	/// haki sync counter is raised afterwards even when a delete failed.
	/// </summary>
	private IEnumerator deleteDoumeiHakiRecordAsync(GvGGaikou gvgGaikou, NCMBCallback callback) {
		int count = 1;
		NCMBException result = null;
		bool isEndDeleteRecordGaikou = false;
		deleteRecordAsync(GvGGaikou.Table, gvgGaikou.ObjectId, (NCMBException e) => {
			if (e != null) {
				result = e;
			}
			isEndDeleteRecordGaikou = true;
		});
		getGvGVoteWithTargetObjId(GvGVote.VoteType.Doumeihaki, gvgGaikou.ObjectId, (NCMBException e, List<GvGVote> list) => {
			if (e != null) {
				UnityEngine.Debug.LogError("deleteDouneiHakiRecord:" + e.ErrorMessage);
				result = e;
				count = 0;
			} else {
				count = list.Count;
				foreach (GvGVote gvgVote in list) {
					deleteRecordAsync(GvGVote.Table, gvgVote.ObjectId, (NCMBException e2) => {
						if (e2 != null) {
							UnityEngine.Debug.LogError("deleteDouneiHakiRecord:" + e2.ErrorMessage);
							result = e2;
						}
						--count;
					});
				}
			}
		});
		yield return new WaitUntil(() => isEndDeleteRecordGaikou);
		yield return new WaitUntil(() => count == 0);
		GvGSyncDataManager.IncrementData(GvGSyncData.Column.doumeihaki, null);

		doCallback(result, callback);
	}

	/// <summary>
	/// Looks for the haki record going the opposite way. A match starts the same delete chain for
	/// the first result. With no match the callback gets null.
	/// </summary>
	public void deleteDoumeiHakiRecordReverse(GvGGaikou gvgGaikou, NCMBCallback callback) {
		NCMBQuery<NCMBObject> queryWhere = new NCMBQuery<NCMBObject>(GvGGaikou.Table);
		queryWhere.WhereEqualTo(GvGGaikou.Column.gaikouId, (int)GvGGaikou.Type.Doumeihaki);
		queryWhere.WhereEqualTo(GvGGaikou.Column.fromGvGDaimyoId, gvgGaikou.ToGvGDaimyoId);
		queryWhere.WhereEqualTo(GvGGaikou.Column.toGvGDaimyoId, gvgGaikou.FromGvGDaimyoId);

		queryWhere.FindAsync((List<NCMBObject> objList, NCMBException e) => {
			if (e != null) {
				Debug.Log("getGvGGaikouListForCheck: query " + e.ErrorMessage);
				doCallback(e, callback);
			} else if (objList.Count > 0) {
				if (objList.Count > 1) {
					UnityEngine.Debug.LogError("deleteDoumeiHakiRecordReverse: count is over 1" + objList.Count);
				}
				GvGGaikou target = createGvGGaikou(objList[0]);
				StartCoroutine(deleteDoumeiHakiRecordAsync(target, callback));
			} else {
				doCallback(null, callback);
			}
		});
	}

	/// <summary>
	/// Deletes every accepted alliance record between the two daimyo in either direction. The
	/// counter starts at 1 so no delete callback can finish early; the decrement after the loop
	/// removes that guard. With two records the counter reaches 3 and the callback fires once, when
	/// the last delete answers. With none it fires right away.
	/// </summary>
	public void deleteDoumeiRecord(GvGGaikou gvgGaikou, NCMBCallback callback) {
		getGvGGaikouListForCheck(GvGGaikou.Type.Doumei, gvgGaikou.FromGvGDaimyoId, gvgGaikou.ToGvGDaimyoId, (NCMBException e, List<GvGGaikou> list) => {
			if (e != null) {
				UnityEngine.Debug.LogError("deleteDoumeiRecord:" + e.ErrorMessage);
				doCallback(e, callback);
			} else {
				int count = 1;
				NCMBException result = null;
				foreach (GvGGaikou otherGvgGaikou in list) {
					if (!otherGvgGaikou.IsDoumei) {
						continue;
					}
					++count;
					deleteRecordAsync(GvGGaikou.Table, otherGvgGaikou.ObjectId, (NCMBException e2) => {
						if (e2 != null) {
							UnityEngine.Debug.LogError("deleteRecordAsync:" + e2.ErrorMessage);
							result = e2;
						}
						if (--count == 0) {
							doCallback(result, callback);
						}
					});
				}
				if (--count == 0) {
					doCallback(result, callback);
				}
			}
		});
	}

	// daimyoId=0なら完全にランダムで、それ以外なら、その大名の中でランダムに場所を探す
	public static void getRandomLocationKuniId(int daimyoId, LocationCallback callback) {
		NCMBQuery<NCMBObject> mainQuery = new NCMBQuery<NCMBObject>(GvGKuni.Table);
		if (daimyoId != 0) {
			mainQuery.WhereEqualTo(GvGKuni.Column.gvgDaimyoId, daimyoId);
		}
		mainQuery.FindAsync((List<NCMBObject> objList, NCMBException e) => {
			int result = 0;
			if (e != null) {
				UnityEngine.Debug.LogError("getRandomLocation:" + e.ErrorMessage);
			} else {
				List<int> list = new List<int>();
				foreach (NCMBObject obj in objList) {
					GvGKuni gvgKuni = createGvGKuni(obj);
					list.Add(gvgKuni.gvgKuniId);
				}
				if (list.Count > 0) {
					result = list[UnityEngine.Random.Range(0, list.Count)];
				}
			}
			if (callback != null) {
				callback(e, result);
			}
		});
	}

	/// <summary>
	/// Uses the cached list; daimyoId 0 matches kuni whose owner is 0, and the result is 0 when
	/// nothing matches.
	/// </summary>
	public int getRandomLocationKuniId(int daimyoId) {
		int result = 0;
		List<int> list = new List<int>();
		foreach (GvGKuni gvgKuni in GvGKuniList) {
			if (gvgKuni.gvgDaimyoId == daimyoId) {
				list.Add(gvgKuni.gvgKuniId);
			}
		}
		if (list.Count > 0) {
			result = list[UnityEngine.Random.Range(0, list.Count)];
		}
		return result;
	}

	// 現在参照している国から最短の国を求める
	public int getNearestLocationKuniId(int fromKuniId, int daimyoId, bool isCheckFrom = false) {
		KuniInfo kuniInfo = new KuniInfo();
		List<int> list = new List<int>();
		foreach (GvGKuni gvgKuni in GvGKuniList) {
			if (!isCheckFrom) {
				if (gvgKuni.gvgKuniId == fromKuniId) {
					continue;
				}
			}
			if (gvgKuni.gvgDaimyoId == daimyoId) {
				list.Add(gvgKuni.gvgKuniId);
			}
		}
		// Reads the list from the scene object named "GvGDataStore", which is this same list when
		// this component sits on that object.
		List<GvGKuni> listGvGKuni = GameObject.Find("GvGDataStore").GetComponent<GvGDataStore>().GvGKuniList;
		Dictionary<int, int> dic = new Dictionary<int, int>();
		int minDistance = 99999;
		foreach (int toKuniId in list) {
			int distance = kuniInfo.getDistance(fromKuniId, toKuniId, daimyoId, listGvGKuni);
			dic.Add(toKuniId, distance);
			if (minDistance > distance) {
				minDistance = distance;
			}
		}
		List<int> listToKuniId = new List<int>();
		foreach (int toKuniId in dic.Keys) {
			if (dic[toKuniId] == minDistance) {
				listToKuniId.Add(toKuniId);
			}
		}
		int result = 0;
		if (listToKuniId.Count > 0) {
			result = listToKuniId[ UnityEngine.Random.Range(0, listToKuniId.Count) ];
		}
		return result;
	}


	/// <summary>
	/// Adds a player to the roster unless the user id is already present, keeping the id list in
	/// step.
	/// </summary>
	public void addKassenPlayer(GvGPlayer gvgPlayer) {
		foreach (GvGPlayer otherPlayer in listKassenPlayerInfo) {
			if (otherPlayer.UserId == gvgPlayer.UserId) {
				return;
			}
		}
		ListKassenPlayerInfo.Add(gvgPlayer);
		ListKassenPlayerId.Add(gvgPlayer.UserId);
	}

	/// <summary>
	/// A daimyo counts as existing only while it owns at least one kuni in GvGKuniList.
	/// </summary>
	public bool isExistDaimyo(int daimyoId) {
		foreach (GvGKuni gvgKuni in GvGKuniList) {
			if (gvgKuni.gvgDaimyoId == daimyoId) {
				return true;
			}
		}
		return false;
	}

	public static void getTotalKunkouAcm(int daimyoId, TotalKunkouAcmCallback callback) {
		getTotalKunkouAcmLoop(daimyoId, callback);
	}

	/// <summary>
	/// Sums accumulated kunkou of human members across all pages; CPU records are excluded. On
	/// error the callback gets 0 with the error.
	/// </summary>
	public static void getTotalKunkouAcmLoop(int daimyoId, TotalKunkouAcmCallback callback, int skip = 0, List<NCMBObject> list = null) {
		int limit = MAX_QUERY_LIMIT;
		NCMBQuery<NCMBObject> query = new NCMBQuery<NCMBObject>(GvGPlayer.Table);
		query.Limit = limit;
		query.Skip = skip;
		query.WhereEqualTo(GvGPlayer.Column.gvgDaimyoId, daimyoId);
		query.FindAsync((List<NCMBObject> objList, NCMBException e) => {
			int totalKunkouAcm = 0;
			if (e != null) {
				UnityEngine.Debug.LogError(e.ErrorMessage);
			} else {
				if (list == null) {
					list = new List<NCMBObject>();
				}
				list.AddRange(objList);
				if (limit == objList.Count)
				{
					skip += limit;
					getTotalKunkouAcmLoop(daimyoId, callback, skip, list);
					return;
				} else {
					foreach (NCMBObject obj in list) {
						GvGPlayer player = createGvGPlayer(obj);
						if (!player.IsCPU)  {
							totalKunkouAcm += player.KunkouAcm;
						}
					}
				}
			}
			if (callback != null) {
				callback(e, totalKunkouAcm);
			}
		});
	}

	#region コールバックブロック

	public delegate void BouryakuCallback(NCMBException error, List<GvGBouryaku> list);

	public delegate void CallbackGetGvGSyncData(NCMBException e, GvGSyncData gvgSyncData);
	public delegate void CheckKassenStatusCallback(NCMBException error, Dictionary<int, int> dicDefence, Dictionary<int, int> dicAttack, Dictionary<int, int> dicDefenceDoumei, Dictionary<int, int> dicAttackDoumei);

	public delegate void GaikouCallback(NCMBException error, List<GvGGaikou> list);
	public delegate void GetGvGPlayerFromUserIdCallback(NCMBException e, NCMBObject obj, GvGPlayer gvgPlayer);
	public delegate void GvGDaimyoDestroyedCallback(NCMBException error, bool destroyedFlg);
	/// <summary>
	/// Player-list callback used by the battle roster methods and the paged player queries.
	/// </summary>
	public delegate void GvGDataStoreCallback(NCMBException error, List<GvGPlayer> list);
	public delegate void GvGDataStoreCallback<T>(NCMBException error, List<T> list);
	public delegate void GvGDataStoreShiroCallback(NCMBException error, List<GvGShiro> list);
	public delegate void GvGDataStoreTorideCallback(NCMBException error, List<GvGToride> list);
	public delegate void GvGInfoCallback(NCMBException error, GvGInfo gvgInfo);
	public delegate void GvGRewardCallback(NCMBException error, List<GvGReward> list);

	public interface ICallback {
		void onCallbackDataStore(GvGDataStore gvgDataStore, bool isSuccess);
	}
	public delegate void LocationCallback(NCMBException error, int kuniId);
	public delegate void ShiroCallback(NCMBException error, string objectId);
	public delegate void TorideCallback(NCMBException error, string objectId);
	public delegate void myRankCallback(NCMBException error, int myRank);
	public delegate void topplayerCallback(NCMBException error, List<GvGPlayer> list);
	public delegate void TotalKunkouAcmCallback(NCMBException error, int totalKunkouAcm);
	#endregion
}
