// Stand-in for the Unity engine: vectors, rotations, colours, Mathf and Random, computed for real.
using System;

namespace UnityEngine {

public struct Vector2 {
	public float x, y;
	public Vector2(float x, float y) { this.x = x; this.y = y; }
	public static Vector2 operator *(Vector2 v, float f) { return new Vector2(v.x * f, v.y * f); }
	public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
}

public struct Vector3 {
	public float x, y, z;
	public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

	public static readonly Vector3 zero = new Vector3(0, 0, 0);
	public static readonly Vector3 one = new Vector3(1, 1, 1);
	public static readonly Vector3 forward = new Vector3(0, 0, 1);

	public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
	public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

	public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
	public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
	public static Vector3 operator *(Vector3 v, float f) { return new Vector3(v.x * f, v.y * f, v.z * f); }
	public static Vector3 operator *(float f, Vector3 v) { return v * f; }
	public static Vector3 operator /(Vector3 v, float f) { return new Vector3(v.x / f, v.y / f, v.z / f); }
	public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).magnitude < 1e-5f; }
	public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
	public override bool Equals(object o) { return o is Vector3 v && this == v; }
	public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode(); }
	public override string ToString() { return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z); }

	public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { return a + (b - a) * Mathf.Clamp(t, 0, 1); }

	public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDelta) {
		Vector3 d = target - current;
		float m = d.magnitude;
		return m <= maxDelta || m == 0 ? target : current + d / m * maxDelta;
	}
}

public struct Quaternion {
	public float x, y, z, w;
	public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

	public static readonly Quaternion identity = new Quaternion(0, 0, 0, 1);
	public static Quaternion operator *(Quaternion a, Quaternion b) { return Multiply(a, b); }

	static Quaternion Multiply(Quaternion a, Quaternion b) {
		return new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
	}

	// rotates about z, then x, then y, as Unity does
	public static Quaternion Euler(float x, float y, float z) {
		double h = Math.PI / 360;
		Quaternion qx = new Quaternion((float)Math.Sin(x * h), 0, 0, (float)Math.Cos(x * h));
		Quaternion qy = new Quaternion(0, (float)Math.Sin(y * h), 0, (float)Math.Cos(y * h));
		Quaternion qz = new Quaternion(0, 0, (float)Math.Sin(z * h), (float)Math.Cos(z * h));
		return Multiply(Multiply(qy, qx), qz);
	}

	static float Dot(Quaternion a, Quaternion b) { return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w; }

	public static float Angle(Quaternion a, Quaternion b) {
		float dot = Math.Min(Math.Abs(Dot(a, b)), 1);
		return dot > 0.999999f ? 0 : (float)(2 * Math.Acos(dot) * 180 / Math.PI);
	}

	public static Quaternion Slerp(Quaternion a, Quaternion b, float t) {
		t = Mathf.Clamp(t, 0, 1);
		float dot = Dot(a, b);
		if (dot < 0) { b = new Quaternion(-b.x, -b.y, -b.z, -b.w); dot = -dot; }
		double wa = 1 - t, wb = t;
		if (dot < 0.9995f) {
			double angle = Math.Acos(dot), sin = Math.Sin(angle);
			wa = Math.Sin((1 - t) * angle) / sin;
			wb = Math.Sin(t * angle) / sin;
		}
		Quaternion q = new Quaternion((float)(wa * a.x + wb * b.x), (float)(wa * a.y + wb * b.y), (float)(wa * a.z + wb * b.z), (float)(wa * a.w + wb * b.w));
		float n = (float)Math.Sqrt(Dot(q, q));
		return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
	}
}

public struct Color {
	public float r, g, b, a;
	public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

	public static readonly Color white = new Color(1, 1, 1);
	public static readonly Color black = new Color(0, 0, 0);
	public static readonly Color clear = new Color(0, 0, 0, 0);
	public static readonly Color yellow = new Color(1, 0.92f, 0.016f);
	public static readonly Color grey = new Color(0.5f, 0.5f, 0.5f);

	/// <summary>
	/// Each channel is compared exactly here. Unity's Color == allows a tiny difference.
	/// </summary>
	public static bool operator ==(Color p, Color q) { return p.r == q.r && p.g == q.g && p.b == q.b && p.a == q.a; }
	public static bool operator !=(Color p, Color q) { return !(p == q); }
	public override bool Equals(object o) { return o is Color c && this == c; }
	public override int GetHashCode() { return r.GetHashCode() ^ g.GetHashCode() ^ b.GetHashCode() ^ a.GetHashCode(); }
	public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }

	public static Color Lerp(Color p, Color q, float t) {
		t = Mathf.Clamp(t, 0, 1);
		return new Color(p.r + (q.r - p.r) * t, p.g + (q.g - p.g) * t, p.b + (q.b - p.b) * t, p.a + (q.a - p.a) * t);
	}
}

public struct Color32 {
	public byte r, g, b, a;
	public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }
}

public struct Rect {
	public float x, y, width, height;
	public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
}

public static class Mathf {
	public static float Abs(float f) { return Math.Abs(f); }
	public static float Max(float a, float b) { return Math.Max(a, b); }
	public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
	public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp(t, 0, 1); }
	public static float MoveTowards(float current, float target, float maxDelta) {
		return Math.Abs(target - current) <= maxDelta ? target : current + Math.Sign(target - current) * maxDelta;
	}
}

public static class Random {
	static readonly System.Random random = new System.Random();

	/// <summary>
	/// NextDouble never returns 1, so value and the float Range never reach their upper end. In
	/// Unity both ends are inclusive.
	/// </summary>
	public static float value { get { return (float)random.NextDouble(); } }
	public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }
	public static float Range(float min, float max) { return min + (max - min) * value; }

	public static Vector2 insideUnitCircle {
		get {
			double angle = random.NextDouble() * 2 * Math.PI, radius = Math.Sqrt(random.NextDouble());
			return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
		}
	}

	public static Vector3 insideUnitSphere {
		get {
			Vector3 v;
			do { v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); } while (v.magnitude > 1);
			return v;
		}
	}
}

}
