// Stand-in for the Unity engine's Input: the mouse/touch press that AppUtil.GetTouchPosition reads.
// Nothing is pressed unless the player taps (the host's `touch X Y`, which calls Press).
namespace UnityEngine
{
	public static partial class Input
	{
		private static int pressFrame = -1;

		public static Vector3 mousePosition { get; private set; }

		public static bool GetMouseButtonDown(int button) { return button == 0 && pressFrame == Engine.FrameCount; }

		/// <summary>A tap at the screen position pos, seen during the next frame.</summary>
		public static void Press(Vector3 pos) { mousePosition = pos; pressFrame = Engine.FrameCount + 1; }
	}
}
