// Stand-in for the Unity engine: Time, Debug, Application, Camera, renderers, audio, physics (all plain: values kept,
// nothing drawn, played or simulated).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Renderer : Component
	{
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}
}
