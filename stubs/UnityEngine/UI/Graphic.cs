// Stand-in for UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems and UnityEngine.SceneManagement:
// values are kept, nothing is drawn; a click is Engine.Click.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	using UnityEngine.Events;

	public partial class Graphic : Behaviour
	{
		public Color color { get; set; } = Color.white;
	}
}
