/*
 * Drives the buttons of a castle and fort development screen, choosing its behaviour from the name
 * of the GameObject it sits on. Arrow buttons queue stat increases in their own up field and add
 * to the cost held in the Confirm component's need. "Confirm" spends that Hyourou, grants need/10
 * Kunkou, and pushes each queued HP/ATK/DFC gain to GvGDataStore while mirroring it into the local
 * GvGShiro or GvGToride. "ShiroAdd" builds a confirm board and copies the new castle's stage data
 * onto that board's "ConfirmNew" component; only then can "ConfirmNew" pay and start an
 * asynchronous insert. If an insert fails, its callback refunds the payment and the Kunkou through
 * refundNew, and the "ShiroAdd" component's registeringFlg blocks a second castle build while an
 * insert is pending.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using NCMB;

/// <summary>
/// One component type backs arrow, confirm, reset, new-build and stone power-up buttons, so most
/// fields are used by only some of those roles, and each OnClick branch reads the fields its role
/// needs.
/// </summary>
public class GvGAddParametorNaisei : MonoBehaviour
{
    /// <summary>
    /// Label of an arrow button showing its queued gain as "+up".
    /// </summary>
    public Text Text;
    /// <summary>
    /// Shows the Hyourou cost queued so far, written as "-need".
    /// </summary>
    public Text MinusText;
    /// <summary>
    /// Shows the Kunkou that the queued cost will grant, which is need/10.
    /// </summary>
    public Text PlusText;
    /// <summary>
    /// The stat's slider; its maxValue minus its value is the headroom that limits how far an arrow
    /// can raise up.
    /// </summary>
    public Slider Slider;
    /// <summary>
    /// Its whole-number value times 100 is the BusyoDama spent by the stone power-up.
    /// </summary>
    public Slider StoneSlider;
    /// <summary>
    /// Gain queued on this arrow; the Confirm button reads it from HpAdd, AtkAdd and DfcAdd and
    /// paramInit or Reset puts it back to 0.
    /// </summary>
    public int up;
    /// <summary>
    /// Amount up grows per arrow click, set once in Start from the object's name.
    /// </summary>
    public int unit;
    /// <summary>
    /// Last Hyourou value read; paramInit also copies it into each arrow component.
    /// </summary>
    public int hyourou;
    /// <summary>
    /// Component of the confirm button whose need field collects the cost of every arrow click on
    /// the same board.
    /// </summary>
    public GvGAddParametorNaisei Confirm;
    /// <summary>
    /// Cost to pay on confirm: the queued Hyourou for "Confirm", and the Hyourou or BusyoDama price
    /// for "ConfirmNew".
    /// </summary>
    public int need;
    public float minus;
    public float plus;
    /// <summary>
    /// Arrow components read by the Confirm branch; AtkAdd and DfcAdd may be null on a castle
    /// board, and such a null counts as zero queued gain.
    /// </summary>
    public GvGAddParametorNaisei HpAdd;
    public GvGAddParametorNaisei AtkAdd;
    public GvGAddParametorNaisei DfcAdd;
    /// <summary>
    /// True when the board edits a castle (gvgShiro), false when it edits a fort (gvgToride).
    /// </summary>
    public bool shiroFlg;
    public GvGShiro gvgShiro;
    public GvGToride gvgToride;
    /// <summary>
    /// Id of the fort slot being built; the Preview child with this number as its name receives the
    /// build effects.
    /// </summary>
    public int gvgTorideId;
    /// <summary>
    /// Castle slot in the list whose "Hp" label and sumHp are updated after an HP gain; on castle
    /// boards it may be null.
    /// </summary>
    public GameObject slot;
    /// <summary>
    /// Root board that the new castle slot is added to once the insert succeeds.
    /// </summary>
    public GameObject NaiseiBoard;
    /// <summary>
    /// Country, stage id and stage name of the castle to build, copied onto "ConfirmNew" by the
    /// "ShiroAdd" branch.
    /// </summary>
    public int gvgKuniId;
    public int newGvGStageId;
    public string newGvGStageName;
    public int langId;
    /// <summary>
    /// When true, the castle confirm paths skip ATK and DFC and only raise HP.
    /// </summary>
    public bool newShiroFlg;
    /// <summary>
    /// Selects BusyoDama instead of Hyourou as the currency for a new build, both for payment and
    /// for refund.
    /// </summary>
    public bool busyoDamaFlg;
    /// <summary>
    /// While true, the build button refuses a new castle. It is set before the asynchronous insert
    /// and cleared in that insert's callback, whether the insert succeeded or failed.
    /// </summary>
    public bool registeringFlg;
    /// <summary>
    /// Its CloseOneBoard closes the stone power-up board after the power-up is applied.
    /// </summary>
    public GameObject touchBackObj;

    /// <summary>
    /// Cost added to Confirm.need per arrow click; at 10, each click adds 10 Hyourou to the cost
    /// and 1 Kunkou to the reward.
    /// </summary>
    public int needUnit = 10;

    // Use this for initialization
    void Start ()
    {
        // 加算する値の初期値は 0 
        up = 0;

        // 矢印を押した時に加算される量. 体力は10。それ以外は1
        if(this.name == "HpAdd")
        {
            // An HP arrow gains 10 per click for the same needUnit cost that gives ATK or DFC only
            // 1.
            unit = 10;
        }
        else
        {
            // Every arrow not named "HpAdd" steps by 1.
            unit = 1;
        }
    }

    // 矢印を押した時の処理
    public void OnClick()
    {
        // SE用オブジェクト
        Message message = new Message();
        // The branches below index this array from 0 to 6, so SEController needs at least seven
        // AudioSource components.
        AudioSource[] SEAry = GameObject.Find("SEController").GetComponents<AudioSource>();

        // 確定ボタン
        if (this.name == "Confirm")
        {
            // Nothing queued on any arrow; a missing ATK or DFC arrow counts as zero.
            if (HpAdd.up == 0 && (AtkAdd == null || AtkAdd.up == 0) && (DfcAdd == null || DfcAdd.up == 0))
            {
                // 強化状況に変化が無いので、メッセージを出して終了
                SEAry[4].Play();
                message.makeMessage(message.getMessage(290));
            }
            else
            {
                // Read fresh rather than trusting the cached field, since Hyourou may have changed
                // since the last paramInit.
                hyourou = Hyourou.get();
                if (hyourou >= need)
                {
                    // 強化開始可能な場合は、放置力を減らす
                    SEAry[3].Play();
                    SEAry[6].Play();
                    // Example: three arrow clicks give need 30, so 30 Hyourou is taken and 3
                    // Kunkou granted.
                    int hyourou1 = hyourou - need;
                    Hyourou.set(hyourou1, true);

                    // 貢献度加算
                    GvGDataStore GvGDataStore = GameObject.Find("GvGDataStore").GetComponent<GvGDataStore>();
                    GvGPlayer GvGPlayer = GvGDataStore.MyGvGPlayer;
                    // The server gets the Kunkou here, and the local player copy is raised by the
                    // same amount just below so the header can show it without waiting.
                    GvGDataStore.addKunkou(GvGPlayer.ObjectId, need / 10, null);
                    GvGPlayer.Kunkou = GvGPlayer.Kunkou + (need / 10);
                    GvGPlayer.KunkouAcm = GvGPlayer.KunkouAcm + (need / 10);
                    headerUpdate(GvGPlayer);

                    // 城か砦を強化
                    if (shiroFlg)
                    {
                        // HP 強化
                        if (HpAdd.up != 0)
                        {
                            // The server total is raised first, then the local castle copy is
                            // raised by the same gain so the screen matches.
                            GvGDataStore.addGvGShiroHp(gvgShiro.ObjectId, HpAdd.up);
                            gvgShiro.HP = gvgShiro.HP + HpAdd.up;
                            if (slot != null)
                            {
                                // WIPの場合
                                if (slot.transform.Find("Wip"))
                                {
                                    // While the castle is a work in progress the slot shows how
                                    // much HP is still missing; for example, MIN_HP 300 and HP 120
                                    // show "残180".
                                    int wip = GvGShiro.MIN_HP - gvgShiro.HP;
                                    slot.transform.Find("Wip").transform.Find("Value").GetComponent<Text>().text = "残" + wip.ToString();
                                    slot.transform.Find("Hp").GetComponent<Text>().text = gvgShiro.HP.ToString();
                                    // sumHp is still raised here, so it stays in step once the Wip
                                    // marker is gone.
                                    slot.GetComponent<GvGMenuNaiseiSlot>().sumHp = slot.GetComponent<GvGMenuNaiseiSlot>().sumHp + HpAdd.up;
                                }
                                else
                                {
                                    // Outside WIP the label shows sumHp, which fort HP gains also
                                    // feed into, rather than the castle's own HP.
                                    slot.transform.Find("Hp").GetComponent<Text>().text = (slot.GetComponent<GvGMenuNaiseiSlot>().sumHp + HpAdd.up).ToString();
                                    slot.GetComponent<GvGMenuNaiseiSlot>().sumHp = slot.GetComponent<GvGMenuNaiseiSlot>().sumHp + HpAdd.up;
                                }
                            }
                        }

                        // For a castle marked new, only HP can be raised, even if ATK or DFC gains
                        // were queued.
                        if (!newShiroFlg)
                        {
                            // ATK 強化
                            if (AtkAdd != null && AtkAdd.up != 0)
                            {
                                GvGDataStore.addGvGShiroAtk(gvgShiro.ObjectId, AtkAdd.up);
                                gvgShiro.ATK = gvgShiro.ATK + AtkAdd.up;
                            }

                            // DFC 強化
                            if (DfcAdd != null && DfcAdd.up != 0)
                            {
                                GvGDataStore.addGvGShiroDfc(gvgShiro.ObjectId, DfcAdd.up);
                                gvgShiro.DFC = gvgShiro.DFC + DfcAdd.up;
                            }
                        }
                        // 爆発エフェクト
                        var prefab = "Prefabs/Naisei/DestroyAnim";
                        // Explosion effect placed over the castle preview, the Preview child named
                        // "shiro".
                        GameObject objBom = GameObject.Instantiate(Resources.Load(prefab)) as GameObject;
                        objBom.transform.SetParent(GameObject.Find("Preview").transform.Find("shiro").transform);
                        objBom.transform.localScale = new Vector2(300, 120);
                        objBom.transform.localPosition = new Vector2(0, 50);

                        // パラメータスライダーの値更新
                        Slider hpSlider = this.transform.parent.Find("HpSlider").GetComponent<Slider>();
                        hpSlider.value = gvgShiro.HP;

                        if (this.transform.parent.Find("AtkSlider"))
                        {
                            Slider atkSlider = this.transform.parent.Find("AtkSlider").GetComponent<Slider>();
                            atkSlider.value = gvgShiro.ATK;
                        }
                        if (this.transform.parent.Find("DfcSlider"))
                        {
                            Slider dfcSlider = this.transform.parent.Find("DfcSlider").GetComponent<Slider>();
                            dfcSlider.value = gvgShiro.DFC;
                        }
                    }
                    else
                    {
                        // 砦を強化
                        // HP 強化
                        if (HpAdd.up != 0)
                        {
                            // The fort's HP gain also goes into the owning castle slot's sumHp and
                            // label.
                            GvGDataStore.addGvGTorideHp(gvgToride.ObjectId, HpAdd.up);
                            gvgToride.HP = gvgToride.HP + HpAdd.up;
                            slot.transform.Find("Hp").GetComponent<Text>().text = (slot.GetComponent<GvGMenuNaiseiSlot>().sumHp + HpAdd.up).ToString();
                            slot.GetComponent<GvGMenuNaiseiSlot>().sumHp = slot.GetComponent<GvGMenuNaiseiSlot>().sumHp + HpAdd.up;
                        }

                        // ATK 強化
                        if (AtkAdd.up != 0)
                        {
                            GvGDataStore.addGvGTorideAtk(gvgToride.ObjectId, AtkAdd.up);
                            gvgToride.ATK = gvgToride.ATK + AtkAdd.up;
                        }

                        // DFC 強化
                        if (DfcAdd.up != 0)
                        {
                            GvGDataStore.addGvGTorideDfc(gvgToride.ObjectId, DfcAdd.up);
                            gvgToride.DFC = gvgToride.DFC + DfcAdd.up;
                        }

                        // 爆発エフェクト
                        var prefab = "Prefabs/Naisei/DestroyAnim";
                        GameObject objBom = GameObject.Instantiate(Resources.Load(prefab)) as GameObject;
                        // The fort preview is the Preview child whose name is the fort's
                        // GvGTorideId.
                        objBom.transform.SetParent(GameObject.Find("Preview").transform.Find(gvgToride.GvGTorideId.ToString()).transform);
                        objBom.transform.localScale = new Vector2(300, 120);
                        objBom.transform.localPosition = new Vector2(0, 80);
                    }

                    // 内政画面のパラメータを初期化
                    paramInit(null);
                    // 成功メッセージを表示させる
                    message.makeMessage(message.getMessage(296));
                }
                else
                {
                    SEAry[4].Play();
                    message.makeMessage(message.getMessage(302));
                }
            }
        }

        // 「確定1」ボタン
        else if (this.name == "ConfirmNew")
        {
            // Affordable with Hyourou, or with BusyoDama when busyoDamaFlg is set; the payment
            // currency then follows busyoDamaFlg alone, not the check that passed.
            hyourou = Hyourou.get();
            int busyoDama = BusyoDama.get();
            if (hyourou >= need || (busyoDamaFlg && busyoDama >= need))
            {
                // 城、砦の新規登録
                if (shiroFlg)
                {
                    // Castle build: pay, grant Kunkou, close the board and start the insert; the
                    // new slot itself appears in the insert callback.
                    SEAry[3].Play();
                    SEAry[6].Play();
                    if (!busyoDamaFlg)
                    {
                        int hyourou1 = Hyourou.get() - need;
                        Hyourou.set(hyourou1, false);
                    }
                    else
                    {
                        int busyoDama3 = BusyoDama.get() - need;
                        BusyoDama.set(busyoDama3, false);
                    }
                    // Saved once here, after whichever of the two resource updates ran.
                    PreviewLabs.PlayerPrefs.Flush(false);

                    GvGDataStore GvGDataStore = GameObject.Find("GvGDataStore").GetComponent<GvGDataStore>();
                    GvGPlayer GvGPlayer = GvGDataStore.MyGvGPlayer;
                    // A castle is worth 10 Kunkou, and refundNew(10) takes the same amount back if
                    // the insert fails.
                    GvGDataStore.addKunkou(GvGPlayer.ObjectId, 10, null);

                    GvGPlayer.Kunkou = GvGPlayer.Kunkou + 10;
                    GvGPlayer.KunkouAcm = GvGPlayer.KunkouAcm + 10;
                    headerUpdate(GvGPlayer);

                    // 確認ボードを閉じる
                    this.transform.parent.Find("ConfirmNo").GetComponent<GvGStart>().OnClick();

                    // 新規登録処理中のフラグ
                    GameObject.Find("ShiroAdd").GetComponent<GvGAddParametorNaisei>().registeringFlg = true;
                    // registeringFlg is raised on the "ShiroAdd" object just before this call; the
                    // insert is asynchronous, so the success message below appears before its
                    // result is known.
                    InsertShiroWithGettingObjectId(gvgKuniId, newGvGStageId, newGvGStageName, 100, 0, 0);

                    // 成功メッセージを表示させる
                    message.makeMessage(message.getMessage(300));
                }
                else
                {
                    // A fort needs a name typed into the board's InputField; an empty name stops
                    // the build before anything is paid.
                    string torideName = this.transform.parent.Find("InputField").GetComponent<InputField>().text;
                    if (torideName != string.Empty)
                    {
                        SEAry[3].Play();
                        SEAry[6].Play();
                        if (!busyoDamaFlg)
                        {
                            int hyourou1 = hyourou - need;
                            Hyourou.set(hyourou1, false);
                        }
                        else
                        {
                            int busyoDama3 = BusyoDama.get() - need;
                            BusyoDama.set(busyoDama3, false);
                        }
                        PreviewLabs.PlayerPrefs.Flush(false);

                        GvGDataStore GvGDataStore = GameObject.Find("GvGDataStore").GetComponent<GvGDataStore>();
                        GvGPlayer GvGPlayer = GvGDataStore.MyGvGPlayer;
                        // A fort is worth 5 Kunkou, matched by refundNew(5) on failure.
                        GvGDataStore.addKunkou(GvGPlayer.ObjectId, 5, null);

                        GvGPlayer.Kunkou = GvGPlayer.Kunkou + 5;
                        GvGPlayer.KunkouAcm = GvGPlayer.KunkouAcm + 5;
                        headerUpdate(GvGPlayer);
                        // The fort is created under the current castle's country and stage with 50
                        // HP and 0 ATK and DFC.
                        InsertTorideWithGettingObjectId(gvgShiro.GvGKuniId, gvgShiro.GvGStageId, gvgTorideId, torideName, 50, 0, 0);

                        var prefab = "Prefabs/PreKassen/lightning";
                        GameObject objLightening = GameObject.Instantiate(Resources.Load(prefab)) as GameObject;
                        // Lightning and explosion effects are attached to the fort's Preview child
                        // at once, without waiting for the insert to succeed.
                        objLightening.transform.SetParent(GameObject.Find("Preview").transform.Find(gvgTorideId.ToString()).transform);
                        objLightening.transform.localScale = new Vector2(40, 60);
                        objLightening.transform.localPosition = new Vector2(0, 180);
                        objLightening.GetComponent<SpriteRenderer>().sortingLayerName = "UI";
                        objLightening.GetComponent<SpriteRenderer>().sortingOrder = 1;

                        // 爆発エフェクト
                        prefab = "Prefabs/Naisei/DestroyAnim";
                        GameObject objBom = GameObject.Instantiate(Resources.Load(prefab)) as GameObject;
                        objBom.transform.SetParent(GameObject.Find("Preview").transform.Find(gvgTorideId.ToString()).transform);
                        objBom.transform.localScale = new Vector2(300, 120);
                        objBom.transform.localPosition = new Vector2(0, 80);
                        // The 50 HP is added to the slot's sumHp up front; the failure callback
                        // subtracts hp to undo it.
                        slot.transform.Find("Hp").GetComponent<Text>().text = (slot.GetComponent<GvGMenuNaiseiSlot>().sumHp + 50).ToString();
                        slot.GetComponent<GvGMenuNaiseiSlot>().sumHp = slot.GetComponent<GvGMenuNaiseiSlot>().sumHp + 50;

                        // 成功メッセージを表示させる
                        message.makeMessage(message.getMessage(299));

                        // 内政画面のパラメータを初期化
                        paramInitNew();
                    }
                    else
                    {
                        SEAry[4].Play();
                        message.makeMessage(message.getMessage(298));
                    }
                }
            }
            else
            {
                // The shortage message depends on which currency this build would use.
                SEAry[4].Play();
                if (!busyoDamaFlg)
                {
                    message.makeMessage(message.getMessage(302));
                }
                else
                {
                    message.makeMessage(message.getMessage(452));
                }
            }
        }

        // 新規建築ボタン押下
        else if (this.name == "ShiroAdd")
        {
            // 新規登録処理中でない場合
            if (!registeringFlg)
            {
                // ShiroAddのGameObject
                var shiroAddObj = this.transform.parent.transform.parent.gameObject;
                // The castle list lives under this button's grandparent, and one child per castle
                // is compared with GvGShiro.MAX_SHIRO.
                var contentObj = shiroAddObj.transform.Find("ScrollView").transform.Find("Content").gameObject;
                if (contentObj.transform.childCount < GvGShiro.MAX_SHIRO)
                {
                    hyourou = Hyourou.get();
                    int busyoDama = BusyoDama.get();
                    // A build is offered when either currency reaches 100.
                    if (hyourou >= 100 || busyoDama >= 100)
                    {
                        // Any castle still marked WIP blocks a new build until it reaches its
                        // minimum HP.
                        bool wipFlg = false;
                        foreach (Transform child in contentObj.transform)
                        {
                            if (child.GetComponent<GvGMenuNaiseiSlot>().wipFlg)
                            {
                                wipFlg = true;
                                break;
                            }
                        }

                        if (!wipFlg)
                        {
                            SEAry[0].Play();
                            var prefab = "Prefabs/GvG/Naisei/ShiroAddConfirm";
                            // The confirm board is parented to "Panel", and its ConfirmNew
                            // component is filled in below.
                            GameObject objBoat = GameObject.Instantiate(Resources.Load(prefab)) as GameObject;
                            objBoat.transform.SetParent(GameObject.Find("Panel").transform);
                            objBoat.transform.localScale = new Vector2(1, 1);
                            objBoat.transform.localPosition = new Vector2(0, 0);
                            // 放置力が少ない場合、消費アイテムの表示を武将玉に
                            if (hyourou < 100)
                            {
                                // With Hyourou short, the board's cost icon is switched to the
                                // BusyoDama sprite to show what will be spent.
                                Sprite busyoDamaSprite = (Sprite)Resources.Load("Prefabs/Common/Sprite/busyoDama", typeof(Sprite));
                                objBoat.transform.Find("minusItem").GetComponent<Image>().sprite = busyoDamaSprite;
                            }

                            // 追加で建設可能な城の名前を取得する
                            Stage Stage = new Stage();
                            KuniInfo KuniInfo = new KuniInfo();
                            // Candidate stage ids 1 to 10; each existing slot is named by its
                            // stage id (set when the slot is created), so int.Parse needs every
                            // child name to be a number.
                            var list = new List<int>() { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 };
                            foreach (Transform child in contentObj.transform)
                            {
                                list.Remove(int.Parse(child.name));
                            }
                            // The highest free id is chosen; for example, slots 1, 2 and 10 leave
                            // 3 to 9, so stage 9 is built.
                            int stageId = list.Max();
                            string stageName = Stage.getStageName(gvgKuniId, stageId, langId);
                            string kuniName = KuniInfo.getKuniName(gvgKuniId, langId);
                            // The prefab's Title and Text hold format placeholders that take the
                            // stage name and the country name.
                            string result = objBoat.transform.Find("Title").GetComponent<Text>().text;
                            objBoat.transform.Find("Title").GetComponent<Text>().text = string.Format(result, stageName);
                            string text = objBoat.transform.Find("Text").GetComponent<Text>().text;
                            objBoat.transform.Find("Text").GetComponent<Text>().text = string.Format(text, kuniName);

                            // 値を持たせる
                            GvGAddParametorNaisei confirm = objBoat.transform.Find("ConfirmNew").GetComponent<GvGAddParametorNaisei>();
                            // ConfirmNew is a new instance from the prefab, so every value its
                            // branch needs is copied onto it here.
                            confirm.gvgKuniId = gvgKuniId;
                            confirm.newGvGStageId = stageId;
                            confirm.newGvGStageName = stageName;
                            confirm.langId = langId;
                            confirm.NaiseiBoard = NaiseiBoard;
                            // BusyoDama is used only when Hyourou is under 100 and BusyoDama
                            // covers 100; otherwise the build pays in Hyourou.
                            if (hyourou < 100 && busyoDama >= 100)
                            {
                                confirm.busyoDamaFlg = true;
                            }
                            // 城の一覧が大広間の下にバックさせないようにLayerを上げる
                            GameObject.Find("Canvas").GetComponent<Canvas>().sortingOrder = 1;
                        }
                        else
                        {
                            SEAry[4].Play();
                            message.makeMessage(message.getMessage(320));
                        }
                    }
                    else
                    {
                        SEAry[4].Play();
                        message.makeMessage(message.getMessage(66));
                    }
                }
                else
                {
                    SEAry[4].Play();
                    message.makeMessage(message.getMessage(301));
                }
            }
            else
            {
                SEAry[4].Play();
                message.makeMessage(message.getMessage(319));
            }
        }

        // リセットボタン
        else if (this.name == "Reset")
        {
            SEAry[1].Play();
            // 投資欄と配分値の値をクリア
            MinusText.text = string.Empty;
            // Clearing Confirm.need together with the labels keeps the shown cost and the real
            // cost equal.
            PlusText.text = string.Empty;
            Confirm.need = 0;

            // 内政画面のパラメータを初期化
            var NaiseiObj = this.transform.parent.gameObject;
            // Each arrow's label is the "Value" child of a holder object, and its component sits
            // on a child with the same name as the holder.
            NaiseiObj.transform.Find("HpAdd").transform.Find("Value").GetComponent<Text>().text = "+0";
            NaiseiObj.transform.Find("AtkAdd").transform.Find("Value").GetComponent<Text>().text = "+0";
            NaiseiObj.transform.Find("DfcAdd").transform.Find("Value").GetComponent<Text>().text = "+0";
            NaiseiObj.transform.Find("HpAdd").transform.Find("HpAdd").GetComponent<GvGAddParametorNaisei>().up = 0;
            NaiseiObj.transform.Find("AtkAdd").transform.Find("AtkAdd").GetComponent<GvGAddParametorNaisei>().up = 0;
            NaiseiObj.transform.Find("DfcAdd").transform.Find("DfcAdd").GetComponent<GvGAddParametorNaisei>().up = 0;
        }

        // 武将玉でパラメータアップ「実行」
        else if (this.name == "YesStonePowerup")
        {
            // Stone power-up: StoneSlider's count times 100 BusyoDama buys a stat gain on the
            // slider named by Slider.
            SEAry[3].Play();
            SEAry[6].Play();

            // 必要武将玉の計算
            int need = (int)StoneSlider.value * 100;

            // 必要分武将玉を減らす
            int busyoDama1 = BusyoDama.get() - need;

            // 各値の増加量
            int addValue;
            int addKunkou;
            // HP gains the full BusyoDama count while ATK and DFC gain a tenth of it, and Kunkou
            // is always a tenth. Example: slider 2 gives need 200, so HP +200 or ATK +20, each
            // with 20 Kunkou.
            if (Slider.name != "HpSlider")
            {
                addValue = (need / 10);
                addKunkou = addValue;
            }
            else
            {
                addValue = need;
                addKunkou = (need / 10);
            }
            // BusyoDama is written before the server calls are made.
            BusyoDama.set(busyoDama1, true);
            GvGDataStore GvGDataStore = GameObject.Find("GvGDataStore").GetComponent<GvGDataStore>();
            GvGPlayer GvGPlayer = GvGDataStore.MyGvGPlayer;
            GvGDataStore.addKunkou(GvGPlayer.ObjectId, addKunkou, null);

            GvGPlayer.Kunkou = GvGPlayer.Kunkou + addKunkou;
            GvGPlayer.KunkouAcm = GvGPlayer.KunkouAcm + addKunkou;
            headerUpdate(GvGPlayer);

            // The castle or fort flags and targets come from the linked Confirm component, because
            // this button is on a separate board.
            shiroFlg = Confirm.shiroFlg;
            newShiroFlg = Confirm.newShiroFlg;
            if (shiroFlg)
            {
                // The same GvGShiro object as Confirm's is changed, so the main board sees the new
                // values without a reload.
                gvgShiro = Confirm.gvgShiro;

                // スライダーごとにパラメータ増加と画面更新
                if (Slider.name == "HpSlider")
                {
                    // パラメータ増加
                    GvGDataStore.addGvGShiroHp(gvgShiro.ObjectId, addValue);
                    gvgShiro.HP = gvgShiro.HP + addValue;
                    // Same WIP and sumHp display rules as the Confirm branch.
                    if (slot != null)
                    {
                        // WIPの場合
                        if (slot.transform.Find("Wip"))
                        {
                            int wip = GvGShiro.MIN_HP - gvgShiro.HP;
                            slot.transform.Find("Wip").transform.Find("Value").GetComponent<Text>().text = "残" + wip.ToString();
                            slot.transform.Find("Hp").GetComponent<Text>().text = gvgShiro.HP.ToString();
                            slot.GetComponent<GvGMenuNaiseiSlot>().sumHp = slot.GetComponent<GvGMenuNaiseiSlot>().sumHp + addValue;
                        }
                        else
                        {
                            slot.transform.Find("Hp").GetComponent<Text>().text = (slot.GetComponent<GvGMenuNaiseiSlot>().sumHp + addValue).ToString();
                            slot.GetComponent<GvGMenuNaiseiSlot>().sumHp = slot.GetComponent<GvGMenuNaiseiSlot>().sumHp + addValue;
                        }
                    }
                }
                // As in Confirm, a new castle only gets HP.
                if (!newShiroFlg)
                {
                    if (Slider.name == "AtkSlider")
                    {
                        GvGDataStore.addGvGShiroAtk(gvgShiro.ObjectId, addValue);
                        gvgShiro.ATK = gvgShiro.ATK + addValue;
                    }
                    else if (Slider.name == "DfcSlider")
                    {
                        GvGDataStore.addGvGShiroDfc(gvgShiro.ObjectId, addValue);
                        gvgShiro.DFC = gvgShiro.DFC + addValue;
                    }
                }
                // Explosion over the castle preview, as in Confirm.
                var prefab = "Prefabs/Naisei/DestroyAnim";
                GameObject objBom = GameObject.Instantiate(Resources.Load(prefab)) as GameObject;
                objBom.transform.SetParent(GameObject.Find("Preview").transform.Find("shiro").transform);
                objBom.transform.localScale = new Vector2(300, 120);
                objBom.transform.localPosition = new Vector2(0, 50);

                // パラメータ画面のスライダー更新
                if (GameObject.Find("Exist"))
                {
                    // 「Exist」にHP,ATK,DFCスライダーがある場合
                    Slider hpSlider = GameObject.Find("Exist").transform.Find("HpSlider").GetComponent<Slider>();
                    // Sliders are found globally by the panel name "Exist" or "ShiroUp", since
                    // this board is not their sibling.
                    hpSlider.value = gvgShiro.HP;
                    Slider atkSlider = GameObject.Find("Exist").transform.Find("AtkSlider").GetComponent<Slider>();
                    atkSlider.value = gvgShiro.ATK;
                    Slider dfcSlider = GameObject.Find("Exist").transform.Find("DfcSlider").GetComponent<Slider>();
                    dfcSlider.value = gvgShiro.DFC;
                }
                else if (GameObject.Find("ShiroUp"))
                {
                    // 「ShiroUp」の場合はHPスライダーのみ
                    Slider hpSlider = GameObject.Find("ShiroUp").transform.Find("HpSlider").GetComponent<Slider>();
                    hpSlider.value = gvgShiro.HP;
                }
            }
            else
            {
                // Fort target taken from Confirm, and its HP gain is also added to the owning
                // castle slot.
                gvgToride = Confirm.gvgToride;

                // スライダーごとにパラメータ増加と画面更新
                if (Slider.name == "HpSlider")
                {
                    // パラメータ増加
                    GvGDataStore.addGvGTorideHp(gvgToride.ObjectId, addValue);
                    gvgToride.HP = gvgToride.HP + addValue;
                    // For forts the slot is used without a null check, so it has to be set on this
                    // button.
                    slot.transform.Find("Hp").GetComponent<Text>().text = (slot.GetComponent<GvGMenuNaiseiSlot>().sumHp + addValue).ToString();
                    slot.GetComponent<GvGMenuNaiseiSlot>().sumHp = slot.GetComponent<GvGMenuNaiseiSlot>().sumHp + addValue;
                }
                if (Slider.name == "AtkSlider")
                {
                    GvGDataStore.addGvGTorideAtk(gvgToride.ObjectId, addValue);
                    gvgToride.ATK = gvgToride.ATK + addValue;
                }
                if (Slider.name == "DfcSlider")
                {
                    GvGDataStore.addGvGTorideDfc(gvgToride.ObjectId, addValue);
                    gvgToride.DFC = gvgToride.DFC + addValue;
                }

                // 爆発エフェクト
                var prefab = "Prefabs/Naisei/DestroyAnim";
                GameObject objBom = GameObject.Instantiate(Resources.Load(prefab)) as GameObject;
                // The effect is placed on the fort's own preview, found by its GvGTorideId.
                objBom.transform.SetParent(GameObject.Find("Preview").transform.Find(gvgToride.GvGTorideId.ToString()).transform);
                objBom.transform.localScale = new Vector2(300, 120);
                objBom.transform.localPosition = new Vector2(0, 80);

                // パラメータ画面のスライダー更新
                if (GameObject.Find("Exist"))
                {
                    // 「Exist」にHP,ATK,DFCスライダーがある場合
                    Slider hpSlider = GameObject.Find("Exist").transform.Find("HpSlider").GetComponent<Slider>();
                    // Only the "Exist" panel is refreshed for forts.
                    hpSlider.value = gvgToride.HP;
                    Slider atkSlider = GameObject.Find("Exist").transform.Find("AtkSlider").GetComponent<Slider>();
                    atkSlider.value = gvgToride.ATK;
                    Slider dfcSlider = GameObject.Find("Exist").transform.Find("DfcSlider").GetComponent<Slider>();
                    dfcSlider.value = gvgToride.DFC;
                }
            }
            // 内政画面のパラメータを初期化
            paramInit(GameObject.Find("Naisei(Clone)").gameObject);
            // 成功メッセージを表示させる
            message.makeMessage(message.getMessage(296));
            // クリックしたボードは閉じさせる
            touchBackObj.GetComponent<CloseOneBoard>().OnClick();
        }

        // 矢印ボタンを押した時の処理
        else
        {
            // 押した時に加算される指定する値
            int afterUp = up + unit;

            // 現在の数値と配分中の値がMaxを越えない場合
            if (up < Slider.maxValue - Slider.value)
            {
                // Headroom check made before the step is added. Example: slider max 1000 and value
                // 980 leave 20 headroom, so up goes 0 to 10 to 20, and a third click is refused.
                SEAry[2].Play();
                // The cost is checked as if this click were applied, and is committed only when
                // Hyourou covers it.
                int needAf = Confirm.need + needUnit;
                hyourou = Hyourou.get();
                if (hyourou >= needAf)
                {
                    // Example: three clicks at needUnit 10 make need 30, shown as "-30" and "+3".
                    Confirm.need += needUnit;
                    MinusText.text = "-" + Confirm.need.ToString();
                    PlusText.text = "+" + (Confirm.need / 10);
                    up = afterUp;
                    Text.text = "+" + up.ToString();
                }
                else
                {
                    // 放置力がたりない場合のエラー表示
                    SEAry[0].Play();
                    // Short on Hyourou: with at least 100 BusyoDama a stone power-up offer opens
                    // instead; otherwise the Hyourou recovery offer is shown.
                    int busyoDama = BusyoDama.get();
                    if (busyoDama >= 100)
                    {
                        // The flag passed to StonePowerupMessage is true when the slider's
                        // remaining headroom is 100 or less.
                        if (Slider.maxValue - Slider.value <= 100)
                        {
                            Message.StonePowerupMessage(Slider, Confirm, true);
                        }
                        else
                        {
                            Message.StonePowerupMessage(Slider, Confirm, false);
                        }
                    }
                    else
                    {
                        // 放置力回復の動画メッセージ
                        Message.HyourouMovieMessage(true);
                    }
                }
            }
            // 数値のMAXを越えている場合
            else
            {
                // Headroom used up; nothing is queued or charged.
                SEAry[4].Play();
                // 数値がMAXの場合のエラー表示
                message.makeMessage(message.getMessage(291));
            }
        }
    }

    // ヘッダー情報更新
    private void headerUpdate(GvGPlayer GvGPlayer)
    {
        // Kunkou, total Kunkou, rank name and rank progress in the header are all rebuilt from the
        // player's local values.
        GameObject boardHeader = GameObject.Find("Header").gameObject;

        // 貢献度更新
        boardHeader.transform.Find("Kunkou").transform.Find("Value").GetComponent<Text>().text = GvGPlayer.Kunkou.ToString();
        boardHeader.transform.Find("KunkouAcm").transform.Find("Value").GetComponent<Text>().text = GvGPlayer.KunkouAcm.ToString();
        // 現在ランク更新
        GvGRank GvGRank = new GvGRank();
        // Rank is derived from accumulated Kunkou (KunkouAcm), not from the current Kunkou
        // balance.
        boardHeader.transform.Find("Rank").transform.Find("Value").GetComponent<Text>().text = GvGRank.getRank(GvGRank.getRankId(GvGPlayer.KunkouAcm));
        // 次ランクまでの貢献度更新
        GameObject rankSliderObj = boardHeader.transform.Find("Rank").transform.Find("RankSlider").gameObject;
        // The slider shows progress inside the current rank. Example: if reaching this rank took
        // 100 in total, KunkouAcm is 130 and the next rank needs 50, the slider reads 30 of 50.
        var rankId = GvGRank.getRankId(GvGPlayer.KunkouAcm);
        if (rankId < GvGRank.getMaxRankNo())
        {
            // Needed Kunkou for the next rank, used as the slider maximum.
            int rankKunkou = GvGRank.getNeedKunkou(rankId + 1);
            int totalKunkou = (GvGPlayer.KunkouAcm - GvGRank.getTotalKunkou(rankId));

            // 次ランクの必要貢献度と現ランク内の貢献度をスライダーに反映
            rankSliderObj.GetComponent<Slider>().maxValue = rankKunkou;
            rankSliderObj.GetComponent<Slider>().value = totalKunkou;
        }
        else 
        {
            // 最大ランクの場合
            int totalKunkou = (GvGPlayer.KunkouAcm - GvGRank.getTotalKunkou(rankId));

            // スライダーを満タン表示にする
            rankSliderObj.GetComponent<Slider>().maxValue = totalKunkou;
            // At the top rank, maximum and value are the same number, so the slider reads full.
            rankSliderObj.GetComponent<Slider>().value = totalKunkou;
        }
    }

    // 新規登録に失敗した場合、支払った兵糧(武将玉)と貢献度を戻してエラーを表示
    private void refundNew(int kunkou)
    {
        // Refunds in the same currency that was charged, since both are chosen by busyoDamaFlg.
        if (!busyoDamaFlg)
        {
            Hyourou.set(Hyourou.get() + need, true);
        }
        else
        {
            // BusyoDama is refunded with add, while Hyourou is rebuilt from get plus need.
            BusyoDama.add(need, true);
        }
        GvGDataStore GvGDataStore = GameObject.Find("GvGDataStore").GetComponent<GvGDataStore>();
        GvGPlayer GvGPlayer = GvGDataStore.MyGvGPlayer;
        // A negative amount sent to addKunkou takes back what the build granted, and the local
        // totals are reduced to match.
        GvGDataStore.addKunkou(GvGPlayer.ObjectId, -kunkou, null);
        GvGPlayer.Kunkou = GvGPlayer.Kunkou - kunkou;
        GvGPlayer.KunkouAcm = GvGPlayer.KunkouAcm - kunkou;
        headerUpdate(GvGPlayer);
        Message.MakeMessage(113);
    }

    // 内政画面のパラメータを初期化
    public void paramInit(GameObject NaiseiObj)
    {
        // With null, the board is the object three parents above this button (the Confirm path);
        // the stone power-up passes the board in.
        GameObject go = null;
        if (NaiseiObj == null)
        {
            go = this.transform.parent.transform.parent.transform.parent.gameObject;
        }
        else
        {
            go = NaiseiObj;
        }

        GvGDataStore GvGDataStore = GameObject.Find("GvGDataStore").GetComponent<GvGDataStore>();
        GvGPlayer GvGPlayer = GvGDataStore.MyGvGPlayer;
        // Kunkou, Hyourou and BusyoDama readouts are refreshed from their current sources.
        go.transform.Find("Kunkou").transform.Find("Value").GetComponent<Text>().text = GvGPlayer.Kunkou.ToString();
        hyourou = Hyourou.get();
        int busyoDama = BusyoDama.get();
        // Hyourou is displayed against 100.
        go.transform.Find("Hyourou").transform.Find("Value").GetComponent<Text>().text = hyourou.ToString() + "/100";
        go.transform.Find("BusyoDama").transform.Find("Value").GetComponent<Text>().text = busyoDama.ToString();
        // ショートカットボタンの最大値更新処理
        HpAdd.hyourou = hyourou;
        // Optional arrows are checked for null before being updated.
        if (AtkAdd != null)
        {
            AtkAdd.hyourou = hyourou;
        }
        if (DfcAdd != null)
        {
            DfcAdd.hyourou = hyourou;
        }
        MinusText.text = string.Empty;
        PlusText.text = string.Empty;
        // This component's own need is cleared; on the Confirm path it is the cost that the arrows
        // filled.
        need = 0;
        HpAdd.up = 0;
        if (AtkAdd != null)
        {
            AtkAdd.up = 0;
        }
        if (DfcAdd != null)
        {
            DfcAdd.up = 0;
        }
        // Confirm path: the arrow labels and stat readouts are siblings of this button.
        if (NaiseiObj == null)
        {
            this.transform.parent.Find("HpAdd").transform.Find("Value").GetComponent<Text>().text = "+0";
            if (this.transform.parent.Find("AtkAdd"))
            {
                this.transform.parent.Find("AtkAdd").transform.Find("Value").GetComponent<Text>().text = "+0";
            }
            if (this.transform.parent.Find("DfcAdd"))
            {
                this.transform.parent.Find("DfcAdd").transform.Find("Value").GetComponent<Text>().text = "+0";
            }

            if (shiroFlg)
            {
                // 大広間の城データ表示更新
                this.transform.parent.Find("Hp").transform.Find("Value").GetComponent<Text>().text = gvgShiro.HP.ToString();
                // The Atk and Dfc readouts may be missing on some boards, so each is updated only
                // when found.
                if (this.transform.parent.Find("Atk"))
                {
                    this.transform.parent.Find("Atk").transform.Find("Value").GetComponent<Text>().text = gvgShiro.ATK.ToString();
                }
                if (this.transform.parent.Find("Dfc"))
                {
                    this.transform.parent.Find("Dfc").transform.Find("Value").GetComponent<Text>().text = gvgShiro.DFC.ToString();
                }
            }
            else
            {
                this.transform.parent.Find("Hp").transform.Find("Value").GetComponent<Text>().text = gvgToride.HP.ToString();
                if (this.transform.parent.Find("Atk"))
                {
                    this.transform.parent.Find("Atk").transform.Find("Value").GetComponent<Text>().text = gvgToride.ATK.ToString();
                }
                if (this.transform.parent.Find("Dfc"))
                {
                    this.transform.parent.Find("Dfc").transform.Find("Value").GetComponent<Text>().text = gvgToride.DFC.ToString();
                }
            }
        }
        else
        {
            // Stone power-up path: this button is not the confirm button, so the linked Confirm's
            // cost is cleared instead.
            if (Confirm != null)
            {
                Confirm.need = 0;
            }

            // 内政画面に常設されているもの
            var rightObject = go.transform.Find("Right").transform.Find("Exist").gameObject;
            // Both fixed panels, "Right/Exist" and "Right/ShiroUp", are refreshed because either
            // may be the one on screen.
            rightObject.transform.Find("HpAdd").transform.Find("Value").GetComponent<Text>().text = "+0";
            if (rightObject.transform.Find("AtkAdd"))
            {
                rightObject.transform.Find("AtkAdd").transform.Find("Value").GetComponent<Text>().text = "+0";
            }
            if (rightObject.transform.Find("DfcAdd"))
            {
                rightObject.transform.Find("DfcAdd").transform.Find("Value").GetComponent<Text>().text = "+0";
            }
            // The castle or fort values are shown depending on shiroFlg.
            if (shiroFlg)
            {
                // パラメータ反映
                rightObject.transform.Find("Hp").transform.Find("Value").GetComponent<Text>().text = gvgShiro.HP.ToString();
                if (rightObject.transform.Find("Atk"))
                {
                    rightObject.transform.Find("Atk").transform.Find("Value").GetComponent<Text>().text = gvgShiro.ATK.ToString();
                }
                if (rightObject.transform.Find("Dfc"))
                {
                    rightObject.transform.Find("Dfc").transform.Find("Value").GetComponent<Text>().text = gvgShiro.DFC.ToString();
                }
            }
            else
            {
                rightObject.transform.Find("Hp").transform.Find("Value").GetComponent<Text>().text = gvgToride.HP.ToString();
                if (rightObject.transform.Find("Atk"))
                {
                    rightObject.transform.Find("Atk").transform.Find("Value").GetComponent<Text>().text = gvgToride.ATK.ToString();
                }
                if (rightObject.transform.Find("Dfc"))
                {
                    rightObject.transform.Find("Dfc").transform.Find("Value").GetComponent<Text>().text = gvgToride.DFC.ToString();
                }
            }

            // 「ShiroUp」に常設されているもの
            var shirObject = go.transform.Find("Right").transform.Find("ShiroUp").gameObject;
            // Same reset and refresh for the "ShiroUp" panel, whose ATK and DFC rows are optional.
            shirObject.transform.Find("HpAdd").transform.Find("Value").GetComponent<Text>().text = "+0";
            if (shirObject.transform.Find("AtkAdd"))
            {
                shirObject.transform.Find("AtkAdd").transform.Find("Value").GetComponent<Text>().text = "+0";
            }
            if (shirObject.transform.Find("DfcAdd"))
            {
                shirObject.transform.Find("DfcAdd").transform.Find("Value").GetComponent<Text>().text = "+0";
            }
            if (shiroFlg)
            {
                // パラメータ反映
                shirObject.transform.Find("Hp").transform.Find("Value").GetComponent<Text>().text = gvgShiro.HP.ToString();
                if (shirObject.transform.Find("Atk"))
                {
                    shirObject.transform.Find("Atk").transform.Find("Value").GetComponent<Text>().text = gvgShiro.ATK.ToString();
                }
                if (shirObject.transform.Find("Dfc"))
                {
                    shirObject.transform.Find("Dfc").transform.Find("Value").GetComponent<Text>().text = gvgShiro.DFC.ToString();
                }
            }
            else
            {
                shirObject.transform.Find("Hp").transform.Find("Value").GetComponent<Text>().text = gvgToride.HP.ToString();
                if (shirObject.transform.Find("Atk"))
                {
                    shirObject.transform.Find("Atk").transform.Find("Value").GetComponent<Text>().text = gvgToride.ATK.ToString();
                }
                if (shirObject.transform.Find("Dfc"))
                {
                    shirObject.transform.Find("Dfc").transform.Find("Value").GetComponent<Text>().text = gvgToride.DFC.ToString();
                }
            }
        }
        // ヘッダーも更新
        GameObject.Find("Header").transform.Find("Hyourou").transform.Find("HyourouCurrentValue").GetComponent<Text>().text = hyourou.ToString();
        // The header resource readouts are kept in step with the board.
        GameObject.Find("Header").transform.Find("BusyoDama").transform.Find("Value").GetComponent<Text>().text = busyoDama.ToString();

        // 大広間のWIP表示更新
        var contentObj = go.transform.Find("ScrollView").transform.Find("Content").gameObject;
        // Every castle slot is checked so a WIP castle that now has enough HP can be finished.
        foreach (Transform childSlot in contentObj.transform)
        {
            GvGMenuNaiseiSlot slot = childSlot.GetComponent<GvGMenuNaiseiSlot>();
            // Completion is judged on the castle's own HP, not on sumHp.
            if (childSlot.GetComponent<GvGMenuNaiseiSlot>().wipFlg)
            {
                int hp = slot.gvgShiro.HP;
                if (hp >= GvGShiro.MIN_HP)
                {
                    // Reaching MIN_HP removes the Wip marker, clears the flag, selects the castle
                    // and plays lightning over the castle preview.
                    Destroy(childSlot.transform.Find("Wip").gameObject);
                    childSlot.GetComponent<GvGMenuNaiseiSlot>().wipFlg = false;
                    slot.OnClick();

                    // 稲妻
                    var prefab = "Prefabs/PreKassen/lightning";
                    GameObject objLightening = GameObject.Instantiate(Resources.Load(prefab)) as GameObject;
                    objLightening.transform.SetParent(GameObject.Find("Preview").transform.Find("shiro").transform);
                    objLightening.transform.localScale = new Vector2(40, 60);
                    objLightening.transform.localPosition = new Vector2(0, 180);
                    objLightening.GetComponent<SpriteRenderer>().sortingLayerName = "UI";
                    objLightening.GetComponent<SpriteRenderer>().sortingOrder = 1;

                }
                else
                {
                    // Still under MIN_HP: the remaining amount is refreshed and the flag stays
                    // set.
                    childSlot.transform.Find("Wip").transform.Find("Value").GetComponent<Text>().text = "残" + (GvGShiro.MIN_HP - hp).ToString();
                    childSlot.GetComponent<GvGMenuNaiseiSlot>().wipFlg = true;
                }
            }

            // 画像更新
            string ImgPath = GvGMenuNaisei.getShiroPrefabPath(slot.gvgShiro.HP);
            // The slot image always follows the castle's current HP through getShiroPrefabPath.
            childSlot.transform.Find("Image").GetComponent<Image>().sprite = (Sprite)Resources.Load(ImgPath, typeof(Sprite));
        }
    }

    /// <summary>
    /// Resets the fort build board after a build or a failed insert: refreshes the readouts,
    /// restores need to 50 for the next fort and clears the name input.
    /// </summary>
    public void paramInitNew()
    {
        var go = this.transform.parent.transform.parent.transform.parent.gameObject;

        GvGDataStore GvGDataStore = GameObject.Find("GvGDataStore").GetComponent<GvGDataStore>();
        GvGPlayer GvGPlayer = GvGDataStore.MyGvGPlayer;
        go.transform.Find("Kunkou").transform.Find("Value").GetComponent<Text>().text = GvGPlayer.Kunkou.ToString();
        hyourou = Hyourou.get();
        int busyoDama = BusyoDama.get();
        go.transform.Find("Hyourou").transform.Find("Value").GetComponent<Text>().text = hyourou.ToString() + "/100";
        go.transform.Find("BusyoDama").transform.Find("Value").GetComponent<Text>().text = busyoDama.ToString();
        MinusText.text = string.Empty;
        PlusText.text = string.Empty;
        // Restores the fort price, because this component's need is what ConfirmNew charges.
        need = 50;
        // The name is cleared so the same name is not submitted twice by accident.
        this.transform.parent.Find("InputField").GetComponent<InputField>().text = string.Empty;

        // ヘッダーも更新
        GameObject.Find("Header").transform.Find("Hyourou").transform.Find("HyourouCurrentValue").GetComponent<Text>().text = hyourou.ToString();
        GameObject.Find("Header").transform.Find("BusyoDama").transform.Find("Value").GetComponent<Text>().text = busyoDama.ToString();
    }

    // 砦作成
    private void InsertTorideWithGettingObjectId(int gvgKuniId, int gvgStageId, int gvgTorideId, string gvgTorideName, int hp, int atk, int dfc)
    {
        // 砦情報
        GvGDataStore.InsertTorideAsync(gvgKuniId, gvgStageId, gvgTorideId, gvgTorideName, hp, atk, dfc, (NCMBException e, string objectId) =>
        {
            // On failure the resource spent, the points granted and the 50 HP added to sumHp are
            // taken back.
            if (e != null)
            {
                // Failure path.
                Debug.LogErrorFormat("Error発生。空文字列を返します Error: {0}", e.ErrorMessage);
                // refundNew restores the currency and takes back the 5 Kunkou granted for the
                // fort.
                refundNew(5);
                // Undoes the 50 HP added to sumHp when the build started.
                slot.GetComponent<GvGMenuNaiseiSlot>().sumHp = slot.GetComponent<GvGMenuNaiseiSlot>().sumHp - hp;
                slot.transform.Find("Hp").GetComponent<Text>().text = slot.GetComponent<GvGMenuNaiseiSlot>().sumHp.ToString();
                // Readouts are redrawn after the refund.
                paramInitNew();
            }
            else
            {
                // Same board root as paramInit(null): three parents above this button.
                var torideNaiseiObj = this.transform.parent.transform.parent.transform.parent.gameObject;
                var preViewObj = torideNaiseiObj.transform.Find("Preview").transform.Find(gvgTorideId.ToString()).gameObject;
                // 砦の表示色
                var color = new Color(1f, 1f, 1f, 1f);

                // 砦の画像を設定
                var spritePath = "Prefabs/Kassen/kassenTrd_s";
                // The empty fort spot gets the fort sprite at full opacity.
                preViewObj.GetComponent<Image>().sprite = (Sprite)Resources.Load(spritePath, typeof(Sprite));
                preViewObj.GetComponent<Image>().color = color;

                // 砦の表示サイズを設定
                RectTransform rect = preViewObj.GetComponent<RectTransform>();
                // Fixed size for the fort image.
                rect.sizeDelta = new Vector2(350, 150);

                // 砦の情報を持たせて選択する
                GvGMenuNaiseiArea gvgTorideShiroInfo = preViewObj.GetComponent<GvGMenuNaiseiArea>();
                // The fort record uses the objectId returned by the insert, so later stat calls
                // can address it.
                gvgTorideShiroInfo.gvgToride = new GvGToride(objectId, gvgShiro.GvGKuniId, gvgShiro.GvGStageId, gvgTorideId, gvgTorideName, hp, atk, dfc);
                gvgTorideShiroInfo.gvgShiro = gvgShiro;
                gvgTorideShiroInfo.torideFlg = true;
                // Selecting the new fort opens it for development.
                preViewObj.GetComponent<GvGMenuNaiseiArea>().OnClick();

                // 内政に設置されたシロのスロットから探してTorideリストに追加
                GameObject contentObj = torideNaiseiObj.transform.Find("ScrollView").transform.Find("Content").gameObject;
                // The fort is added to the castle slot with the same stage id, which is the list
                // that fort data is read from.
                foreach (Transform childSlot in contentObj.transform)
                {
                    if (childSlot.GetComponent<GvGMenuNaiseiSlot>().gvgShiro.GvGStageId == gvgShiro.GvGStageId)
                    {
                        childSlot.GetComponent<GvGMenuNaiseiSlot>().gvgTorideList.Add(gvgTorideShiroInfo.gvgToride);
                    }
                }
            }
        });
    }

    /// <summary>
    /// 城を作る
    /// </summary>
    /// <param name="gvgKuniId">対象の国</param>
    /// <param name="gvgStageId">城のステージID</param>
    /// <param name="gvgStageName">城のステージ名</param>
    private void InsertShiroWithGettingObjectId(int gvgKuniId, int gvgStageId, string gvgStageName, int hp, int atk, int dfc)
    {
        // 新しく、大広間に城をくっつける
        GvGDataStore.InsertShiroAsync(gvgKuniId, gvgStageId, hp, atk, dfc, (NCMBException e, string objectId) =>
        {
            // On failure the resource spent and the points granted are taken back, and
            // registeringFlg is cleared so that the castle can be built again.
            if (e != null)
            {
                // Failure path.
                Debug.LogErrorFormat("Error発生。空文字列を返します Error: {0}", e.ErrorMessage);
                // refundNew(10) restores the currency and takes back the 10 Kunkou granted.
                refundNew(10);
                GameObject.Find("ShiroAdd").GetComponent<GvGAddParametorNaisei>().registeringFlg = false;
            }
            else
            {
                // The new slot goes into the board that ShiroAdd copied onto this ConfirmNew.
                GameObject scrollContentObj = NaiseiBoard.transform.Find("ScrollView").transform.Find("Content").gameObject;
                GameObject naiseiPanel = NaiseiBoard.transform.Find("Right").transform.Find("Exist").gameObject;
                // 城スロットを動的に生成する
                string path = "Prefabs/GvG/Naisei/ShiroSlot";
                Stage Stage = new Stage();
                GameObject objSlot = GameObject.Instantiate(Resources.Load(path)) as GameObject;
                // Naming the slot by its stage id lets the ShiroAdd branch find free stage ids
                // with int.Parse.
                objSlot.name = gvgStageId.ToString();
                objSlot.transform.SetParent(scrollContentObj.transform);
                objSlot.transform.localScale = new Vector2(1, 1);
                // The stage name stored on this component is used, not the parameter.
                objSlot.transform.Find("Name").GetComponent<Text>().text = newGvGStageName;
                // データを持たせる
                GvGMenuNaiseiSlot naiseiSlot = objSlot.GetComponent<GvGMenuNaiseiSlot>();
                naiseiSlot.gvgStageName = newGvGStageName;
                // The castle record takes the objectId returned by the insert.
                naiseiSlot.gvgShiro = new GvGShiro(objectId, gvgKuniId, gvgStageId, hp, atk, dfc);
                // The slot keeps references to both right-hand panels and to the board, since it
                // switches between them when clicked.
                naiseiSlot.Exist = naiseiPanel;
                naiseiSlot.Naisei = NaiseiBoard;
                naiseiSlot.ShiroUp = NaiseiBoard.transform.Find("Right").transform.Find("ShiroUp").gameObject;

                // 画像更新
                string ImgPath = GvGMenuNaisei.getShiroPrefabPath(hp);
                // The image and HP label start from the inserted HP.
                objSlot.transform.Find("Image").GetComponent<Image>().sprite = (Sprite)Resources.Load(ImgPath, typeof(Sprite));
                objSlot.transform.Find("Hp").GetComponent<Text>().text = hp.ToString();
                // HPの初期化とWIP表示
                objSlot.GetComponent<GvGMenuNaiseiSlot>().gvgTorideList = new List<GvGToride>();
                // sumHp starts at 100, the hp that the only shown caller passes.
                objSlot.GetComponent<GvGMenuNaiseiSlot>().sumHp = 100;
                // A castle below MIN_HP gets a Wip marker with the missing amount and is flagged,
                // which blocks further builds until it is finished.
                if (hp < GvGShiro.MIN_HP)
                {
                    var prefab = "Prefabs/GvG/Naisei/Wip";
                    GameObject objWip = GameObject.Instantiate(Resources.Load(prefab)) as GameObject;
                    objWip.transform.SetParent(objSlot.transform);
                    objWip.transform.localScale = new Vector2(40, 35);
                    objWip.transform.localPosition = new Vector2(0, -15);
                    objWip.transform.Find("Value").GetComponent<Text>().text = "残" + (GvGShiro.MIN_HP - hp).ToString();
                    // The marker has to be named "Wip", because later code looks it up by that
                    // name.
                    objWip.name = "Wip";
                    objSlot.GetComponent<GvGMenuNaiseiSlot>().wipFlg = true;
                }

                // 御城数を更新
                var shiroNo = NaiseiBoard.transform.Find("ShirNo").gameObject;
                // The castle counter slider and its "Now" label go up by one.
                float n = shiroNo.GetComponent<Slider>().value + 1;
                shiroNo.GetComponent<Slider>().value = n;
                shiroNo.transform.Find("Now").GetComponent<Text>().text = n.ToString();

                // 新規建築ボタンに値を持たせる
                GvGAddParametorNaisei ShiroAdd = shiroNo.transform.Find("ShiroAdd").GetComponent<GvGAddParametorNaisei>();
                // The build button under the counter gets the country and language for the next
                // build.
                ShiroAdd.gvgKuniId = gvgKuniId;
                ShiroAdd.langId = langId;

                // 新規登録チェック用のフラグ
                GameObject.Find("ShiroAdd").GetComponent<GvGAddParametorNaisei>().registeringFlg = false;
                // 追加した城を選択する
                objSlot.GetComponent<GvGMenuNaiseiSlot>().OnClick();
            }
        });
    }
}
