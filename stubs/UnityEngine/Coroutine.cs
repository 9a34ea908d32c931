// Stand-in for the Unity engine (MonoBehaviour, coroutines, yield instructions).
using System;
using System.Collections;
using System.Reflection;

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
