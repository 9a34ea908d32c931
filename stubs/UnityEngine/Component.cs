// Stand-in for the Unity engine's Component: attached to a GameObject of the object tree.
namespace UnityEngine
{
	public partial class Component : Object
	{
		private GameObject go;
		internal virtual void attach(GameObject g) { go = g; }

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go == null ? null : go.transform; } }
		public string tag { get { return go.tag; } set { go.tag = value; } }
		public override string name { get { return go == null ? base.name : go.name; } set { if (go == null) base.name = value; else go.name = value; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
	}
}
