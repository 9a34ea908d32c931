// Stand-in for UnityEngine.Events' UnityEvent<T0>: runtime listeners.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public partial class UnityEvent<T0> : UnityEventBase
	{
		private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public override int Count { get { return listeners.Count; } }
		public void AddListener(UnityAction<T0> a) { listeners.Add(a); }
		/// <summary>
		/// Unity also calls persistent listeners here; this version runs only those added through
		/// AddListener.
		/// </summary>
		public void Invoke(T0 v) { foreach (UnityAction<T0> a in listeners.ToArray()) a(v); }
	}
}
