using System;
using System.Collections.Generic;
using PreviewLabs;

/// <summary>
/// GvGの通知情報を扱うクラス
/// </summary>
public class GvGNotification
{
	private string objectId;
	private int stringId;
	private Dictionary<string, object> dic;
	private DateTime createDate;
	
	/// <summary>
	/// キー
	/// </summary>
	public class Key
	{
		// 大名ID
		public static string daimyoId = "daimyoId";
		// 国ID
		public static string kuniId = "kuniId";
		// 文字列
		public static string String = "string";
	}
	
	/// <summary>
	/// カラム
	/// </summary>
	public class Column
	{
		// メッセージID
		public static string stringId = "stringId";
		// 置き換え情報
		public static string dictionary = "dictionary";
		// 作成日時
		public static string createDate = "createDate";
	}
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name="objectId">オブジェクトID</param>
	/// <param name="stringId">メッセージID</param>
	/// <param name="dic">置き換えるキーと文字列</param>
	/// <param name="dateTime">記録日時</param>
	public GvGNotification(
		string objectId,
		int stringId,
		Dictionary<string, object> dic,
		DateTime? dateTime = null)
	{
		this.objectId = objectId;
		this.stringId = stringId;
		this.dic = dic;
		// Without a date, createDate stays at DateTime.MinValue.
		if (dateTime.HasValue) {
			this.createDate = dateTime.Value;
		}
	}
	
	/// <summary>
	/// テーブル名
	/// </summary>
	public static string Table {
		get {
			return GvGDataStore.getDBTableName("gvgNotification");
		}
	}
	
	/// <summary>
	/// オブジェクトIDを取得します
	/// </summary>
	/// <value>オブジェクトID</value>
	public string ObjectId {
		get {
			return this.objectId;
		}
	}
	
	/// <summary>
	/// 作成日時を取得します
	/// </summary>
	/// <value>作成日時</value>
	public DateTime CreateDate {
		get {
			return this.createDate;
		}
	}
	
	/// <summary>
	/// 変換後の文字列を取得します
	/// </summary>
	/// <returns>変換後文字列</returns>
	/// <param name="format">置き換える文字列</param>
	public string getString(string format = null)
	{
		if (format == null) {
			format = Message.GetMessage(stringId);
		}
		// Placeholders are filled in dictionary enumeration order, so {0} takes the first key, {1}
		// the second; keys must be stored in the order the template expects.
		List<string> args = new List<string>();
		foreach (string key in this.dic.Keys) {
			args.Add(this.getData(key));
		}
		// A template with more placeholders than keys throws FormatException; extra keys are
		// ignored.
		return string.Format(format, args.ToArray());
	}
	
	/// <summary>
	/// データを取得します。
	/// </summary>
	/// <returns>データ</returns>
	/// <param name="key">キー</param>
	private string getData(string key)
	{
		// Keys are matched by prefix, so "daimyoId2" or "kuniId_from" also resolve as clan or
		// province names. Keys starting with "string" are checked first.
		if (key.IndexOf(GvGNotification.Key.String) == 0) {
			return this.dic[key].ToString();
		} else if (key.IndexOf(GvGNotification.Key.daimyoId) == 0) {
			// Convert.ToInt32 accepts boxed longs or numeric strings from the store, but throws on
			// null or on non-numeric text.
			return Daimyo.getClanName(Convert.ToInt32(this.dic[key]));
		} else if (key.IndexOf(GvGNotification.Key.kuniId) == 0) {
			return KuniInfo.GetKuniName(Convert.ToInt32(this.dic[key]));
		} else {
			return this.dic[key].ToString();
		}
	}
}
