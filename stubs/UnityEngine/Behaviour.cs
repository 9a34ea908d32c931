// Stand-in for the Unity engine (GameObject): object tree, components, active state, tags, layers, placeholders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public partial class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}
}
