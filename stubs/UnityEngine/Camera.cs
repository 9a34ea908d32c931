// Stand-in for the Unity engine: Time, Debug, Application, Camera, renderers, audio, physics (all plain: values kept,
// nothing drawn, played or simulated).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class Camera : Behaviour
	{
		public static Camera main
		{
			get {
				foreach (GameObject g in GameObject.FindGameObjectsWithTag("MainCamera")) return g.GetComponent<Camera>() ?? g.AddComponent<Camera>();
				return null;
			}
		}
		public Vector3 ScreenToWorldPoint(Vector3 p) { return p; }
	}
}
