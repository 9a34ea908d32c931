// Stand-in for the Unity engine's Vector3 value type.
using System;

namespace UnityEngine
{
	public partial struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) { this.x = x; this.y = y; z = 0; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		/// <summary>
		/// This compares each component exactly. Unity's Vector3 == treats vectors less than about
		/// 1e-5 apart as equal, so values that differ only by float rounding compare unequal here.
		/// </summary>
		public static bool operator ==(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
		public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
		public static float Distance(Vector3 a, Vector3 b)
		{
			float dx = a.x - b.x, dy = a.y - b.y, dz = a.z - b.z;
			return (float)Math.Sqrt(dx * dx + dy * dy + dz * dz);
		}
		public override bool Equals(object o) { return o is Vector3 v && v == this; }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
		public override string ToString() { return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ", " + z.ToString("F1") + ")"; }
	}
}
