// Stand-in for the Unity engine (MonoBehaviour, coroutines, yield instructions).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
	public sealed partial class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
}
