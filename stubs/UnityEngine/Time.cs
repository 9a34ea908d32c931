// Stand-in for the Unity engine's Time: advanced by the frame loop (Engine).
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
}
