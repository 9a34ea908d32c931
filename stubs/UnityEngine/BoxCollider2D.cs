// Stand-in for the Unity engine: Time, Debug, Application, Camera, renderers, audio, physics (all plain: values kept,
// nothing drawn, played or simulated).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class BoxCollider2D : Collider2D { public Vector2 size { get; set; } = new Vector2(1, 1); }
}
