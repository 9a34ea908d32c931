// Stand-in for UnityEngine.EventSystems' EventSystem: the selected object.
namespace UnityEngine.EventSystems
{
	public partial class EventSystem : Behaviour
	{
		private static EventSystem currentSystem;
		public static EventSystem current
		{
			// Unity gives null when none exists; this stub makes one.
			get { if (currentSystem == null) currentSystem = new GameObject("EventSystem").AddComponent<EventSystem>(); return currentSystem; }
			set { currentSystem = value; }
		}
		public GameObject selected;
		public void SetSelectedGameObject(GameObject g) { selected = g; }
	}
}
