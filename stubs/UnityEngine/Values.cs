// Stand-in for the Unity engine, which is not rebuilt: the value types that the game's scripts call.
// The rotation maths is handed on to System.Numerics.
using System;
using Numerics = System.Numerics;

namespace UnityEngine {

	/// <summary>
	/// No == operator is defined, so comparisons go through the default Equals, which is exact,
	/// while Unity's == on Vector3 allows a small tolerance.
	/// </summary>
	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public void Set(float x, float y, float z) {
			this = new Vector3(x, y, z);
		}

		public static float SqrMagnitude(Vector3 v) {
			return v.x * v.x + v.y * v.y + v.z * v.z;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 v) { return new Vector3(-v.x, -v.y, -v.z); }
		public static Vector3 operator *(Vector3 v, float f) { return new Vector3(v.x * f, v.y * f, v.z * f); }

		public override string ToString() {
			return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z);
		}
	}

	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public void Set(float x, float y, float z, float w) {
			this = new Quaternion(x, y, z, w);
		}

		static Numerics.Quaternion ToNumerics(Quaternion q) { return new Numerics.Quaternion(q.x, q.y, q.z, q.w); }
		static Quaternion FromNumerics(Numerics.Quaternion q) { return new Quaternion(q.X, q.Y, q.Z, q.W); }

		/// <summary>Degrees; turns about z, then x, then y.</summary>
		public static Quaternion Euler(float x, float y, float z) {
			const float radians = (float) Math.PI / 180;
			return FromNumerics(Numerics.Quaternion.CreateFromYawPitchRoll(y * radians, x * radians, z * radians));
		}

		public static Quaternion Euler(Vector3 angles) {
			return Euler(angles.x, angles.y, angles.z);
		}

		public static Quaternion Inverse(Quaternion q) {
			return FromNumerics(Numerics.Quaternion.Inverse(ToNumerics(q)));
		}

		public static Quaternion Lerp(Quaternion a, Quaternion b, float t) {
			return FromNumerics(Numerics.Quaternion.Lerp(ToNumerics(a), ToNumerics(b), Math.Max(0, Math.Min(1, t))));
		}

		/// <summary>Turns by b, then by a.</summary>
		public static Quaternion operator *(Quaternion a, Quaternion b) {
			return FromNumerics(ToNumerics(a) * ToNumerics(b));
		}

		public static Vector3 operator *(Quaternion q, Vector3 v) {
			Numerics.Vector3 turned = Numerics.Vector3.Transform(new Numerics.Vector3(v.x, v.y, v.z), ToNumerics(q));
			return new Vector3(turned.X, turned.Y, turned.Z);
		}

		public override string ToString() {
			return string.Format("({0:F3}, {1:F3}, {2:F3}, {3:F3})", x, y, z, w);
		}
	}

	/// <summary>
	/// Likewise there is no approximate == as on Unity's Color; comparisons match the four fields
	/// exactly.
	/// </summary>
	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white { get { return new Color(1, 1, 1, 1); } }

		public override string ToString() {
			return string.Format("RGBA({0:F2}, {1:F2}, {2:F2}, {3:F2})", r, g, b, a);
		}
	}

	public static class Mathf {
		public static float Sin(float f) {
			return (float) Math.Sin(f);
		}
	}
}
