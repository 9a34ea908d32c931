// NCMB Unity SDK の NCMBQuery の代替 (動く置き換え): ゲームの呼び出しから書いたもの
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace NCMB
{
	// NCMBStore の行を絞り込み・並べ替え・ページ分けする検索
	public class NCMBQuery<T> where T : NCMBObject
	{
		private string className;
		// キー -> (演算子 -> 値). 条件はすべて AND
		private Dictionary<string, Dictionary<string, object>> where = new Dictionary<string, Dictionary<string, object>>();
		private List<NCMBQuery<T>> ors;
		private string order;
		private bool descending;
		private int limit = 100;

		public NCMBQuery(string className)
		{
			this.className = className;
		}

		public int Limit {
			get { return limit; }
			set { limit = Math.Min(value, 1000); }
		}

		public int Skip { get; set; }

		// どれかの検索に合う行
		public static NCMBQuery<T> Or(List<NCMBQuery<T>> queries)
		{
			NCMBQuery<T> query = new NCMBQuery<T>(queries[0].className);
			query.ors = new List<NCMBQuery<T>>(queries);
			return query;
		}

		public NCMBQuery<T> WhereEqualTo(string key, object value)
		{
			where[key] = new Dictionary<string, object>();
			return AddWhere(key, "$eq", value);
		}

		// その列がない行も合う
		public NCMBQuery<T> WhereNotEqualTo(string key, object value)
		{
			return AddWhere(key, "$ne", value);
		}

		public NCMBQuery<T> WhereGreaterThan(string key, object value)
		{
			return AddWhere(key, "$gt", value);
		}

		public NCMBQuery<T> WhereLessThan(string key, object value)
		{
			return AddWhere(key, "$lt", value);
		}

		public NCMBQuery<T> WhereContainedInArray(string key, IEnumerable values)
		{
			return AddWhere(key, "$in", values);
		}

		public NCMBQuery<T> OrderByAscending(string key)
		{
			order = key;
			descending = false;
			return this;
		}

		public NCMBQuery<T> OrderByDescending(string key)
		{
			order = key;
			descending = true;
			return this;
		}

		public void FindAsync(NCMBQueryCallback<T> callback)
		{
			NCMBException error = NCMBStore.Unreachable(className, "find");
			List<T> list = (error != null) ? null : NCMBStore.Run(false, () => {
				// This stub filters, sorts and pages rows in memory from the local store; the real
				// SDK sends the query to the server.
				IEnumerable<Dictionary<string, object>> rows = NCMBStore.Table(className).Where(Match);
				if (order != null) {
					Comparer<object> comparer = Comparer<object>.Create(NCMBStore.Order);
					rows = descending ? rows.OrderByDescending(r => Value(r, order), comparer) : rows.OrderBy(r => Value(r, order), comparer);
				}
				return rows.Skip(Skip).Take(limit).Select(r => (T)new NCMBObject(className, r)).ToList();
			});
			Engine.Post(() => callback(list, error));
		}

		// Limit と Skip は見ない
		public void CountAsync(NCMBCountCallback callback)
		{
			NCMBException error = NCMBStore.Unreachable(className, "count");
			int count = (error != null) ? 0 : NCMBStore.Run(false, () => NCMBStore.Table(className).Count(Match));
			Engine.Post(() => callback(count, error));
		}

		private NCMBQuery<T> AddWhere(string key, string op, object value)
		{
			if (!where.TryGetValue(key, out Dictionary<string, object> ops) || ops.ContainsKey("$eq")) {
				where[key] = ops = new Dictionary<string, object>();
			}
			ops[op] = NCMBStore.Normalize(value);
			return this;
		}

		private bool Match(Dictionary<string, object> row)
		{
			foreach (KeyValuePair<string, Dictionary<string, object>> pair in where) {
				row.TryGetValue(pair.Key, out object value);
				foreach (KeyValuePair<string, object> op in pair.Value) {
					int? c = NCMBStore.Compare(value, op.Value);
					bool ok;
					switch (op.Key) {
					case "$eq": ok = (c == 0); break;
					case "$ne": ok = (c != 0); break;
					case "$gt": ok = c > 0; break;
					case "$lt": ok = c < 0; break;
					default: ok = ((List<object>)op.Value).Any(x => NCMBStore.Compare(value, x) == 0); break;
					}
					if (!ok) {
						return false;
					}
				}
			}
			return (ors == null) || ors.Any(q => q.Match(row));
		}

		private static object Value(Dictionary<string, object> row, string key)
		{
			row.TryGetValue(key, out object value);
			return value;
		}
	}
}
