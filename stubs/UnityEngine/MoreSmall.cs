// Stand-in for the Unity engine (Input): the mouse/touch press that AppUtil.GetTouchPosition reads.
// Nothing is pressed unless the host or a test calls the stand-in-only Press.
namespace UnityEngine
{
	public static partial class Input
	{
		private static int pressFrame = -1;

		public static Vector3 mousePosition { get; private set; }

		public static bool GetMouseButtonDown(int button) { return button == 0 && pressFrame == Engine.FrameCount; }

		/// <summary>Stand-in only: a press at the screen position pos, seen during the next frame.</summary>
		public static void Press(Vector3 pos) { mousePosition = pos; pressFrame = Engine.FrameCount + 1; }
	}
}
