// Stand-in for the Unity engine's WaitUntil (a coroutine resumes when the condition holds).
using System;

namespace UnityEngine
{
	public sealed partial class WaitUntil : CustomYieldInstruction
	{
		private readonly Func<bool> predicate;
		public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return !predicate(); } }
	}
}
