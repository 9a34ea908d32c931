using System;

/// <summary>
/// 合戦時間 (開始時刻 HHmm とその長さ[分])
/// 時刻は GvGMainTimer.Now の時計で見る
/// </summary>
public class GvGKassenTime
{
	private int startTime;
	private int kassenMinutes;

	public GvGKassenTime(int StartTime, int KassenMinutes)
	{
		this.StartTime = StartTime;
		this.kassenMinutes = KassenMinutes;
	}

	/// <summary>
	/// テーブル名
	/// </summary>
	public static string Table
	{
		get { return GvGDataStore.getDBTableName("gvgKassenTime"); }
	}

	public int StartTime
	{
		get { return startTime; }
		set { startTime = value; }
	}

	/// <summary>
	/// 当日の開始日時 (例: 2100 なら now の日付の 21:00)
	/// </summary>
	public DateTime getStartDateTime(DateTime now)
	{
		return now.Date.AddHours(startTime / 100).AddMinutes(startTime % 100);
	}

	/// <summary>
	/// 翌日の開始日時
	/// </summary>
	public DateTime getStartDateTimeTomorrow(DateTime now)
	{
		return getStartDateTime(now).AddDays(1);
	}

	/// <summary>
	/// 当日の終了日時
	/// </summary>
	public DateTime getEndDateTime(DateTime now)
	{
		return getStartDateTime(now).AddMinutes(kassenMinutes);
	}

	/// <summary>
	/// データベースのカラム名
	/// </summary>
	public class Column
	{
		public static string startTime = "startTime";
		public static string kassenMinutes = "kassenMinutes";
	}
}
