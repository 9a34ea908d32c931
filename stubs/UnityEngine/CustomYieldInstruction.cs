// Stand-in for the Unity engine's CustomYieldInstruction (a coroutine waits while keepWaiting).
using System.Collections;

namespace UnityEngine
{
	public abstract partial class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public void Reset() { }
	}
}
