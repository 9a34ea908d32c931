// Stand-in for the Unity engine's Coroutine: its stack of iterators, resumed by the frame loop (Engine).
using System.Collections;

namespace UnityEngine
{
	public sealed partial class Coroutine
	{
		internal MonoBehaviour owner;
		internal readonly System.Collections.Generic.Stack<IEnumerator> stack = new System.Collections.Generic.Stack<IEnumerator>();
		internal object waiting;
		internal float waitUntil;
		internal int yieldFrame;
		internal bool done;
	}
}
