// Stand-in for the Unity engine's Transform: hierarchy and plain positions (no rotation maths).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		private Transform parentT;

		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = new Vector3(1, 1, 1);
		public Quaternion rotation { get; set; } = Quaternion.identity;

		public Vector3 position
		{
			// World position is the local positions of the object and its parents added up,
			// ignoring their scale, which Unity applies.
			get { return parentT == null ? localPosition : parentT.position + localPosition; }
			set { localPosition = parentT == null ? value : value - parentT.position; }
		}

		public Transform parent { get { return parentT; } set { SetParent(value, true); } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return new List<Transform>(children).GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			Vector3 world = position;
			if (parentT != null) parentT.children.Remove(this);
			else Engine.RemoveRoot(gameObject);
			parentT = p;
			if (p != null) p.children.Add(this);
			else if (!gameObject.isAsset) Engine.AddRoot(gameObject);
			if (worldPositionStays) position = world;
			if (gameObject.activeInHierarchy) Engine.OnActivated(gameObject);
		}

		public void SetAsLastSibling()
		{
			if (parentT == null) return;
			parentT.children.Remove(this);
			parentT.children.Add(this);
		}
		public void SetSiblingIndex(int index)
		{
			if (parentT == null) return;
			parentT.children.Remove(this);
			parentT.children.Insert(System.Math.Min(System.Math.Max(index, 0), parentT.children.Count), this);
		}

		/// <summary>Finds a child by name or by path "a/b"; a placeholder grows what is missing.</summary>
		public Transform Find(string n)
		{
			Transform cur = this;
			foreach (string part in n.Split('/')) {
				Transform next = null;
				foreach (Transform c in cur.children) if (!c.destroyed && c.name == part) { next = c; break; }
				if (next == null) {
					if (!cur.gameObject.IsPlaceholder) return null;
					GameObject g = new GameObject(part, true) { IsPlaceholder = true };
					g.isAsset = cur.gameObject.isAsset;
					g.transform.SetParent(cur, false);
					next = g.transform;
				}
				cur = next;
			}
			return cur;
		}
	}
}
