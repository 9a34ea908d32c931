/*
 * Holds one fort record: object id, kuni, stage and fort ids, a display name, and HP, ATK and DFC,
 * plus the table and column names that go with it. GvGMenuNaiseiSlot finds a fort's tile by
 * GvGTorideId as a string and picks its sprite from HP measured against 10000. GvGMenuNaiseiArea
 * shows the name and stats with caps of 10000 HP and 1000 ATK and DFC.
 */
using UnityEngine;

/// <summary>
/// Gvg 砦のデータ
/// </summary>
public class GvGToride
{
    private string objectId;
    private int gvgKuniId;
    private int gvgStageId;
    private int gvgTorideId;
    private string gvgTorideName;
    private int hp;
    private int atk;
    private int dfc;

    /// <summary>
    /// Stores every argument as given through the properties. Nothing is validated.
    /// </summary>
    public GvGToride(string ObjectId, int GvGKuniId, int GvGStageId, int GvGTorideId, string GvGTorideName, int HP, int ATK, int DFC)
    {
        this.ObjectId = ObjectId;
        this.GvGKuniId = GvGKuniId;
        this.GvGStageId = GvGStageId;
        this.GvGTorideId = GvGTorideId;
        this.GvGTorideName = GvGTorideName;
        this.HP = HP;
        this.ATK = ATK;
        this.DFC = DFC;
    }

    /// <summary>
    /// テーブル名
    /// </summary>
    public static string Table
    {
        // GvGDataStore resolves the name on every read.
        get { return GvGDataStore.getDBTableName("gvgToride"); }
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

    /// <summary>
    /// Must equal the GameObject name of a tile under Preview. When a fort is placed on an empty
    /// tile, the id comes from Int32.Parse of that tile's name.
    /// </summary>
    public int GvGTorideId
    {
        get { return gvgTorideId; }
        set { gvgTorideId = value; }
    }

    /// <summary>
    /// Shown directly as the fort's name in the existing-building panel. Castles use a stage name
    /// instead.
    /// </summary>
    public string GvGTorideName
    {
        get { return gvgTorideName; }
        set { gvgTorideName = value; }
    }

    /// <summary>
    /// There is no upper bound here, but elsewhere HP is drawn against 10000, so 8000 or more
    /// already picks the large fort sprite.
    /// </summary>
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
    /// データベースのカラム名
    /// </summary>
    public class Column {
        /// <summary>
        /// The column names follow the castle's set and add gvgTorideId and gvgTorideName.
        /// </summary>
        public static string objectId = "objectId";
        public static string gvgKuniId = "gvgKuniId";
        public static string gvgStageId = "gvgStageId";
        public static string gvgTorideId = "gvgTorideId";
        public static string gvgTorideName = "gvgTorideName";
        public static string hp = "hp";
        public static string atk = "atk";
        public static string dfc = "dfc";
    }
}
