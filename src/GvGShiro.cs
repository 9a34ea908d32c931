/*
 * Holds one castle record: its object id, kuni and stage ids, and its HP, ATK and DFC, together
 * with the table name and column names that belong to it. IsBuilt compares HP against MIN_HP.
 * GetName looks up the display name through Stage using the kuni id, the stage id and the current
 * language id.
 */
using UnityEngine;

/// <summary>
/// Gvg Quest Shiroの静的ファイル
/// </summary>
public class GvGShiro
{
    public const int MAX_SHIRO = 10;
    /// <summary>
    /// GvGMenuNaiseiArea also uses this value as the HP bar's maximum in upgrade mode.
    /// </summary>
    public const int MIN_HP = 500; // 城を構築するのに必要なHP＝0だとユーザーが画像をタッチできなくてめんどいから、少しでもGVGいじる奴と、差をつける

    private string objectId;
    private int gvgKuniId;
    private int gvgStageId;
    private int hp;
    private int atk;
    private int dfc;

    /// <summary>
    /// Assigns every value through the properties. Nothing is checked, so zero or negative stats
    /// are stored as given.
    /// </summary>
    public GvGShiro(string ObjectId, int GvGKuniId, int GvGStageId, int HP, int ATK, int DFC)
    {
        this.ObjectId = ObjectId;
        this.GvGKuniId = GvGKuniId;
        this.GvGStageId = GvGStageId;
        this.HP = HP;
        this.ATK = ATK;
        this.DFC = DFC;
    }

    /// <summary>
    /// テーブル名
    /// </summary>
    public static string Table
    {
        // GvGDataStore resolves the name on every read, not once.
        get { return GvGDataStore.getDBTableName("gvgShiro"); }
    }

    public string ObjectId
    {
        get { return objectId; }
        set { objectId = value; }
    }

    public int GvGKuniId
    {
        get { return gvgKuniId; }
        set { gvgKuniId = value; }
    }

    public int GvGStageId
    {
        get { return gvgStageId; }
        set { gvgStageId = value; }
    }

    public int HP
    {
        get { return hp; }
        set { hp = value; }
    }

    public int ATK
    {
        get { return atk; }
        set { atk = value; }
    }

    public int DFC
    {
        get { return dfc; }
        set { dfc = value; }
    }
    
    /// <summary>
    /// 名前取得
    /// </summary>
    public string GetName()
    {
        Stage stage = new Stage();
        // A new Stage is created on every call, and the name depends on the language
        // AppUtil.getLangId() returns at that moment.
        return stage.getStageName(this.GvGKuniId, this.GvGStageId, AppUtil.getLangId());
    }
    
    /// <summary>
    /// 城がある状態かチェックする
    /// </summary>
    public bool IsBuilt()
    {
        // The check is inclusive: HP 500 counts as built, and 499 does not.
        return this.hp >= MIN_HP;
    }
    
    /// <summary>
    /// データベースのカラム名
    /// </summary>
    public class Column {
        public static string objectId = "objectId";
        public static string gvgKuniId = "gvgKuniId";
        public static string gvgStageId = "gvgStageId";
        public static string hp = "hp";
        public static string atk = "atk";
        public static string dfc = "dfc";
    }
}
