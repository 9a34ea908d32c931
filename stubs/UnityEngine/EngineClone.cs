// Stand-in for the Unity engine's Instantiate: a copy of the object tree with its components and serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Engine
	{
		internal static Object Clone(Object original, Transform parent, bool worldPositionStays)
		{
			GameObject src = original as GameObject ?? ((Component)original).gameObject;
			var map = new Dictionary<Object, Object>();
			GameObject copy = CopyTree(src, map);
			copy.name = src.name + "(Clone)";
			foreach (var pair in map) {
				if (pair.Key is Component c && !(c is Transform)) CopyFields(c, (Component)pair.Value, map);
			}
			MarkScene(copy);
			AddRoot(copy);
			copy.transform.localPosition = src.transform.localPosition;
			if (parent != null) copy.transform.SetParent(parent, worldPositionStays);
			else OnActivated(copy);
			return original is GameObject ? copy : map[original];
		}

		private static void MarkScene(GameObject g)
		{
			g.isAsset = false;
			foreach (Transform t in g.transform.children) MarkScene(t.gameObject);
		}

		private static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
		{
			GameObject g = new GameObject(src.name, true) { IsPlaceholder = src.IsPlaceholder, tag = src.tag, layer = src.layer };
			if (!src.activeSelf) g.SetActive(false);
			map[src] = g;
			RectTransform st = (RectTransform)src.transform, gt = (RectTransform)g.transform;
			map[st] = gt;
			gt.localPosition = st.localPosition; gt.localScale = st.localScale; gt.rotation = st.rotation; gt.sizeDelta = st.sizeDelta;
			foreach (Component c in src.components) {
				if (c is Transform || c.destroyed) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.attach(g);
				g.components.Add(n);
				map[c] = n;
			}
			foreach (Transform child in src.transform.children) {
				if (child.destroyed) continue;
				GameObject cg = CopyTree(child.gameObject, map);
				cg.transform.SetParent(gt, false);
			}
			return g;
		}

		private static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
			for (Type t = from.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType) {
				bool engineType = t.Assembly == typeof(Engine).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsNotSerialized) continue;
					if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
					object v = f.GetValue(from);
					// UnityEvent fields are skipped, so the clone keeps the event its constructor
					// made; Unity copies their serialized persistent listeners.
					if (v is Events.UnityEventBase) continue;
					f.SetValue(to, Remap(v, map));
				}
			}
		}

		private static object Remap(object v, Dictionary<Object, Object> map)
		{
			if (v is Object o) { Object r; return map.TryGetValue(o, out r) ? r : o; }
			if (v is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType())) {
				Array n = (Array)a.Clone();
				for (int i = 0; i < n.Length; i++) n.SetValue(Remap(n.GetValue(i), map), i);
				return n;
			}
			if (v is IList l && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>)) {
				IList n = (IList)Activator.CreateInstance(v.GetType());
				foreach (object x in l) n.Add(Remap(x, map));
				return n;
			}
			// Any other reference, such as an instance of a serializable class, is shared with the
			// original, where Unity gives the clone its own copy.
			return v;
		}
	}
}
