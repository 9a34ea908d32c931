/*
 * Drives the GvG player menu tabs: OnClick reads this button's GameObject name to decide which of
 * the skill, rank and HR boards to show, then recolors the tab row. The skill tab is refilled
 * through Skill, which reads the local player from the GvGDataStore object and writes stats,
 * resources, upgrade costs, rank progress and troop icons into child objects found by name. Skill
 * hands the same GvGPlayer to the HR buttons and the confirm button, and overwrites the player's
 * RankId from accumulated kunkou. Every lookup uses a fixed object name, so renaming a scene
 * object makes these lookups fail.
 */
using UnityEngine.UI;
using UnityEngine;

public class GvGPlayerMenu : MonoBehaviour {

    //スキルボード
    public GameObject SkillBoard;
    //ランクボード
    public GameObject RankBoard;
    //部将管理ボード
    public GameObject HRBoard;

    // クリック時イベント
    public void OnClick() {
        // Plays the first AudioSource on SEController; that object must exist with at least one
        // source or this throws.
        AudioSource[] audioSources = GameObject.Find("SEController").GetComponents<AudioSource>();
        audioSources[0].Play();
        // The board is chosen by this GameObject's name, so only objects named Skill, Rank or HR
        // switch boards; any other name just recolors the tabs.
        if (this.name == "Skill") {
            SkillBoard.SetActive(true);
            RankBoard.SetActive(false);
            HRBoard.SetActive(false);
            // Only the skill tab is repopulated on each click; Skill also hands the player to the
            // HR board's Resign and Change buttons.
            Skill(SkillBoard, HRBoard);
        } else if (this.name == "Rank") {
            SkillBoard.SetActive(false);
            RankBoard.SetActive(true);
            HRBoard.SetActive(false);
        } else if (this.name == "HR") {
            SkillBoard.SetActive(false);
            RankBoard.SetActive(false);
            HRBoard.SetActive(true);
            //自分の部将データ取得
            var store = GameObject.Find("GvGDataStore").GetComponent<GvGDataStore>();
            GvGPlayer gvgPlayer = store.MyGvGPlayer;
            // A GvGDaimyoId of 0 marks a non-daimyo player, whose Resign button is hidden; nothing
            // here shows it again.
            if (gvgPlayer.GvGDaimyoId == 0) { //大名ではない場合
                HRBoard.transform.Find("ScrollView").transform.Find("Content")
                    .transform.Find("Resign").gameObject.SetActive(false);
            }
        }

        //タブボタンの色替え
        GvGMenuBouryaku.tabButtonColor(this.transform.parent.gameObject, this.name);
    }

    /// <summary>
    /// Fills the skill board and the shared header (kunkou, hyourou, busyo dama) from the local
    /// GvGPlayer, then resets the add labels via Initialize. Values are written in a fixed order:
    /// max HP and troop icons are derived from the RankId stored on entry, and only afterwards is
    /// RankId recomputed from KunkouAcm for the rank label, popup and next-rank bar.
    /// </summary>
    public void Skill(GameObject SkillBoard, GameObject HRBoard) {

        var store = GameObject.Find("GvGDataStore").GetComponent<GvGDataStore>();
        //自分の部将データ取得
        GvGPlayer gvgPlayer = store.MyGvGPlayer;
        //部将情報取得
        var busyoInfoGet = new BusyoInfoGet();

        //軍功表示
        var KunKou = SkillBoard.transform.parent.transform.Find("Kunkou").transform.Find("Value").GetComponent<Text>();
        KunKou.text = gvgPlayer.Kunkou.ToString();

        //名前表示
        var Name = SkillBoard.transform.Find("Name").transform.Find("Value").GetComponent<Text>();
        Name.text = gvgPlayer.UserName;

        var hp = SkillBoard.transform.Find("Hp").transform.Find("Value").GetComponent<Text>();
        var atk = SkillBoard.transform.Find("Atk").transform.Find("Value").GetComponent<Text>();
        var dfc = SkillBoard.transform.Find("Dfc").transform.Find("Value").GetComponent<Text>();
        var spd = SkillBoard.transform.Find("Spd").transform.Find("Value").GetComponent<Text>();
        var senpouLv = SkillBoard.transform.Find("SenpouLv").transform.Find("Value").GetComponent<Text>();
        var sakuLv = SkillBoard.transform.Find("SakuLv").transform.Find("Value").GetComponent<Text>();
        //HP変更
        hp.text = gvgPlayer.HP.ToString();
        //攻撃変更
        atk.text = gvgPlayer.ATK.ToString();
        //防御変更
        dfc.text = gvgPlayer.DFC.ToString();
        //素早変更
        spd.text = gvgPlayer.SPD.ToString();
        //戦法変更
        senpouLv.text = gvgPlayer.SenpouLv.ToString();
        //策変更
        sakuLv.text = gvgPlayer.SakuLv.ToString();

        // Slider maxima scale the busyo's max values by different factors: HP ×100, ATK and DFC
        // ×10, SPD unscaled; e.g. a max HP of 12 gives an HP slider range of 1200.
        int hpmax = busyoInfoGet.getMaxHp(gvgPlayer.GvGBusyoId) * 100;
        int atkmax = busyoInfoGet.getMaxAtk(gvgPlayer.GvGBusyoId) * 10;
        int dfcmax = busyoInfoGet.getMaxDfc(gvgPlayer.GvGBusyoId) * 10;
        int spdmax = busyoInfoGet.getMaxSpd(gvgPlayer.GvGBusyoId);

        //部将管理ボード・コンポーネント取得
        GameObject hrContent = HRBoard.transform.Find("ScrollView").transform.Find("Content").gameObject;
        //変更・解雇ボタンにデータ渡し
        hrContent.transform.Find("Resign").GetComponent<GvGMenuHR>().gvgPlayer = gvgPlayer;
        // Both buttons must carry a GvGMenuHR component, or GetComponent returns null and the
        // assignment throws.
        hrContent.transform.Find("Change").GetComponent<GvGMenuHR>().gvgPlayer = gvgPlayer;

        //兵糧の数を表示
        var hyourou = Hyourou.get();
        //部将ダマ（素材）の数を表示
        var busyoDama = BusyoDama.get();

        //兵糧
        var HyourouNow = SkillBoard.transform.parent.transform.Find("Hyourou").transform.Find("Value").GetComponent<Text>();
        HyourouNow.text = hyourou.ToString() + "/" + Hyourou.MAX;
        //部将ダマ
        var BusyoDamaNow = SkillBoard.transform.parent.transform.Find("BusyoDama").transform.Find("Value").GetComponent<Text>();
        BusyoDamaNow.text = busyoDama.ToString();

        var senpou = new Senpou();
        var saku = new Saku();
        GvGController gvgCtrl = GameObject.Find("GvGController").GetComponent<GvGController>();
        int senpouId = busyoInfoGet.getSenpouId(gvgPlayer.GvGBusyoId);
        // Names are localized with the GvGController's langId, so a GvGController object must
        // exist in the scene.
        string senpouName = senpou.getName(senpouId, gvgCtrl.langId);
        int sakuId = busyoInfoGet.getSakuId(gvgPlayer.GvGBusyoId);
        string sakuName = saku.getSakuName(sakuId, gvgCtrl.langId);

        //戦法
        var SenpouText = SkillBoard.transform.Find("Senpou").transform.Find("Value").GetComponent<Text>();
        SenpouText.text = senpouName;
        //策
        var SakuText = SkillBoard.transform.Find("Saku").transform.Find("Value").GetComponent<Text>();
        SakuText.text = sakuName;

        //戦法アップグレード
        int ugSenpou = 0;
        int ugSaku = 0;
        // Level 20 is the cap, matching the level sliders' maxValue below, so at cap the cost
        // stays 0; otherwise it is the next level's required money divided by 100 with integer
        // truncation, e.g. 2550 becomes 25.
        if (gvgPlayer.SenpouLv != 20) {
            ugSenpou = senpou.getSenpouRequiredMoney(gvgPlayer.SenpouLv + 1) / 100;
        }
        if (gvgPlayer.SakuLv != 20) {
            ugSaku = senpou.getSenpouRequiredMoney(gvgPlayer.SakuLv + 1) / 100;
        }
        GameObject objSenpou = SkillBoard.transform.Find("SenpouAdd").gameObject;
        objSenpou.transform.Find("Need").transform.Find("Value").GetComponent<Text>().text = "-" + ugSenpou;
        // need and needUnit both start at the per-level cost, which is shown with a leading minus
        // sign.
        objSenpou.GetComponent<GvGAddParametor>().need = ugSenpou;
        objSenpou.GetComponent<GvGAddParametor>().needUnit = ugSenpou;
        GameObject objSaku = SkillBoard.transform.Find("SakuAdd").gameObject;
        objSaku.transform.Find("Need").transform.Find("Value").GetComponent<Text>().text = "-" + ugSaku;
        objSaku.GetComponent<GvGAddParametor>().need = ugSaku;
        objSaku.GetComponent<GvGAddParametor>().needUnit = ugSaku;

        //HPスライダー
        Slider hpSlider = SkillBoard.transform.Find("HpSlider").GetComponent<Slider>();
        hpSlider.maxValue = hpmax;
        hpSlider.value = gvgPlayer.HP;

        //ATKスライダー
        Slider atkSlider = SkillBoard.transform.Find("AtkSlider").GetComponent<Slider>();
        atkSlider.maxValue = atkmax;
        atkSlider.value = gvgPlayer.ATK;

        //DFCスライダー
        Slider dfcSlider = SkillBoard.transform.Find("DfcSlider").GetComponent<Slider>();
        dfcSlider.maxValue = dfcmax;
        dfcSlider.value = gvgPlayer.DFC;

        //SPDスライダー
        Slider spdSlider = SkillBoard.transform.Find("SpdSlider").GetComponent<Slider>();
        spdSlider.maxValue = spdmax;
        spdSlider.value = gvgPlayer.SPD;

        //戦法スライダー
        Slider senpouSlider = SkillBoard.transform.Find("SenpouSlider").GetComponent<Slider>();
        senpouSlider.maxValue = 20;
        senpouSlider.value = gvgPlayer.SenpouLv;

        //策スライダー
        Slider sakuSlider = SkillBoard.transform.Find("SakuSlider").GetComponent<Slider>();
        sakuSlider.maxValue = 20;
        sakuSlider.value = gvgPlayer.SakuLv;

        //決定ボタンにデータ渡し
        var Confirm = SkillBoard.transform.Find("Confirm").GetComponent<GvGAddParametor>();
        Confirm.PlayerInfo = gvgPlayer;

        //ボードデータ（部将画像）設定
        string corpSpritesPath = "Prefabs/Player/Sprite/unit" + gvgPlayer.GvGBusyoId;
        GameObject BusyoImage = SkillBoard.transform.Find("BusyoImage").gameObject;
        // If no sprite exists at that path, the as cast yields null and that null is assigned to
        // the image.
        var iconFile = Resources.Load(corpSpritesPath, typeof(Sprite)) as Sprite;
        BusyoImage.GetComponent<Image>().sprite = iconFile;

        //LvUp後ステータス計算
        var rank = new GvGRank();
        // RankBfr and ChildHpIf use the RankId held before the recomputation below, so max HP is
        // base HP plus one child troop per rank above the first; e.g. HP 100, RankId 3 and child
        // HP 50 give 100 + 2×50 = 200.
        int RankBfr = gvgPlayer.RankId - 1;
        int ChildHpIf = rank.getChildHp(gvgPlayer.HP);
        int HpNowBfrLvUp = gvgPlayer.HP + (RankBfr * ChildHpIf);

        //ランク・部隊 + ダイミョウ家紋設定
        GameObject objRank = SkillBoard.transform.Find("Rank").gameObject;

        // Overwrites the player's RankId with the rank reached by accumulated kunkou; the popup,
        // rank label and next-rank bar use this new value, while max HP and troop icons keep the
        // earlier one.
        gvgPlayer.RankId = rank.getRankId(gvgPlayer.KunkouAcm);
        SkillBoard.transform.Find("RankPopup").GetComponent<GvGPopup>().rankId = gvgPlayer.RankId;

        objRank.transform.Find("Value").GetComponent<Text>().text = rank.getRank(gvgPlayer.RankId);

        //部隊MAX値設定
        GameObject objMaxHp = SkillBoard.transform.Find("MaxHp").gameObject;
        objMaxHp.transform.Find("Value").GetComponent<Text>().text = HpNowBfrLvUp.ToString();
        // The detail line spells out the sum, e.g. "100人 + 2隊×50人".
        objMaxHp.transform.Find("DtlValue").GetComponent<Text>().text
        = gvgPlayer.HP.ToString() + "人" + " + " + RankBfr.ToString() + "隊" + "×" + ChildHpIf.ToString() + "人";

        // Non-daimyo players (id 0) keep whatever kamon sprite the image already had.
        if (gvgPlayer.GvGDaimyoId != 0) {
            //家紋スプライト取得
            string kamonSpritePath = "Prefabs/Kamon/MyDaimyoKamon/" + gvgPlayer.GvGDaimyoId;
            objRank.transform.Find("Kamon").GetComponent<Image>().sprite
            = Resources.Load(kamonSpritePath, typeof(Sprite)) as Sprite;
        }

        //HPMAXの表示変更
        GameObject objHpNow = SkillBoard.transform.Find("HpNow").gameObject;
        objHpNow.transform.Find("HpNow").GetComponent<Text>().text = gvgPlayer.HPNow.ToString();
        objHpNow.transform.Find("HpMax").GetComponent<Text>().text = HpNowBfrLvUp.ToString();
        //HPスライダー
        objHpNow.GetComponent<Slider>().maxValue = HpNowBfrLvUp;
        objHpNow.GetComponent<Slider>().value = gvgPlayer.HPNow;

        //軍功（累計）表示
        var kunkouAcm = SkillBoard.transform.Find("KunkouAcm").transform.Find("Value").GetComponent<Text>();
        kunkouAcm.text = gvgPlayer.KunkouAcm.ToString();

        //次適用値とそのスライダー計算
        GameObject objNextRank = objRank.transform.Find("NextRank").transform.Find("ExpSlider").gameObject;
        // At max rank the bar is filled by setting value equal to maxValue and labelled MAX;
        // otherwise it shows progress within the current rank, e.g. KunkouAcm 350 with rank total
        // 300 and 200 needed for the next rank gives 50 of 200.
        if (gvgPlayer.RankId >= rank.getMaxRankNo()) {//現在MaxRank
            int NeedKunkouTotal = gvgPlayer.KunkouAcm - rank.getTotalKunkou(gvgPlayer.RankId);
            objNextRank.GetComponent<Slider>().maxValue = NeedKunkouTotal;
            objNextRank.GetComponent<Slider>().value = NeedKunkouTotal;
            objNextRank.transform.Find("NowExp").GetComponent<Text>().text = "";
            objNextRank.transform.Find("NextExp").GetComponent<Text>().text = "";
            objNextRank.transform.Find("Center").GetComponent<Text>().text = "MAX";
        } else {
            int NeedKunkou = rank.getNeedKunkou(gvgPlayer.RankId + 1);
            int NeedKunkouTotal = gvgPlayer.KunkouAcm - rank.getTotalKunkou(gvgPlayer.RankId);
            objNextRank.GetComponent<Slider>().maxValue = NeedKunkou;
            objNextRank.GetComponent<Slider>().value = NeedKunkouTotal;
            objNextRank.transform.Find("NowExp").GetComponent<Text>().text = NeedKunkouTotal.ToString();
            objNextRank.transform.Find("NextExp").GetComponent<Text>().text = NeedKunkou.ToString();
        }
        //兵種スプライト取得
        string heisyu = busyoInfoGet.getHeisyu(gvgPlayer.GvGBusyoId);
        string corpSpritesPathHeisyu = "Prefabs/Player/Sprite/unit" + heisyu;

        // Troop icons holding HP are opaque white; the others a mostly transparent black.
        Color white = new Color(1f, 1f, 1f, 1.0f);
        Color black = new Color(0f, 0f, 0, 0.21568627450980393f);
        //部隊表示
        int lifeByRank = gvgPlayer.HPNow - gvgPlayer.HP;
        int childNow = 0;
        if (lifeByRank > 0) {
            childNow = lifeByRank / ChildHpIf;
        }
        // Every child of the busyo image gets the heisyu sprite, whatever its index.
        foreach (Transform countChild in BusyoImage.transform) {
            countChild.GetComponent<Image>().sprite =
            Resources.Load(corpSpritesPathHeisyu, typeof(Sprite)) as Sprite;
            // Child icons must be named by integer index, since int.Parse throws otherwise; icons
            // past the rank's troop count are dimmed, and those within it are white only when
            // they hold current HP, else dimmed.
            if (int.Parse(countChild.name) <= RankBfr) {
                if (int.Parse(countChild.name) <= childNow) {
                    countChild.GetComponent<Image>().color = white;
                } else {
                    countChild.GetComponent<Image>().color = black;
                }
            } else {
                countChild.GetComponent<Image>().color = black;
            }
        }

        // Resets the add labels last, so each refresh of the board starts from +0.
        Initialize(SkillBoard);
    }

    /// <summary>
    /// Sets the six add rows' value labels to "+0"; the board must contain each of these named
    /// rows.
    /// </summary>
    private void Initialize(GameObject PlayerBoard) {
        PlayerBoard.transform.Find("AtkAdd").transform.Find("Value").GetComponent<Text>().text = "+0";
        PlayerBoard.transform.Find("DfcAdd").transform.Find("Value").GetComponent<Text>().text = "+0";
        PlayerBoard.transform.Find("HpAdd").transform.Find("Value").GetComponent<Text>().text = "+0";
        PlayerBoard.transform.Find("SpdAdd").transform.Find("Value").GetComponent<Text>().text = "+0";
        PlayerBoard.transform.Find("SenpouAdd").transform.Find("Value").GetComponent<Text>().text = "+0";
        PlayerBoard.transform.Find("SakuAdd").transform.Find("Value").GetComponent<Text>().text = "+0";
    }
}
