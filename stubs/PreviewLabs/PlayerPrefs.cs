// PreviewLabs PlayerPrefs の代替 (動く置き換え): ゲームの呼び出しから書いたもの
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace PreviewLabs
{
	/// <summary>
	/// 型付きの値をメモリに持ち, Flush でファイルに書く. 最初の呼び出しで読む.
	/// ファイル: 1 行 1 キー "型\tキー\t値" (型は int, long, float, bool, string. \ \t \n \r はエスケープ).
	/// 代替だけの API: Path (既定: 環境変数 GVG_PREFS, なければ作業フォルダの playerprefs.txt. 設定すると読み直す).
	/// </summary>
	public static class PlayerPrefs
	{
		private static string path = Environment.GetEnvironmentVariable("GVG_PREFS") ?? "playerprefs.txt";
		private static Dictionary<string, object> prefs;

		public static string Path {
			get { return path; }
			set {
				path = value;
				prefs = null;
			}
		}

		private static Dictionary<string, object> Prefs {
			get {
				if (prefs == null) {
					prefs = new Dictionary<string, object>();
					if (File.Exists(path)) {
						foreach (string line in File.ReadAllLines(path)) {
							string[] parts = line.Split('\t');
							if (parts.Length == 3) {
								prefs[Unescape(parts[1])] = Parse(parts[0], Unescape(parts[2]));
							}
						}
					}
				}
				return prefs;
			}
		}

		public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
		public static void DeleteKey(string key) { Prefs.Remove(key); }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return HasKey(key) ? Convert.ToInt32(Prefs[key]) : defaultValue; }
		public static long GetLong(string key, long defaultValue) { return HasKey(key) ? Convert.ToInt64(Prefs[key]) : defaultValue; }
		public static float GetFloat(string key, float defaultValue) { return HasKey(key) ? Convert.ToSingle(Prefs[key]) : defaultValue; }
		public static bool GetBool(string key) { return HasKey(key) && Convert.ToBoolean(Prefs[key]); }
		public static string GetString(string key) { return HasKey(key) ? Convert.ToString(Prefs[key], CultureInfo.InvariantCulture) : ""; }

		public static void SetInt(string key, int value) { Prefs[key] = value; }
		public static void SetLong(string key, long value) { Prefs[key] = value; }
		public static void SetFloat(string key, float value) { Prefs[key] = value; }
		public static void SetBool(string key, bool value) { Prefs[key] = value; }
		public static void SetString(string key, string value) { Prefs[key] = value; }

		public static void Flush()
		{
			Flush(false);
		}

		// force: 強制的に保存 (この代替ではどちらも即座に書く)
		public static void Flush(bool force)
		{
			File.WriteAllLines(path, Prefs.Select(p => TypeName(p.Value) + "\t" + Escape(p.Key) + "\t" + Escape(Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
		}

		private static string TypeName(object value)
		{
			switch (value) {
			case int _: return "int";
			case long _: return "long";
			case float _: return "float";
			case bool _: return "bool";
			default: return "string";
			}
		}

		private static object Parse(string type, string text)
		{
			switch (type) {
			case "int": return int.Parse(text, CultureInfo.InvariantCulture);
			case "long": return long.Parse(text, CultureInfo.InvariantCulture);
			case "float": return float.Parse(text, CultureInfo.InvariantCulture);
			case "bool": return bool.Parse(text);
			default: return text;
			}
		}

		private static string Escape(string text)
		{
			return text.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		private static string Unescape(string text)
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			for (int i = 0; i < text.Length; i++) {
				char c = text[i];
				if (c == '\\' && i + 1 < text.Length) {
					c = text[++i];
					c = (c == 't') ? '\t' : (c == 'n') ? '\n' : (c == 'r') ? '\r' : c;
				}
				result.Append(c);
			}
			return result.ToString();
		}
	}
}
