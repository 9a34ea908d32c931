// Stand-in for the Unity engine: Time, Debug, Application, Camera, renderers, audio, physics (all plain: values kept,
// nothing drawn, played or simulated).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Application
	{
		/// <summary>Stand-in only: set by the host from its settings.</summary>
		public static string version = "1.0.0";
		public static string identifier = "com.example.gvg";
		public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		/// <summary>Stand-in only: the addresses OpenURL was asked to open.</summary>
		public static readonly List<string> OpenedURLs = new List<string>();
		public static void OpenURL(string url) { OpenedURLs.Add(url); Debug.Log("OpenURL: " + url); }
	}
}
