// Stand-in for UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems and UnityEngine.SceneManagement:
// values are kept, nothing is drawn; a click is Engine.Click.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction<T0>(T0 arg0);
}
