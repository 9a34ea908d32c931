// Stand-in for the Unity engine's UnityEngine.Object: Instantiate, Destroy (at the end of the frame), FindObjectOfType.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Object
	{
		internal bool destroyed;
		private string objName = "";

		public virtual string name { get { return objName; } set { objName = value; } }

		public static implicit operator bool(Object o) { return !IsNull(o); }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override bool Equals(object o) { return o is Object ob ? this == ob : (o == null && IsNull(this)); }
		public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
		/// <summary>
		/// Gives the bare name; Unity's ToString adds the type in brackets after it.
		/// </summary>
		public override string ToString() { return name; }

		internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static void Destroy(Object o) { if (!IsNull(o)) Engine.QueueDestroy(o); }
		public static void DontDestroyOnLoad(Object o)
		{
			GameObject g = o as GameObject ?? ((Component)o).gameObject;
			while (g.transform.parent != null) g = g.transform.parent.gameObject;
			Engine.Keep(g);
		}
		public static void DestroyImmediate(Object o) { if (!IsNull(o)) Engine.DestroyNow(o); }

		public static Object Instantiate(Object original) { return Engine.Clone(original, null, false); }
		public static T Instantiate<T>(T original) where T : Object { return (T)Engine.Clone(original, null, false); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			T copy = (T)Engine.Clone(original, null, false);
			Transform t = copy is GameObject g ? g.transform : ((Component)(Object)copy).transform;
			t.position = position;
			t.rotation = rotation;
			return copy;
		}
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
		{
			return (T)Engine.Clone(original, parent, worldPositionStays);
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (GameObject go in Engine.AllSceneObjects()) {
				if (!go.activeInHierarchy) continue;
				if (go is T t) list.Add(t);
				foreach (Component c in go.components) if (c is T tc && !(c is Behaviour b && !b.enabled)) list.Add(tc);
			}
			return list.ToArray();
		}
	}
}
