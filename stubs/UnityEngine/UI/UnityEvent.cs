// Stand-in for UnityEngine.Events' UnityEvent: runtime listeners.
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public partial class UnityEvent : UnityEventBase
	{
		private readonly List<UnityAction> listeners = new List<UnityAction>();
		public override int Count { get { return listeners.Count; } }
		public void AddListener(UnityAction a) { listeners.Add(a); }
		/// <summary>
		/// Unity's Invoke also runs persistent listeners; here only those added through AddListener
		/// run.
		/// </summary>
		public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
	}
}
