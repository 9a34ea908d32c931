// Stand-in for the Unity engine: Time, Debug, Application, Camera, renderers, audio, physics (all plain: values kept,
// nothing drawn, played or simulated).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static float realtimeSinceStartup { get; private set; }
		public static float timeScale { get; set; } = 1f;
		internal static void advance(float dt) { deltaTime = dt * timeScale; time += deltaTime; realtimeSinceStartup += dt; }
		internal static void reset() { time = 0; deltaTime = 0; realtimeSinceStartup = 0; timeScale = 1f; }
	}

	public static partial class Debug
	{
		/// <summary>Stand-in only: where log lines go (the console by default).</summary>
		public static Action<string> Output = s => Console.WriteLine(s);
		public static void Log(object message) { Output(message == null ? "Null" : message.ToString()); }
		public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
		public static void LogError(object message) { Output("[Error] " + message); }
		public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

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

	public partial class Canvas : Behaviour
	{
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}

	public partial class Renderer : Component
	{
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}

	public partial class SpriteRenderer : Renderer
	{
		public Color color { get; set; } = Color.white;
		public Sprite sprite { get; set; }
	}

	public partial class TextMesh : Component
	{
		public Color color { get; set; } = Color.white;
		public int fontSize { get; set; }
		public string text { get; set; } = "";
	}

	public partial class Animator : Behaviour
	{
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
	}

	public partial class AudioSource : Behaviour
	{
		/// <summary>Stand-in only: how many times Play was called.</summary>
		public int PlayCount;
		public void Play() { PlayCount++; }
	}

	public partial class Collider2D : Behaviour { }
	public partial class BoxCollider2D : Collider2D { public Vector2 size { get; set; } = new Vector2(1, 1); }
	public partial class PolygonCollider2D : Collider2D { }

	public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezeAll = 7 }

	public partial class Rigidbody2D : Component
	{
		public RigidbodyConstraints2D constraints { get; set; }
	}

	public static partial class Physics2D
	{
		public static Collider2D[] OverlapPointAll(Vector2 point) { return new Collider2D[0]; }
	}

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

namespace UnityEngine
{
	/// <summary>Unity's own PlayerPrefs: a store of its own, apart from PreviewLabs' (kept in memory only).</summary>
	public static partial class PlayerPrefs
	{
		private static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
		public static int GetInt(string key) { int v; return ints.TryGetValue(key, out v) ? v : 0; }
	}
}
