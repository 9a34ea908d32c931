// Stand-in for the Unity engine's Application: version, identifier and reachability set by the host; OpenURL logs the
// address.
namespace UnityEngine
{
	public static partial class Application
	{
		/// <summary>Stand-in only: set by the host from its settings.</summary>
		public static string version = "1.0.0";
		public static string identifier = "com.example.gvg";
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
	}
}
