// Stand-in for the Unity engine: Time, Debug, Application, Camera, renderers, audio, physics (all plain: values kept,
// nothing drawn, played or simulated).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class TextMesh : Component
	{
		public Color color { get; set; } = Color.white;
		public int fontSize { get; set; }
		public string text { get; set; } = "";
	}
}
