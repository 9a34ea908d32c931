// Stand-in for the Unity engine's Quaternion value type (no rotation maths).
namespace UnityEngine
{
	public partial struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }
	}
}
