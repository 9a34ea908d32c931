// Stand-in for UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems and UnityEngine.SceneManagement:
// values are kept, nothing is drawn; a click is Engine.Click.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public partial class EventSystem : Behaviour
	{
		private static EventSystem currentSystem;
		public static EventSystem current
		{
			get { if (currentSystem == null) currentSystem = new GameObject("EventSystem").AddComponent<EventSystem>(); return currentSystem; }
			set { currentSystem = value; }
		}
		public GameObject selected;
		public void SetSelectedGameObject(GameObject g) { selected = g; }
	}
}
