/*
 * Holds one GvG period record: its dates, scenario, maintenance flag, per-platform version
 * strings, map update counter, attack limit and clear result. The constructor copies its arguments
 * into private fields and parses the clear result from a comma-separated string through
 * initClearInfo. getClearInfoString builds that same three-part string, so the two round-trip.
 * Column and Table supply the column names and the table name used to store the record.
 */
using System;
public class GvGInfo
{
    private string objectId;
    private DateTime startDate;
    private DateTime endDate;
    private int scenarioId;
    private bool isMaintenance;
    private string versionIOS;
    private string versionAndroid;
    private int mapUpdateCounter;
    private int clearYear;
    private int clearSeasonId;
    private int clearDaimyoId;
    private int maxAttackKuni;

    public GvGInfo(string objectId, DateTime startDate, DateTime endDate, int scenarioId, bool isMaintenance, string versionIOS, string versionAndroid, int mapUpdateCounter, string clearInfo, int maxAttackKuni)
    {
        this.objectId = objectId;
        this.startDate = startDate;
        this.endDate = endDate;
        this.scenarioId = scenarioId;
        this.isMaintenance = isMaintenance;
        this.versionIOS = versionIOS;
        this.versionAndroid = versionAndroid;
        this.mapUpdateCounter = mapUpdateCounter;
        this.maxAttackKuni = maxAttackKuni;
        this.initClearInfo(clearInfo);
    }

    /// <summary>
    /// Names that match the constructor's parameters; clearInfo stands for the combined string that
    /// initClearInfo parses into three fields.
    /// </summary>
    public class Column
    {
        public static string objectId = "objectId";
        public static string startDate = "startDate";
        public static string endDate = "endDate";
        public static string scenarioId = "scenarioId";
        public static string isMaintenance = "isMaintenance";
        public static string versionIOS = "versionIOS";
        public static string versionAndroid = "versionAndroid";
        public static string mapUpdateCounter = "mapUpdateCounter";
        public static string clearInfo = "clearInfo";
        public static string maxAttackKuni = "maxAttackKuni";
    }

    public static string Table
    {
        // The name is resolved through GvGDataStore on every read rather than cached.
        get { return GvGDataStore.getDBTableName("gvgInfo"); }
    }

    public string ObjectId
    {
        get { return this.objectId; }
    }
    public DateTime StartDate
    {
        get { return this.startDate; }
    }
    public DateTime EndDate
    {
        get { return this.endDate; }
    }
    public int ScenarioId
    {
        get { return this.scenarioId; }
    }
    public bool IsMaintenance
    {
        get { return this.isMaintenance; }
    }
    public string VersionIOS
    {
        get { return this.versionIOS; }
    }
    public string VersionAndroid
    {
        get { return this.versionAndroid; }
    }
    public int MapUpdateCounter
    {
        get { return this.mapUpdateCounter; }
    }
    public int ClearYear
    {
        get { return this.clearYear; }
    }
    public int ClearSeasonId
    {
        get { return this.clearSeasonId; }
    }
    public int ClearDaimyoId
    {
        get { return this.clearDaimyoId; }
    }
    public bool IsClear
    {
        // If clearInfo did not split into exactly three parts, clearDaimyoId keeps its default of
        // 0, so this reports false.
        get { return ClearDaimyoId != 0; }
    }
    public int MaxAttackKuni
    {
        get { return this.maxAttackKuni; }
    }

    public void initClearInfo(string clearInfo)
    {
        // A null clearInfo throws here, and a non-numeric part makes Convert.ToInt32 throw a
        // FormatException.
        string[] split = clearInfo.Split(',');
        // Only exactly three parts are accepted: "1560,2,17" sets year 1560, season 2 and daimyo
        // 17, while "1,2" or "" leaves all three fields unchanged.
        if (split.Length == 3)
        {
            this.clearYear = Convert.ToInt32(split[0]);
            this.clearSeasonId = Convert.ToInt32(split[1]);
            this.clearDaimyoId = Convert.ToInt32(split[2]);
        }
    }

    public static string getClearInfoString(int year, int seasonId, int daimyoId)
    {
        // For example, (1560, 2, 17) gives "1560,2,17", the form initClearInfo expects.
        return string.Format("{0},{1},{2}", year, seasonId, daimyoId);
    }
}
