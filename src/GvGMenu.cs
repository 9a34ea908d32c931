/*
 * Handles a tap on a country icon in the GvG screens and also offers a simple network clock.
 * OnClick picks one of three paths from the object's name and flags: it shows remaining alliance
 * or negotiation time, or it fills an existing espionage board, or it loads players, castles, the
 * viewer's alliances and espionage records through nested callbacks and then builds a country
 * detail panel whose buttons depend on ownership and location. The same object is also given to
 * every icon under the espionage view, and the fields set on it by other code are what OnClick
 * reads. For the clock, SyncDate starts a background thread that sends a UDP NTP request, and a
 * coroutine polls threadRunning until the reply (or its absence) is in rcvData. Date then adds the
 * real time elapsed since that reply to the decoded server time.
 */
using UnityEngine;
using UnityEngine.UI;
using NCMB;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Linq;

// GvG_国を押した時の情報の処理
public class GvGMenu : MonoBehaviour
{

    // シナリオid
    public int gvgSenarioId;
    // マルチ言語用
    public int langId;
    // 選択した国id
    public int gvgKuniId;
    // 選択した国名
    public string gvgKuniName;
    // 大名id
    public int gvgDaimyoId;
    // 大名名
    public string gvgDaimyoName;
    // 大名図式id
    public int gvgDaimyoBusyoId;
	// 自分の国フラグ　true or false
	public bool gvgMyKuniFlg;
    // 選択した国が開放されているかどうかのフラグ　true or false
	public bool gvgOpenKuniFlg;
	// GvG用のプレイヤー情報
	public GvGPlayer gvgPlayer;
	// GvG_プレイヤー情報リスト(1大名)
    public List<GvGPlayer> gvgPlayerList = new List<GvGPlayer>();
    // GvG_該当国表示の際に必要
    public GvGGaikou gvgGaikou;
    public GvGGaikou.Type gaikouId;
    // true 交渉タブ false 結果タブ
    public bool isKousyoTabFlg = false;
    // 詳細ボード
    public GameObject dtlBoard;
    // 諜報フラグ true 諜報可能 false 不可
    public bool cyouhouFlg = false;
    // 諜報完了フラグ true 既に諜報済み false 未実施
    public bool cyouhouDoneFlg = false;

    // 簡易サーバ時刻取得関連----------------
    //----サーバ時刻取得利用時の前処理----
    //最初に取得した日時を保存する変数
    private DateTime ntpDate = DateTime.MinValue;
    //最初に取得した時点でのスタートアップからの経過時間
    private float rcvAppDate;
    /// <summary>
    /// Receive endpoint; UdpClient.Receive overwrites it with the address of the host that sent the
    /// reply.
    /// </summary>
    IPEndPoint ipAny;
    /// <summary>
    /// Created and closed on the background thread in Request, and closed again from
    /// OnApplicationQuit if the app exits while a request is still running.
    /// </summary>
    UdpClient sock;
    /// <summary>
    /// Each SyncDate call replaces thread, and Request replaces sock and ipAny, so only the latest
    /// request can be stopped from OnApplicationQuit.
    /// </summary>
    Thread thread;
    //スレッドの動作状態の確認用変数(true:動作中　false:終了済)
    volatile bool threadRunning;
    //NTPサーバからのパケットを受け取るバイト変数
    byte[] rcvData;
    /// <summary>
    /// Static, so it is shared by every GvGMenu; it must be set before SyncDate runs, because
    /// Request reads it only when it sends the packet.
    /// </summary>
    public static string NtpHost = "ntp.jst.mfeed.ad.jp"; //NTPサーバ (起動側が設定する)

    //アプリ終了時に呼ばれる
    void OnApplicationQuit()
    {
        //アプリ終了時に通信用スレッドや
        //ソケットをちゃんと終了する
        if (thread != null) thread.Interrupt();
        // The socket is closed as well as the thread being interrupted, because Thread.Interrupt
        // only wakes a thread that is sleeping, waiting or joining.
        if (sock != null) sock.Close();
    }

    /**
     * サーバ時刻を取得する関数(別スレッドでの通信を開始する関数)
     */
    public void SyncDate()
    {
        //スレッドを使ってUDPでNTPの通信を開始
        threadRunning = true;
        // A background thread is used because UdpClient.Receive blocks until a reply arrives or
        // the receive timeout passes.
        // threadRunning is set before Start so WaitForRequest cannot see false before the thread
        // has run.
        thread = new Thread(new ThreadStart(Request));
        // Request runs on this new thread, and WaitForRequest runs on the main thread each frame.
        // They share only rcvData and threadRunning.
        thread.Start();
        //通信が終了したか確認するコルーチンを開始
        StartCoroutine(WaitForRequest());
    }
    /**
     * UDPでNTP通信を行う関数(別スレッドで行われる)
     */
    void Request()
    {
        //受信元のアドレスとポート番号を指定
        ipAny = new IPEndPoint(IPAddress.Any, 123);
        //ソケットを作成
        sock = new UdpClient();
        //応答が5秒来なければ受信をやめる
        sock.Client.ReceiveTimeout = 5000;
        //送信用のバイト変数を用意
        byte[] sendData = new byte[48];
        //送信用の値を初期化
        sendData[0] = 0x0B;

        // A 48-byte packet is the NTP message size. If the host name cannot be resolved, or no
        // reply arrives within the 5000 ms ReceiveTimeout, a SocketException is raised, and
        // rcvData becomes null so that no time is set.
        try
        {
            //送信用の値をサーバに送信
            sock.Send(sendData, sendData.Length, NtpHost, 123);
            //サーバからの値を受信
            rcvData = sock.Receive(ref ipAny);
        }
        catch (SocketException)
        {
            //オフラインや応答なしの時はサーバ時刻を取得しない
            rcvData = null;
        }
        // threadRunning is cleared only after rcvData has its final value, so the coroutine never
        // reads rcvData while Request is still writing it.
        sock.Close();

        //スレッドを終了する
        threadRunning = false;
    }
    /**
     * 通信が終了するか確認する処理(別スレッドで行うとゲームが固まるので)
     */
    IEnumerator WaitForRequest()
    {
        //通信が終了するまでループ
        while (threadRunning)
        {
            // Yielding 0 resumes the coroutine on the next frame, so the main thread keeps
            // rendering while the receive can take up to the 5 second timeout.
            yield return 0;
        }
        //応答が無ければ時刻は未取得のまま
        if (rcvData == null) yield break;
        //取得したスタートアップ時の経過時間を代入
        rcvAppDate = Time.realtimeSinceStartup;
        //時刻変数を初期化
        ntpDate = new DateTime(1900, 1, 1);
        //受け取った秒数情報をDouble型のデータに変換
        double high = BitConverter.ToUInt32(new byte[]{ rcvData[43], rcvData[42], rcvData[41], rcvData[40] }, 0);
        // Bytes 44–47 hold the fraction of a second. Dividing by uint.MaxValue on the next line
        // turns it into a value from 0 to 1, so low = 2147483648 adds about 0.5 seconds.
        double low = BitConverter.ToUInt32(new byte[] { rcvData[47], rcvData[46], rcvData[45], rcvData[44] }, 0);
        //1900年1月1日からの現在までの秒数に、受信して変換した秒数を足して、変数に代入
        ntpDate += TimeSpan.FromSeconds(high + (low / uint.MaxValue));
        //日本時間にするために必要な時間を足して、変数に代入
        ntpDate += TimeSpan.FromHours(9);
    }
    /**
     * 取得したサーバ時刻を使って現在日時を返す
     */
    public DateTime Date
    {
        // DateTime.MinValue means "not synced yet". It is returned both before any reply and after
        // a failed request, because ntpDate is set only when rcvData is not null.
        get
        {
            // The result is extrapolated from the sync moment. If ntpDate is 12:00:00, rcvAppDate
            // is 10.0 and realtimeSinceStartup is now 70.0, Date returns 12:01:00.
            if (ntpDate == DateTime.MinValue)
                return DateTime.MinValue;
            else
                //取得時の時刻に取得時からの経過時間を足して、その値を返す
                return ntpDate.AddSeconds(Time.realtimeSinceStartup - rcvAppDate);
        }
    }


    //「国」を押した時
    public void OnClick()
    {


        //サウンド取得
		AudioSource[] sources = GameObject.Find("SEController").GetComponents<AudioSource>();
		//tap.mp3再生
		sources[0].Play();
        //どこから外交を行うか分岐

        if (name != "SubDoumeiSlot")
        {


            //紐付け済みの外交があれば、今後の同盟残り時間を表示
            if (cyouhouFlg == false)
            {
                // A linked gvgGaikou (set on this icon by other code) makes the tap show only a
                // remaining time. With no link, the full country panel is loaded from the data
                // store.
                if (gvgGaikou != null)
                {
                    // Both conditions must hold for the alliance path. Any other linked record,
                    // including one of a different type, falls to the negotiation-deadline branch
                    // below.
                    if (gvgGaikou.IsDoumei == true && gvgGaikou.GaikouId == GvGGaikou.Type.Doumei)
                    {
                        // The end is the midnight that starts the fourth day after StartDate, with
                        // the start time of day dropped. A start at 15:20 on day 1 ends at 00:00
                        // on day 5, which is about 3 days 8 hours 40 minutes later. The date is
                        // turned into text and parsed back, so both steps use the current
                        // culture's date format.
                        DateTime doumeiEndDate = DateTime.Parse(gvgGaikou.StartDate.AddDays(4).ToShortDateString().Trim() + " 00:00:00");
                        // Now is the local clock that StartDate was stored with, so it matches the
                        // midnight above. A past end date gives negative parts in the message.
                        TimeSpan doumeiRestTime = doumeiEndDate - DateTime.Now;
                        //X日X時間Y分Z秒
                        string doumeiTimeRemaining = doumeiRestTime.Days + "日 " + doumeiRestTime.Hours + "時間 " + doumeiRestTime.Minutes + "分 " + doumeiRestTime.Seconds + "秒";
                        // Each TimeSpan part is shown on its own, so 93784 seconds left is shown
                        // as 1日 2時間 3分 4秒. After the end, every part is negative.
                        Message.MakeMessage("同盟残時間 : " + doumeiTimeRemaining);
                        //同盟破棄情報取得中の待機ダイアログ生成
                        WaitPanel waitPanel = WaitPanel.Show();
                        // After the remaining time is shown, the Doumeihaki records for
                        // gvgDaimyoId are fetched. The wait panel is closed on error, when the
                        // list is empty, or by the vote replies for each record.
                        GvGDataStore.getInstance().getGaikouListWithToDaimyoId(
                            GvGGaikou.Type.Doumeihaki
                            , gvgDaimyoId
                            , delegate (NCMBException HakiError, List<GvGGaikou> list)
                            {
                                // On error the failure is only logged, and no dialog is shown.
                                if (HakiError != null)
                                {
                                    Debug.Log(HakiError.ErrorMessage);
                                    waitPanel.Close();
                                }
                                else
                                {
                                    //同盟時間締め処理
                                    if (list.Count > 0)
                                    {
                                        // One vote request is sent per record. Each reply shows
                                        // its own vote dialog and calls Close on the same wait
                                        // panel, so several records mean several dialogs and
                                        // several Close calls.
                                        foreach (GvGGaikou gvgGaikouDoumeiHaki in list)
                                        {
                                            // Votes of type Doumeihaki are looked up by the
                                            // record's ObjectId. The record's Score is passed
                                            // through to showVote together with texts taken from
                                            // message ids.
                                            GvGDataStore.getGvGVoteWithTargetObjId(GvGVote.VoteType.Doumeihaki, gvgGaikouDoumeiHaki.ObjectId, delegate (NCMBException eGvGVote, List<GvGVote> gvgVoteList)
                                            {
                                                if (eGvGVote != null)
                                                {
                                                    // Fixed message 335 is shown when the vote lookup
                                                    // fails; the wait panel is still closed, so the
                                                    // screen does not stay blocked.
                                                    Message.MakeMessage(335);
                                                    waitPanel.Close();
                                                }
                                                else
                                                {
                                                    // A GvGMenuBouryaku is created with new, not added
                                                    // to a GameObject, and is used only to call
                                                    // showVote.
                                                    GvGMenuBouryaku gvgMenuBouryaku = new GvGMenuBouryaku();
                                                    gvgMenuBouryaku.showVote(gvgVoteList, gvgDaimyoId, gvgDaimyoName + Message.GetMessage(403), gvgGaikouDoumeiHaki.Score, Message.GetMessage(468));
                                                    //指定大名の同盟時間締め処理実施結果確認ダイアログ
                                                    waitPanel.Close();
                                                }
                                            });
                                        }
                                    }
                                    else
                                    {
                                        waitPanel.Close();
                                    }
                                }
                            });
                    }
                    else
                    {
                        //交渉期限切れ残り時間を表示
                        DateTime koushouEndDate = DateTime.Parse(gvgGaikou.StartDate.AddDays(1).ToShortDateString().Trim() + " 00:00:00");
                        // DateTime.Now is the device's local clock, not the Date property from the
                        // NTP sync above.
                        TimeSpan koushouRestTime = koushouEndDate - DateTime.Now;
                        string koushouTimeRemaining = koushouRestTime.Days + "日 " + koushouRestTime.Hours + "時間 " + koushouRestTime.Minutes + "分 " + koushouRestTime.Seconds + "秒";
                        // The message uses the same part-by-part format as the alliance timer, so
                        // an expired negotiation shows negative numbers.
                        Message.MakeMessage("交渉残時間 : " + koushouTimeRemaining);
                    }
                }
                else
                {
                    //WAIT
                    WaitPanel waitPanel = WaitPanel.Show();

                    //プレイヤー情報ロード	
                    GvGDataStore.getPlayerListAsync(gvgDaimyoId, gvgKuniId, delegate (NCMBException ePlayer, List<GvGPlayer> gvgPlayerList)
                    {

                        // The lambda parameter gvgPlayerList hides the field of the same name, so
                        // everything in this nested chain uses the freshly loaded players of
                        // gvgDaimyoId in gvgKuniId. Four requests run in a fixed order (players,
                        // castles, the viewer's alliances, espionage records), and the first
                        // failure logs the error, closes the wait panel and builds nothing.
                        if (ePlayer != null)
                        {

                            // 失敗
                            Debug.LogErrorFormat ("Error発生。空文字列を返します Error: {0}", ePlayer.ErrorMessage);
                            waitPanel.Close();

                        }
                        else
                        {
                            //城情報ロード	
                            GvGDataStore.getShiroListAsync(gvgKuniId, delegate (NCMBException eShiro, List<GvGShiro> gvgShiroList)
                            {

                                // The castle list is needed later only for its count. The trailing
                                // false argument is passed through unchanged.
                                if (eShiro != null)
                                {

                                    // 失敗
                                    Debug.LogErrorFormat ("Error発生。空文字列を返します Error: {0}", eShiro.ErrorMessage);
                                    waitPanel.Close();

                                }
                                else
                                {
                                    //同盟情報  
                                    GvGDataStore.getInstance().getGvGGaikouList(gvgPlayer.GvGDaimyoId, GvGGaikou.Type.Doumei, delegate (NCMBException eDoumei, List<GvGGaikou> gvgDoumeiList)
                                    {

                                        // The alliances are fetched for the viewer's own daimyo
                                        // (gvgPlayer.GvGDaimyoId), not for the tapped one. They
                                        // are used at the end to add alliance timers.
                                        if (eDoumei != null)
                                        {

                                            // 失敗
                                            Debug.LogErrorFormat ("Error発生。空文字列を返します Error: {0}", eDoumei.ErrorMessage);
                                            waitPanel.Close();

                                        }
                                        else
                                        {
                                            // This fetches espionage ("Chouhou") records between
                                            // the viewer's daimyo and the tapped daimyo for this
                                            // country. A non-empty result is one of the conditions
                                            // that reveal the country's totals below.
                                            GvGDataStore.getInstance().getMyGvGBouryakuList(string.Empty, gvgDaimyoId, gvgPlayer.GvGDaimyoId, "Chouhou", gvgKuniId, delegate (NCMBException eBouryaku, List<GvGBouryaku> gvgBouryakuList)
                                            {
                                                if (eBouryaku != null)
                                                {
                                                    // 失敗
                                                    Debug.LogErrorFormat ("Error発生。空文字列を返します Error: {0}", eBouryaku.ErrorMessage);
                                                    waitPanel.Close();
                                                }
                                                else
                                                {
                                                    //BGパネル
                                                    waitPanel.Close();
                                                    // The TouchBack is created before the menu under the
                                                    // same parent, so the menu is the later sibling and
                                                    // is drawn on top of it in the UI.
                                                    GameObject mainContents = GameObject.Find("Panel");
                                                    string prefabPath1 = "Prefabs/Common/TouchBack";
                                                    GameObject touchBack = Instantiate(Resources.Load(prefabPath1)) as GameObject;
                                                    touchBack.transform.SetParent(mainContents.transform);
                                                    touchBack.transform.localScale = new Vector2(1.0f, 1.0f);
                                                    touchBack.transform.localPosition = new Vector2(0, 0);
                                                    //国詳細情報パネル
                                                    string prefabPath2 = "Prefabs/GvG/GvGMenu";
                                                    GameObject menuObj = Instantiate(Resources.Load(prefabPath2)) as GameObject;
                                                    menuObj.transform.SetParent(mainContents.transform);
                                                    menuObj.transform.localScale = new Vector2(1.0f, 1.0f);
                                                    menuObj.transform.localPosition = new Vector2(0, 0);

                                                    // This local dtlBoard hides the GameObject field of
                                                    // the same name. It is the GvGMenuInfo on the new
                                                    // panel, while the espionage branch uses the field.
                                                    GvGMenuInfo dtlBoard = menuObj.GetComponent<GvGMenuInfo>();
                                                    dtlBoard.kuniId = gvgKuniId;
                                                    dtlBoard.kuniName = gvgKuniName;
                                                    dtlBoard.daimyoId = gvgDaimyoId;
                                                    dtlBoard.daimyoName = gvgDaimyoName;
                                                    // myDaimyoFlg is only ever set to true here; for
                                                    // another daimyo it keeps whatever value the prefab
                                                    // gives it.
                                                    if (gvgDaimyoId == gvgPlayer.GvGDaimyoId)
                                                    {
                                                        dtlBoard.myDaimyoFlg = true;
                                                    }
                                                    dtlBoard.gvgPlayerList = gvgPlayerList;

                                                    menuObj.transform.Find("KuniName").GetComponent<Text>().text = gvgKuniName;
                                                    menuObj.transform.Find("DaimyoName").transform.Find("Value").GetComponent<Text>().text = gvgDaimyoName + Message.GetMessage(403);
                                                    // The crest sprite and the daimyo portrait are both
                                                    // loaded by id from Resources. A missing asset gives
                                                    // a null sprite and does not raise an error.
                                                    string kamonPath = "Prefabs/Kamon/MyDaimyoKamon/" + gvgDaimyoId.ToString();
                                                    GameObject managedKamon = menuObj.transform.Find("Kamon").gameObject;
                                                    managedKamon.GetComponent<Image>().sprite = Resources.Load(kamonPath, typeof(Sprite)) as Sprite;
                                                    // The portrait is placed as a child of the Kamon
                                                    // object, so it moves and scales with the crest, at
                                                    // a fixed anchored offset and size.
                                                    GameObject daimyoIconView = Instantiate(Resources.Load("Prefabs/Map/daimyoView")) as GameObject;
                                                    daimyoIconView.transform.SetParent(managedKamon.transform);
                                                    daimyoIconView.transform.localScale = new Vector2(1.0f, 1.0f);
                                                    RectTransform rt = daimyoIconView.GetComponent<RectTransform>();
                                                    rt.anchoredPosition = new Vector3(110, 135, 0);
                                                    rt.sizeDelta = new Vector2(250, 300);
                                                    string spritePath = "Prefabs/Player/Sprite/unit" + gvgDaimyoBusyoId.ToString();
                                                    daimyoIconView.GetComponent<Image>().sprite = Resources.Load(spritePath, typeof(Sprite)) as Sprite;

                                                    // 60/255 is about 0.235, a dark grey used both to
                                                    // tint a disabled button and its label. A button is
                                                    // disabled by turning off the Button component, and
                                                    // the object stays visible.
                                                    Color disabledColor = new Color((float)60 / 255, (float)60 / 255, (float)60 / 255, 1);
                                                    // For another daimyo's country Naisei is disabled,
                                                    // and Move is disabled too when the viewer belongs
                                                    // to a daimyo. For the viewer's own country Gaikou
                                                    // is disabled, and Move is either disabled or set
                                                    // up, depending on where the viewer is.
                                                    if (gvgMyKuniFlg == false)
                                                    {
                                                        GameObject naiseiObj = menuObj.transform.Find("Naisei").gameObject;
                                                        naiseiObj.GetComponent<Button>().enabled = false;
                                                        naiseiObj.GetComponent<Image>().color = disabledColor;
                                                        naiseiObj.transform.Find("Text").GetComponent<Text>().color = disabledColor;

                                                        // gvgPlayer is the viewer's record set on this icon.
                                                        // A GvGDaimyoId of 0 is treated in this method as
                                                        // "not in any daimyo".
                                                        if (gvgPlayer.GvGDaimyoId != 0)
                                                        {
                                                            GameObject moveObj = menuObj.transform.Find("Move").gameObject;
                                                            moveObj.GetComponent<Button>().enabled = false;
                                                            moveObj.GetComponent<Image>().color = disabledColor;
                                                            moveObj.transform.Find("Text").GetComponent<Text>().color = disabledColor;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        GameObject gaikouObj = menuObj.transform.Find("Gaikou").gameObject;
                                                        gaikouObj.GetComponent<Button>().enabled = false;
                                                        gaikouObj.GetComponent<Image>().color = disabledColor;
                                                        gaikouObj.transform.Find("Text").GetComponent<Text>().color = disabledColor;

                                                        // The viewer's current country is read from
                                                        // MyGvGPlayer on the scene object named
                                                        // GvGDataStore, not from the gvgPlayer field.
                                                        int myLocation = GameObject.Find("GvGDataStore").GetComponent<GvGDataStore>().MyGvGPlayer.Location;
                                                        // The viewer cannot move to the country they are
                                                        // already in. Otherwise the Move button's
                                                        // GvGMenuMove is given the source country, the
                                                        // target country and the language id.
                                                        if (dtlBoard.kuniId == myLocation)
                                                        {
                                                            GameObject moveObj = menuObj.transform.Find("Move").gameObject;
                                                            moveObj.GetComponent<Button>().enabled = false;
                                                            moveObj.GetComponent<Image>().color = disabledColor;
                                                            moveObj.transform.Find("Text").GetComponent<Text>().color = disabledColor;
                                                        }


                                                        else
                                                        {
                                                            GameObject moveObj = menuObj.transform.Find("Move").gameObject;
                                                            GvGMenuMove menu = moveObj.GetComponent<GvGMenuMove>();
                                                            menu.locationFrom = myLocation;
                                                            menu.locationTo = dtlBoard.kuniId;
                                                            menu.langId = langId;
                                                        }


                                                    }
                                                    // Attack stays usable only on a country that is open
                                                    // and is not the viewer's own.
                                                    if (gvgOpenKuniFlg == false || gvgMyKuniFlg == true)
                                                    {
                                                        GameObject attackObj = menuObj.transform.Find("Attack").gameObject;
                                                        attackObj.GetComponent<Button>().enabled = false;
                                                        attackObj.GetComponent<Image>().color = disabledColor;
                                                        attackObj.transform.Find("Text").GetComponent<Text>().color = disabledColor;
                                                    }
                                                    // A player without a daimyo keeps only a movement
                                                    // option. Destroy takes effect at the end of the
                                                    // frame, so the Find calls on these same children
                                                    // further down in this callback still succeed.
                                                    if (gvgPlayer.GvGDaimyoId == 0)
                                                    {
                                                        Destroy((menuObj.transform.Find("Attack")).gameObject);
                                                        Destroy((menuObj.transform.Find("Gaikou")).gameObject);
                                                        Destroy((menuObj.transform.Find("Bouryaku")).gameObject);
                                                        Destroy((menuObj.transform.Find("Naisei")).gameObject);


                                                        int myLocation = GameObject.Find("GvGDataStore").GetComponent<GvGDataStore>().MyGvGPlayer.Location;

                                                        // Standing in this country gives a Join button in
                                                        // Move's place, carrying the viewer and the tapped
                                                        // daimyo. Elsewhere, the Move button is moved to
                                                        // Join's position and set up for travel here.
                                                        if (dtlBoard.kuniId == myLocation)
                                                        {

                                                            string joinPath = "Prefabs/GvG/Player/Join";
                                                            GameObject join = Instantiate(Resources.Load(joinPath)) as GameObject;
                                                            join.name = "Join";
                                                            join.transform.SetParent(menuObj.transform);
                                                            join.transform.localScale = new Vector2(1.0f, 1.2f);
                                                            join.transform.localPosition = new Vector2(0, -180);
                                                            // GvGMenuHR is fetched three times from the same
                                                            // object. Each call sets a different field, and the
                                                            // object is the one just created.
                                                            join.GetComponent<GvGMenuHR>().gvgPlayer = gvgPlayer;
                                                            join.GetComponent<GvGMenuHR>().joinGvGDaimyoId = gvgDaimyoId;
                                                            join.GetComponent<GvGMenuHR>().gvgDaimyoName = gvgDaimyoName;

                                                            Destroy((menuObj.transform.Find("Move")).gameObject);


                                                        }
                                                        else
                                                        {
                                                            GameObject moveObj = (menuObj.transform.Find("Move")).gameObject;
                                                            moveObj.transform.localPosition = new Vector2(0, -180);
                                                            GvGMenuMove menu = moveObj.GetComponent<GvGMenuMove>();
                                                            menu.locationFrom = myLocation;
                                                            menu.locationTo = dtlBoard.kuniId;
                                                            menu.langId = langId;
                                                        }

                                                    }

                                                    // Totals are revealed for the viewer's own country,
                                                    // after espionage, or when an unaffiliated viewer is
                                                    // standing here. Otherwise the value labels keep the
                                                    // prefab's text and Bouryaku's visibleFlg is left
                                                    // unchanged.
                                                    if (gvgMyKuniFlg == true || gvgBouryakuList.Count > 0 || (gvgPlayer.GvGDaimyoId == 0 && gvgPlayer.Location == gvgKuniId))
                                                    {
                                                        // kunkouRecord sums KunkouAcm and hpRecord sums max
                                                        // HP. Only hpRecord is shown, under HpValue.
                                                        int kunkouRecord = gvgPlayerList.Sum(record => record.KunkouAcm);
                                                        int hpRecord = 0;
                                                        foreach (GvGPlayer player in gvgPlayerList)
                                                        {
                                                            // HP is not a stored field; each player's maximum
                                                            // comes from GvGDataStore.getPlayerMaxHp and is
                                                            // added up.
                                                            hpRecord += GvGDataStore.getPlayerMaxHp(player);

                                                        }
                                                        // Plain sums over the loaded players. For example,
                                                        // ATK values of 100 and 250 show 350, and an empty
                                                        // list shows 0 for every stat.
                                                        int atkRecord = gvgPlayerList.Sum(record => record.ATK);
                                                        int dfcRecord = gvgPlayerList.Sum(record => record.DFC);
                                                        int spdRecord = gvgPlayerList.Sum(record => record.SPD);

                                                        menuObj.transform.Find("BusyoNoValue").GetComponent<Text>().text = gvgPlayerList.Count.ToString();
                                                        // The castle count is shown as at least 1, so a
                                                        // country with no castle records shows 1, not 0.
                                                        int validShiroCount = gvgShiroList.Count;
                                                        if (validShiroCount == 0)
                                                        {
                                                            validShiroCount = 1;
                                                        }
                                                        menuObj.transform.Find("ShiroValue").GetComponent<Text>().text = validShiroCount.ToString();
                                                        menuObj.transform.Find("HpValue").GetComponent<Text>().text = hpRecord.ToString();
                                                        menuObj.transform.Find("AtkValue").GetComponent<Text>().text = atkRecord.ToString();
                                                        menuObj.transform.Find("DfcValue").GetComponent<Text>().text = dfcRecord.ToString();
                                                        menuObj.transform.Find("SpdValue").GetComponent<Text>().text = spdRecord.ToString();

                                                        menuObj.transform.Find("Bouryaku").GetComponent<GvGMenuBouryaku>().visibleFlg = true;
                                                    }

                                                    // Alliance timers are added only on other countries,
                                                    // for each of the viewer's alliances that names the
                                                    // tapped daimyo on either side and is concluded.
                                                    if (gvgMyKuniFlg == false)
                                                    {
                                                        if (gvgDoumeiList.Count > 0)
                                                        {

                                                            foreach (GvGGaikou curgvgDoumei in gvgDoumeiList)
                                                            {
                                                                if (curgvgDoumei.FromGvGDaimyoId == gvgDaimyoId || curgvgDoumei.ToGvGDaimyoId == gvgDaimyoId)
                                                                {
                                                                    if (curgvgDoumei.IsDoumei == true)
                                                                    {



                                                                        string timerPath = "Prefabs/GvG/Common/DoumeiTimer";
                                                                        GameObject timerObj = Instantiate(Resources.Load(timerPath)) as GameObject;
                                                                        timerObj.transform.SetParent(menuObj.transform);
                                                                        timerObj.transform.localScale = new Vector2(1.0f, 1.0f);
                                                                        // Every matching alliance creates its own timer at
                                                                        // the same position, so several of them would
                                                                        // overlap.
                                                                        timerObj.transform.localPosition = new Vector2(0, 390);
                                                                        // The same end rule as the alliance message above:
                                                                        // midnight of StartDate plus 4 days, local clock.
                                                                        DateTime doumeiEndDate = DateTime.Parse(curgvgDoumei.StartDate.AddDays(4).ToShortDateString().Trim() + " 00:00:00");
                                                                        TimeSpan doumeiRestTime = doumeiEndDate - DateTime.Now;
                                                                        // The timer receives total seconds and can be
                                                                        // negative if the end has already passed. What it
                                                                        // does with that value is up to CountdownTimer.
                                                                        timerObj.transform.Find("Text").GetComponent<CountdownTimer>().timer = doumeiRestTime.TotalSeconds;


                                                                    }
                                                                }
                                                            }
                                                        }

                                                    }

                                                }

                                            });

                                        }



                                    });
                                }



                            }, false);
                        }

                    }, 0, null);

                }
            }
            //諜報
            else
            {

                //選択している国だけを点滅させる
                foreach (Transform child in GameObject.Find("Cyouhou").transform.Find("KuniIconView").transform)
                {
                    // Every child of KuniIconView is read as a GvGMenu. The icon whose country
                    // matches this one gets an ImageBlinker, and all the others lose theirs, so
                    // only one country blinks at a time.
                    GvGMenu gvgMenu = child.GetComponent<GvGMenu>();
                    if (gvgMenu.gvgKuniId != this.gvgKuniId)
                    {
                        if (child.GetComponent<ImageBlinker>())
                        {
                            Destroy(child.GetComponent<ImageBlinker>());
                            // Removing the blinker restores full alpha while keeping the RGB
                            // values, so the icon is left fully opaque.
                            child.GetComponent<Image>().color = new Color(child.GetComponent<Image>().color.r, child.GetComponent<Image>().color.g, child.GetComponent<Image>().color.b, 1.0f);
                        }
                    }
                    else
                    {
                        if (!child.GetComponent<ImageBlinker>())
                        {
                            child.gameObject.AddComponent<ImageBlinker>();
                        }
                    }
                }

                //情報公開されていなければ、?を表示
                if (cyouhouDoneFlg || gvgMyKuniFlg)
                {
                    //プレイヤー情報
                    int hpRecord = 0;
                    // Stats are summed from the gvgPlayerList field, and only for players whose
                    // GvGDaimyoId matches the tapped daimyo. The busho count below, however,
                    // counts every entry in that list.
                    int atkRecord = 0;
                    int dfcRecord = 0;
                    int kunkouRecord = 0;
                    foreach (GvGPlayer record in this.gvgPlayerList)
                    {
                        if (record.GvGDaimyoId == gvgDaimyoId)
                        {
                            hpRecord += GvGDataStore.getPlayerMaxHp(record);
                            kunkouRecord += record.KunkouAcm;
                            atkRecord += record.ATK;
                            dfcRecord += record.DFC;
                        }
                    }

                    // These lookups use the dtlBoard field, which must already point to the
                    // espionage detail board before an icon in this view is tapped.
                    dtlBoard.transform.Find("HPValue").GetComponent<Text>().text = hpRecord.ToString();
                    dtlBoard.transform.Find("KunkouValue").GetComponent<Text>().text = kunkouRecord.ToString();
                    dtlBoard.transform.Find("ATKValue").GetComponent<Text>().text = atkRecord.ToString();
                    dtlBoard.transform.Find("DFCValue").GetComponent<Text>().text = dfcRecord.ToString();
                    dtlBoard.transform.Find("BusyoNoValue").GetComponent<Text>().text = this.gvgPlayerList.Count.ToString();

                    // An empty player list leaves SubCyouhouSlot's Button as it was. It is not
                    // disabled here, unlike the hidden-values branch below.
                    if (this.gvgPlayerList.Count != 0)
                    {
                        dtlBoard.transform.Find("SubCyouhouSlot").GetComponent<Button>().enabled = true;
                    }
                }
                else
                {
                    // Until espionage has been done (and unless this is the viewer's own country),
                    // every value is hidden as "?" and the slot cannot be pressed.
                    dtlBoard.transform.Find("HPValue").GetComponent<Text>().text = "?";
                    dtlBoard.transform.Find("KunkouValue").GetComponent<Text>().text = "?";
                    dtlBoard.transform.Find("ATKValue").GetComponent<Text>().text = "?";
                    dtlBoard.transform.Find("DFCValue").GetComponent<Text>().text = "?";
                    dtlBoard.transform.Find("BusyoNoValue").GetComponent<Text>().text = "?";
                    dtlBoard.transform.Find("SubCyouhouSlot").GetComponent<Button>().enabled = false;
                }

                dtlBoard.transform.Find("Name").GetComponent<Text>().text = gvgKuniName;

                string kamonPath = "Prefabs/Kamon/MyDaimyoKamon/" + gvgDaimyoId.ToString();
                // The slot shows the tapped daimyo's crest, and the Busyo image is set to the
                // daimyo portrait with full white and full alpha, so a previously hidden or tinted
                // image becomes visible.
                dtlBoard.transform.Find("SubCyouhouSlot").GetComponent<Image>().sprite = Resources.Load(kamonPath, typeof(Sprite)) as Sprite;
                string spritePath = "Prefabs/Player/Sprite/unit" + gvgDaimyoBusyoId.ToString();
                dtlBoard.transform.Find("Busyo").GetComponent<Image>().sprite = Resources.Load(spritePath, typeof(Sprite)) as Sprite;
                dtlBoard.transform.Find("Busyo").GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);

                // The slot's GvGMenuBouryaku receives the daimyo id and the whole field list. It
                // is not filtered the way the sums above are.
                GvGMenuBouryaku gvgMenuBouryaku = dtlBoard.transform.Find("SubCyouhouSlot").GetComponent<GvGMenuBouryaku>();
                gvgMenuBouryaku.daimyoId = gvgDaimyoId;
                gvgMenuBouryaku.GvGPlayerList = this.gvgPlayerList;
            }

        }
        else
        {
            //交渉残り時間を表示
            if (isKousyoTabFlg == true)
            {
                // In the SubDoumeiSlot path gvgGaikou is read without a null check, so it must be
                // linked before this slot is tapped. The deadline is the midnight after
                // StartDate's day, as in the other negotiation message.
                DateTime koushouEndDate = DateTime.Parse(gvgGaikou.StartDate.AddDays(1).ToShortDateString().Trim() + " 00:00:00");
                TimeSpan koushouRestTime = koushouEndDate - DateTime.Now;
                string koushouTimeRemaining = koushouRestTime.Days + "日 " + koushouRestTime.Hours + "時間 " + koushouRestTime.Minutes + "分 " + koushouRestTime.Seconds + "秒";
                Message.MakeMessage("交渉残時間 : " + koushouTimeRemaining);
            }
            else
            {

                //同盟時間締め処理
                WaitPanel waitPanel = WaitPanel.Show();
                // For the results tab, the Doumei votes targeting this record's ObjectId are
                // fetched. On error, message 335 is shown and the wait panel is still closed.
                GvGDataStore.getGvGVoteWithTargetObjId(GvGVote.VoteType.Doumei, gvgGaikou.ObjectId, delegate (NCMBException eGvGVote, List<GvGVote> gvgVoteList)
                {
                    if (eGvGVote != null)
                    {
                        Message.MakeMessage(335);
                        waitPanel.Close();
                    }
                    else
                    {
                        GvGMenuBouryaku gvgMenuBouryaku = new GvGMenuBouryaku();
                        // Unlike the Doumeihaki path, the score passed here is a fixed 0, and the
                        // dialog text comes from message 467.
                        gvgMenuBouryaku.showVote(gvgVoteList, gvgDaimyoId, gvgDaimyoName + Message.GetMessage(403), 0, Message.GetMessage(467));
                        //指定大名の同盟時間締め処理実施結果確認ダイアログ
                        waitPanel.Close();
                    }
                });
            }
        }
    }

    //簡易デバッグ用
    private void showSelectKuniInfoForDebug()
    {

    }
}
