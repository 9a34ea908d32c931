// Stand-in for the Unity engine's LayerMask: layer names to numbers.
using System.Collections.Generic;

namespace UnityEngine
{
	public partial struct LayerMask
	{
		private static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };
		public static int NameToLayer(string name)
		{
			int i = names.IndexOf(name);
			if (i < 0) { names.Add(name); i = names.Count - 1; }
			return i;
		}
	}
}
