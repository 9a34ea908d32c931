// Stand-in for the Unity engine's WaitForSeconds (a coroutine resumes after that much game time).
namespace UnityEngine
{
	public sealed partial class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
}
