// Stand-in for the Unity engine's Camera: the MainCamera-tagged one; screen and world points are the same.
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
