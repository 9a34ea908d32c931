// Stand-in for the Unity engine's Resources: data assets are JSON files under src/Resources (copied beside the
// program); a prefab with no file is a blank placeholder, a sprite a blank Sprite.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public static partial class Resources
	{
		private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		// folder of the data assets: Resources beside the program
		private static readonly string root = Path.Combine(AppContext.BaseDirectory, "Resources");

		internal static void clearCache() { cache.Clear(); }

		public static Object Load(string path) { return Load(path, null); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		public static Object Load(string path, Type type)
		{
			string key = path + "|" + (type == null ? "" : type.Name);
			Object o;
			if (cache.TryGetValue(key, out o) && !Object.IsNull(o)) return o;
			o = make(path, type);
			cache[key] = o;
			return o;
		}

		private static Object make(string path, Type type)
		{
			string last = path.Substring(path.LastIndexOf('/') + 1);
			string file = Path.Combine(root, path + ".json");
			if (File.Exists(file)) {
				Type t = type != null && typeof(ScriptableObject).IsAssignableFrom(type) ? type : Engine.FindType("Entity_" + last);
				if (t != null) {
					Object asset = (Object)JsonUtility.FromJson(File.ReadAllText(file), t);
					asset.name = last;
					return asset;
				}
			}
			if (type == typeof(Sprite)) return new Sprite { name = last };
			if (type == typeof(RuntimeAnimatorController)) return new RuntimeAnimatorController { name = last };
			// A component type with no data file gives null here; Unity would give that component
			// from the root object of the prefab.
			if (type != null && typeof(Component).IsAssignableFrom(type)) return null;
			if (type != null && type != typeof(GameObject) && type != typeof(Object)) return null;
			return new GameObject(last, true) { IsPlaceholder = true };
		}

		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			var list = new List<Object>();
			foreach (GameObject g in Engine.AllSceneObjects()) {
				if (type.IsInstanceOfType(g)) list.Add(g);
				list.AddRange(g.components.Where(c => type.IsInstanceOfType(c)));
			}
			list.AddRange(cache.Values.Where(v => type.IsInstanceOfType(v)));
			return list.ToArray();
		}
	}
}
