/*
 * Builds and fills one of four GvG boards, chosen by the name of the GameObject this component
 * sits on. OnClick shows a wait panel, plays a sound, clones BoardOriginal under the scene's
 * "Panel" object and passes the clone to a fetch method. That method calls GvGDataStore
 * asynchronously and fills the board's named children in its callback. The wait panel lives in a
 * field and is closed by the callback that ends the request; where a callback closes it, a fetch
 * error also destroys the board and shows message 335. The Player board sends two requests: the
 * ranking list fills in a coroutine, while the own-rank reply closes the wait panel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using NCMB;

public class GvGSubMenu : MonoBehaviour {
    /// <summary>
    /// Template board cloned by every branch of OnClick. Each board is read through fixed child
    /// names, so the prefab must contain the children that each branch looks up.
    /// </summary>
    public GameObject BoardOriginal;
    /// <summary>
    /// Most recently opened board; the Daimyo callback activates the board through this field.
    /// </summary>
    GameObject BoardInstance;
    /// <summary>
    /// Shared by OnClick and the callbacks: set when a click starts, and closed by the callback
    /// that ends that request, or directly in OnClick when the player belongs to no daimyo.
    /// </summary>
    WaitPanel waitPanel;
    /// <summary>
    /// Signature of the optional callback that getMyRank runs after its reply is handled, on
    /// success and on error alike.
    /// </summary>
    public delegate void CallbackGetMyRank();

    public void OnClick() {
        // Shown before any branch, so every path has to close it; the Bouryaku and Gaikou branches
        // close it themselves when no board is made.
        waitPanel = WaitPanel.Show();

        //SEを鳴らす
        AudioSource[] audioSources = GameObject.Find("SEController").GetComponents<AudioSource>();
        // Plays the first AudioSource on "SEController" as the click sound.
        audioSources[0].Play();
        GvGPlayer myGvGPlayer = GameObject.Find("GvGDataStore").GetComponent<GvGDataStore>().MyGvGPlayer;

        if (this.name == "Player") {
            BoardInstance = Instantiate(BoardOriginal);
            BoardInstance.transform.SetParent(GameObject.Find("Panel").transform);
            // Stretches the clone vertically by 1.3; the same scale is applied in each branch that
            // makes a board.
            BoardInstance.transform.localScale = new Vector3(1, 1.3f, 0);
            // When the GvG is cleared, the board's add, confirm and reset controls are hidden
            // before the Skill tab is opened.
            if(GvGDataStore.getInstance().GvGInfo.IsClear) {
                disableUIForClear(BoardInstance);
            }
            BoardInstance.transform.Find("UpperView").transform.Find("Skill").GetComponent<GvGPlayerMenu>().OnClick();
            // Both requests run at once. The ranking list never touches the wait panel, which
            // getMyRank closes.
            this.getTopPlayerList(BoardInstance);
            this.getMyRank(myGvGPlayer, BoardInstance, waitPanel);
        }
        else if(this.name == "Daimyo") {
            BoardInstance = Instantiate(BoardOriginal);
            BoardInstance.transform.SetParent(GameObject.Find("Panel").transform);
            BoardInstance.transform.localScale = new Vector3(1, 1.3f, 0);

            //家紋設定
            if (myGvGPlayer.GvGDaimyoId != 0) {
                string resourcePath = "Prefabs/Kamon/MyDaimyoKamon/" + myGvGPlayer.GvGDaimyoId;
                GameObject goObj = BoardInstance.transform.Find("Kamon").gameObject;
                goObj.GetComponent<Image>().sprite = Resources.Load(resourcePath, typeof(Sprite)) as Sprite;

                //大名家名
                Daimyo daimyo = new Daimyo();
                // PlayerPrefs.GetInt returns 0 when "langId" was never saved, so clan names then
                // use language 0.
                int langId = PlayerPrefs.GetInt("langId");
                BoardInstance.transform.Find("DaimyoName").GetComponent<Text>().text = daimyo.getClanName(myGvGPlayer.GvGDaimyoId, langId) + "家";
            }

            
           this.getMyDaimyoPlayerList(myGvGPlayer, BoardInstance);
        }
        else if(this.name == "Bouryaku") {
            // This board needs a daimyo: with id 0 no board is made, the wait panel closes here
            // and message 356 is shown.
            if(myGvGPlayer.GvGDaimyoId != 0) {
                BoardInstance = Instantiate(BoardOriginal);
                BoardInstance.transform.SetParent(GameObject.Find("Panel").transform);
                BoardInstance.transform.localScale = new Vector3(1, 1.3f, 0);
                getBouryakuList(myGvGPlayer, BoardInstance);
            }
            else {
                waitPanel.Close();
                Message.MakeMessage(356);
            }
        }
        else if(this.name == "Gaikou") {
            if(myGvGPlayer.GvGDaimyoId != 0) {
                BoardInstance = Instantiate(BoardOriginal);
                BoardInstance.transform.SetParent(GameObject.Find("Panel").transform);
                BoardInstance.transform.localScale = new Vector3(1, 1.3f, 0);
                getGaikouList(myGvGPlayer, BoardInstance);
            }
            else {
                waitPanel.Close();
                Message.MakeMessage(356);
            }
        }
    }

    /// <summary>
    /// Errors are only logged here. The wait panel and the board are left to getMyRank, and the
    /// list stays empty with its loading panel still showing.
    /// </summary>
    public void getTopPlayerList(GameObject BoardInstance) {
        GvGDataStore.getTopPlayerListAsync((e, list) => {
            if (e != null) {
                Debug.LogErrorFormat("Error発生。空文字列を返します Error: {0}", e.ErrorMessage);
            }
            else {
                // The board may be gone by the time the reply arrives, for example after a failed
                // getMyRank destroyed it; Unity's overloaded null check then skips the coroutine.
                if (BoardInstance != null) {
                    StartCoroutine(this.makeRankingList(BoardInstance, list));
                }
            }
            return;
        });
    }

    /// <summary>
    /// Adds one slot per player under Rank/ScrollView/Viewport/Content, with one slot every 0.025
    /// seconds, so a 40-player list takes about one second to appear.
    /// </summary>
    IEnumerator makeRankingList(GameObject BoardInstance, List<GvGPlayer> list) {
        GameObject Content = BoardInstance.transform.Find("Rank").transform.Find("ScrollView").transform.Find("Viewport").transform.Find("Content").gameObject;
        string path = "Prefabs/GvG/Player/RankSlot";

        GvGRank GvGRank = new GvGRank();
        Daimyo Daimyo = new Daimyo();
        // rank counts list positions from 1, while preRank is the number actually shown. Players
        // tied with the one above share a number, and the next different score skips ahead.
        int rank = 1;
        int langId = PlayerPrefs.GetInt("langId");
        int prePlayerKunkouAcm = 0;
        int preRank = 0;
        GvGDataStore gvgDataStore = GvGDataStore.getInstance();

        foreach (GvGPlayer gvgPlayer in list) {
            GameObject slot = (GameObject)Instantiate(Resources.Load(path));

            // The board can be destroyed while the coroutine waits between slots; stop here once
            // Content is gone, and drop the slot made just above.
            if (Content == null) {
                Destroy(slot);
                yield break;
            }

            //所属家が存在しないの場合は浪人扱い
            int daimyoId = gvgPlayer.GvGDaimyoId;
            // A daimyo id the data store does not know is treated as 0, so the player is shown as
            // 浪人 without a crest.
            if (daimyoId != 0 && !gvgDataStore.isExistDaimyo(daimyoId)) {
                Debug.LogError("no exist daimyoid = " + daimyoId);
                daimyoId = 0;
            }

            slot.transform.SetParent(Content.transform);
            slot.transform.localScale = new Vector2(1, 1);

            string imageBusyoPath = "Prefabs/Player/Sprite/unit" + gvgPlayer.GvGBusyoId;
            slot.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load(imageBusyoPath, typeof(Sprite)) as Sprite;
            slot.transform.Find("Name").GetComponent<Text>().text = gvgPlayer.UserName;

            //家紋設定
            string kamonPath = "Prefabs/Kamon/MyDaimyoKamon/" + daimyoId;
            if (daimyoId != 0) {
                slot.transform.Find("Kamon").GetComponent<Image>().sprite = Resources.Load(kamonPath, typeof(Sprite)) as Sprite;
                slot.transform.Find("DaimyoName").GetComponent<Text>().text = Daimyo.getClanName(daimyoId, langId) + "家";
            }
            else {
                slot.transform.Find("DaimyoName").GetComponent<Text>().text = "浪人";
            }

            //ゲットするHP取得は下記の計算で求める
            int childTotalHp = GvGRank.getTotalChildHp(gvgPlayer.RankId, gvgPlayer.HP);
            int maxHp = gvgPlayer.HP + childTotalHp;

            slot.transform.Find("RankName").GetComponent<Text>().text = GvGRank.getRank(gvgPlayer.RankId);
            string sashimonoPath = "Prefabs/Sashimono/" + gvgPlayer.GvGBusyoId;
            GameObject sashimonoObj = (GameObject)Resources.Load(sashimonoPath);
            // The sashimono prefab must exist with a SpriteRenderer; a missing resource makes
            // sashimonoObj null here.
            slot.transform.Find("Sashimono").GetComponent<Image>().sprite = sashimonoObj.GetComponent<SpriteRenderer>().sprite;

            slot.transform.Find("KunkouAcm").transform.Find("Value").GetComponent<Text>().text = gvgPlayer.KunkouAcm.ToString();
            slot.transform.Find("HP").transform.Find("Value").GetComponent<Text>().text = maxHp.ToString();
            // The CPU marker stays visible only for CPU players.
            if (!gvgPlayer.IsCPU) {
                slot.transform.Find("IsCPU").gameObject.SetActive(false);
            }
            

            // Example: KunkouAcm 500, 500, 300 gives ranks 1, 1, 3. The second entry matches the
            // previous score and reuses preRank 1; the third differs, so preRank becomes rank,
            // which is 3 by then. Only the directly preceding entry is compared, so only
            // neighbours in list order count as tied.
            if (rank > 1 && gvgPlayer.KunkouAcm == prePlayerKunkouAcm) {
                slot.transform.Find("Rank").GetComponent<Text>().text = preRank.ToString();
            }
            else {
                preRank = rank;
                slot.transform.Find("Rank").GetComponent<Text>().text = rank.ToString();
            }
            
            ++rank;
            prePlayerKunkouAcm = gvgPlayer.KunkouAcm;
            // Yielding between slots lets the board be closed mid-build, which is why Content is
            // checked at the top of each pass.
            yield return new WaitForSeconds(0.025f);
        }

        // The loading panel is hidden only after every slot is built; an early exit above leaves
        // it as it was, and so does a board closed during the last wait.
        if (BoardInstance == null) {
            yield break;
        }
        // Find with "Rank/LoadingPanel" walks both levels in one call.
        GameObject loadingPanel = BoardInstance.transform.Find("Rank/LoadingPanel").gameObject;
        if (loadingPanel != null) {
            loadingPanel.SetActive(false);
        }
        
    }

    /// <summary>
    /// Fetches the rank for the player's KunkouAcm and fills the Rank/Player row with the same
    /// fields as a ranking slot, plus the returned rank number. This reply always closes the wait
    /// panel opened by OnClick, even when BoardInstance has already been destroyed.
    /// </summary>
    public void getMyRank(GvGPlayer gvgPlayer, GameObject BoardInstance, WaitPanel waitPanel, CallbackGetMyRank callback = null) {
        GvGDataStore.getMyRank(gvgPlayer.KunkouAcm, (e, myRank) => {
            // Closed first, so neither the error path nor the success path leaves the wait panel
            // up.
            waitPanel.Close();
            if (e != null) {
                Debug.LogErrorFormat("Error発生。空文字列を返します Error: {0}", e.ErrorMessage);
                Destroy(BoardInstance);
                Message.MakeMessage(335);
            }
            else {
                // Skips filling when the board was destroyed before the reply arrived.
                if (BoardInstance != null) {
                    GameObject Player = BoardInstance.transform.Find("Rank").transform.Find("Player").gameObject;
                    GvGRank GvGRank = new GvGRank();
                    Daimyo Daimyo = new Daimyo();
                    int langId = PlayerPrefs.GetInt("langId");

                    string imageBusyoPath = "Prefabs/Player/Sprite/unit" + gvgPlayer.GvGBusyoId;
                    Player.transform.Find("Image").GetComponent<Image>().sprite = Resources.Load(imageBusyoPath, typeof(Sprite)) as Sprite;
                    Player.transform.Find("Name").GetComponent<Text>().text = gvgPlayer.UserName;

                    //家紋設定
                    string kamonPath = "Prefabs/Kamon/MyDaimyoKamon/" + gvgPlayer.GvGDaimyoId;
                    if (gvgPlayer.GvGDaimyoId != 0) {
                        Player.transform.Find("Kamon").GetComponent<Image>().sprite = Resources.Load(kamonPath, typeof(Sprite)) as Sprite;
                        Player.transform.Find("DaimyoName").GetComponent<Text>().text = Daimyo.getClanName(gvgPlayer.GvGDaimyoId, langId) + "家";
                    }
                    else {
                        Player.transform.Find("DaimyoName").GetComponent<Text>().text = "浪人";
                    }


                    //ゲットするHP取得は下記の計算で求める
                    int childTotalHp = GvGRank.getTotalChildHp(gvgPlayer.RankId, gvgPlayer.HP);
                    int maxHp = gvgPlayer.HP + childTotalHp;
                    string sashimonoPath = "Prefabs/Sashimono/" + gvgPlayer.GvGBusyoId;
                    GameObject sashimonoObj = (GameObject)Resources.Load(sashimonoPath);
                    Player.transform.Find("Sashimono").GetComponent<Image>().sprite = sashimonoObj.GetComponent<SpriteRenderer>().sprite;

                    Player.transform.Find("RankName").GetComponent<Text>().text = GvGRank.getRank(gvgPlayer.RankId);
                    Player.transform.Find("Rank").GetComponent<Text>().text = myRank.ToString();
                    Player.transform.Find("KunkouAcm").transform.Find("Value").GetComponent<Text>().text = gvgPlayer.KunkouAcm.ToString();
                    Player.transform.Find("HP").transform.Find("Value").GetComponent<Text>().text = maxHp.ToString();

                    // The Player row and the board are activated only after every field has been
                    // written.
                    Player.SetActive(true);
                    BoardInstance.SetActive(true);
                }
            }
            // Also runs after the error path, so a caller learns that the request finished but not
            // whether it succeeded.
            if(callback != null) {
                callback();
            }
            return;
        });
    }

    /// <summary>
    /// Fetches the members of the player's daimyo, lists them by KunkouAcm, and writes the member
    /// count and the summed HP and KunkouAcm to the board's header fields.
    /// </summary>
    void getMyDaimyoPlayerList(GvGPlayer gvgMyPlayer, GameObject DaimyoBoardInstance) {
        GvGDataStore.getPlayerListAsync(gvgMyPlayer.GvGDaimyoId, 0, (e, gvgPlayerList) => {
            waitPanel.Close();
            if(e != null) {
                Debug.LogErrorFormat("Error発生。空文字列を返します Error: {0}", e.ErrorMessage);
                Destroy(DaimyoBoardInstance);
                Message.MakeMessage(335);
            }
            else {
                //PlayerList自体はkunkouAcmの順に取得しているが、表示月のDaimyoIdから表示しているので、KunkouAcmの順になっていない事があるのでその取得対応
                GameObject Content = DaimyoBoardInstance.transform.Find("ScrollView").transform.Find("Content").gameObject;
                string path = "Prefabs/GvG/Daimyo/PlayerSlot";
                GvGDataStore gvgDataStore = new GvGDataStore();
                GvGRank GvGRank = new GvGRank();
                // Descending order, because y is compared with x: 300, 500, 400 becomes 500, 400,
                // 300. List.Sort is not stable, so members with equal scores may change order.
                gvgPlayerList.Sort((x, y) => y.KunkouAcm.CompareTo(x.KunkouAcm));
                

                int myDaimyoTotalHp = 0;
                int myDaimyoTotalKunkouAcm = 0;

                foreach (GvGPlayer gvgPlayer in gvgPlayerList) {
                    GameObject slot = Instantiate((GameObject)Resources.Load(path));
                    slot.transform.SetParent(Content.transform);
                    slot.transform.localScale = new Vector2(1, 1);
                    // Each slot keeps its GvGPlayer on its GvGMenuDaimyo component.
                    slot.GetComponent<GvGMenuDaimyo>().gvgPlayer = gvgPlayer;

                    string imageBusyoPath = "Prefabs/Player/Sprite/unit" + gvgPlayer.GvGBusyoId;
                    slot.transform.Find("Busyo").GetComponent<Image>().sprite = Resources.Load(imageBusyoPath, typeof(Sprite)) as Sprite;
                    slot.transform.Find("Name").GetComponent<Text>().text = gvgPlayer.UserName;
                    
                    // Here each member's HP comes from GvGDataStore.getPlayerMaxHp, not from the
                    // GvGRank sum used on the ranking board.
                    int maxHp = GvGDataStore.getPlayerMaxHp(gvgPlayer);

                    slot.transform.Find("Hp").GetComponent<Text>().text = maxHp.ToString();
                    slot.transform.Find("Rank").GetComponent<Text>().text = GvGRank.getRank(gvgPlayer.RankId);
                    slot.transform.Find("KunkouAcm").GetComponent<Text>().text = gvgPlayer.KunkouAcm.ToString();

                    // The totals follow the slots: two members with HP 100 and 150 give TotalHp
                    // 250.
                    myDaimyoTotalHp += maxHp;
                    myDaimyoTotalKunkouAcm += gvgPlayer.KunkouAcm;

                    //CPUの場合は場所は表示できない
                    if (!gvgPlayer.IsCPU) {
                        slot.transform.Find("IsCPU").gameObject.SetActive(false);

                        // A Location of 0 hides the field instead of looking up a province name.
                        if(gvgPlayer.Location != 0) {
                            string kuniName = KuniInfo.GetKuniName(gvgPlayer.Location);
                            slot.transform.Find("Location").GetComponent<Text>().text = kuniName;
                        }
                        else {
                            slot.transform.Find("Location").gameObject.SetActive(false);
                        }
                    }
                    else {
                        slot.transform.Find("Location").gameObject.SetActive(false);
                    }

                }
                DaimyoBoardInstance.transform.Find("BusyoNo").transform.Find("Value").GetComponent<Text>().text = gvgPlayerList.Count.ToString();
                DaimyoBoardInstance.transform.Find("TotalHp").transform.Find("Value").GetComponent<Text>().text = myDaimyoTotalHp.ToString();
                DaimyoBoardInstance.transform.Find("TotalKunkouAcm").transform.Find("Value").GetComponent<Text>().text = myDaimyoTotalKunkouAcm.ToString();
                // BoardInstance is the field that OnClick set to the same clone passed in here as
                // DaimyoBoardInstance.
                BoardInstance.SetActive(true);
            }
            return;
        });
    }

    /// <summary>
    /// Fetches the plotting records with fixed filter arguments, splits them on the client into
    /// three tab lists, and wires the tabs to their detail boards.
    /// </summary>
    void getBouryakuList(GvGPlayer myGvGPlayer, GameObject BoardInstance) {
        string daimyoName = "All";
        int DaimyoId = 0;
        GvGDataStore.getInstance().getMyGvGBouryakuList(string.Empty, DaimyoId, 0, daimyoName, 0, (e, gvgBouryakuList) => {
            waitPanel.Close();
            if (e != null) {
                Debug.LogErrorFormat("Error発生。空文字列を返します Error: {0}", e.ErrorMessage);
                Destroy(BoardInstance);
                Message.MakeMessage(335);
            }
            else {
                // The Chouhou and Chouryaku tabs keep only records sent by the player's own
                // daimyo; the Tsuihou tab keeps records where that daimyo is the sender or the
                // receiver.
                BoardInstance.transform.Find("UpperView").transform.Find("CyouhouTab").GetComponent<GvGMenuBouryaku>().GvGBouryakuList = gvgBouryakuList.Where(x => x.BouryakuId == GvGBouryaku.Type.Chouhou && x.FromGvGDaimyoId == myGvGPlayer.GvGDaimyoId).ToList();
                BoardInstance.transform.Find("UpperView").transform.Find("CyouryakuTab").GetComponent<GvGMenuBouryaku>().GvGBouryakuList = gvgBouryakuList.Where(x => x.BouryakuId == GvGBouryaku.Type.Chouryaku && x.FromGvGDaimyoId == myGvGPlayer.GvGDaimyoId).ToList();
                BoardInstance.transform.Find("UpperView").transform.Find("TsuihouTab").GetComponent<GvGMenuBouryaku>().GvGBouryakuList = gvgBouryakuList.Where(x => (x.BouryakuId == GvGBouryaku.Type.Tsuihou && x.FromGvGDaimyoId == myGvGPlayer.GvGDaimyoId) || (x.BouryakuId == GvGBouryaku.Type.Tsuihou && x.ToGvGDaimyoId == myGvGPlayer.GvGDaimyoId)).ToList();

                GameObject CyouhouBoard = BoardInstance.transform.Find("UpperView").transform.Find("CyouhouTab").gameObject;
                GameObject CyouryakuBoard = BoardInstance.transform.Find("UpperView").transform.Find("CyouryakuTab").gameObject;
                GameObject TsuihouBoard = BoardInstance.transform.Find("UpperView").transform.Find("TsuihouTab").gameObject;

                GameObject DmCyouhouBoard = BoardInstance.transform.Find("Cyouhou").gameObject;
                GameObject DmCyouryakuBoard = BoardInstance.transform.Find("Cyouryaku").gameObject;
                GameObject DmTsuihouBoard = BoardInstance.transform.Find("Tsuihou").gameObject;

                // Each tab gets its own board as EnableBoard and the other two as DisableBoard1
                // and DisableBoard2, so the three wirings mirror one another.
                CyouhouBoard.GetComponent<GvGMenuBouryaku>().EnableBoard = DmCyouhouBoard;
                CyouhouBoard.GetComponent<GvGMenuBouryaku>().DisableBoard1 = DmCyouryakuBoard;
                CyouhouBoard.GetComponent<GvGMenuBouryaku>().DisableBoard2 = DmTsuihouBoard;

                CyouryakuBoard.GetComponent<GvGMenuBouryaku>().EnableBoard = DmCyouryakuBoard;
                CyouryakuBoard.GetComponent<GvGMenuBouryaku>().DisableBoard1 = DmCyouhouBoard;
                CyouryakuBoard.GetComponent<GvGMenuBouryaku>().DisableBoard2 = DmTsuihouBoard;

                TsuihouBoard.GetComponent<GvGMenuBouryaku>().EnableBoard = DmTsuihouBoard;
                TsuihouBoard.GetComponent<GvGMenuBouryaku>().DisableBoard1 = DmCyouhouBoard;
                TsuihouBoard.GetComponent<GvGMenuBouryaku>().DisableBoard2 = DmCyouryakuBoard;

                // Invoked only after all three tabs have their board references, so the first tab
                // opens with its wiring already in place.
                CyouhouBoard.GetComponent<GvGMenuBouryaku>().OnClick();

                BoardInstance.SetActive(true);
            }
            return;
        });
    }

    /// <summary>
    /// Fetches all diplomacy records for the player's daimyo and splits them into Kousyou and
    /// Doumei tab lists. It also adds copies of the scene's province map and icon view to the board
    /// as a display.
    /// </summary>
    void getGaikouList(GvGPlayer myGvGPlayer, GameObject BoardInstance) {

        GvGDataStore.getInstance().getGvGGaikouList(myGvGPlayer.GvGDaimyoId, GvGGaikou.Type.All, (e, gvgGaikouList) => {
            waitPanel.Close();
            if (e != null) {
                Debug.LogErrorFormat("Error発生。空文字列を返します Error: {0}", e.ErrorMessage);
                Destroy(BoardInstance);
                Message.MakeMessage(335);
            }
            else {
                // Each tab keeps the records of its type in which the player's daimyo is on either
                // side.
                BoardInstance.transform.Find("UpperView").transform.Find("KousyouTab").GetComponent<GvGMenuGaikou>().GvGGaikouList = gvgGaikouList.Where(x => (x.GaikouId == GvGGaikou.Type.Kousyou) && ((x.FromGvGDaimyoId == myGvGPlayer.GvGDaimyoId) || (x.ToGvGDaimyoId == myGvGPlayer.GvGDaimyoId))).ToList();
                BoardInstance.transform.Find("UpperView").transform.Find("DoumeiTab").GetComponent<GvGMenuGaikou>().GvGGaikouList = gvgGaikouList.Where(x => (x.GaikouId == GvGGaikou.Type.Doumei) && ((x.FromGvGDaimyoId == myGvGPlayer.GvGDaimyoId) || (x.ToGvGDaimyoId == myGvGPlayer.GvGDaimyoId))).ToList();

                // Copies are made so the board can show the map without moving the scene's own
                // KuniMap and KuniIconView.
                GameObject CurrentKuniMap = Instantiate(GameObject.Find("Panel").transform.Find("KuniMap").gameObject);
                GameObject CurrentKuniIconView = Instantiate(GameObject.Find("Panel").transform.Find("KuniIconView").gameObject);
                CurrentKuniMap.transform.SetParent(BoardInstance.transform);
                // Sibling index 3 sets the map's draw order among the board's children, since
                // later siblings draw on top in Unity UI. The icon view, parented afterwards,
                // comes last.
                CurrentKuniMap.transform.SetSiblingIndex(3);
                CurrentKuniIconView.transform.SetParent(BoardInstance.transform);
                CurrentKuniMap.transform.localScale = new Vector2(0.9f, 0.7f);
                CurrentKuniIconView.transform.localScale = new Vector2(0.9f, 0.7f);
                CurrentKuniMap.transform.localPosition = new Vector2(0, 0);
                CurrentKuniIconView.transform.localPosition = new Vector2(0, 0);
                // Instantiate adds "(Clone)" to the name; resetting it keeps lookups by the name
                // "KuniIconView" working.
                CurrentKuniIconView.name = "KuniIconView";
                foreach(Transform child in CurrentKuniIconView.transform) {
                    // Icons not flagged gvgMyKuniFlg get a crest from Prefabs/Kamon/ by their
                    // gvgDaimyoId; flagged icons keep their sprite.
                    if (!child.GetComponent<GvGMenu>().gvgMyKuniFlg) {
                        string resourcePath = "Prefabs/Kamon/" + child.GetComponent<GvGMenu>().gvgDaimyoId;
                        child.GetComponent<Image>().sprite = Resources.Load(resourcePath, typeof(Sprite)) as Sprite;
                    }
                }

                //ボタンを無効にする
                foreach (Transform child in CurrentKuniIconView.transform) {
                    child.GetComponent<Button>().enabled = false;
                }

                GameObject KousyouBoard = BoardInstance.transform.Find("UpperView").transform.Find("KousyouTab").gameObject;
                // Both tabs share the one copied icon view as their EnableBoard.
                KousyouBoard.GetComponent<GvGMenuGaikou>().EnableBoard = CurrentKuniIconView;
                GameObject DoumeiBoard = BoardInstance.transform.Find("UpperView").transform.Find("DoumeiTab").gameObject;
                DoumeiBoard.GetComponent<GvGMenuGaikou>().EnableBoard = CurrentKuniIconView;

                KousyouBoard.GetComponent<GvGMenuGaikou>().OnClick();

                BoardInstance.SetActive(true);
            }
            return;
        });
    }

    /// <summary>
    /// Hides HR under UpperView and the stat-add, SenpouAdd, SakuAdd, Confirm and Reset children
    /// under the board's Skill object. It is called only from the Player branch, and only when the
    /// GvG is cleared.
    /// </summary>
    void disableUIForClear(GameObject board) {
        board.transform.Find("UpperView/HR").gameObject.SetActive(false);
        GameObject skill = board.transform.Find("Skill").gameObject;
        skill.transform.Find("HpNow/HpNowAdd").gameObject.SetActive(false);
        skill.transform.Find("HpAdd/HpAdd").gameObject.SetActive(false);
        skill.transform.Find("DfcAdd/DfcAdd").gameObject.SetActive(false);
        skill.transform.Find("SpdAdd/SpdAdd").gameObject.SetActive(false);
        skill.transform.Find("AtkAdd/AtkAdd").gameObject.SetActive(false);
        skill.transform.Find("SenpouAdd").gameObject.SetActive(false);
        skill.transform.Find("SakuAdd").gameObject.SetActive(false);
        skill.transform.Find("Confirm").gameObject.SetActive(false);
        skill.transform.Find("Reset").gameObject.SetActive(false);
    }
}
