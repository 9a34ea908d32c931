/*
 * Runs the GvG main scene: Start shows a wait panel, reads the stored language and user ids, and
 * asks the GvGDataStore for GvG info, whose callback starts the year/season and kassen clocks and
 * fires the kuni, own-player and player-count fetches. Update polls the data store every frame and
 * reacts once to each result: it fills the header and chat for a player with a record, shows the
 * first-time board when the count comes back 0, and paints the map once the kuni list, own player
 * and GvGMainTimer are all ready. After that first paint, checkMapUpdate polls the
 * MapUpdateCounter that GvGMaintenanceChecker keeps current. When the counter changes, it
 * refetches the player and kuni data and either repaints the map or reloads the scene. The
 * scenario id and rank id kept in PlayerPrefs survive between runs, which lets CheckRankUp spot a
 * rank change. Static helpers find the live instance by the object name "GvGController", so they
 * can be called from other objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using NCMB;
using PreviewLabs;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using GameChat;
using System;
using System.Linq;
using PlayerPrefs = PreviewLabs.PlayerPrefs;

public class GvGController : MonoBehaviour
{
    /// <summary>
    /// Read from PlayerPrefs in Start and passed to chat, map icon menus and clan name lookups.
    /// </summary>
    public int langId;
    public string userId;
    /// <summary>
    /// Set from GvGInfo.ScenarioId in the initGvGInfo callback and copied into each newly built map
    /// icon's GvGMenu.
    /// </summary>
    public int gvgSenarioId;
    public GameObject GvGDataStoreObj;
    /// <summary>
    /// Resolved in Start from GvGDataStoreObj; Update, the coroutines and updateMap all read player
    /// and kuni data through it.
    /// </summary>
    private GvGDataStore GvGDataStore;
    /// <summary>
    /// Guards the first map paint in Update so it runs once; later repaints come only from
    /// checkMapUpdate.
    /// </summary>
    public bool doneMapFlg;
    private GameObject KuniMap;
    private GameObject KuniIconView;
    /// <summary>
    /// Set by whichever Update branch runs first, so either the header setup or the first-time
    /// board happens once, never both.
    /// </summary>
    public bool doneGvGPlayerCountFlg;
    public GameObject Header;
    public GameObject SubButtonViewLeft;
    public GameObject SubButtonViewRight;
    public Button Chat;
    public GameObject RoomView;
    public GameObject Back;
    public bool initFlg = true;
    /// <summary>
    /// Carries the timer value between frames: restored in Start, then replaced each frame by what
    /// Hyourou.UpdateHyourou returns.
    /// </summary>
    private float timerHyourou;
    private Text textHyourou;
    private Text textHyourouTimer;
    /// <summary>
    /// Written every second by updateYearSeason and read by doClear. seasonIdNow is 1-based, so 1
    /// to 4.
    /// </summary>
    private int yearNow;
    private int seasonIdNow;
    /// <summary>
    /// Returned by GetOldScenarioId when nothing is stored. A first run therefore differs from the
    /// loaded ScenarioId unless that id is -1, which triggers the rank reset.
    /// </summary>
    private const int DEFAULT_SCENARIO_ID = -1;
    private const int DEFAULT_RANK_ID = 0;
    /// <summary>
    /// Last MapUpdateCounter this scene has applied; checkMapUpdate compares the checker's live
    /// value against it.
    /// </summary>
    private int mapUpdateCounter;
    private static string KUNI_NAME_OBJ = "kuniName";
    /// <summary>
    /// Set in the getGvGPlayerCountByDaimyo callback whether or not it failed. Update needs it
    /// before treating a count of 0 as final.
    /// </summary>
    private bool isFinishgetGvGPlayerCountByDaimyo;
    /// <summary>
    /// Supplies icon positions, kuni names and the adjacent-kuni mapping used by updateMap.
    /// </summary>
    private KuniInfo kuniInfo;
    public ChatController ChatController;

    // Use this for initialization
    void Start()
    {
        kuniInfo = new KuniInfo();
        // 待機パネルを表示
        this.waitPanel = WaitPanel.ShowMain();
        langId = PlayerPrefs.GetInt("langId");
        userId = PlayerPrefs.GetString("userId");
        this.GvGDataStore = GvGDataStoreObj.GetComponent<GvGDataStore>();
        KuniMap = GameObject.Find("KuniMap");
        KuniIconView = GameObject.Find("KuniIconView");
        textHyourou = GameObject.Find("Hyourou/HyourouCurrentValue").GetComponent<Text>();
        textHyourouTimer = GameObject.Find("Hyourou/Timer/TimerValue").GetComponent<Text>();
        // Restored before the first Update, because Update feeds this value back into
        // Hyourou.UpdateHyourou every frame.
        timerHyourou = Hyourou.RestoreHyourou();
        GvGAttackButton.clearUseHyourouFlag();
        // Asynchronous: it returns at once, and the rest of the setup happens in Update as data
        // arrives in the data store.
        initGvGInfo();
        // A debug data table tints the whole panel red at 60% alpha so it is visibly different.
        if (this.GvGDataStore.IsUseDebugTable) {
            GameObject.Find("Canvas/Panel").GetComponent<Image>().color = new Color(1f, 0f, 0f, 1f * 0.6f);
        }
        StartCoroutine("taikoMusic");
    }

    /// <summary>
    /// Expects SEController to carry at least ten AudioSource components. Sources 7, 9 and 5 start
    /// together, then 5 repeats three times at half-second gaps, giving four hits on 5 over 1.5
    /// seconds.
    /// </summary>
    private IEnumerator taikoMusic() {
        AudioSource[] audioSources = GameObject.Find("SEController").GetComponents<AudioSource>();
        audioSources[7].Play();
        audioSources[9].Play();
        audioSources[5].Play();
        yield return new WaitForSeconds(0.5f);
        audioSources[5].Play();
        yield return new WaitForSeconds(0.5f);
        audioSources[5].Play();
        yield return new WaitForSeconds(0.5f);
        audioSources[5].Play();
    }

    // Update is called once per frame
    void Update()
    {
        // A count other than -1 and 0 takes this branch. Exactly 0 takes the new-player branch
        // below, and -1 takes neither, so Update keeps waiting.
        if (this.GvGDataStore.gvgMyPlayerCount != -1 && this.GvGDataStore.gvgMyPlayerCount != 0 && !doneGvGPlayerCountFlg) {
            doneGvGPlayerCountFlg = true;
            Header.SetActive(true);
            Chat.gameObject.SetActive(true);
            SubButtonViewLeft.SetActive(true);
            GvGPlayer gvgPlayer = this.GvGDataStore.MyGvGPlayer;
            // The header is filled before HP and the other values because those later calls write
            // into the same Header children.
            UpdatePlayerInfo();
            UpdateHP();
            UpdateHyourouAndBusyoDamaLocal(gvgPlayer);
            // Adds the chat click listener; doneGvGPlayerCountFlg makes sure this runs once, so
            // the listener is not stacked.
            SetUpChat();
            this.GvGDataStore.updateLastLogin();
            //EXP系
            CheckRankUp();
            // Opens ExpPopup only until the initDspFlg preference has been stored as true.
            InitExp();

        } else if (!doneGvGPlayerCountFlg && this.GvGDataStore.gvgMyPlayerCount == 0 && isFinishgetGvGPlayerCountByDaimyo) {
            // 待機パネルを非表示
            waitPanel.CloseMain();
            doneGvGPlayerCountFlg = true;
            // rank id情報をクリアしておく
            SetOldGvGRank(DEFAULT_RANK_ID);
            //名前を付ける用のパネル
            GameObject panel = GameObject.Find("Panel").gameObject;

            // A full-screen touch back goes under the board. Its Button is destroyed, so tapping
            // the background runs no click handler while it still covers the panel.
            string touchBackForOnePrefab = "Prefabs/Common/TouchBackForOne";
            GameObject createTouchBack = Instantiate(Resources.Load(touchBackForOnePrefab)) as GameObject;
            createTouchBack.transform.SetParent(panel.transform);
            createTouchBack.transform.localScale = new Vector2(1, 1);
            createTouchBack.transform.localPosition = new Vector2(0, 0);
            Destroy(createTouchBack.GetComponent<Button>());

            string firstgvgBoardPrefab = "Prefabs/GvG/FirstGvGBoard";
            GameObject createFirstGvGBoard = Instantiate(Resources.Load(firstgvgBoardPrefab)) as GameObject;
            createFirstGvGBoard.transform.SetParent(panel.transform);
            // The board is shown at 1.3 times its prefab scale, centred on the panel.
            createFirstGvGBoard.transform.localScale = new Vector2(1.3f, 1.3f);
            createFirstGvGBoard.transform.localPosition = new Vector2(0, 0);

            //名前を引き継いでいる場合セットする
            string nameFromPvP = PlayerPrefs.GetString("PvPName");
            // A non-empty PvPName is copied into the board's InputField as a starting name.
            if (nameFromPvP != string.Empty && nameFromPvP != null) {
                createFirstGvGBoard.transform.Find("InputField").GetComponent<InputField>().text = nameFromPvP;
            }

            // UI siblings draw in order, so moving the panel's Button last keeps it above the new
            // touch back and board.
            panel.transform.Find("Button").transform.SetAsLastSibling();
        }

        // Needs a non-empty kuni list, the own player, and an initialized GvGMainTimer, since
        // updateMap reads the player's daimyo id and location.
        if (!doneMapFlg && this.GvGDataStore.GvGKuniList != null && this.GvGDataStore.GvGKuniList.Count != 0 &&
                this.GvGDataStore.MyGvGPlayer != null && GvGMainTimer.getInstance() != null && GvGMainTimer.getInstance().IsInitialized) {
            doneMapFlg = true;
            updateMap(this.GvGDataStore.GvGKuniList);
            // Baseline taken from the GvGInfo loaded at start; checkMapUpdate acts only when the
            // checker reports a different value.
            mapUpdateCounter = this.GvGDataStore.GvGInfo.MapUpdateCounter;
            waitPanel.CloseMain();
            // Started only after the first paint, so repaints never overlap the initial build of
            // icons.
            StartCoroutine(checkMapUpdate());

            this.GvGDataStore.clearBusyoParmForExitKassen(null, false);
        }

        // Runs every frame, even before any server data has arrived.
        timerHyourou = Hyourou.UpdateHyourou(textHyourou, textHyourouTimer, timerHyourou);
    }

    /// <summary>
    /// A chat click hides the button's alert image before opening the chat window.
    /// </summary>
    private void SetUpChat() {
        Chat.onClick.AddListener(() => {
            Chat.GetComponent<GvGAlertImage>().HideAlertImage();
            this.ChatController.Open();
        });

        GvGPlayer myGvGPlayer = this.GvGDataStore.MyGvGPlayer;
        // Needs MyGvGPlayer to be loaded, which is why this is called only from the Update branch
        // that saw a positive player count.
        this.ChatController.Initialize(myGvGPlayer.GvGDaimyoId, this.langId,
            new ChatMessageSenderData {
            Name = myGvGPlayer.UserName,
            BusyoSpriteResourceId = myGvGPlayer.GvGBusyoId,
            UserId = this.userId,
            DaimyoId = myGvGPlayer.GvGDaimyoId
        });
    }

    //GvG情報取得と初期処理
    private void initGvGInfo() {
        // A failed call or null info leaves for the main stage with message 335 after 4 seconds.
        // Maintenance does the same with message 404. Nothing else is started in either case.
        GvGDataStore.getGvGInfo((NCMBException error, GvGInfo gvgInfo) => {
            if (error != null || gvgInfo == null) {
                Debug.Log("initGvGInfo: error or outside gvg period");
                GvGMaintenanceChecker.ExitSceneToMainStage(335, 4.0f);
                return;
            }
            if (gvgInfo.IsMaintenance) {
                GvGMaintenanceChecker.ExitSceneToMainStage(404, 4.0f);
                return;
            }
            int oldScenarioId = GetOldScenarioId();
            // Clears the stored rank when the scenario differs from the last run, so CheckRankUp
            // never compares ranks across scenarios.
            if (oldScenarioId != gvgInfo.ScenarioId) {
                // 前回立ち上げた時と時代が違ってたらランク情報をクリアしておく
                SetOldScenarioId(gvgInfo.ScenarioId);
                SetOldGvGRank(DEFAULT_RANK_ID);
            }

            // Stored before the coroutines and fetches start, because the first map paint reads
            // GvGInfo.MapUpdateCounter.
            this.GvGDataStore.GvGInfo = gvgInfo;
            gvgSenarioId = gvgInfo.ScenarioId;
            StartCoroutine(updateYearSeason(gvgInfo));
            StartCoroutine(updateKassenTime());
            //GvG着陣からきた時は0に戻しておく
            this.GvGDataStore.KassenKuniId = 0;
            this.GvGDataStore.KassenTargetDaimyoId = 0;
            // These three requests run side by side. Results land in data store fields that Update
            // polls, so their completion order does not matter.
            this.GvGDataStore.getGvGKuni();
            this.GvGDataStore.getMyGvGPlayer(userId);
            this.GvGDataStore.getGvGPlayerCountByDaimyo((NCMBException e) => {
                isFinishgetGvGPlayerCountByDaimyo = true;
            });

            // Starts the checker that fills CurrentGvGInfo, which checkMapUpdate waits for before
            // polling.
            GvGMaintenanceChecker.StartCheck();
        });
    }

    // gvg年月季節次月更新
    private IEnumerator updateYearSeason(GvGInfo gvgInfo) {
        // 開始年
        GameObject year = GameObject.Find("Year");
        Text textYear = year.transform.Find("Value").GetComponent<Text>();
        Text textSeason = year.transform.Find("SeasonValue").GetComponent<Text>();
        // The in-game year is the scenario start year plus whole days since StartDate. With start
        // year 100 and 2 days 5 hours elapsed, it shows 102.
        int startYear = Scenario.getYear(gvgInfo.ScenarioId);
        List<string> seasonText = new List<string>();
        seasonText.Add(Message.GetMessage(308));
        seasonText.Add(Message.GetMessage(309));
        seasonText.Add(Message.GetMessage(310));
        seasonText.Add(Message.GetMessage(311));
        GvGMainTimer gvgMainTimer = GvGMainTimer.getInstance();
        string yearSeason = string.Empty;
        string yearSeasonOld = string.Empty;
        // Refreshes once a second until this object is destroyed.
        while (this.gameObject) {
            DateTime current = gvgMainTimer.Now;
            // A MinValue time means the timer has no time yet, so the loop checks again on the
            // next frame instead of waiting a second.
            if (current == DateTime.MinValue) {
                yield return null;
                continue;
            }
            TimeSpan timeSpan = current - gvgInfo.StartDate;
            int yearNum = startYear + timeSpan.Days;
            textYear.text = string.Empty + yearNum;
            // 季節は６時間ごと切り替わり
            int seasonId = current.Hour / 6;
            textSeason.text = seasonText[seasonId];
            //Kassenで使用するディレクトリ名用
            yearSeason = yearNum + "," + (seasonId + 1);
            // PlayerPrefs is written only when the "year,season" string changes, for example from
            // "102,2" to "102,3", not every second.
            if (yearSeason != yearSeasonOld) {
                yearSeasonOld = yearSeason;
                PlayerPrefs.SetString(GvGConsts.Key.yearSeason, yearSeason);
            }
            //ゲームクリア時に画面更新が無駄なので、クリア情報で使用する年と月を保持しておく
            this.yearNow = yearNum;
            this.seasonIdNow = seasonId + 1;

            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Shows a countdown: to the end of the current kassen term if one is running, otherwise to the
    /// start of the next one.
    /// </summary>
    private IEnumerator updateKassenTime() {
        GameObject year = GameObject.Find("KassenTime");
        Text textLabel = year.transform.Find("Label").GetComponent<Text>();
        Text textTime = year.transform.Find("Value").GetComponent<Text>();
        string outTime = Message.GetMessage(312);
        string inTime = Message.GetMessage(313);
        textLabel.text = outTime;
        textTime.text = "-";
        GvGMainTimer gvgMainTimer = GvGMainTimer.getInstance();

        while (this.gameObject) {
            // Waits frame by frame until the timer has kassen term data; before that, the label
            // and "-" set above stay on screen.
            if (!gvgMainTimer.isExistKassenTimeInfo()) {
                yield return null;
                continue;
            }
            DateTime current = gvgMainTimer.Now;
            GvGKassenTime term = gvgMainTimer.getInKassenTime();
            string labelText;
            TimeSpan timeSpan;
            if (term != null) {
                labelText = inTime;
                timeSpan = term.getEndDateTime(current) - current;
            } else {
                labelText = outTime;
                term = gvgMainTimer.getNextKassenTime();
                DateTime nextStart = term.getStartDateTime(current);
                // 0時以降は翌日の開始時間を取得
                if (nextStart < current) {
                    nextStart = term.getStartDateTimeTomorrow(current);
                }
                timeSpan = nextStart - current;
            }
            // Hours are shown only when non-zero: 1h5m3s appears as "1:05:03", and 0h4m9s as
            // "04:09".
            string format = (timeSpan.Hours > 0 ? "{0}:{1:D2}:{2:D2}" : "{1:D2}:{2:D2}");

            textLabel.text = labelText;
            textTime.text = string.Format(format, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Copies Kunkou and KunkouAcm into the data store's own player. It then refreshes the header
    /// only if a GvGController object with that component is present in the scene.
    /// </summary>
    public static void UpdateHyourouAndBusyoDama(GvGPlayer gvgPlayer) {
        GvGDataStore dataStore = GameObject.Find("GvGDataStore").GetComponent<GvGDataStore>();
        dataStore.MyGvGPlayer.Kunkou = gvgPlayer.Kunkou;
        dataStore.MyGvGPlayer.KunkouAcm = gvgPlayer.KunkouAcm;

        GameObject gvgControllerObj = GameObject.Find("GvGController");
        if (gvgControllerObj) {
            GvGController gvgController = gvgControllerObj.GetComponent<GvGController>();
            if (gvgController) {
                gvgController.UpdateHyourouAndBusyoDamaLocal(gvgPlayer);
            }
        }
    }
    /// <summary>
    /// Refreshes the header from the data store's own player record.
    /// </summary>
    public static void UpdateHyourouAndBusyoDama() {
        UpdateHyourouAndBusyoDama(GvGDataStore.getInstance().MyGvGPlayer);
    }

    /// <summary>
    /// Hyourou and BusyoDama come from their own classes; only Kunkou and KunkouAcm come from the
    /// given player.
    /// </summary>
    private void UpdateHyourouAndBusyoDamaLocal(GvGPlayer gvgPlayer) {
        int hyourou = Hyourou.get();
        int busyoDama = BusyoDama.get();

        Header.transform.Find("Hyourou").transform.Find("HyourouCurrentValue").GetComponent<Text>().text = hyourou.ToString();
        Header.transform.Find("BusyoDama").transform.Find("Value").GetComponent<Text>().text = busyoDama.ToString();
        Header.transform.Find("Kunkou").transform.Find("Value").GetComponent<Text>().text = gvgPlayer.Kunkou.ToString();
        Header.transform.Find("KunkouAcm").transform.Find("Value").GetComponent<Text>().text = gvgPlayer.KunkouAcm.ToString();
    }

    private void UpdateHP() {
        GvGRank gvgRank = new GvGRank();
        GvGPlayer gvgPlayerInfo = this.GvGDataStore.MyGvGPlayer;

        Header.transform.Find("HP").transform.Find("Value").GetComponent<Text>().text = gvgPlayerInfo.HPNow.ToString();
        // Max HP is base HP plus getTotalChildHp for the rank derived from KunkouAcm, not from the
        // stored RankId.
        int maxHp = gvgPlayerInfo.HP + gvgRank.getTotalChildHp(gvgRank.getRankId(gvgPlayerInfo.KunkouAcm), gvgPlayerInfo.HP);
        Header.transform.Find("HP").transform.Find("Max").GetComponent<Text>().text = maxHp.ToString();

        // hpバーの更新
        Slider slider = Header.transform.Find("HP").transform.Find("HpSlider").GetComponent<Slider>();

        // maxValue is set before value because a Slider clamps its value to the current range; the
        // other order would cut HPNow down to the old maximum.
        slider.maxValue = maxHp;
        slider.value = gvgPlayerInfo.HPNow;
    }


    /// <summary>
    /// PlayerPrefs key names for the stored scenario and rank, shared by the four static accessors
    /// below.
    /// </summary>
    private class Key
    {
        public const string GvGRank = "GvGRank";
        public const string GvGScenarioId = "GvGScenarioId";
    }
    /// <summary>
    /// 時代IDの取得
    /// </summary>
    /// <returns></returns>
    public static int GetOldScenarioId() {
        return PlayerPrefs.GetInt(Key.GvGScenarioId, DEFAULT_SCENARIO_ID);
    }

    /// <summary>
    /// 時代IDのセット
    /// </summary>
    /// <param name="scenarioId"></param>
    public static void SetOldScenarioId(int scenarioId) {
        // Flushed right after setting, so the scenario id is written out as soon as it changes.
        PlayerPrefs.SetInt(Key.GvGScenarioId, scenarioId);
        PlayerPrefs.Flush(false);
    }


    /// <summary>
    /// 現在のランクIDの取得
    /// </summary>
    /// <returns></returns>
    public static int GetOldGvGRank() {
        return PlayerPrefs.GetInt(Key.GvGRank, DEFAULT_RANK_ID);
    }

    /// <summary>
    /// 現在のランクIDのセット
    /// </summary>
    /// <param name="rankId"></param>
    public static void SetOldGvGRank(int rankId) {
        // Flushed right after setting, as SetOldScenarioId is.
        PlayerPrefs.SetInt(Key.GvGRank, rankId);
        PlayerPrefs.Flush(false);
    }

    /// <summary>
    /// The stored rank is compared with the server rank and then saved. A rise to rank 2 or higher
    /// gives an alert, HP is fully restored, and the callback runs after the server update. Otherwise
    /// the callback runs at once with null.
    /// </summary>
    public static void CheckRankUp(NCMBCallback callback = null) {
        // Records whether updateHpNow now owns the callback. That keeps the callback to one call:
        // either from the server reply or from the end of this method.
        bool isWorkAlert = false;

        // ランクに変更があったかチェックする
        // oldGvGRank：現在のランク
        // newRankId：戦の結果更新したランク
        int oldGvGRank = GetOldGvGRank();
        int newRankId = GvGDataStore.getInstance().MyGvGPlayer.RankId;
        // Any change is stored, including a drop. Only a rise that reaches 2 or more alerts: 1 to
        // 2 alerts, 3 to 2 and 0 to 1 are stored silently.
        if (oldGvGRank != newRankId) {
            SetOldGvGRank(newRankId);
            if (newRankId > oldGvGRank && newRankId >= 2) {   // 階級C以上に上がればお知らせ
                isWorkAlert = true;
                AudioSource[] audioSources = GameObject.Find("SEController").GetComponents<AudioSource>();
                audioSources[3].Play();

                GvGRank gvgRank = new GvGRank();
                string instantiateText = string.Format(Message.GetMessage(405), gvgRank.getRank(newRankId));
                Message.MakeMessage(instantiateText);
                // 兵力が増えるので、最大値をセットしてhpを全回復させる
                int hpMax = GvGDataStore.getInstance().MyGvGPlayer.GetTotalHP();
                // HPNow is set locally before the server call, so the refreshed display below
                // already shows full HP.
                GvGDataStore.getInstance().MyGvGPlayer.HPNow = hpMax;

                //hpのホームサーバをupdate
                GvGDataStore.updateHpNow(GvGDataStore.getInstance().MyGvGPlayer.ObjectId, hpMax, (NCMBException e) => {
                    if (callback != null) {
                        callback(e);
                    }
                });

                // HP表示更新
                string activeSceneName = SceneManagerHelper.ActiveSceneName;
                // The header refresh is limited to the gvgMain scene, since this static method can
                // run from other scenes.
                if (activeSceneName == "gvgMain") {
                    GameObject gvgControllerObj = GameObject.Find("GvGController");
                    if (gvgControllerObj != null) {
                        GvGController gvgController = gvgControllerObj.GetComponent<GvGController>();
                        if (gvgController != null) {
                            gvgController.UpdateHP();
                        }
                    }
                }
            }
        }
        if (!isWorkAlert && callback != null) {
            callback(null);
        }
    }
    /// <summary>
    /// ゲームクリア処理
    /// </summary>
    /// <param name="daimyoId"></param>
    private void doClear(int daimyoId) {
        // Reads the shared GvGInfo, not a copy held by this controller.
        GvGInfo gvgInfo = GvGDataStore.getInstance().GvGInfo;

        // The IsClear guard sends clear info to the server only once. The local GvGInfo is updated
        // with the same string, so later repaints skip this step.
        if (!gvgInfo.IsClear) {
            GvGDataStore.getInstance().updateGvGInfoClearInfo(this.yearNow, this.seasonIdNow, daimyoId);
            gvgInfo.initClearInfo(GvGInfo.getClearInfoString(this.yearNow, this.seasonIdNow, daimyoId));
        }
        ///クリア時の演出用
        GameObject.Find("Canvas/Panel/RoomView").SetActive(false);
        GameObject.Find("Canvas/Panel/KassenTime").SetActive(false);
        GameObject.Find("Canvas/Panel/QA").SetActive(false);
        GameObject.Find("Canvas/Panel/SubButtonViewRight/Gaikou").SetActive(false);
        GameObject.Find("Canvas/Panel/Header/HP/HpNowAdd").SetActive(false);
        GvGClearOrGameOver.showClearBoard(gvgInfo);
    }

    /// <summary>
    /// Runs until this object is destroyed or a clear is seen, checking every 0.5 seconds.
    /// </summary>
    private IEnumerator checkMapUpdate() {
        // 最初にGvGCurrentInfoの設定を待つ
        GvGMaintenanceChecker gvgMaintenanceChecker = GvGMaintenanceChecker.getInstance();
        // CurrentGvGInfo stays null until GvGMaintenanceChecker's first fetch completes.
        yield return new WaitUntil(() => { return gvgMaintenanceChecker.CurrentGvGInfo != null; });
        while (this) {
            int counter = gvgMaintenanceChecker.CurrentGvGInfo.MapUpdateCounter;

            // CurrentInfoはGvGMaintenanceCheckerが更新してくれているが、値の変化だけはここでチェックする
            if (counter != mapUpdateCounter && !GvGAttackButton.IsMovingToKassen) {
                // 待機パネルを表示
                WaitPanel waitPanel = WaitPanel.Show();
                Message.MakeMessage(439);

                // The counter is recorded before the slow work below, so one change is handled
                // once even across the waits.
                mapUpdateCounter = counter;

                // 国アイコン及び情報を消去
                foreach (Transform t in GameObject.Find("KuniIconView").transform) {
                    if (t.transform.childCount > 0) {
                        foreach (Transform t2 in t.transform) {
                            Destroy(t2.gameObject);
                        }
                    }
                }

                // Saved before the refetch to detect whether the player's daimyo changed.
                int daimyoIdOld = GvGDataStore.getInstance().MyGvGPlayer.GvGDaimyoId;
                bool isWorking;
                // 自分の情報を更新
                isWorking = true;
                GvGDataStore.getInstance().getMyGvGPlayer(userId, (e) => {
                    if (e == null && this) {
                        UpdatePlayerInfo();
                    }
                    isWorking = false;
                });
                // Waits for the callback to clear isWorking. The check after it uses Unity's
                // overloaded null test, because the scene may have unloaded during the wait.
                yield return new WaitWhile(() => { return isWorking; });
                if (this == null) {
                    yield break;
                }
                bool isChangeDaimyo = daimyoIdOld != GvGDataStore.getInstance().MyGvGPlayer.GvGDaimyoId;
                // Open Player or GvGMenu windows force a reload; other windows are closed and the
                // repaint goes ahead.
                if (isNeedReloadSceneForMapUpdate(isChangeDaimyo)) {
                    // The reload is scheduled on the data store object, not on this controller. It
                    // is dropped if a kassen move has started by the time it fires.
                    GvGDataStore.getInstance().StartDelayMethod(3.0f, () => {
                        if (!GvGAttackButton.IsMovingToKassen) {
                            reloadScene();
                        } else {
                            Debug.Log("reload was canceled by IsMovingToKassen flag");
                        }
                    });
                    yield break;
                }
                // 国リストを更新
                isWorking = true;
                // Only a successful fetch repaints; on an error the loop carries on with the old
                // map and the recorded counter.
                this.GvGDataStore.getGvGKuniForUpdate((e, list) => {
                    if (e == null) {
                        updateMap(list);
                    }
                    isWorking = false;
                });
                yield return new WaitWhile(() => { return isWorking; });
                if (this == null) {
                    yield break;
                }

                waitPanel.Close();

                GvGUpdateChecker.getInstance()?.removeButtonForOutsideKassenTime();
                // Clicks the Notification button as if the player had tapped it, after each map
                // update.
                GameObject.Find("Canvas/Panel/SubButtonViewRight/Notification").GetComponent<GvGNotificationButton>().OnClick();
                if (gvgMaintenanceChecker.CurrentGvGInfo.IsClear) {
                    // ゲームの結果が確定していたらそれ以上の確認はしない
                    break;
                }
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Colours each kuni on the map with its daimyo's colour. It builds any missing icon once per
    /// kuni id, refreshes the icon menu data, and opens the kuni adjacent to the player's own. It
    /// clears the game when every kuni has one daimyo.
    /// </summary>
    private void updateMap(List<GvGKuni> gvgKuniList) {

        Daimyo daimyo = new Daimyo();
        List<int> myKuniId = new List<int>();

        string daimyoIconPrefab = "Prefabs/GvG/DaimyoIcon";

        GvGPlayer myGvGPlayer = this.GvGDataStore.MyGvGPlayer;

        //最後の一個になったかどうかを調べる為に使用する変数を初期化
        bool isCheckLastKuniFlg = true;
        // -1 marks that no daimyo has been recorded yet; the first kuni in the loop replaces it.
        int checkKuniStandByDaimyoId = -1;

        foreach (GvGKuni gvgKuni in gvgKuniList) {
            //地図上の国を大名の支配している国に変更する
            string kuniIdStr = gvgKuni.gvgKuniId.ToString();
            GameObject mapObject = KuniMap.transform.Find(kuniIdStr).gameObject;
            float colorR = daimyo.getColorR(gvgKuni.gvgDaimyoId);
            float colorG = daimyo.getColorG(gvgKuni.gvgDaimyoId);
            float colorB = daimyo.getColorB(gvgKuni.gvgDaimyoId);

            // Daimyo colours come as 0–255 channel values, while Color expects 0–1. For example,
            // 255 becomes 1.0 and 51 becomes 0.2.
            Color color = new Color(colorR / 255, colorG / 255, colorB / 255, 1f);
            mapObject.GetComponent<Image>().color = color;

            Transform childTransform = KuniIconView.transform.Find(kuniIdStr);
            GameObject iconObject = (childTransform != null) ? childTransform.gameObject : null;
            // Icons are named by kuni id and kept between repaints, so position and fixed menu
            // fields are set only when the icon is first built.
            bool isBuildRect = iconObject == null;
            if (iconObject == null) {
                iconObject = Instantiate(Resources.Load(daimyoIconPrefab)) as GameObject;
                iconObject.transform.SetParent(KuniIconView.transform);
                iconObject.name = kuniIdStr;
                iconObject.transform.localScale = new Vector2(1, 1);
                int locationX = kuniInfo.getLocationX(gvgKuni.gvgKuniId);
                int locationY = kuniInfo.getLocationY(gvgKuni.gvgKuniId);
                //くにxy
                RectTransform R = iconObject.GetComponent<RectTransform>();
                R.anchoredPosition = new Vector3(locationX, locationY, 0);
            }
            //Spriteを設定する
            string kamonPath = "Prefabs/Kamon/MyDaimyoKamon/" + gvgKuni.gvgDaimyoId;
            iconObject.GetComponent<Image>().sprite = Resources.Load(kamonPath, typeof(Sprite)) as Sprite;
            if (isBuildRect) {
                //MapIconに必要なのパラメータセット
                iconObject.GetComponent<GvGMenu>().gvgSenarioId = gvgSenarioId;
                iconObject.GetComponent<GvGMenu>().langId = langId;
                iconObject.GetComponent<GvGMenu>().gvgKuniId = gvgKuni.gvgKuniId;
                iconObject.GetComponent<GvGMenu>().gvgKuniName = kuniInfo.getKuniName(gvgKuni.gvgKuniId, langId);
            }
            // Owner-dependent fields are rewritten on every repaint because a kuni can change
            // hands between map updates.
            iconObject.GetComponent<GvGMenu>().gvgDaimyoId = gvgKuni.gvgDaimyoId;
            if (gvgKuni.gvgDaimyoId == myGvGPlayer.GvGDaimyoId) {
                iconObject.GetComponent<GvGMenu>().gvgMyKuniFlg = true;
                // Collects the kuni mapped to each owned kuni; duplicates are removed by Distinct
                // after the loop.
                myKuniId.AddRange(kuniInfo.getMappingKuni(gvgKuni.gvgKuniId));
            }
            else {
                iconObject.GetComponent<GvGMenu>().gvgMyKuniFlg = false;
            }
            iconObject.GetComponent<GvGMenu>().gvgDaimyoName = daimyo.getClanName(gvgKuni.gvgDaimyoId, langId);
            iconObject.GetComponent<GvGMenu>().gvgDaimyoBusyoId = daimyo.getDaimyoBusyoId(gvgKuni.gvgDaimyoId, gvgSenarioId);

            // マップタップで表示するメニュー
            iconObject.GetComponent<GvGMenu>().gvgPlayer = myGvGPlayer;

            if (checkKuniStandByDaimyoId == -1) {//最初の一回だけ退避
                checkKuniStandByDaimyoId = gvgKuni.gvgDaimyoId;
            }
            //フラグが立っているかつ退避大名IDとループに回した値が異なる場合はフラグを下げる
            else if (isCheckLastKuniFlg && checkKuniStandByDaimyoId != gvgKuni.gvgDaimyoId) {
                isCheckLastKuniFlg = false;
            }

            //国名表示
            setKuniName(gvgKuni.gvgKuniId, iconObject);
        }

        // 所在地更新
        UpdateLocation(this.GvGDataStore.GvGKuniList);

        // ゲームのクリア処理
        if (isCheckLastKuniFlg) {
            // Passes the single remaining daimyo id recorded by the loop.
            doClear(checkKuniStandByDaimyoId);
            //全国が一つの大名の国になった場合、ボタンを全部無効にする
            foreach (GvGKuni kuniData in gvgKuniList) {
                string kuniId = kuniData.gvgKuniId.ToString();
                GameObject kuniObject = KuniIconView.transform.Find(kuniId).gameObject;
                kuniObject.GetComponent<Button>().enabled = false;
            }
        }

        // 自国に隣接する国を開放する
        IEnumerable<int> distinctTargets = myKuniId.Distinct();
        foreach (int target in distinctTargets) {
            KuniIconView.transform.Find(target.ToString()).GetComponent<GvGMenu>().gvgOpenKuniFlg = true;
        }
    }
    /// <summary>
    /// Fills the header and the left sub buttons from MyGvGPlayer. The rank is derived from
    /// KunkouAcm here, not taken from RankId.
    /// </summary>
    private void UpdatePlayerInfo() {
        GvGPlayer gvgPlayerInfo = this.GvGDataStore.MyGvGPlayer;

        // 家紋アイコンの変更
        string DaimyoIconPath = "Prefabs/Kamon/MyDaimyoKamon/" + gvgPlayerInfo.GvGDaimyoId;
        Header.transform.Find("Kamon").GetComponent<Image>().sprite = Resources.Load(DaimyoIconPath, typeof(Sprite)) as Sprite;

        // 武将アイコンの変更
        string busyoIconPath = "Prefabs/Player/Sprite/unit" + gvgPlayerInfo.GvGBusyoId;
        Header.transform.Find("Busyo").GetComponent<Image>().sprite = Resources.Load(busyoIconPath, typeof(Sprite)) as Sprite;

        // 大名名更新
        Daimyo daimyo = new Daimyo();
        // Daimyo id 0 shows message 307 instead of a clan name.
        if (gvgPlayerInfo.GvGDaimyoId != 0) {
            Header.transform.Find("Daimyo").transform.Find("Value").GetComponent<Text>().text = daimyo.getClanName(gvgPlayerInfo.GvGDaimyoId, langId) + "家";
        }
        else {
            Message message = new Message();
            Header.transform.Find("Daimyo").transform.Find("Value").GetComponent<Text>().text = message.getMessage(307);
        }

        // 名前更新
        Header.transform.Find("Name").transform.Find("Value").GetComponent<Text>().text = gvgPlayerInfo.UserName;

        // 軍功更新
        Header.transform.Find("Kunkou").transform.Find("Value").GetComponent<Text>().text = gvgPlayerInfo.Kunkou.ToString();
        Header.transform.Find("KunkouAcm").transform.Find("Value").GetComponent<Text>().text = gvgPlayerInfo.KunkouAcm.ToString();

        // 称号更新
        GvGRank gvgRank = new GvGRank();
        int newRankId = gvgRank.getRankId(gvgPlayerInfo.KunkouAcm);
        Header.transform.Find("Rank").transform.Find("Value").GetComponent<Text>().text = gvgRank.getRank(newRankId);
        Header.transform.Find("Rank").transform.Find("RankPopup").GetComponent<GvGPopup>().rankId = newRankId;

        GameObject rankSliderObj = Header.transform.Find("Rank").transform.Find("RankSlider").gameObject;
        if (newRankId < gvgRank.getMaxRankNo()) {
            int needKunkouCount = gvgRank.getNeedKunkou(newRankId + 1);
            // Progress within the current rank: KunkouAcm minus the total needed to reach it. With
            // a total of 300, 200 more needed for the next rank and KunkouAcm 350, the bar shows
            // 50 of 200.
            int currentKunkouCount = gvgPlayerInfo.KunkouAcm - gvgRank.getTotalKunkou(newRankId);

            rankSliderObj.GetComponent<Slider>().maxValue = needKunkouCount;
            rankSliderObj.GetComponent<Slider>().value = currentKunkouCount;
        }
        else {
            // GvGの最大ランクnoの場合は、maxValueと値を始点とする
            int currentKunkouCount = gvgPlayerInfo.KunkouAcm - gvgRank.getTotalKunkou(newRankId);

            // At the top rank, maxValue equals value, so the bar shows full.
            rankSliderObj.GetComponent<Slider>().maxValue = currentKunkouCount;
            rankSliderObj.GetComponent<Slider>().value = currentKunkouCount;
        }

        // 左サブボタン->個人アイコン更新
        SubButtonViewLeft.transform.Find("Player").transform.Find("Image").GetComponent<Image>().sprite = Resources.Load(busyoIconPath, typeof(Sprite)) as Sprite;

        // 左サブボタン->大名アイコン更新
        if (gvgPlayerInfo.GvGDaimyoId != 0) {
            string KamonIconPath = "Prefabs/Kamon/" + gvgPlayerInfo.GvGDaimyoId;
            SubButtonViewLeft.transform.Find("Daimyo").transform.Find("Image").GetComponent<Image>().sprite = Resources.Load(KamonIconPath, typeof(Sprite)) as Sprite;
        }
    }

    /// <summary>
    /// Destroys the GvGDataStore object, then loads gvgMain again; used by the delayed reload in
    /// checkMapUpdate.
    /// </summary>
    public static void reloadScene() {
        Destroy(GvGDataStore.getInstance().gameObject);
        SceneManager.LoadScene("gvgMain");
    }

    /// <summary>
    /// Returns true when a Player or GvGMenu window is open. Otherwise it destroys the Daimyo,
    /// EventBoard, Gaikou and Bouryaku windows and returns false.
    /// </summary>
    private bool isNeedReloadSceneForMapUpdate(bool isChangeDaimyo) {
        if (GameObject.Find("Canvas/Panel/Player(Clone)") != null) {
            return true;
        }

        if (GameObject.Find("Canvas/Panel/GvGMenu(Clone)") != null) {
            return true;
        }
        destroyWindowObject("Canvas/Panel/Daimyo(Clone)");
        // The event touch back is destroyed only when an EventBoard was found and destroyed.
        if (destroyWindowObject("Canvas/Panel/EventBoard(Clone)")) {
            destroyWindowObject("Canvas/Panel/TouchEventBack(Clone)");
        }
        destroyWindowObject("Canvas/Panel/Gaikou(Clone)");
        destroyWindowObject("Canvas/Panel/Bouryaku(Clone)");
        return false;
    }

    /// <summary>
    /// Windowのオブジェクトを破壊
    /// </summary>
    /// <param name="findPath"></param>
    /// <returns> 破壊が成功すればtrueを返す</returns>
    private bool destroyWindowObject(string findPath) {
        // GameObject.Find returns only active objects, so a hidden window counts as not found.
        GameObject destroyObj = GameObject.Find(findPath);
        if (destroyObj != null) {
            Destroy(destroyObj);
            return true;
        }
        return false;//<発見できなかった場合
    }

    /// <summary>
    /// On resume, unless adRunFlg is set, the data store is destroyed and gvgMain reloaded, so all
    /// data is fetched fresh. On pause, Flush(true) writes out pending preferences.
    /// </summary>
    void OnApplicationPause(bool pauseStatus) {
        if (!pauseStatus) {
            if (!adRunFlg) {
                if (GameObject.Find("GvGDataStore")) {
                    Destroy(GameObject.Find("GvGDataStore").gameObject);
                }
                PlayerPrefs.Flush(false);
                SceneManager.LoadScene("gvgMain");
            }
        }
        else {
            //5分経って復帰したときのpopupなどが出ているとアサートが出たので強制的保存する
            PlayerPrefs.Flush(true);
        }
    }

    // 大戦ステージ上でのエラーの処理（messageを出して戻る）
    public static void showErrorAndExit(int msgId, float interval = 4.0f) {
        // The message appears at once; the exit runs after the interval through the data store's
        // delay helper.
        Message.MakeMessage(msgId);
        GvGDataStore.getInstance().StartDelayMethod(interval, () => {
            GvGController.exitGvGMain();
        });
    }

    public static void exitGvGMain()
    {
        // Destroys the GvGDataStore object, then loads mainStage.
        Destroy(GvGDataStore.getInstance().gameObject);
        SceneManager.LoadScene("mainStage");
    }

    /// <summary>
    /// exp関連の初期化を行う。
    /// </summary>
    void InitExp()
    {
        // The popup opens until initDspFlg is stored as true, which this method does right after
        // the first opening.
        bool dspFlg = PlayerPrefs.GetBool("initDspFlg");
        if  (!dspFlg)
        {
            GameObject.Find("ExpPopup").GetComponent<GvGPopup>().OnClick();
            PlayerPrefs.SetBool("initDspFlg", true);
            PlayerPrefs.Flush(false);
        }
        return;
    }

    private void setKuniName(int kuniId, GameObject gameObject) {
        // 従来の国名表示は不要なため何も設定しないようにする
    }

    /// <summary>
    /// Logs the disconnect cause and leaves for the main stage with message 471 after 4 seconds.
    /// </summary>
    private void OnConnectionFail(DisconnectCause cause)
    {
        Debug.LogError("OnFailedToConnectToPhoton:" + cause);
        GvGMaintenanceChecker.ExitSceneToMainStage(471, 4.0f);
    }

    /// <summary>
    /// Sets the header location and blinking unit. A kuni no longer held by the player's daimyo is
    /// replaced with the nearest one, and a location of 0 is replaced with a random kuni from the
    /// server.
    /// </summary>
    private void UpdateLocation(List<GvGKuni> GvGKuniList)
    {
        string kuniName = string.Empty;
        GvGPlayer myGvGPlayer = this.GvGDataStore.MyGvGPlayer;
        if (myGvGPlayer.Location != 0) {
            foreach (GvGKuni i in GvGKuniList) {
                // Only the kuni at the current location is checked; once it is found, the loop
                // ends whether or not a move took place.
                if (i.gvgKuniId == myGvGPlayer.Location && i.gvgDaimyoId != myGvGPlayer.GvGDaimyoId) {
                    // 紛争により所在地がいけなくなる事がある
                    int kuniId = GvGDataStore.getInstance().getNearestLocationKuniId(myGvGPlayer.Location, myGvGPlayer.GvGDaimyoId, false);
                    // A result of 0 means no replacement was found, so the old location is kept.
                    if (kuniId != 0) {
                        GvGDataStore.updateLocation(myGvGPlayer.ObjectId, kuniId);
                        myGvGPlayer.Location = kuniId;
                    }
                    break;
                }
            }
             
            kuniName = KuniInfo.GetKuniName(myGvGPlayer.Location);
            Header.transform.Find("Location").transform.Find("Value").GetComponent<Text>().text = kuniName;
            UpdateLocationAnim(myGvGPlayer, myGvGPlayer.Location);

        }
        else {
            // 待機パネルを表示
            WaitPanel waitPanel = WaitPanel.Show();
            // The callback may arrive after this method returns; it updates the header, server and
            // local Location only on success.
            GvGDataStore.getRandomLocationKuniId(myGvGPlayer.GvGDaimyoId, (e, kuniId) => {
                // 待機パネルを非表示
                waitPanel.Close();

                // On error, SEController source 4 plays with message 335, and the location shows
                // "-" with no unit added.
                if (e != null) {
                    AudioSource[] audioSources = GameObject.Find("SEController").GetComponents<AudioSource>();
                    audioSources[4].Play();
                    Message.MakeMessage(335);

                    kuniName = "-";
                    Header.transform.Find("Location").transform.Find("Value").GetComponent<Text>().text = kuniName;
                }
                else {
                    kuniName = KuniInfo.GetKuniName(kuniId);
                    Header.transform.Find("Location").transform.Find("Value").GetComponent<Text>().text = kuniName;
                    GvGDataStore.updateLocation(myGvGPlayer.ObjectId, kuniId);
                    UpdateLocationAnim(myGvGPlayer, kuniId);
                    myGvGPlayer.Location = kuniId;
                }
            });
        }
    }

    /// <summary>
    /// Builds a bare BusyoUnit: it removes two components and all child objects, shows the player's
    /// unit sprite at 70 by 90, and blinks it under the icon of the given kuni.
    /// </summary>
    public static void UpdateLocationAnim(GvGPlayer gvgPlayer, int kuniId)
    {
        // 武将アイコンの変更
        string BusyoPath = "Prefabs/Player/Unit/BusyoUnit";
        GameObject BusyoUnitObj = Instantiate(Resources.Load(BusyoPath)) as GameObject;
        Destroy(BusyoUnitObj.GetComponent<ReplaceSpriteNameRank>());
        Destroy(BusyoUnitObj.GetComponent<DragHandler>());
        BusyoUnitObj.name = "BusyoUnit";

        foreach (Transform trans in BusyoUnitObj.transform) {
            Destroy(trans.gameObject);
        }

        string BusyoIconPath = "Prefabs/Player/Sprite/unit" + gvgPlayer.GvGBusyoId;
        BusyoUnitObj.GetComponent<Image>().sprite = Resources.Load(BusyoIconPath, typeof(Sprite)) as Sprite;

        // 表示している大名のマップオブジェクト
        GameObject curKuniGameObj = GameObject.Find("KuniIconView").transform.Find(kuniId.ToString()).gameObject;
        // 親を指定
        BusyoUnitObj.transform.SetParent(curKuniGameObj.transform);
        BusyoUnitObj.transform.localScale = new Vector2(1, 1);
        BusyoUnitObj.transform.localPosition = new Vector3(0, 0, 0);
        RectTransform R = BusyoUnitObj.GetComponent<RectTransform>();
        R.sizeDelta = new Vector2(70, 90);

        BusyoUnitObj.AddComponent(typeof(ImageBlinker));
    }

    /// <summary>
    /// 待機パネル
    /// </summary>
    public WaitPanel waitPanel;
    public GameObject MessageStaminaObject;
    public bool isVisibleKuniName;
    /// <summary>
    /// While true, a resume from pause does not reload the scene.
    /// </summary>
    public bool adRunFlg;
}
