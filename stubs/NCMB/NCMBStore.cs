// NCMB Unity SDK の代替 (動く置き換え): ゲームの呼び出しから書いたもの. サーバーの代わりのデータ置き場
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Threading;
using UnityEngine;

namespace NCMB
{
	/// <summary>
	/// 代替だけの API. 全クラスの行を JSON ファイル (Path) に置き, 操作のたびにロックして読み直し・書き戻す
	/// (同じファイルを複数プロセスで共有できる). ファイルがなければ NCMB/seed.json (アセンブリの横) から始める.
	/// 形式: { "クラス名": [ { "列": 値, ... }, ... ], ... }. 日付は {"__type":"Date","iso":"2026-12-01T00:00:00.000Z"}.
	/// 保存ファイルの行は "objectId", "createDate" も持つ (seed の行にはなくてよい).
	/// </summary>
	public static class NCMBStore
	{
		internal const string ObjectIdKey = "objectId";
		internal const string CreateDateKey = "createDate";
		private const string DateFormat = "yyyy-MM-dd'T'HH:mm:ss.fff'Z'";

		private static readonly object sync = new object();
		private static string path = Environment.GetEnvironmentVariable("GVG_NCMB_STORE") ?? "ncmb-store.json";
		private static Dictionary<string, List<Dictionary<string, object>>> tables;
		private static string lastText;

		// 保存ファイル (既定: 環境変数 GVG_NCMB_STORE, なければ作業フォルダの ncmb-store.json). 設定すると Reset する
		public static string Path {
			get { return path; }
			set {
				path = value;
				Reset();
			}
		}

		// メモリを捨てる. 次の操作でファイル (なければ seed) から読み直す
		public static void Reset()
		{
			lock (sync) {
				tables = null;
				lastText = null;
			}
		}

		// ロックを取り, 変わっていれば読み直して op を行い, write なら書き戻す
		internal static T Run<T>(bool write, Func<T> op)
		{
			lock (sync) {
				using (FileStream fileLock = OpenLock()) {
					if (File.Exists(path)) {
						string text = File.ReadAllText(path);
						if (tables == null || text != lastText) {
							tables = Parse(text);
							lastText = text;
						}
					} else {
						string seed = System.IO.Path.Combine(AppContext.BaseDirectory, "NCMB", "seed.json");
						tables = File.Exists(seed) ? Parse(File.ReadAllText(seed)) : new Dictionary<string, List<Dictionary<string, object>>>();
						write = true;
					}
					T result = op();
					if (write) {
						lastText = ToJson(tables, true);
						File.WriteAllText(path + ".tmp", lastText);
						File.Move(path + ".tmp", path, true);
					}
					return result;
				}
			}
		}

		private static FileStream OpenLock()
		{
			while (true) {
				try {
					return new FileStream(path + ".lock", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
				} catch (IOException) {
					Thread.Sleep(2);
				}
			}
		}

		internal static List<Dictionary<string, object>> Table(string className)
		{
			if (!tables.TryGetValue(className, out List<Dictionary<string, object>> rows)) {
				tables[className] = rows = new List<Dictionary<string, object>>();
			}
			return rows;
		}

		// サーバー時刻 (UTC)
		internal static DateTime Now()
		{
			return (DateTime)Normalize(DateTime.UtcNow);
		}

		internal static string NewId()
		{
			const string chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz";
			return new string(Enumerable.Range(0, 16).Select(i => chars[System.Random.Shared.Next(chars.Length)]).ToArray());
		}

		// 通信が切れた代わり (テストだけが設定する): (クラス名, "save"|"delete"|"find"|"count") が真なら操作せず通信エラーを返す
		internal static Func<string, string, bool> Offline;

		/// <summary>
		/// Offline exists only in this stub; the real SDK reports network errors from actual
		/// requests.
		/// </summary>
		internal static NCMBException Unreachable(string className, string op)
		{
			return (Offline != null && Offline(className, op)) ? new NCMBException("E100001", "Network unreachable.") : null;
		}

		internal static NCMBException NotFound()
		{
			return new NCMBException("E404001", "No data available.");
		}

		// コールバックは後のフレームでメインスレッドに返す
		internal static void Reply(NCMBCallback callback, NCMBException e)
		{
			if (callback != null) {
				Engine.Post(() => callback(e));
			}
		}

		internal static bool IsSystemKey(string key)
		{
			return key == ObjectIdKey || key == CreateDateKey;
		}

		// 保存できる形へ: 整数 -> long, 小数 -> double, 日付 (ミリ秒まで), 配列 -> List, 連想配列 -> Dictionary
		internal static object Normalize(object value)
		{
			switch (value) {
			case null: case string _: case bool _: case long _: case double _:
				return value;
			case float f:
				return double.Parse(f.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
			case DateTime d:
				return new DateTime(d.Ticks - d.Ticks % TimeSpan.TicksPerMillisecond, DateTimeKind.Unspecified);
			case Enum _: case sbyte _: case byte _: case short _: case ushort _: case int _: case uint _: case ulong _:
				return Convert.ToInt64(value);
			case decimal m:
				return (double)m;
			case IDictionary dic:
				Dictionary<string, object> result = new Dictionary<string, object>();
				foreach (DictionaryEntry entry in dic) {
					result[entry.Key.ToString()] = Normalize(entry.Value);
				}
				return result;
			case IEnumerable list:
				return list.Cast<object>().Select(Normalize).ToList();
			default:
				return value.ToString();
			}
		}

		internal static object Clone(object value)
		{
			switch (value) {
			case Dictionary<string, object> dic:
				return dic.ToDictionary(p => p.Key, p => Clone(p.Value));
			case List<object> list:
				return list.Select(Clone).ToList();
			default:
				return value;
			}
		}

		// 数は型を問わず数として, 日付は日付, 文字列は序数で比べる. 比べられなければ null
		internal static int? Compare(object a, object b)
		{
			if (a == null || b == null) {
				return (a == b) ? 0 : (int?)null;
			}
			if (Rank(a) == 1 && Rank(b) == 1) {
				return (a is long x && b is long y) ? x.CompareTo(y) : Convert.ToDouble(a).CompareTo(Convert.ToDouble(b));
			}
			if (a.GetType() != b.GetType()) {
				return null;
			}
			if (a is string s) {
				return string.CompareOrdinal(s, (string)b);
			}
			if (a is IComparable c) {
				return c.CompareTo(b);
			}
			return (ToJson(a, false) == ToJson(b, false)) ? 0 : (int?)null;
		}

		// 並べ替え用: null, 数, 文字列, 連想配列, 配列, bool, 日付 の順
		internal static int Order(object a, object b)
		{
			int rank = Rank(a) - Rank(b);
			return (rank != 0) ? rank : (Compare(a, b) ?? 0);
		}

		private static int Rank(object value)
		{
			switch (value) {
			case null: return 0;
			case long _: case double _: return 1;
			case string _: return 2;
			case Dictionary<string, object> _: return 3;
			case List<object> _: return 4;
			case bool _: return 5;
			default: return 6;
			}
		}

		private static Dictionary<string, List<Dictionary<string, object>>> Parse(string text)
		{
			Dictionary<string, List<Dictionary<string, object>>> result = new Dictionary<string, List<Dictionary<string, object>>>();
			DateTime now = Now();
			using (JsonDocument doc = JsonDocument.Parse(text)) {
				foreach (JsonProperty table in doc.RootElement.EnumerateObject()) {
					List<Dictionary<string, object>> rows = new List<Dictionary<string, object>>();
					foreach (JsonElement element in table.Value.EnumerateArray()) {
						Dictionary<string, object> row = (Dictionary<string, object>)Read(element);
						// seed の行には ID と日時を振る
						if (!row.ContainsKey(ObjectIdKey)) {
							row[ObjectIdKey] = NewId();
						}
						if (!row.ContainsKey(CreateDateKey)) {
							row[CreateDateKey] = now;
						}
						rows.Add(row);
					}
					result[table.Name] = rows;
				}
			}
			return result;
		}

		private static object Read(JsonElement element)
		{
			switch (element.ValueKind) {
			case JsonValueKind.Object:
				if (element.TryGetProperty("__type", out JsonElement type) && type.GetString() == "Date") {
					DateTime date = DateTime.Parse(element.GetProperty("iso").GetString(), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal);
					return DateTime.SpecifyKind(date, DateTimeKind.Unspecified);
				}
				return element.EnumerateObject().ToDictionary(p => p.Name, p => Read(p.Value));
			case JsonValueKind.Array:
				return element.EnumerateArray().Select(Read).ToList();
			case JsonValueKind.String:
				return element.GetString();
			case JsonValueKind.Number:
				return element.TryGetInt64(out long n) ? (object)n : element.GetDouble();
			case JsonValueKind.True:
				return true;
			case JsonValueKind.False:
				return false;
			default:
				return null;
			}
		}

		private static string ToJson(object value, bool indented)
		{
			using (MemoryStream stream = new MemoryStream()) {
				JsonWriterOptions options = new JsonWriterOptions { Indented = indented, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options)) {
					Write(writer, value);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		private static void Write(Utf8JsonWriter writer, object value)
		{
			switch (value) {
			case null:
				writer.WriteNullValue();
				break;
			case string s:
				writer.WriteStringValue(s);
				break;
			case bool b:
				writer.WriteBooleanValue(b);
				break;
			case long n:
				writer.WriteNumberValue(n);
				break;
			case double d:
				// 読み直しても double に戻るよう小数点を付ける
				string text = d.ToString("R", CultureInfo.InvariantCulture);
				writer.WriteRawValue(text.IndexOfAny(new[] { '.', 'E' }) < 0 ? text + ".0" : text);
				break;
			case DateTime date:
				writer.WriteStartObject();
				writer.WriteString("__type", "Date");
				writer.WriteString("iso", date.ToString(DateFormat, CultureInfo.InvariantCulture));
				writer.WriteEndObject();
				break;
			case IDictionary dic:
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in dic) {
					writer.WritePropertyName(entry.Key.ToString());
					Write(writer, entry.Value);
				}
				writer.WriteEndObject();
				break;
			case IEnumerable list:
				writer.WriteStartArray();
				foreach (object item in list) {
					Write(writer, item);
				}
				writer.WriteEndArray();
				break;
			}
		}
	}
}
