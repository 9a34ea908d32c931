// Stand-in for the Unity engine's AudioSource: values kept, nothing played.
namespace UnityEngine
{
	public partial class AudioSource : Behaviour
	{
		public void Play() { }
	}
}
