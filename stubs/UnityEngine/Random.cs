// Stand-in for the Unity engine's Random.
namespace UnityEngine
{
	public static partial class Random
	{
		// the generator: the tests seed it or fix a roll (the success of a covert action)
		internal static System.Random Generator = new System.Random();
		public static int Range(int min, int max) { return max <= min ? min : Generator.Next(min, max); }
		public static float value { get { return (float)Generator.NextDouble(); } }
	}
}
