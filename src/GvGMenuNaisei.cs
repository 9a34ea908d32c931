/*
 * Builds the domestic-affairs panel for one GvG country. Start copies the country id, name and
 * daimyo id from the parent's GvGMenuInfo and fills the Kunkou, Hyourou and BusyoDama labels.
 * OnClick passes a time gate and a location gate, then starts a coroutine that requests the castle
 * list and the toride list and waits for both callbacks. When castles exist, it instantiates a
 * copy of Naisei with one slot per castle. When there are none, it inserts a default castle and,
 * once the insert succeeds, runs OnClick again. GvGShiroList and GvGTorideList are written by the
 * async callbacks and read only after both waits finish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using NCMB;
using System.Linq;
using UnityEngine.EventSystems;

public class GvGMenuNaisei : MonoBehaviour {
    public GameObject Naisei;
    public int gvgKuniId;       //国ID
    public string gvgKuniName;  //国名
    public int gvgDaimyoId;     //大名ID(家紋ID)
    //城・砦データ格納用リスト
    public List<GvGShiro> GvGShiroList;
    //鳥居データ格納用リスト
    public List<GvGToride> GvGTorideList;
    public int langId;

    /// <summary>
    /// Needs the parent to carry GvGMenuInfo and a scene object named GvGDataStore; GvGMenuInfo is
    /// looked up again for each field.
    /// </summary>
    private void Start() {
        //メニュー初期化情報(国ID、国名、大名ID)
        gvgKuniId = transform.parent.GetComponent<GvGMenuInfo>().kuniId;            //国ID
        gvgKuniName = transform.parent.GetComponent<GvGMenuInfo>().kuniName;        //国名
        gvgDaimyoId = transform.parent.GetComponent<GvGMenuInfo>().daimyoId;        //大名ID(家紋ID)
        langId = PreviewLabs.PlayerPrefs.GetInt("langId");
        //国ランク、兵力、兵力回復速度、BusyoDama取得
        GvGDataStore GDS = GameObject.Find("GvGDataStore").GetComponent<GvGDataStore>();
        GvGPlayer player = GDS.MyGvGPlayer;
        //国ランク
        Text kunkouText = Naisei.transform.Find("Kunkou").transform.Find("Value").GetComponent<Text>();
        kunkouText.text = player.Kunkou.ToString();
        //兵力、兵力回復速度
        int hyourou = Hyourou.get();
        int busyoDama = BusyoDama.get();
        //兵力
        Text hyourouText = Naisei.transform.Find("Hyourou").transform.Find("Value").GetComponent<Text>();
        // Hyourou is shown against a fixed cap of 100, so a value of 45 reads "45/100".
        hyourouText.text = hyourou.ToString() + "/100";
        //バトルポイント
        Text busyoDamaText = Naisei.transform.Find("BusyoDama").transform.Find("Value").GetComponent<Text>();
        busyoDamaText.text = busyoDama.ToString();
    }
    //城一覧表示
    public void OnClick() {
        //Kassen時間外
        if (isInKassenTime()) {
            return;
        }

        //現在地にいない場合、処理を終了する。
        if (isNotLocation()) {
            return;
        }
        // Reached only when both gates return false; each gate has already shown its own message
        // when it blocks.
        StartCoroutine(GetGvGShiroTorideList()); //★★<-値が取得されるまで待つ
    }

    //城一覧、鳥居一覧を取得
    IEnumerator GetGvGShiroTorideList() {
        // Index 0 of SEController's AudioSource array is the click sound played when loading
        // starts.
        AudioSource[] audioSources = GameObject.Find("SEController").GetComponents<AudioSource>();
        audioSources[0].Play();

        // The wait panel is closed on the error exit and at the end of both list branches.
        WaitPanel waitPanel = WaitPanel.Show();

        //城データ取得
        bool isComplete = false;
        // isError is shared by both callbacks, so a failure in either request aborts the display.
        bool isError = false;
        // Sorting by GvGStageId descending puts the highest stage first, e.g. 30, 20, 10, so that
        // castle becomes the preselected slot.
        GvGDataStore.getShiroListAsync(gvgKuniId, (NCMBException e, List<GvGShiro> list) => {
            if (e != null) {
                //Error発生。空文字列を返しています。
                Debug.LogErrorFormat("Error発生。空文字列を返します Error: {0}", e.ErrorMessage);
                isError = true;
                isComplete = true;
                list.Sort((x, y) => y.GvGStageId.CompareTo(x.GvGStageId));
                GvGShiroList = list;
            } else {
                //【取得成功】
                list.Sort((x, y) => y.GvGStageId.CompareTo(x.GvGStageId));
                GvGShiroList = list;
                isComplete = true;
            }
        }, false);

        //鳥居データ取得
        bool isComplete2 = false;
        GvGDataStore.getTorideListAsync(gvgKuniId, (NCMBException e, List<GvGToride> list) => {
            if (e != null) {
                Debug.LogErrorFormat("Error発生。空文字列を返します Error: {0}", e.ErrorMessage);
                isError = true;
                isComplete2 = true;
                GvGTorideList = list;
            } else {
                GvGTorideList = list;
                isComplete2 = true;
            }
        });

        //データ取得完了待ち
        yield return new WaitUntil(() => isComplete == true);
        yield return new WaitUntil(() => isComplete2 == true);
        // 取得に失敗した場合、城の無い国と見なして城を作らないよう、ここで終了する
        if (isError) {
            Message.MakeMessage(113);
            waitPanel.Close();
            yield break;
        }
        
        // From here GvGShiroList holds at least one castle.
        if (GvGShiroList.Count != 0) {
            //★★アタッチした自身のポジション調整はNaiseiに任せること(NaiseiのAnchorPresets・Pivotが関係)
            //城一覧表示
            GameObject Kuni = Instantiate(Naisei);      //NaiseiのPrefabを通じてインスタンス化する
            Kuni.transform.SetParent(GameObject.Find("Panel").transform);
            // The copy is stretched to 1.3 vertically after being parented under Panel.
            Kuni.transform.localScale = new Vector2(1.0f, 1.3f);
            Kuni.transform.localPosition = new Vector2(0,0);
            GameObject Exist = Kuni.transform.Find("Right").transform.Find("Exist").gameObject;
            GameObject New = Kuni.transform.Find("Right").transform.Find("New").gameObject;
            GameObject ShiroUp = Kuni.transform.Find("Right").transform.Find("ShiroUp").gameObject;
            Kuni.transform.Find("KuniName").GetComponent<Text>().text = gvgKuniName;
            //家紋パス作成
            string daimyoKamonPath = "Prefabs/Kamon/MyDaimyoKamon/" + gvgDaimyoId.ToString();
            //家紋画像格納
            GameObject kamonObj = Kuni.transform.Find("Kamon").gameObject;
            // One daimyo crest sprite is loaded into the header and into the Exist, New and
            // ShiroUp images.
            kamonObj.GetComponent<Image>().sprite = Resources.Load(daimyoKamonPath, typeof(Sprite)) as Sprite;
            Exist.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load(daimyoKamonPath, typeof(Sprite)) as Sprite;
            New.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load(daimyoKamonPath, typeof(Sprite)) as Sprite;
            ShiroUp.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load(daimyoKamonPath, typeof(Sprite)) as Sprite;
            //【重要】Canvasの制御を任せる
            GameObject.Find("Canvas").GetComponent<Canvas>().sortingLayerName = "UI";

            //各城スライダー
            GameObject gvgShiroSlotObj = Kuni.transform.Find("ScrollView").transform.Find("Content").gameObject;
            //GvG国内の城
            //リソースのパス
            string gvgShiroSlot = "Prefabs/GvG/Naisei/ShiroSlot";
            Stage st = new Stage();
            bool flg = false;//初めの値は破棄する
            GameObject firstSlot = null;
            foreach (GvGShiro gvgShiro in GvGShiroList) {
                //ヒエラルキー上の名前は城ID、表示用の名称は別で格納
                GameObject data = Instantiate(Resources.Load(gvgShiroSlot)) as GameObject;
                // The slot's object name is the stage id, while the readable stage name goes into
                // its Name text and slot fields.
                data.name = gvgShiro.GvGStageId.ToString();
                data.transform.SetParent(gvgShiroSlotObj.transform);
                data.transform.localScale = new Vector2(1.0f, 1.0f);
                string gvgStageName = st.getStageName(gvgKuniId, gvgShiro.GvGStageId, langId);
                data.transform.Find("Name").GetComponent<Text>().text = gvgStageName;
                GvGMenuNaiseiSlot gmns = data.GetComponent<GvGMenuNaiseiSlot>();
                gmns.gvgStageName = gvgStageName;
                gmns.gvgShiro = gvgShiro;
                gmns.Exist = Exist;
                gmns.Naisei = Kuni;
                // Castles below GvGShiro.MIN_HP get a Wip overlay showing the HP still needed;
                // with HP 300 and a MIN_HP of 1000 it would read 残700. Such slots also receive the
                // ShiroUp panel.
                if (gvgShiro.HP < GvGShiro.MIN_HP) {
                    string wip = "Prefabs/GvG/Naisei/Wip";
                    GameObject wipSet = Instantiate(Resources.Load(wip)) as GameObject;
                    wipSet.transform.SetParent(data.transform);
                    //サイズを合わせる
                    wipSet.transform.localScale = new Vector2(40.0f, 35.0f);
                    wipSet.transform.localPosition = new Vector2(0, -15.0f);
                    wipSet.transform.Find("Value").GetComponent<Text>().text = "残" + (GvGShiro.MIN_HP - gvgShiro.HP).ToString();
                    wipSet.name = "Wip";
                    gmns.wipFlg = true;
                    gmns.ShiroUp = ShiroUp;
                }
                string shiroIconPath = getShiroPrefabPath(gvgShiro.HP);
                data.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load(shiroIconPath, typeof(Sprite)) as Sprite;
                //gvgStageIdに合致するものを取得
                List<GvGToride> torideList = GvGTorideList.Where(x => x.GvGStageId == gvgShiro.GvGStageId).ToList();
                gmns.gvgTorideList = torideList;
                int allHp = torideList.Sum(record => record.HP) + gvgShiro.HP;
                data.transform.Find("Hp").GetComponent<Text>().text = allHp.ToString();
                gmns.sumHp = allHp;
                //初期化で一番最初のOnClickを呼び出す
                if (!flg) {
                    flg = true;
                    firstSlot = data;
                }
            }
            GameObject shiroSlider = Kuni.transform.Find("ShirNo").gameObject;
            // The slider value and its Now label both show the current castle count.
            shiroSlider.GetComponent<Slider>().value = GvGShiroList.Count;
            //スライドCapの今を入れ込む作業
            shiroSlider.transform.Find("Now").GetComponent<Text>().text = GvGShiroList.Count.ToString();
            // The ShiroAdd component receives the country, language and this board instance so it
            // can add further castles.
            GvGAddParametorNaisei gvgAddNaisei = shiroSlider.transform.Find("ShiroAdd").GetComponent<GvGAddParametorNaisei>();
            gvgAddNaisei.gvgKuniId = gvgKuniId;
            gvgAddNaisei.langId = langId;
            gvgAddNaisei.NaiseiBoard = Kuni;
            // The scroll view is reset to its left edge.
            gvgShiroSlotObj.transform.parent.GetComponent<ScrollRect>().horizontalNormalizedPosition = 0.0f;

            // Calls the first slot's OnClick so the detail panel opens already filled. Because
            // firstSlot is set whenever the list is non-empty, it is never null here.
            firstSlot.GetComponent<GvGMenuNaiseiSlot>().OnClick();
            EventSystem.current.SetSelectedGameObject(firstSlot);
        } else {
            //城データが0件の場合に城を作る
            Stage stage = new Stage();
            // Stage 10 is used as the id of the first castle, and its display name comes from
            // Stage.
            string defSTName = stage.getStageName(gvgKuniId, 10, langId);
            //登録成功したらOnClickに移行する
            InsertShiroWithGettingObjectId(gvgKuniId, 10, defSTName, GvGShiro.MIN_HP, 0,0);
        }
        // Closed as soon as the insert request is issued, without waiting for its callback.
        waitPanel.Close();
    }

    //城データを登録する
    private void InsertShiroWithGettingObjectId(int gvgKuniId, int gvgStageId, string gvgStageName, int hp, int atk, int dfc) {
        //城データのInsert処理
        GvGDataStore.InsertShiroAsync(gvgKuniId, gvgStageId, hp, atk, dfc, (NCMBException e, string objectId) => {
            if (e != null) {
                //Error発生。空文字列を返しています。
                Debug.LogErrorFormat("Error発生。空文字列を返します Error: {0}", e.ErrorMessage);
                Message.MakeMessage(113);
            } else {
                // OnClick is reached through GetComponent on this object, so both gates are
                // checked again before reloading.
                gameObject.GetComponent<GvGMenuNaisei>().OnClick();
            }
        });
    }

    /// <summary>
    /// Maps castle HP to a sprite by its percentage of 100000. For example, 25000 gives 25 and the
    /// small sprite, 50000 gives 50 and the medium one, and 80000 gives 80 and the large one.
    /// </summary>
    public static string getShiroPrefabPath(int shiroHP) {
        float p = ((shiroHP / 100000.0f) * 100);
        //小プレハブが
        string path = "Prefabs/Naisei/Shiro/Sprite/shiro_s";

        if (30.0f <= p && p < 70.0f) {
            path = "Prefabs/Naisei/Shiro/Sprite/shiro_m";
        } else if (70.0f <= p) {
            path = "Prefabs/Naisei/Shiro/Sprite/shiro_l";
        }
        return path;
    }

    /// <summary>
    /// Returns true when the click must be blocked. With no timer instance it shows message 113 and
    /// returns true. During kassen time it shows 399 and returns true. Otherwise it returns false
    /// without any message.
    /// </summary>
    public static bool isInKassenTime() {
        int msgId = 113;
        GvGMainTimer timer = GvGMainTimer.getInstance();
        if (timer) {
            if (timer.isInKassenTime()) {
                msgId = 399;
            } else {
                return false;
            }
        }
        Message msg = new Message();
        msg.makeMessage(msgId);

        return true;
    }

    /// <summary>
    /// Compares this panel's country with the player's stored Location; on a mismatch it shows
    /// message 476 and plays sound index 4.
    /// </summary>
    public bool isNotLocation() {
        if (gvgKuniId != GameObject.Find("GvGDataStore").GetComponent<GvGDataStore>().MyGvGPlayer.Location) {
            //今いる国にのみ進入可能です。
            Message msg = new Message();
            msg.makeMessage(476);
            AudioSource[] audioSources = GameObject.Find("SEController").GetComponents<AudioSource>();
            //効果音
            audioSources[4].Play();
            return true;
        }
        return false;
    }
}
