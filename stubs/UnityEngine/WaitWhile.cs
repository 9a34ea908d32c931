// Stand-in for the Unity engine's WaitWhile (a coroutine resumes when the condition fails).
using System;

namespace UnityEngine
{
	public sealed partial class WaitWhile : CustomYieldInstruction
	{
		private readonly Func<bool> predicate;
		public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
		public override bool keepWaiting { get { return predicate(); } }
	}
}
