// Stand-in for the Unity engine's value types: Vector2, Vector3, Quaternion, Color, Mathf, Random.
using System;

namespace UnityEngine
{
	public static partial class Random
	{
		/// <summary>Stand-in only: the generator (tests may seed it).</summary>
		public static System.Random Generator = new System.Random();
		public static int Range(int min, int max) { return max <= min ? min : Generator.Next(min, max); }
		public static float value { get { return (float)Generator.NextDouble(); } }
	}
}
