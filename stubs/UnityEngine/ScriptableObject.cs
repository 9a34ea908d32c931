// Stand-in for the Unity engine (UnityEngine.Object): a plain object tree, no renderer. Written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class ScriptableObject : Object { }
}
