// Stand-in for the Unity engine (MonoBehaviour, coroutines, yield instructions).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public sealed partial class WaitUntil : CustomYieldInstruction
	{
		private readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}
}
