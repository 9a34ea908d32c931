// Stand-in for the Unity engine's own PlayerPrefs (a store apart from PreviewLabs'): what is set is kept in memory.
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class PlayerPrefs
	{
		private static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		public static int GetInt(string key) { int v; return ints.TryGetValue(key, out v) ? v : 0; }
		public static void SetInt(string key, int value) { ints[key] = value; }
	}
}
