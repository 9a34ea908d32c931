// Stand-in for the Unity engine: Time, Debug, Application, Camera, renderers, audio, physics (all plain: values kept,
// nothing drawn, played or simulated).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>Unity's own PlayerPrefs: a store of its own, apart from PreviewLabs' (kept in memory only).</summary>
	public static partial class PlayerPrefs
	{
		private static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		public static int GetInt(string key) { int v; return ints.TryGetValue(key, out v) ? v : 0; }
	}
}
