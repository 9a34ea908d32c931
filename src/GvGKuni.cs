/// <summary>
/// GvGの国 (国と治める大名)
/// </summary>
public class GvGKuni
{
	public int gvgKuniId;
	public int gvgDaimyoId;

	public GvGKuni(int gvgKuniId, int gvgDaimyoId)
	{
		this.gvgKuniId = gvgKuniId;
		this.gvgDaimyoId = gvgDaimyoId;
	}

	/// <summary>
	/// テーブル名
	/// </summary>
	public static string Table
	{
		get { return GvGDataStore.getDBTableName("gvgKuni"); }
	}

	/// <summary>
	/// データベースのカラム名
	/// </summary>
	public class Column
	{
		public static string gvgKuniId = "gvgKuniId";
		public static string gvgDaimyoId = "gvgDaimyoId";
	}
}
