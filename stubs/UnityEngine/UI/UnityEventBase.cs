// Stand-in for UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems and UnityEngine.SceneManagement:
// values are kept, nothing is drawn; a click is Engine.Click.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public abstract partial class UnityEventBase
	{
		/// <summary>Stand-in only: number of runtime listeners.</summary>
		public abstract int Count { get; }
	}
}
