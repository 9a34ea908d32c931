// NCMB Unity SDK の NCMBObject の代替 (動く置き換え): ゲームの呼び出しから書いたもの
using System;
using System.Collections.Generic;

namespace NCMB
{
	// 1 行分のデータ. 保存は NCMBStore へ即時反映し, コールバックは次のフレームで返す
	public class NCMBObject
	{
		private string className;
		private Dictionary<string, object> fields = new Dictionary<string, object>();
		private HashSet<string> dirty = new HashSet<string>();         // 作成・取得後に代入したキー
		private Dictionary<string, long> increments = new Dictionary<string, long>();

		public NCMBObject(string className)
		{
			this.className = className;
		}

		// 検索結果から作る (dirty なし)
		internal NCMBObject(string className, Dictionary<string, object> row) : this(className)
		{
			foreach (KeyValuePair<string, object> pair in row) {
				if (!NCMBStore.IsSystemKey(pair.Key)) {
					fields[pair.Key] = NCMBStore.Clone(pair.Value);
				}
			}
			Fill(row);
		}

		public string ObjectId { get; set; }
		public DateTime? CreateDate { get; set; }

		public object this[string key] {
			get { return fields[key]; }
			set {
				fields[key] = value;
				dirty.Add(key);
			}
		}

		public bool ContainsKey(string key)
		{
			return fields.ContainsKey(key);
		}

		// 保存時にサーバー側の値へ加算する
		public void Increment(string key, long amount = 1)
		{
			increments.TryGetValue(key, out long now);
			increments[key] = now + amount;
		}

		public void SaveAsync()
		{
			SaveAsync(null);
		}

		// ObjectId なし: 全項目を登録. あり: 代入したキーと加算だけを更新
		public void SaveAsync(NCMBCallback callback)
		{
			// This stub writes to the local NCMBStore file on the calling thread; the real SDK
			// sends the save to the NCMB server.
			NCMBException error = NCMBStore.Unreachable(className, "save") ?? NCMBStore.Run(true, () => {
				List<Dictionary<string, object>> rows = NCMBStore.Table(className);
				DateTime now = NCMBStore.Now();
				Dictionary<string, object> row;
				if (ObjectId == null) {
					row = new Dictionary<string, object>();
					row[NCMBStore.ObjectIdKey] = NCMBStore.NewId();
					row[NCMBStore.CreateDateKey] = now;
					rows.Add(row);
				} else {
					row = rows.Find(r => ObjectId.Equals(r[NCMBStore.ObjectIdKey]));
					if (row == null) {
						return NCMBStore.NotFound();
					}
				}
				foreach (string key in dirty) {
					row[key] = NCMBStore.Normalize(fields[key]);
				}
				foreach (KeyValuePair<string, long> pair in increments) {
					row.TryGetValue(pair.Key, out object value);
					row[pair.Key] = (value is double d) ? (object)(d + pair.Value) : Convert.ToInt64(value ?? 0L) + pair.Value;
					fields[pair.Key] = row[pair.Key];
				}
				Fill(row);
				dirty.Clear();
				increments.Clear();
				return null;
			});
			NCMBStore.Reply(callback, error);
		}

		public void DeleteAsync()
		{
			DeleteAsync(null);
		}

		public void DeleteAsync(NCMBCallback callback)
		{
			NCMBException error = NCMBStore.Unreachable(className, "delete") ?? NCMBStore.Run(true, () => {
				int removed = NCMBStore.Table(className).RemoveAll(r => ObjectId != null && ObjectId.Equals(r[NCMBStore.ObjectIdKey]));
				return (removed == 0) ? NCMBStore.NotFound() : null;
			});
			NCMBStore.Reply(callback, error);
		}

		private void Fill(Dictionary<string, object> row)
		{
			ObjectId = (string)row[NCMBStore.ObjectIdKey];
			CreateDate = (DateTime)row[NCMBStore.CreateDateKey];
		}
	}
}
