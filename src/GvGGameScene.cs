/*
 * Runs the networked battle scene for one kuni. Start checks that the kuni still belongs to the
 * expected daimyo, then joins or creates a Photon room named after that kuni. The master client
 * reads the shiro and toride data, builds the map and shiro objects, and publishes the map layout.
 * Other clients wait for NotifyShiroStageId so they can rebuild the same map and timer phase. The
 * status field records how far start-up has got; OnMasterClientSwitched uses it to resume when
 * this client takes over as master. Later waves rerun start-up with waveId above zero, and every
 * exit goes through switchSceneToMain.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using PreviewLabs;
using System.Linq;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class GvGGameScene : MonoBehaviour
{
    /// <summary>
    /// Prefix of the room name; getKassenRoomName appends the kuni id to it.
    /// </summary>
    public static string ROOM_NAME_KASSEN_PRE = "Kassen";
    /// <summary>
    /// Room custom property key under which the master client stores the start stage id in
    /// initKassen.
    /// </summary>
    public static string ROOM_KEY_START_STAGEID = "startStageId";

    /// <summary>
    /// Counter handed out by getNextPhotonViewID; Start resets it to 0 each time the scene loads.
    /// </summary>
    public static int photonViewID = 0;

    public static bool isDebug = true;
    public GameObject mapPrefab = null;
    public GameObject treePrefab = null;
    public GameObject wallPrefab = null;

    public int activeKuniId;
    public int activeStageId;
    public int langId;
    public int enemySoudaisyo = 0;
    public int totalSenpouLv = 0;
    public int aveSenpouLv = 0;
    public List<string> sameDaimyoList;
    public List<string> sameDaimyoNumList;

    //咲
    public bool sakuFlg = false;
    /// <summary>
    /// Chosen in the saku slot and read by Update, which uses it for the prefab path and to pick
    /// which nanbanItem entry is consumed.
    /// </summary>
    public int sakuId = 0;
    public int sakuEffect = 0;
    /// <summary>
    /// Destroyed by Update once the effect has been sent, so a saku can be fired only once per
    /// button.
    /// </summary>
    public GameObject sakuBtn = null;
    /// <summary>
    /// This value and the next three are forwarded unchanged in the makeSakuEffect RPC.
    /// </summary>
    public string sakuHeisyu;
    public float sakuHeiSts = 0;
    public int sakuBusyoId = 0;
    public float sakuBusyoSpeed = 0.0F;
    public int soudaisyo = 0;
    public int aveSakuLv = 0;
    public List<EnemySaku> EnemySakuList;

    //恩賞
    public int kengouQty = 0;
    /// <summary>
    /// Sent with kengouQty in the makeSakuEffect RPC.
    /// </summary>
    public string kengouCd;
    public string kengouName;

    public int myHp = 0;
    public int myAtk = 0;
    public int myDfc = 0;
    public int mySpd = 0;
    
    /// <summary>
    /// Captured in Start from the ScrollView's anchored position.
    /// </summary>
    public Vector2 scrollVect = new Vector2();

    /// <summary>
    /// Parent for the saku slot and chouryaku buttons; initSaku and showDeadDialog destroy its
    /// children before reuse.
    /// </summary>
    GameObject content = null;

    List<GameObject> listBusyo = new List<GameObject>();

    public static bool isUseNavigation = false;

    /// <summary>
    /// Singleton data store fetched in Start; doExitScene destroys its GameObject when leaving the
    /// scene.
    /// </summary>
    private GvGDataStore gvgDataStore;
    private GvGShiro currentShiro;

    /// <summary>
    /// Set only on the master client in initKassen, and published to the room under
    /// ROOM_KEY_START_STAGEID.
    /// </summary>
    private int startStageId;
    private List<GvGToride> currentTorideList;
    /// <summary>
    /// On the master this comes from KassenShiro; on other clients it comes from
    /// NotifyShiroStageId. initStage copies it into activeStageId.
    /// </summary>
    private int currentShiroStageId;
    /// <summary>
    /// Becomes true once AddCountPlacedBusyo has counted every listed player. It lets
    /// showStartEffect stop waiting and stops NotifyInitialized from being sent twice.
    /// </summary>
    private bool isBusyoCreateFinished;

    /// <summary>
    /// Filled in from outside through MyBusyoObject. showStartEffect waits for it and centres the
    /// camera on its position.
    /// </summary>
    private GameObject myBusyoObject;
    public GameObject MyBusyoObject
    {
        get
        {
            return this.myBusyoObject;
        }

        set
        {
            this.myBusyoObject = value;
        }
    }

    private int countBusyo;
    /// <summary>
    /// Counts AddCountPlacedBusyo calls for the current wave; initStart sets it back to 0 before a
    /// new wave.
    /// </summary>
    private int makedBusyo;

    /// <summary>
    /// 0 during the first wave; switchWave increments it. A non-zero value changes the paths taken
    /// in initStart, initScreen, waitNotifyShiroStageId and OnMasterClientSwitched.
    /// </summary>
    private int waveId;

    /// <summary>
    /// Set just before LeaveRoom in switchSceneToMain, so OnLeftRoom loads the main scene only for
    /// that leave. The leave in initStart runs while it is false and does not exit.
    /// </summary>
    private bool isWhileExit;

    /// <summary>
    /// Map layout the master chose in initMap, sent to other clients so their map matches. A null
    /// mapPath means no layout yet: switchWave clears it on the master, and waitInitMapInfo waits
    /// until it is set again.
    /// </summary>
    struct MapInfo
    {
        public string mapPath;
        public string mapFrontPath;
        public int mapSpecial;
        public int stageMapId;
        public int tempId;
        public bool minusFlg;
    }
    private MapInfo mapInfo;

    /// <summary>
    /// This field and the next hold the master's values received through NotifyShiroStageId.
    /// initScreen uses them to show the result screen to a client that joins late.
    /// </summary>
    private bool isWinMaster;
    private bool isAttackMaster;

    /// <summary>
    /// Shown in Start and again for each new wave; showStartEffect closes it once start-up
    /// completes.
    /// </summary>
    private WaitPanel waitPanelStart;

    /// <summary>
    /// Start-up stages, moved forward by initStart, waitNotifyShiroStageId, startKassen and
    /// showStartEffect in that order.
    /// </summary>
    enum STATUS
    {
        Start,
        WaitingNotifyShiroStageId,
        StartKassen,
        WaitingSpawnBusyo,
        CompleteStart,
    }

    private STATUS status = STATUS.Start;

    /// <summary>
    /// Set when an error exit begins. After that, NotifyShiroStageId still records the map but no
    /// longer starts the battle.
    /// </summary>
    private bool isSwitchSceneWithError = false;

    public GvGDataStore DataStore
    {
        get
        {
            return this.gvgDataStore;
        }
    }

    /// <summary>
    /// All status changes go through here so each one is logged.
    /// </summary>
    void setStatus(STATUS status)
    {
        this.status = status;
        Debug.Log("setStatus:" + status.ToString());
    }

    //===================
    static GvGGameScene instance = null;
    //==================
    public static GvGGameScene getInstance()
    {
        return GvGGameScene.instance;
    }

    /// <summary>
    /// The instance is assigned in Awake so getInstance works before Start runs. The most recently
    /// woken scene object replaces any earlier one.
    /// </summary>
    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// debugKuniId and debugDaimyoId are used only by initDummyData, when no GvGPlayer is loaded
    /// yet.
    /// </summary>
    public int debugKuniId = 32;
    public int debugDaimyoId = 25;

    // Use this for initialization
    void Start()
    {
        Debug.Log("nanbanItem :" + PlayerPrefs.GetString("nanbanItem"));
        gvgDataStore = GvGDataStore.getInstance();

        photonViewID = 0;

        // Keeps the ScrollView's anchored offset before the scene changes it.
        var offsetPos = GameObject.Find("ScrollView").GetComponent<RectTransform>().anchoredPosition;
        this.scrollVect = offsetPos;

        content = GameObject.Find("Content").gameObject;

        waitPanelStart = WaitPanel.ShowMain();

        // The sound controllers are created only when no object with that name exists. They are
        // renamed so later GameObject.Find calls, such as the one in taikoMusic, can locate them.
        string objName = "SEController";
        if (GameObject.Find(objName) == null)
        {
            GameObject obj = Instantiate(Resources.Load("Prefabs/Common/SoundController/SEController")) as GameObject;
            obj.name = objName;
        }
        objName = "BGMController";
        if (GameObject.Find(objName) == null)
        {
            GameObject obj = Instantiate(Resources.Load("Prefabs/Common/SoundController/BGMController")) as GameObject;
            obj.name = objName;
        }
        {
            // The kuni record is fetched first. On a fetch error or a daimyo mismatch, the code
            // shows a message, returns the hyourou and exits after 4 seconds. Otherwise it starts
            // with the loaded player, or loads test data when no player exists.
            GvGDataStore.getGvGKuni(gvgDataStore.KassenKuniId, (error, list) =>
            {
                if (error != null)
                {
                    Message.MakeMessage(335);
                    restoreHyourouForKassen();
                    gvgDataStore.StartDelayMethod(4.0f, () =>
                    {
                        doExitScene();
                    });
                    return;
                }
                // Only the first returned entry is compared with the daimyo that was targeted when
                // the attack began.
                var gvgKuni = list[0];
                if (gvgKuni.gvgDaimyoId != gvgDataStore.KassenTargetDaimyoId)
                {
                    Message.MakeMessage(439);
                    restoreHyourouForKassen();
                    gvgDataStore.StartDelayMethod(4.0f, () =>
                    {
                        doExitScene();
                    });
                    return;
                }
                if (gvgDataStore.MyGvGPlayer != null)
                {
                    initStart();
                }
                else
                {
                    StartCoroutine(initDummyData());
                }

            });
        }
    }

    /// <summary>
    /// Gives back the USE_HYOUROU amount on the abort paths in Start, where the battle never
    /// begins.
    /// </summary>
    private void restoreHyourouForKassen()
    {
        Hyourou.add(GvGAttackButton.USE_HYOUROU, true);
    }

    /// <summary>
    /// Loads the kuni table and the stored user's player, waits each frame until both report
    /// loaded, then starts an attack on the debug kuni and daimyo.
    /// </summary>
    IEnumerator initDummyData()
    {
        gvgDataStore.getGvGKuni(); //load static data   
        gvgDataStore.getMyGvGPlayer(PlayerPrefs.GetString("userId")); //load static data

        yield return new WaitUntil(() => { return gvgDataStore.IsInitGvGKuni && gvgDataStore.gvgMyPlayerCount > 0; });

        GvGAttackButton.doAttack(debugKuniId, debugDaimyoId, false);
    }

    /// <summary>
    /// On the first wave it starts the Photon connect, lobby and room sequence from whatever state
    /// the connection is in. On later waves the client is already in the room, so it resets the
    /// spawn counters and goes straight to initKassen.
    /// </summary>
    public void initStart()
    {
        setStatus(STATUS.Start);

        if (this.waveId == 0)
        {
            if (PhotonNetwork.inRoom)
            {
                // The room is left with isWhileExit false, so OnLeftRoom does not exit the scene.
                PhotonNetwork.LeaveRoom(true);

            }
            else if (PhotonNetwork.insideLobby)
            {
                OnJoinedLobby();
            }
            else
            {
                PhotonNetwork.ConnectUsingSettings(GvGConsts.PhotonSettingVersion);
                //後続の処理は、OnJoinedLobby, OnJoinedRoom, OnCreateRoom, OnPhotonRandomJoinFailed, OnPhotonPlayerConnectedで実行されます。
            }
        }
        else
        {
            // Resetting these values makes showStartEffect wait again and AddCountPlacedBusyo
            // count from zero for the new wave.
            this.waitPanelStart = WaitPanel.ShowMain();

            this.isBusyoCreateFinished = false;
            this.MyBusyoObject = null;
            this.makedBusyo = 0;
            initKassen();
        }
    }

    /// <summary>
    /// Loads the main scene only when the leave came from switchSceneToMain.
    /// </summary>
    void OnLeftRoom()
    {
        Debug.Log("部屋を出ました");
        if (this.isWhileExit)
        {
            doExitScene();
        }
    }

    /// <summary>
    /// Any disconnect ends the battle for this client through the error path.
    /// </summary>
    private void OnDisconnectedFromPhoton()
    {
        Debug.Log("切断しました");
        backMainSceneWithError();
    }

    void OnJoinedLobby()
    {
        Debug.Log("ロビーに入りました。");

        // isKassenCompeleted is set by switchSceneToMain. It stops lobby and room callbacks that
        // follow a reconnect from starting the battle again.
        if (this.isKassenCompeleted)
        {
            Debug.Log("OnJoinedLobby skipped");
            return;
        }
        // A visible room for up to 100 players, joined or created by the kuni room name, so every
        // player attacking the same kuni ends up together.
        RoomOptions roomOptions = new RoomOptions();
        roomOptions.isVisible = true;
        roomOptions.maxPlayers = 100;
        PhotonNetwork.JoinOrCreateRoom(getKassenRoomName(), roomOptions, TypedLobby.Default);

        //OnJoinedRoom, OnPhotonRandomJoinFailedが後続処理として実行されます。
    }

    void OnJoinedRoom()
    {
        Debug.Log("ルームへ入室しました。 PlayerId:" + PhotonNetwork.player.ID +
            " isMasterClient:" + PhotonNetwork.isMasterClient);
        if (this.isKassenCompeleted)
        {
            Debug.Log("OnJoinedRoom skipped");
            return;
        }
        // The Photon player name carries the user id. OnPhotonPlayerDisconnected reads it back as
        // NickName to find a leaving player's busyo.
        PhotonNetwork.playerName = gvgDataStore.MyGvGPlayer.UserId;
        initKassen();
    }

    /// <summary>
    /// Falls back to creating the room under the same kuni name.
    /// </summary>
    void OnPhotonRandomJoinFailed()
    {
        Debug.Log("ルームの入室に失敗しました。");
        if (this.isKassenCompeleted)
        {
            Debug.Log("OnPhotonRandomJoinFailed skipped");
            return;
        }
        createRoom();
    }

    /// <summary>
    /// When this client becomes master, it picks up what the old master left unfinished. While
    /// waiting for NotifyShiroStageId, nobody else will send it, so the wave data is reloaded and
    /// initKassen runs again as master. On a later wave still spawning, the busyo are spawned
    /// again. Once start-up is complete and the timer is still in INITIALIZE, this client sends
    /// NotifyInitialized itself.
    /// </summary>
    void OnMasterClientSwitched(PhotonPlayer newMasterClient)
    {
        Debug.LogError("OnMasterClientSwitched:" + newMasterClient.NickName);

        if (PhotonNetwork.player.ID == newMasterClient.ID)
        {
            Debug.LogError("switched to Master Client! : Now status is " + status.ToString());
            Debug.Log("phase:" + GvGTimer.getInstance().Phase.ToString());
            switch (this.status)
            {
                case STATUS.WaitingNotifyShiroStageId:
                    switchWaveForMasterClientOnly(false);
                    break;

                case STATUS.WaitingSpawnBusyo:
                    // On the first wave in this state, the previous master had already issued the
                    // spawns.
                    if (this.waveId > 0)
                    {
                        this.switchWaveForMasterClientOnly(false);
                    }
                    else
                    {
                        //ほぼ処理は完了してるので何もしない
                    }
                    break;
                case STATUS.CompleteStart:
                    if (GvGTimer.getInstance().Phase == GvGTimer.PHASE.INITIALIZE)
                    {
                        Debug.LogError("call GvGTimer.NotifyInitialized");
                        GvGTimer.getInstance().NotifyInitialized();
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// The master sends a new player the current stage, timer phase, map layout and result flags.
    /// These are the same arguments waitInitMapInfo sends, so the joiner can rebuild the identical
    /// map and phase.
    /// </summary>
    public void OnPhotonPlayerConnected(PhotonPlayer player)
    {
        Debug.Log(player.name + " is joined.");
        if (PhotonNetwork.isMasterClient)
        {
            this.gameObject.GetPhotonView().RPC("NotifyShiroStageId", player, currentShiroStageId,
                (int)GvGTimer.getInstance().Phase,
                mapInfo.mapPath, mapInfo.mapFrontPath,
                mapInfo.mapSpecial, mapInfo.stageMapId,
                mapInfo.tempId, mapInfo.minusFlg,
                GvGTimer.getInstance().IsWinCurrent,
                gvgDataStore.MyGvGPlayer.IsAttack
            );
        }
    }

    /// <summary>
    /// Ignored on the master, which built the map itself. Other clients always store the values,
    /// but start the battle only while waiting for them and before any error exit. The phase is set
    /// before startKassen because initScreen branches on it.
    /// </summary>
    [PunRPC]
    public void NotifyShiroStageId(int stageId, int phase, string mapPath, string mapFrontPath, int mapSpecial,
        int stageMapId, int tempId, bool minusFlg, bool isWinMaster, bool isAttackMaster)
    {
        Debug.Log("NotifyShiroStageId:" + stageId);
        if (PhotonNetwork.isMasterClient)
        {
            Debug.Log("I'm a master client. NotifyShiroStageId break");
            return;
        }
        currentShiroStageId = stageId;
        this.mapInfo.mapPath = mapPath;
        this.mapInfo.mapFrontPath = mapFrontPath;
        this.mapInfo.mapSpecial = mapSpecial;
        this.mapInfo.stageMapId = stageMapId;
        this.mapInfo.tempId = tempId;
        this.mapInfo.minusFlg = minusFlg;
        this.isWinMaster = isWinMaster;
        this.isAttackMaster = isAttackMaster;
        if (status == STATUS.WaitingNotifyShiroStageId && !this.isSwitchSceneWithError)
        {
            GvGTimer.getInstance().SetPhase((GvGTimer.PHASE)phase);
            startKassen();
        }
    }

    /// <summary>
    /// Only the master removes a leaving player's busyo, so each object is destroyed once.
    /// </summary>
    public void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        Debug.Log(player.name + " is left.");

        if (PhotonNetwork.isMasterClient)
        {
            DeletePlayerBusyoObject(player.NickName);
        }
    }

    /// <summary>
    /// The master takes the shiro and toride from the data store, publishes the start stage id and
    /// starts at once. Other clients have no map data yet and must wait for NotifyShiroStageId.
    /// </summary>
    private void initKassen()
    {

        {
            if (PhotonNetwork.isMasterClient)
            {
                this.mapInfo = new MapInfo();

                this.currentShiro = gvgDataStore.KassenShiro;
                this.currentTorideList = gvgDataStore.ListKassenToride;
                this.currentShiroStageId = this.startStageId = currentShiro.GvGStageId;

                ExitGames.Client.Photon.Hashtable properties = new ExitGames.Client.Photon.Hashtable();
                properties.Add(ROOM_KEY_START_STAGEID, this.startStageId);
                PhotonNetwork.room.SetCustomProperties(properties);
                startKassen();
            }
            else
            {
                StartCoroutine(waitNotifyShiroStageId());
            }
        }
    }

    /// <summary>
    /// The wait is split into rounds. With the defaults of 20 seconds and 5 rounds, each round
    /// lasts 20 / 5 = 4 seconds. On later waves each round asks the master again through
    /// RequestWaveInitInfo, because the connect-time notification does not repeat. The loop stops
    /// early when the status leaves WaitingNotifyShiroStageId, or when this client has become
    /// master and OnMasterClientSwitched takes over. If all rounds run out, everyone exits with
    /// error 463.
    /// </summary>
    private IEnumerator waitNotifyShiroStageId()
    {
        setStatus(STATUS.WaitingNotifyShiroStageId);

        int parTime = TIMEOUT_START_WAIT_SEC_PAR;
        float timeout = TIMEOUT_START_WAIT_SEC / parTime;

        for (int i = 0; i < parTime; i++)
        {
            float startTime = Time.time;
            if (this.waveId > 0)
            {
                Debug.Log("call RequestWaveInitInfo");
                this.gameObject.GetPhotonView().RPC("RequestWaveInitInfo", PhotonTargets.MasterClient, PhotonNetwork.player.ID);
            }

            // The condition is checked every frame and ends the round on a status change or after
            // the round's share of the timeout.
            yield return new WaitUntil(() =>
            {
                float timeDuration = Time.time - startTime;
                return this.status != STATUS.WaitingNotifyShiroStageId || timeDuration > timeout;
            });

            if (PhotonNetwork.isMasterClient)
            {
                Debug.LogError("waitNotifyShiroStageId is end. (swiching master client)");
                yield break;
            }
            if (this.status != STATUS.WaitingNotifyShiroStageId)
            {
                break;
            }
            Debug.Log("waitNotifyShiroStageId looping...");
        }

        if (this.status == STATUS.WaitingNotifyShiroStageId)
        {
            Debug.LogError("waitNotifyShiroStageId is timeout!");
            switchSceneToMainWithError(4, 463);
            yield break;
        }
        Debug.Log("waitNotifyShiroStageId is end.");
    }

    /// <summary>
    /// Runs on the master. The reply is put off to a coroutine because the master may not have
    /// built this wave's map yet.
    /// </summary>
    [PunRPC]
    public void RequestWaveInitInfo(int playerId)
    {
        this.StartCoroutine(this.waitInitMapInfo(playerId));
    }

    /// <summary>
    /// Waits until initMap sets mapPath again after switchWave cleared it, then replies only to the
    /// requesting player. Nothing is sent if that player is no longer in the player list.
    /// </summary>
    private IEnumerator waitInitMapInfo(int playerId)
    {
        yield return new WaitUntil(() => { return this.mapInfo.mapPath != null; });

        PhotonPlayer playerSend = null;
        foreach (PhotonPlayer player in PhotonNetwork.playerList)
        {
            if (player.ID == playerId)
            {
                playerSend = player;
                break;
            }
        }
        if (playerSend != null)
        {
            this.gameObject.GetPhotonView().RPC("NotifyShiroStageId", playerSend, currentShiroStageId,
                (int)GvGTimer.getInstance().Phase,
                mapInfo.mapPath, mapInfo.mapFrontPath,
                mapInfo.mapSpecial, mapInfo.stageMapId,
                mapInfo.tempId, mapInfo.minusFlg,
                 GvGTimer.getInstance().IsWinCurrent,
                 gvgDataStore.MyGvGPlayer.IsAttack
            );
        }
    }
    /// <summary>
    /// Moves the timer to END and disables its component before the message, then leaves the room
    /// after 4 seconds.
    /// </summary>
    private void backMainSceneWithError()
    {
        GvGTimer.getInstance().SetPhase(GvGTimer.PHASE.END);

        GameObject timerObject = GameObject.Find("timer");
        if (timerObject)
        {
            timerObject.GetComponent<GvGTimer>().enabled = false;
        }
        Message.MakeMessage(315);
        switchSceneToMain(4f);
    }

    /// <summary>
    /// Runs the action once after waitTime seconds; used by switchSceneToMain.
    /// </summary>
    private IEnumerator DelayMethod(float waitTime, Action action)
    {
        yield return new WaitForSeconds(waitTime);
        action();
    }

    /// <summary>
    /// Builds the screen first, then shows the HP displays and enables the timer. With an empty
    /// player list the timer is put straight into END before it is enabled.
    /// </summary>
    private void startKassen()
    {
        setStatus(STATUS.StartKassen);
        initScreen();

        {
            GameObject enemyHP = GameObject.Find("enemyHP");
            if (enemyHP)
            {
                enemyHP.SetActive(true);
            }
            GameObject playerHP = GameObject.Find("playerHP");
            if (playerHP)
            {
                playerHP.SetActive(true);
            }
            GameObject timerObject = GameObject.Find("timer");
            if (timerObject)
            {
                Debug.Log("ListKassenPlayerInfo.Count:" + gvgDataStore.ListKassenPlayerInfo.Count);
                if (this.gvgDataStore.ListKassenPlayerInfo.Count == 0)
                {
                    timerObject.GetComponent<GvGTimer>().SetPhase(GvGTimer.PHASE.END);
                }
                timerObject.GetComponent<GvGTimer>().enabled = true;
            }
            Debug.Log("PlayerId:" + PhotonNetwork.player.ID);
        }
    }

    /// <summary>
    /// Scans the cached lobby room list for this kuni's room name. A kuniId of -1 means the current
    /// KassenKuniId.
    /// </summary>
    public static bool isExistKassenRoom(int kuniId = -1)
    {
        bool found = false;
        RoomInfo[] roomlist = PhotonNetwork.GetRoomList();
        Debug.Log("room: count = " + roomlist.Length);
        foreach (RoomInfo roomInfo in roomlist)
        {
            Debug.Log("room:" + roomInfo.Name);
            if (roomInfo.Name == getKassenRoomName(kuniId))
            {
                found = true;
                break;
            }

        }
        return found;
    }

    /// <summary>
    /// Uses the data store's debug-table flag to choose the name form.
    /// </summary>
    public static string getKassenRoomName(int kuniId = -1)
    {
        return getKassenRoomName(GvGDataStore.getInstance().IsUseDebugTable, kuniId);
    }

    /// <summary>
    /// The prefix and kuni id are joined before getDBTableName applies the debug-table choice. For
    /// example, kuni 32 gives "Kassen32" as the base name.
    /// </summary>
    public static string getKassenRoomName(bool isUsetDebugTable, int kuniId)
    {
        if (kuniId == -1)
        {
            kuniId = GvGDataStore.getInstance().KassenKuniId;
        }
        return GvGDataStore.getDBTableName(isUsetDebugTable, ROOM_NAME_KASSEN_PRE + kuniId);
    }

    /// <summary>
    /// Creates the room with default options, unlike the visible, 100-player room that
    /// OnJoinedLobby requests.
    /// </summary>
    private void createRoom()
    {
        PhotonNetwork.CreateRoom(getKassenRoomName());
    }

    void OnPhotonJoinRoomFailed()
    {
        Debug.Log("ルームの入室に失敗しました。");
        createRoom();
    }

    /// <summary>
    /// Sound and stage are set up first, and initStage creates the shiro objects on the master. A
    /// non-master joining during the first wave then checks the timer phase: in RESULT or WAIT_NEXT
    /// it only shows the result, and in END it clears the battle parameters, returns the hyourou
    /// and exits. Otherwise busyo are spawned, the saku slot and chouryaku buttons are built, and
    /// showStartEffect waits for the spawn.
    /// </summary>
    void initScreen()
    {
        langId = AppUtil.getLangId();
        initSound();
        var mntMinusStatus = 0.0F;
        var seaMinusStatus = 0.0F;
        var rainMinusStatus = 0.0F;
        var snowMinusStatus = 0.0F;
        initStage();
        if (!PhotonNetwork.isMasterClient && this.waveId == 0)
        {
            switch (GvGTimer.getInstance().Phase)
            {
                case GvGTimer.PHASE.RESULT:
                case GvGTimer.PHASE.WAIT_NEXT:
                    {
                        GvGTimer.getInstance().showResultScreen(this.isWinMaster, this.isAttackMaster);
                        return;
                    }
                case GvGTimer.PHASE.END:
                    {
                        WaitPanel.Show();
                        Message.MakeMessage(398);
                        // The callback ignores the error argument, so the hyourou is returned and
                        // the scene switches whatever clearKassenParam reports.
                        GvGDataStore.getInstance().clearKassenParam(false, (NCMB.NCMBException e) =>
                        {
                            Hyourou.add(GvGAttackButton.USE_HYOUROU, true);
                            switchSceneToMain(0);
                        });
                        return;
                    }

            }
        }
        //地形補正
        mntMinusStatus = PlayerPrefs.GetFloat("mntMinusStatus", 0.0f);
        seaMinusStatus = PlayerPrefs.GetFloat("seaMinusStatus", 0.0f);
        rainMinusStatus = PlayerPrefs.GetFloat("rainMinusStatus", 0.0f);
        snowMinusStatus = PlayerPrefs.GetFloat("snowMinusStatus", 0.0f);
        //配置
        if (PhotonNetwork.isMasterClient || this.waveId == 0)
        {
            spawnBusyoByList();
        }
        //咲初期化
        int myBusyoId = gvgDataStore.LocalPlayerInfo.GvGBusyoId;
        initSaku(myBusyoId);
        //恩賞
        initCyouryakuButton();

        StartCoroutine(showStartEffect());
    }

    /// <summary>
    /// Issues one creation request for each entry in ListKassenPlayerInfo, CPU players included.
    /// </summary>
    void spawnBusyoByList()
    {
        foreach (GvGPlayer gvgPlayer in gvgDataStore.ListKassenPlayerInfo)
        {
            bool isCPU = gvgPlayer.IsCPU;
            this.spawnBusyo(gvgPlayer, isCPU);
        }
    }

    /// <summary>
    /// Sends the player's side, HP, place, jinkei, kunkou and soudaisyo flag to the master client,
    /// which performs the creation.
    /// </summary>
    void spawnBusyo(GvGPlayer gvgPlayer, bool isCPU)
    {
        GvGSceneRPC.getPhotonView().RPC(GvGSceneRPC.Func.requestCreateBusyo,
                PhotonTargets.MasterClient,
                gvgPlayer.UserId,
                isCPU, gvgPlayer.IsAttack,
                gvgPlayer.HPNow,
                gvgPlayer.StagePlaceId, gvgPlayer.JinkeiId,
                gvgPlayer.KunkouAcm,
                gvgPlayer.IsSoudaisyo);
    }

    /// <summary>
    /// The default spot comes from the player's stage place and jinkei. A non-zero posMyBusyo
    /// overrides it, so a busyo lying exactly at (0,0) counts as unset and falls back to the
    /// default.
    /// </summary>
    private Vector2 setInitCamera()
    {
        UnityEngine.Vector2 pos = GvGPlayerInstance.getInitPosition(gvgDataStore.MyGvGPlayer.StagePlaceId, gvgDataStore.MyGvGPlayer.JinkeiId);
        if (this.posMyBusyo.x != 0 || this.posMyBusyo.y != 0)
        {
            pos = this.posMyBusyo;
        }
        var pt = setCameraPosition(pos);
        return pos;
    }

    /// <summary>
    /// Only the camera's x moves, clamped to plus or minus scrollAreaRadius. With the default 80, a
    /// pos.x of 120 becomes 80. The camera position is returned, not pos.
    /// </summary>
    public Vector2 setCameraPosition(Vector2 pos)
    {
        UnityEngine.GameObject mainCamera = GameObject.Find("Main Camera").gameObject;
        var cameraPos = mainCamera.transform.position;
        cameraPos.x = Mathf.Clamp(pos.x, -scrollAreaRadius, scrollAreaRadius);
        mainCamera.transform.position = cameraPos;
        Debug.Log(string.Format("stageId:{0} jinkeiId:{1} userId:{2}\n", gvgDataStore.LocalPlayerInfo.StagePlaceId, gvgDataStore.LocalPlayerInfo.JinkeiId, gvgDataStore.LocalPlayerInfo.UserId) +
            "pos:" + pos.ToString() + "camera:" + cameraPos.ToString());
        return cameraPos;
    }

    /// <summary>
    /// While a saku is armed, the next touch that is not on the ScrollView or a wall places it. The
    /// flag is cleared, the prefab folder is chosen by language, and the effect request goes to the
    /// master with the touch point in world space. Then the item is consumed and the button
    /// destroyed. A touch on those UI colliders leaves the saku armed.
    /// </summary>
    void Update()
    {

        if (this.sakuFlg)
        {
            Vector2 touch_pos = AppUtil.GetTouchPosition();
            // A zero vector is treated as no touch this frame.
            if (touch_pos != Vector2.zero)
            {
                var hitUi = false;
                Vector2 mouseWorldPos = Camera.main.ScreenToWorldPoint(touch_pos);

                // Collects every 2D collider under the world point, so a UI hit is found even if
                // other colliders overlap it.
                var col = Physics2D.OverlapPointAll(mouseWorldPos);
                if (col.Length > 0)
                {
                    foreach (var c in col)
                    {
                        if (c.transform.gameObject.name == "ScrollView" ||
                            c.transform.gameObject.name == "wall_upper" ||
                            c.transform.gameObject.name == "wall_lower")
                        {
                            hitUi = true;
                        }
                    }
                }

                if (!hitUi)
                {
                    this.sakuFlg = false;
                    var path = string.Empty;
                    if (langId == (int)AppUtil.Language.EnglishSimple)
                    {
                        path = "Prefabs/Saku/sakuEventEng/" + this.sakuId;
                    }
                    else if (langId == (int)AppUtil.Language.SimpleChinese)
                    {
                        path = "Prefabs/Saku/sakuEventSChn/" + this.sakuId;
                    }
                    else
                    {
                        path = "Prefabs/Saku/sakuEvent/" + this.sakuId;
                    }
                    Vector2 pos = Camera.main.ScreenToWorldPoint(touch_pos);
                    Debug.Log("pos:" + pos.ToString());

                    GvGSceneRPC.getPhotonView().RPC(GvGSceneRPC.Func.makeSakuEffect, PhotonTargets.MasterClient,
                        path, (long)PhotonNetwork.player.ID, sakuId, sakuEffect, pos, sakuHeisyu, sakuHeiSts, sakuBusyoId, sakuBusyoSpeed,
                        kengouCd, kengouQty, this.gvgDataStore.LocalPlayerInfo.IsAttack);

                    // TANTAN and REN pass index 0 and index 1 of nanbanItem to ChangeItemNum with
                    // -1. Other saku ids consume no item.
                    switch (this.sakuId)
                    {
                        case (int)GvGConsts.Saku.TANTAN:
                            this.reduceNanbanItem();
                            break;

                        case (int)GvGConsts.Saku.REN:
                            AppUtil.ChangeItemNum("nanbanItem", 1, -1);
                            break;
                    }

                    Destroy(this.sakuBtn);
                }
                else
                {
                    Debug.Log("Menu Overapp");
                }
            }
        }
    }

    public void reduceNanbanItem()
    {
        AppUtil.ChangeItemNum("nanbanItem", 0, -1);
    }

    /// <summary>
    /// Rain and snow add a particle prefab on the Canvas at half scale, 400 units up. Any weather
    /// other than SUNNY tints the map sprites to 140/255 grey. With map 1 or no front map, only the
    /// back map and its direct children are tinted. Otherwise the front map's children and
    /// grandchildren are tinted too.
    /// </summary>
    public void weatherHandling(int stageMapId, GameObject map, GameObject mapFront)
    {
        UnityEngine.Color sleepColor = new Color(140f / 255, 140f / 255, 140f / 255, 1.0f);
        //天気予報取る
        int weather = getWeather();

        if (weather == (int)GvGConsts.Weather.RAIN)
        {
            var path = "Prefabs/PreKassen/particle/RainParticle";

            GameObject obj = (GameObject)Instantiate(Resources.Load(path));
            obj.transform.SetParent(GameObject.Find("Canvas").transform);
            obj.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
            obj.transform.localPosition = new Vector3(0f, 400f, 0f);
        }

        else if (weather == (int)GvGConsts.Weather.SNOW)
        {
            var path = "Prefabs/PreKassen/particle/SnowParticle";

            GameObject obj = (GameObject)Instantiate(Resources.Load(path));
            obj.transform.SetParent(GameObject.Find("Canvas").transform);
            obj.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
            obj.transform.localPosition = new Vector3(0f, 400f, 0f);
        }
        if (weather != (int)GvGConsts.Weather.SUNNY)
        {
            //マップテクスチャ変更
            if (stageMapId == 1 || mapFront == null)
            {
                map.GetComponent<SpriteRenderer>().color = sleepColor;
                foreach (Transform w in map.transform)
                {
                    w.GetComponent<SpriteRenderer>().color = sleepColor;
                }

            }
            else
            {

                map.GetComponent<SpriteRenderer>().color = sleepColor;
                foreach (Transform w in map.transform)
                {
                    w.GetComponent<SpriteRenderer>().color = sleepColor;
                }
                foreach (Transform w in mapFront.transform)
                {
                    w.GetComponent<SpriteRenderer>().color = sleepColor;
                    if (w.transform.childCount > 0)
                    {
                        foreach (Transform w2 in w.transform)
                        {
                            w2.GetComponent<SpriteRenderer>().color = sleepColor;
                        }
                    }
                }
            }


        }
    }
    
    /// <summary>
    /// Plays fixed AudioSource slots on SEController: 9 and 12 once, then 5 four times, 0.5 seconds
    /// apart. SEController must carry at least 13 AudioSources.
    /// </summary>
    IEnumerator taikoMusic()
    {
        AudioSource[] audioSources = GameObject.Find("SEController").GetComponents<AudioSource>();

        audioSources[9].Play();//太鼓
        audioSources[12].Play();//剣

        audioSources[5].Play();//足音
        yield return new WaitForSeconds(0.5f);
        audioSources[5].Play();//足音
        yield return new WaitForSeconds(0.5f);
        audioSources[5].Play();//足音
        yield return new WaitForSeconds(0.5f);
        audioSources[5].Play();//足音
    }


    /// <summary>
    /// Master only. InstantiateSceneObject creates room-owned objects that every client sees. Both
    /// data arrays start with the TYPE, but the fields after it differ between shiro and toride.
    /// </summary>
    public void makeShiroTorideObject()
    {
        if (!PhotonNetwork.isMasterClient)
        {
            return;
        }
        string path1 = "Prefabs/Kassen/eShiro";
        UnityEngine.Vector2 pos1 = new Vector2(0, 0);
        
        object[] objectData = new object[]{GvGShiroInstance.TYPE.Shiro, currentShiro.HP,
                currentShiro.ATK, currentShiro.DFC, currentShiro.GvGStageId,this.activeKuniId, currentShiro.ObjectId};
        PhotonNetwork.InstantiateSceneObject(path1, pos1, Quaternion.identity, 0, objectData);

        foreach (GvGToride gvgToride in this.currentTorideList)
        {
            string path2 = "Prefabs/Kassen/eToride";

            object[] objectData2 = new object[]{GvGShiroInstance.TYPE.Toride, gvgToride.GvGTorideId,
                    gvgToride.HP, gvgToride.ATK, gvgToride.DFC, gvgToride.GvGTorideName, gvgToride.ObjectId};
            PhotonNetwork.InstantiateSceneObject(path2, new Vector2(0, 0), Quaternion.identity, 0, objectData2);
        }
    }

    /// <summary>
    /// A non-master replaces tempId and minusFlg with the master's stored values so its front map
    /// sits where the master's does. A tempId of -1 picks a random flip and a random offset. At the
    /// end the layout is written to mapInfo, which lets waitInitMapInfo reply.
    /// </summary>
    public void initMap(string mapPath, string mapFrontPath, int mapSpecial,
        int stageMapId, int tempId = -1, bool minusFlg = false)
    {
        if (!PhotonNetwork.isMasterClient)
        {
            tempId = mapInfo.tempId;
            minusFlg = mapInfo.minusFlg;
        }
        GameObject map = (GameObject)Instantiate(Resources.Load(mapPath));

        GameObject mapFront = null;
        if (mapFrontPath != null)
        {
            mapFront = (GameObject)Instantiate(Resources.Load(mapFrontPath));
        }

        if (tempId == -1)//未指定ならランダム
        {
            minusFlg = getRandomBool();
        }
        if (minusFlg && mapFront)
        {
            // Mirrors the front map by negating its x scale.
            mapFront.transform.localScale = new Vector2(-1.0F * mapFront.transform.localScale.x, mapFront.transform.localScale.y);
        }

        var arr = new List<int>(){ -5,
            -4,
            -3,
            -2,
            -1,
            0,
            1,
            2,
            3,
            4,
            5 };

        if (tempId == -1)
        {
            // Range with int bounds excludes the upper one, giving an index from 0 to 10. For
            // example, index 7 picks arr[7] = 2, moving the front map to x = 2.
            tempId = UnityEngine.Random.Range(0, arr.Count);
        }
        if (mapFront)
        {
            int move = arr[tempId];
            mapFront.transform.localPosition = new Vector2(move, mapFront.transform.localPosition.y);

            // A non-zero mapSpecial adds its prefab as a child of the front map. In sunny spring
            // weather, TRAIN is swapped for TRAIN2 before the path is built.
            if (mapSpecial != 0)
            {
                if (mapSpecial == (int)GvGConsts.MapSpecial.TRAIN)
                {
                    int weather = getWeather();
                    if (weather == (int)GvGConsts.Weather.SUNNY)
                    {
                        var seasonDateString = this.getYearSeason();
                        var sepDate = seasonDateString.Split(','); //1,2 => year,season

                        // The season is taken from the second comma-separated field.
                        int season = int.Parse(sepDate[1]);
                        if (season == (int)GvGConsts.Season.SPRING)
                        {
                            mapSpecial = (int)GvGConsts.MapSpecial.TRAIN2;
                        }
                    }
                }
                var specialPath = "Prefabs/PreKassen/map/Special/" + mapSpecial;
                GameObject mapSpecialObj = (GameObject)Instantiate(Resources.Load(specialPath));
                mapSpecialObj.transform.SetParent(mapFront.transform, false);
            }
        }
        weatherHandling(stageMapId, map, mapFront);
        {
            this.mapInfo.mapPath = mapPath;
            this.mapInfo.mapFrontPath = mapFrontPath;
            this.mapInfo.mapSpecial = mapSpecial;
            this.mapInfo.stageMapId = stageMapId;
            this.mapInfo.tempId = tempId;
            this.mapInfo.minusFlg = minusFlg;
        }
    }

    public int getWeather()
    {
        return (int)GvGConsts.Weather.SUNNY;
    }

    /// <summary>
    /// Reads the stored year and season string that initMap splits.
    /// </summary>
    public string getYearSeason()
    {
        return PlayerPrefs.GetString(GvGConsts.Key.yearSeason);
    }

    /// <summary>
    /// Range(0, 2) yields 0 or 1, so true and false are equally likely.
    /// </summary>
    public static bool getRandomBool()
    {
        return UnityEngine.Random.Range(0, 2) == 0;
    }

    /// <summary>
    /// Returns the current counter and then increments it. The first call after Start returns 0.
    /// </summary>
    public static int getNextPhotonViewID()
    {
        int viewId = GvGGameScene.photonViewID;
        GvGGameScene.photonViewID += 1;
        return viewId;
    }

    /// <summary>
    /// テスト用
    /// </summary>
    public static void initDummyBusyo()
    {
        setDummyBool("pvpFlg", false);
        //同名が多い大名
        setDummyString("sameDaimyo", "3");
        //上記同名もち大名の数
        setDummyString("sameDaimyoNum", "11");
        //攻撃側フラグ
        setDummyBool("isAttackedFlg", false);

        //関連付け用の国Id
        setDummyInt("activeKuniId", 3);
        setDummyInt("activeStageId", 8);

        //天候 1:晴れ 2:雨 3:雪
        setDummyInt("weather", (int)GvGConsts.Weather.SUNNY);

        //地形補正
        setDummyFloat("mntMinusStatus", 0);
        setDummyFloat("seaMinusStatus", 0);
        setDummyFloat("rainMinusStatus", 0);
        setDummyFloat("snowMinusStatus", 0);

        int jinkeiId = 1;
        //本陣 ガチャ武将
        setDummyInt("jinkei", jinkeiId);

        setDummyBool("tutorialDoneFlg", true);

        setDummyInt("soudaisyo" + jinkeiId, 19);

        if (SceneManagerHelper.ActiveSceneName == "gvgKassen")
        {
            removeBusyoInfo(jinkeiId);
        }

        //本陣配置処理
        setDummyBusyoInfo(jinkeiId, 7,
            109,
            87,
            49,
            320,
            337,
            "TP: 20:20:21");

        setDummyBusyoInfo(jinkeiId, 8,
            4,
            84,
            214,
            366,
            310,
            "KB: 16:20:23");

        setDummyBusyoInfo(jinkeiId, 11,
            19,
            93,
            74,
            616,
            607,
            "TP: 20:24:26");

        setDummyBusyoInfo(jinkeiId, 12,
            212,
            83,
            200,
            492,
            429,
            "KB: 18:20:23");

        setDummyBusyoInfo(jinkeiId, 13,
            25,
            94,
            111,
            322,
            320,
            "YR: 16:20:20");

        setDummyBusyoInfo(jinkeiId, 14,
            107,
            78,
            159,
            391,
            478,
            "YR: 17:20:20");

        setDummyBusyoInfo(jinkeiId, 17,
            122,
            84,
            199,
            228,
            235,
            "TP: 17:20:21");

        setDummyBusyoInfo(jinkeiId, 18,
            6,
            88,
            91,
            244,
            298,
            "YR: 16:20:20");

        setDummyBusyoInfo(jinkeiId, 22,
            122,
            82,
            173,
            211,
            196,
            "TP: 16:20:21");


        setDummyGokui(4, 13);
        setDummyGokui(19, 12);
        setDummyGokui(25, 12);
        setDummyGokui(107, 12);
        setDummyGokui(6, 15);

        setDummyString("kengouItem", "0,0,0,0,7,21,0,0,8,0");
        setDummyString("nanbanItem", "0,0,6");
    }

    /// <summary>
    /// For example, jinkei 1 and map 7 give the key "1map7".
    /// </summary>
    public static string getBusyoPlaceDataKey(int jinkeiId, int mapId)
    {
        return jinkeiId + "map" + mapId;
    }

    /// <summary>
    /// 武将配置情報
    /// </summary>
    /// <param name="jinkeiId">陣形 国Id+1ごとに増える</param>
    /// <param name="mapId">マップ 基本的に１～25</param>
    /// <param name="busyoId">武将Id</param>
    /// <param name="lv">武将Lv</param>
    /// <param name="kanniId">武将の位置id</param>
    public static void setDummyBusyoInfo(int jinkeiId, int mapId, int busyoId, int lv, int kanniId, int atk, int dfc, string chParam)
    {
        // Five keys are written: the slot-to-busyo mapping, the level under the bare busyo id, the
        // kanni, attack and defence joined as "atk,dfc" under the slot id, and the unit string
        // under "hei" plus the busyo id.
        setDummyInt(getBusyoPlaceDataKey(jinkeiId, mapId), busyoId);
        setDummyInt(busyoId.ToString(), lv);
        setDummyInt("kanni" + busyoId, kanniId);

        setDummyString("addSenryokuSlot" + mapId, atk + "," + dfc);

        setDummyString("hei" + busyoId, chParam);
    }

    /// <summary>
    /// Deletes the placement keys for slots 1 to 25 inclusive of the given jinkei.
    /// </summary>
    public static void removeBusyoInfo(int jinkeiId)
    {
        for (int i = 1; i <= 25; i++)
        {
            var key = getBusyoPlaceDataKey(jinkeiId, i);
            PlayerPrefs.DeleteKey(key);
        }
    }


    /// <summary>
    /// Writes fixed enemy level and count values, then a map id and flag for each listed enemy
    /// slot.
    /// </summary>
    private void initDummyEnemy()
    {

        setDummyInt("activeBusyoLv", 100);
        setDummyInt("activeButaiQty", 19);
        setDummyInt("activeButaiLv", 44);
        setDummyInt("jinkeiBusyoQty", 9);

        setDummyInt("senarioId", 0);
        setDummyEnemyInfo(4, 311, "eTRMap", false);
        setDummyEnemyInfo(5, 267, "eTRMap", false);
        setDummyEnemyInfo(8, 188, "eTRMap", false);
        setDummyEnemyInfo(9, 308, "eTRMap", false);
        setDummyEnemyInfo(12, 3, "eTRMap", false);
        setDummyEnemyInfo(13, 281, "eTRMap", false);
        setDummyEnemyInfo(15, 310, "eTRMap", false);
        setDummyEnemyInfo(18, 22, "eTRMap", false);
        setDummyEnemyInfo(19, 174, "eTRMap", false);
        setDummyEnemyInfo(24, 113, "eTRMap", false);
        setDummyEnemyInfo(25, 287, "eTRMap", false);
    }

    static void setDummyGokui(int busyoId, int gokuiId)
    {
        setDummyInt("gokui1" + busyoId, gokuiId);
    }

    static void setDummyString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }
    static void setDummyInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }
    static void setDummyBool(string key, bool flag)
    {
        PlayerPrefs.SetBool(key, flag);
    }
    static void setDummyFloat(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
    }
    /// <summary>
    /// Writes the map id under "emap{id}id" and the flag under "eTRMap{id}".
    /// </summary>
    void setDummyEnemyInfo(int id, int mapId, string key, bool flag)
    {
        setDummyInt("emap" + id + "id", mapId);
        setDummyBool("eTRMap" + id, flag);
    }

    /// <summary>
    /// Stops the current SE and battle BGM volume, starts the taikoMusic coroutine by name, and
    /// runs KillOtherBGM.
    /// </summary>
    void initSound()
    {
        var sw = new BGMSESwitch();
        sw.StopSEVolume();
        sw.StopKassenBGMVolume();
        //場面固有エフェクト音
        StartCoroutine("taikoMusic");
        //場面固有BGM
        KillOtherBGM killOther = new KillOtherBGM();
        killOther.Start();
    }

    /// <summary>
    /// Removes any leftover PvPName object and takes the kuni and stage ids. On the master, the
    /// shiro and toride objects are created here. A stage id of 0 builds no map. Map 4 is drawn as
    /// map 1. Map 1 gets trees and no front layer, while maps 2 and 3 get their gvg front layers.
    /// Walls and the camera scroll range are sized last.
    /// </summary>
    void initStage()
    {
        GameObject wall = null;
        GameObject tree = null;
        if (GameObject.Find("PvPName"))
        {
            Destroy(GameObject.Find("PvPName").gameObject);
        }
        Stage stage = new Stage();

        bool isEnemy = false;
        isEnemy = !this.gvgDataStore.LocalPlayerInfo.IsAttack;

        this.activeKuniId = this.gvgDataStore.KassenKuniId;
        this.activeStageId = this.currentShiroStageId;

        makeShiroTorideObject();

        if (activeStageId != 0)
        {
            //stage配置処理
            //1:本丸、2:二の丸、 3:三の丸、
            int mapId = stage.getStageMap(activeKuniId, activeStageId);
            int mapSpecial = stage.getMapSpecial(activeKuniId, activeStageId);

            if (mapId == 4)
            {
                mapId = 1;
            }
            GameObject wallObject = Instantiate<GameObject>(wallPrefab);
            wallObject.name = "wall";
            wall = wallObject;
            if (mapId == 1)
            {
                tree = Instantiate<GameObject>(treePrefab);
                initMap("Prefabs/PreKassen/map1", null, mapSpecial, mapId);
            }
            else
            {

                if (mapId == 2)
                {
                    initMap("Prefabs/PreKassen/map2", "Prefabs/PreKassen/mapFront2gvg", mapSpecial, mapId);
                }
                else if (mapId == 3)
                {
                    initMap("Prefabs/PreKassen/map3", "Prefabs/PreKassen/mapFront3gvg", mapSpecial, mapId);
                }
            }

        }

        // Wall scale, wall radius and scroll radius default to 300, 130 and 80.
        initWall(wall, this.wallScaleX, this.wallRadius);
        initScrollArea(scrollAreaRadius);

    }

    /// <summary>
    /// Stretches the upper and lower walls to scaleX along x and moves the right and left walls to
    /// +width and -width. With the defaults, the side walls stand at x = 130 and x = -130.
    /// </summary>
    void initWall(GameObject wallObject, float scaleX, float width)
    {
        var scale = wallObject.transform.Find("wall_upper").localScale;
        scale.x = scaleX;
        wallObject.transform.Find("wall_upper").localScale = scale;

        scale = wallObject.transform.Find("wall_lower").localScale;
        scale.x = scaleX;
        wallObject.transform.Find("wall_lower").localScale = scale;

        var wallRight = wallObject.transform.Find("wall_right").localPosition;
        wallRight.x = width;
        wallObject.transform.Find("wall_right").localPosition = wallRight;

        var wallLeft = wallObject.transform.Find("wall_left").localPosition;
        wallLeft.x = -width;
        wallObject.transform.Find("wall_left").localPosition = wallLeft;
    }

    /// <summary>
    /// 壁から移動範囲を指定
    /// </summary>
    private void initScrollArea(int width)
    {
        // The limits are +width and -width, matching the clamp that setCameraPosition applies with
        // the same radius.
        GameObject.Find("Canvas/CameraMove/Right").GetComponent<MoveCamera>().maxRightX = width;
        GameObject.Find("Canvas/CameraMove/Left").GetComponent<MoveCamera>().maxLeftX = -width;
    }

    public float wallScaleX = 300f;
    public float wallRadius = 130f;
    public int scrollAreaRadius = 80;

    /// <summary>
    /// Destroys any existing slots, then builds one saku slot from getSakuInfo. Field 0 gives the
    /// id and icon, and field 4 gives the effect. Saku ids 3 and 5 also receive the busyo's heisyu,
    /// a unit status taken from the rank-scaled HP, and one tenth of the busyo speed. For example,
    /// if getChildHp returns 500, the unit status is 500 / 10 / 5 = 10.
    /// </summary>
    void initSaku(int myBusyoId)
    {
        BusyoInfoGet info = new BusyoInfoGet();
        StatusGet status = new StatusGet();
        Saku sak = new Saku();

        string path = "Prefabs/Saku/Slot";

        foreach (Transform childTransform in content.transform)
        {
            Destroy(childTransform.gameObject);             //一旦初期化
        }
        GameObject obj = (GameObject)Instantiate(Resources.Load(path));
        List<string> sakuInfo = new List<string>();
        sakuInfo = sak.getSakuInfo(myBusyoId, gvgDataStore.MyGvGPlayer.SakuLv);
        var path2 = "Prefabs/Saku/saku" + sakuInfo[0];

        GameObject sakuObj = (GameObject)Instantiate(Resources.Load(path2));
        sakuObj.transform.SetParent(obj.transform);
        sakuObj.transform.localScale = new Vector2(0.45f, 0.45f);

        //自身をクリック不可に
        var oldButton = sakuObj.GetComponent<Button>();
        oldButton.enabled = false;

        obj.transform.SetParent(content.transform);
        obj.transform.localScale = new Vector2(1f, 1f);
        obj.GetComponent<Saku>().sakuId = int.Parse(sakuInfo[0]);
        obj.GetComponent<Saku>().sakuEffect = int.Parse(sakuInfo[4]);

        if (sakuInfo[0] == "3" || sakuInfo[0] == "5")
        {
            obj.GetComponent<Saku>().sakuHeisyu = info.getHeisyu(myBusyoId);
            GvGRank rankUtil = new GvGRank();//RANKで変動させるため直接ステータス持ってない
            obj.GetComponent<Saku>().sakuHeiSts = rankUtil.getChildHp(gvgDataStore.MyGvGPlayer.HP) / 10;
            obj.GetComponent<Saku>().sakuBusyoId = myBusyoId;

            obj.GetComponent<Saku>().sakuHeiSts /= 5f;
            obj.GetComponent<Saku>().sakuBusyoSpeed = gvgDataStore.MyGvGPlayer.SPD / 10;
        }
    }
    int getAttackerDaimyoId()
    {
        Debug.LogError("getAttackerDaimyoId is not implemented yet.");
        return gvgDataStore.KassenTargetDaimyoId;
    }

    /// <summary>
    /// Decides which daimyo gains the shiro. It is normally the attacker's own daimyo, but the
    /// alliance daimyo when the attacker joined through an alliance. If neither can be found, or
    /// the result is the defending target, getAttackerDaimyoId is used. The timer is marked as
    /// doing database work until the coroutine ends.
    /// </summary>
    public void deleteShiroRecord(UnityEngine.GameObject attacker)
    {
        var gvgPlayer = getGvGPlayerFromAttackerObject(attacker);
        int daimyoId = this.gvgDataStore.KassenTargetDaimyoId;
        if (gvgPlayer == null)
        {
            Debug.LogError("deleteShiroRecord: cannot player info from attacker -" + attacker.name);
        }
        else
        {
            daimyoId = gvgPlayer.GvGDaimyoId;
        }
        //同盟の城をとった場合はだれの領土にするか
        if (gvgPlayer != null && gvgPlayer.KassenDoumeiDaimyoId != 0)
        {
            daimyoId = gvgPlayer.KassenDoumeiDaimyoId;
            Debug.Log("attacker is doumei sansen! replace doumei busyoId !!");
        }
        this.notifyDBWorking(true);

        if (daimyoId == this.gvgDataStore.KassenTargetDaimyoId)
        {
            daimyoId = getAttackerDaimyoId();
        }
        this.StartCoroutine(this.deleteShiroRecordWorking(daimyoId, gvgPlayer));
    }

    /// <summary>
    /// Every database step repeats until its callback reports no error, so the coroutine does not
    /// move on while a step keeps failing. Stage 10 is reset rather than deleted. It then goes
    /// through kuni reassignment, the map counter increment, a location update for this player and
    /// a notification whose result is not awaited. Every other stage only deletes the shiro record.
    /// </summary>
    private IEnumerator deleteShiroRecordWorking(int daimyoId, GvGPlayer gvgPlayer)
    {
        bool isEnd = false;
        NCMB.NCMBException result = null;

        var gvgShiro = this.gvgDataStore.KassenShiro;
        if (gvgShiro.GvGStageId != 10)
        {
            //城が初期化される場合、レコードは残す
            do
            {
                isEnd = false;
                GvGDataStore.deleteRecordAsync(GvGShiro.Table, gvgShiro.ObjectId,
                    e => { result = e; isEnd = true; });
                yield return new WaitUntil(() => { return isEnd; });
            } while (result != null);
        }
        else
        {
            do
            {
                isEnd = false;
                GvGDataStore.updateShiroForReset(gvgShiro,
                    e => { result = e; isEnd = true; });
                yield return new WaitUntil(() => { return isEnd; });
            } while (result != null);

            //Busyoと関連付け用の国を変更
            var kuniId = this.gvgDataStore.MyGvGPlayer.KassenKuniId;
            do
            {
                isEnd = false;
                gvgDataStore.addKuniToDaimyo(daimyoId, kuniId,
                    e => { result = e; isEnd = true; });
                yield return new WaitUntil(() => { return isEnd; });
            } while (result != null);

            //MapCounterをインクリメント
            do
            {
                isEnd = false;
                GvGDataStore.incrementGvGInfoMapCounter(
                    e => { result = e; isEnd = true; });
                yield return new WaitUntil(() => { return isEnd; });
            } while (result != null);

            //位置情報を更新
            do
            {
                isEnd = false;
                GvGDataStore.updateLocation(this.gvgDataStore.MyGvGPlayer.ObjectId, kuniId,
                    e => { result = e; isEnd = true; });
                yield return new WaitUntil(() => { return isEnd; });
            } while (result != null);

            var dic = new Dictionary<string, object>();
            dic.Add(GvGNotification.Key.kuniId, kuniId);
            dic.Add(GvGNotification.Key.daimyoId, daimyoId);
            GvGDataStore.addGvGNotification(420, dic,
                e => { });
        }

        this.notifyDBWorking(false);
    }

    /// <summary>
    /// Does nothing if there is no timer instance.
    /// </summary>
    private void notifyDBWorking(bool flag)
    {
        var timer = GvGTimer.getInstance();
        if (timer != null)
        {
            timer.IsDBWorking = flag;
        }
    }

    /// <summary>
    /// The toride's record id is read from its GvGShiroInstance, and the delete is started without
    /// a callback.
    /// </summary>
    public void deleteTorideRecord(GameObject gameObject)
    {
        string torideId = gameObject.GetComponent<GvGShiroInstance>().ObjectId;
        GvGDataStore.deleteRecordAsync(GvGToride.Table, torideId, null);
    }

    void initCyouryakuButton()
    {
        // On the attacking side, only the first entry sent from KassenTargetDaimyoId gets a
        // button. On the defending side every entry gets one. Fetch errors are only logged.
        GvGDataStore.getInstance().getChouryakuListForSameUser(gvgDataStore.MyGvGPlayer.UserId,
            (error, list) =>
            {
                if (error != null)
                {
                    Debug.LogError(error.ErrorMessage);
                }
                else
                {
                    var myDaimyoId = this.gvgDataStore.KassenTargetDaimyoId;
                    var isAttackSide = this.gvgDataStore.MyGvGPlayer.IsAttack;

                    foreach (GvGBouryaku gvgBouryaku in list)
                    {
                        if (isAttackSide)
                        {
                            if (myDaimyoId == gvgBouryaku.FromGvGDaimyoId)
                            {
                                addCyouryakuButton(gvgBouryaku);
                                break; //1件でOK
                            }
                        }
                        else
                        {
                            addCyouryakuButton(gvgBouryaku);
                        }
                    }
                }
            });
    }

    /// <summary>
    /// Nests a SlotChouryaku prefab inside a Slot, labels it with message 330 and the sending
    /// clan's name, and passes it the bouryaku record.
    /// </summary>
    private void addCyouryakuButton(GvGBouryaku gvgBouryaku)
    {
        string stPath = "Prefabs/Saku/Slot";
        GameObject slot = (GameObject)Instantiate(Resources.Load(stPath));

        string path = "Prefabs/GvG/Kassen/SlotChouryaku";
        GameObject sb = (GameObject)Instantiate(Resources.Load(path));
        sb.transform.SetParent(slot.transform);
        sb.transform.localScale = new Vector2(0.45f, 0.45f);

        sb.transform.Find("sakuIconText").gameObject.GetComponent<Text>().text = string.Format(Message.GetMessage(330),
                            Daimyo.getClanName(gvgBouryaku.FromGvGDaimyoId));

        //自身をクリック不可に
        var oldButton = slot.GetComponent<Button>();
        oldButton.enabled = false;

        slot.transform.SetParent(content.transform);
        slot.transform.localScale = new Vector2(1f, 1f);
        var chouryakuButton = sb.GetComponent<GvGChouryakuButton>();
        chouryakuButton.SetInfo(gvgBouryaku);
        return;
    }

    /// <summary>
    /// When the count reaches the size of the player list, the master sends NotifyInitialized once
    /// and every client marks creation finished. For example, with 3 players the third call
    /// triggers it. Calls beyond the list size no longer match and send nothing.
    /// </summary>
    public void AddCountPlacedBusyo()
    {
        this.makedBusyo++;
        Debug.Log(string.Format("AddCountPlacedBusyo:{0}/{1}", this.makedBusyo, this.gvgDataStore.ListKassenPlayerInfo.Count));
        if (this.gvgDataStore.ListKassenPlayerInfo.Count == this.makedBusyo)
        {
            if (PhotonNetwork.isMasterClient)
            {
                if (!this.isBusyoCreateFinished) //二重通知防止
                {
                    GvGTimer.getInstance().NotifyInitialized();
                    Debug.Log("AddCountPlacedBusyo: NotifyInitialized!");
                }
            }
            this.isBusyoCreateFinished = true;
        }
    }

    /// <summary>
    /// When the master calls this, it rebroadcasts the call to the others, so every client shows
    /// the error and leaves. A copy received by a non-master only acts locally and is not broadcast
    /// again.
    /// </summary>
    [PunRPC]
    public void switchSceneToMainWithError(float intervalSecoond, int errorId)
    {
        this.isSwitchSceneWithError = true;
        if (PhotonNetwork.isMasterClient)
        {
            this.gameObject.GetPhotonView().RPC("switchSceneToMainWithError", PhotonTargets.Others, intervalSecoond, errorId);
        }
        Message.MakeMessage(errorId);
        this.switchSceneToMain(intervalSecoond);
    }

    /// <summary>
    /// Set once an exit begins and never cleared in this class.
    /// </summary>
    private bool isKassenCompeleted = false; //再接続で入らない
    /// <summary>
    /// Stops the timer at once. After the delay it marks the exit and leaves the room, and
    /// OnLeftRoom then loads the main scene. If LeaveRoom returns false, the scene is exited
    /// directly instead.
    /// </summary>
    public void switchSceneToMain(float intervalSecoond)
    {
        isKassenCompeleted = true;
        GvGTimer.getInstance().enabled = false;
        this.StartCoroutine(this.DelayMethod(intervalSecoond, () =>
        {
            this.isWhileExit = true;
            if (!PhotonNetwork.LeaveRoom(true))
            {
                this.doExitScene();
            }

        }));
    }

    /// <summary>
    /// Destroys the data store's GameObject, then loads gvgMain through PhotonNetwork.LoadLevel.
    /// </summary>
    public void doExitScene()
    {
        //GvGDataStoreを削除
        Destroy(GvGDataStore.getInstance().gameObject);
        PhotonNetwork.LoadLevel("gvgMain");
    }

    /// <summary>
    /// Advances the wave and restarts the timer. The master clears mapPath so replies to
    /// RequestWaveInitInfo wait for the new map, then reloads the wave data. Other clients show the
    /// wait panel and load the shiro info themselves.
    /// </summary>
    public void switchWave()
    {
        Debug.Log("switchWave");

        this.waveId++;

        if (PhotonNetwork.isMasterClient)
        {
            this.mapInfo.mapPath = null;
        }
        GvGTimer.getInstance().restart();

        if (PhotonNetwork.isMasterClient)
        {
            switchWaveForMasterClientOnly();
        }
        else
        {
            GvGAttackButton.showWaitPanel(true);
            //基本的に完了通知は受けないのでワンチャンの為にロードのみしておく
            GvGAttackButton.LoadShiroInfo(this.gvgDataStore.KassenKuniId, false);
        }
    }

    private void switchWaveForMasterClientOnly(bool isSwitchWave = true)
    {
        Debug.Log("switchWaveForMasterClientOnly");
        GvGAttackButton.showWaitPanel(true);
        // Battle parameters are cleared first, then the player list is refreshed for the next
        // wave. If either step fails, every client exits with error 113. With isSwitchWave true
        // the shiro info is loaded. With false, the call came from OnMasterClientSwitched, and the
        // saved status decides whether to restart initKassen or spawn the busyo again.
        this.gvgDataStore.clearKassenParam(true, e =>
        {
            if (e != null)
            {
                this.switchSceneToMainWithError(4f, 113);
                GvGAttackButton.showWaitPanel(false);
            }
            else
            {
                this.gvgDataStore.updateKassenPlayerListForNextWave((e2, list) =>
                {
                    if (e2 != null)
                    {
                        this.switchSceneToMainWithError(4f, 113);
                        GvGAttackButton.showWaitPanel(false);
                    }
                    else
                    {
                        if (isSwitchWave)
                        {
                            GvGAttackButton.LoadShiroInfo(this.gvgDataStore.KassenKuniId, false);
                        }
                        else
                        {
                            GvGAttackButton.showWaitPanel(false);
                            switch (this.status)
                            {
                                case STATUS.WaitingNotifyShiroStageId:
                                    this.setStatus(STATUS.Start);
                                    this.initKassen();
                                    break;
                                case STATUS.WaitingSpawnBusyo:
                                    this.spawnBusyoByList();
                                    break;
                            }
                        }
                    }
                });
            }
        });
    }

    /// <summary>
    /// Removes the saku and chouryaku slots before opening the death dialog.
    /// </summary>
    public void showDeadDialog()
    {
        foreach (Transform childTransform in content.transform)
        {
            Destroy(childTransform.gameObject);             //一旦初期化
        }
        GvGDeadDialog.Show();
    }

    /// <summary>
    /// Asks the master to spawn this player's busyo again, then restores the camera, saku slot and
    /// chouryaku buttons in the same order used at start-up.
    /// </summary>
    public void doRebirth()
    {
        spawnBusyo(this.gvgDataStore.MyGvGPlayer, false);
        this.setInitCamera();
        initSaku(this.gvgDataStore.MyGvGPlayer.GvGBusyoId);
        this.initCyouryakuButton();
    }
    /// <summary>
    /// Last known own busyo position, set in showStartEffect or through PosMyBusyo. Non-zero values
    /// override the default camera spot.
    /// </summary>
    Vector2 posMyBusyo = new Vector2(0f, 0f);
    public Vector2 PosMyBusyo
    {
        set
        {
            this.posMyBusyo = value;
        }
    }
    /// <summary>
    /// Total seconds to wait. waitNotifyShiroStageId splits it into TIMEOUT_START_WAIT_SEC_PAR
    /// rounds, while showStartEffect uses the whole value in one wait.
    /// </summary>
    public float TIMEOUT_START_WAIT_SEC = 20;
    public int TIMEOUT_START_WAIT_SEC_PAR = 5;

    /// <summary>
    /// Waits up to TIMEOUT_START_WAIT_SEC for this player's busyo or for all busyo to be counted.
    /// If neither arrives, every client exits with error 463. Otherwise it sets CompleteStart and
    /// shows the start message with the shiro name. After one second it bumps the battle sync data,
    /// centres the camera, adds the background and lightning prefabs, and closes the wait panel.
    /// </summary>
    private IEnumerator showStartEffect()
    {
        this.setStatus(STATUS.WaitingSpawnBusyo);

        float startTime = Time.time;
        yield return new WaitUntil(() =>
        {
            float timeDuration = Time.time - startTime;
            return MyBusyoObject != null || this.isBusyoCreateFinished || timeDuration > TIMEOUT_START_WAIT_SEC;
        });
        if (MyBusyoObject == null && !this.isBusyoCreateFinished)
        {
            Debug.LogError("showStartEffect is timeout!");
            switchSceneToMainWithError(4f, 463);
            yield break;
        }
        Debug.Log("showStartEffect waiting is done. busyo:" + (MyBusyoObject != null) + " isBusyoCreateFinished:" + this.isBusyoCreateFinished);

        this.setStatus(STATUS.CompleteStart);
        string nameShiro = this.gvgDataStore.KassenShiro.GetName();
        Message.MakeKassenMessageTouchable(string.Format(Message.GetMessage(364), nameShiro));

        yield return new WaitForSeconds(1);

        {
            GvGSyncDataManager.IncrementData(GvGSyncData.Column.kassen);
            if (MyBusyoObject != null)
            {
                //キャラカステータス付近でカメラを固定
                posMyBusyo = MyBusyoObject.transform.position;
            }
            this.setInitCamera();

            string pathBack = "Prefabs/PreKassen/backGround";
            GameObject back = (GameObject)Instantiate(Resources.Load(pathBack));
            back.transform.localScale = new Vector2(30, 15);
            back.transform.SetParent(GameObject.Find("Canvas").transform);


            string pathLight = "Prefabs/PreKassen/lightning";
            GameObject light = (GameObject)Instantiate(Resources.Load(pathLight));
            light.transform.localScale = new Vector2(10, 10);
            light.transform.SetParent(GameObject.Find("Canvas").transform);

            if (this.waitPanelStart != null)
            {
                this.waitPanelStart.CloseMain();
            }
        }
    }

    /// <summary>
    /// Destroys the busyo whose player info carries this user id; nothing happens if none is found.
    /// </summary>
    private void DeletePlayerBusyoObject(string userId)
    {
        //Finding same object
        Debug.Log("Find Leave User Busyo Object:" + userId);
        var targetObj = FindPlayerObject(userId);
        if (targetObj != null)
        {
            Debug.Log("Found Leave User Busyo Object:" + userId);
            AppUtil.DestroyObject(targetObj, false);
        }
    }

    /// <summary>
    /// Searches player-tagged objects first, then enemy-tagged ones, and returns the first match.
    /// </summary>
    private GameObject FindPlayerObject(string userId)
    {
        var obj = FindPlayerObjectWithTag(userId, Consts.TAG_PLAYER);
        if (obj != null)
        {
            return obj;
        }
        obj = FindPlayerObjectWithTag(userId, Consts.TAG_ENEMY);
        if (obj != null)
        {
            return obj;
        }
        return null;
    }

    private GameObject FindPlayerObjectWithTag(string userId, string tag)
    {
        // FindGameObjectsWithTag lists only active objects, so an inactive busyo is not matched.
        foreach (GameObject obj in GameObject.FindGameObjectsWithTag(tag))
        {
            GvGAvator gvgAvator = obj.GetComponent<GvGAvator>();
            if (gvgAvator != null && gvgAvator.PlayerInfo != null
                && gvgAvator.PlayerInfo.UserId == userId)
            {
                return obj;
            }
        }
        return null;
    }


    /// <summary>
    /// Reads the player from GvGAvator, then from GvGPlayerInfo. When both components exist,
    /// GvGPlayerInfo's value is the one returned. With neither component, the result is null.
    /// </summary>
    public static GvGPlayer getGvGPlayerFromAttackerObject(UnityEngine.GameObject attacker)
    {
        GvGPlayer gvgPlayer = null;
        var avator = attacker.GetComponent<GvGAvator>();
        if (avator != null && avator.PlayerInfo != null)
        {
            gvgPlayer = avator.PlayerInfo;
        }
        var info = attacker.GetComponent<GvGPlayerInfo>();
        if (info != null)
        {
            gvgPlayer = info.PlayerInfo;
        }
        return gvgPlayer;
    }
}
