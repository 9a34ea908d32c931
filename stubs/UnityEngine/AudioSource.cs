// Stand-in for the Unity engine: Time, Debug, Application, Camera, renderers, audio, physics (all plain: values kept,
// nothing drawn, played or simulated).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class AudioSource : Behaviour
	{
		/// <summary>Stand-in only: how many times Play was called.</summary>
		public int PlayCount;
		public void Play() { PlayCount++; }
	}
}
