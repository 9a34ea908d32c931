// Stand-in for the Unity engine (MonoBehaviour, coroutines, yield instructions).
using System;
using System.Collections;
using System.Reflection;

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
