// Stand-in for the Unity engine: Time, Debug, Application, Camera, renderers, audio, physics (all plain: values kept,
// nothing drawn, played or simulated).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Rigidbody2D : Component
	{
		public RigidbodyConstraints2D constraints { get; set; }
	}
}
