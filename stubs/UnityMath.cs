// Stand-in for Unity's value types and helpers (UnityEngine): vectors, Quaternion, Matrix4x4,
// Mathf, Color, Rect, Bounds, Ray, Plane, Random, an orthographic Camera with GeometryUtility's
// frustum test, Animation clips and Texture2D, with only the members the game's scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public struct Vector2 {
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero => new Vector2(0, 0);
		public float magnitude => Mathf.Sqrt(x * x + y * y);
		/// <summary>
		/// Only an exact zero gives zero here; Unity also gives zero for magnitudes below a small
		/// threshold.
		/// </summary>
		public Vector2 normalized => magnitude > 0 ? this / magnitude : zero;
		public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
		public static Vector2 operator *(Vector2 a, float k) => new Vector2(a.x * k, a.y * k);
		public static Vector2 operator /(Vector2 a, float k) => new Vector2(a.x / k, a.y / k);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) : this(x, y, 0) { }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 right => new Vector3(1, 0, 0);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public float sqrMagnitude => Dot(this, this);
		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float k) => new Vector3(a.x * k, a.y * k, a.z * k);
	}

	public struct Vector4 {
		public float x, y, z, w;
		public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
	}

	public struct Quaternion {
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);

		/// <summary>Rotates around z, then x, then y, by degrees.</summary>
		public static Quaternion Euler(float x, float y, float z) => Axis(0, 1, 0, y) * Axis(1, 0, 0, x) * Axis(0, 0, 1, z);
		public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
		static Quaternion Axis(float ax, float ay, float az, float degrees) {
			float h = degrees * Mathf.Deg2Rad / 2, s = Mathf.Sin(h);
			return new Quaternion(ax * s, ay * s, az * s, Mathf.Cos(h));
		}

		public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

		/// <summary>Normalised lerp along the shorter way.</summary>
		public static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t) {
			float sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -1 : 1, u = 1 - t;
			var q = new Quaternion(a.x * u + b.x * sign * t, a.y * u + b.y * sign * t, a.z * u + b.z * sign * t, a.w * u + b.w * sign * t);
			float n = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator *(Quaternion q, Vector3 v) {
			Quaternion r = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
			return new Vector3(r.x, r.y, r.z);
		}
	}

	/// <summary>Row-major 4x4 matrix.</summary>
	public struct Matrix4x4 {
		/// <summary>
		/// default(Matrix4x4) leaves this array null, so any use of it throws; in Unity the default
		/// is the all-zero matrix.
		/// </summary>
		readonly float[] m;
		Matrix4x4(params float[] m) { this.m = m; }

		public static Matrix4x4 Translate(Vector3 v) => new Matrix4x4(1, 0, 0, v.x, 0, 1, 0, v.y, 0, 0, 1, v.z, 0, 0, 0, 1);
		public static Matrix4x4 Scale(Vector3 v) => new Matrix4x4(v.x, 0, 0, 0, 0, v.y, 0, 0, 0, 0, v.z, 0, 0, 0, 0, 1);
		public static Matrix4x4 Rotate(Quaternion q) {
			Vector3 r = q * Vector3.right, u = q * Vector3.up, f = q * Vector3.forward;
			return new Matrix4x4(r.x, u.x, f.x, 0, r.y, u.y, f.y, 0, r.z, u.z, f.z, 0, 0, 0, 0, 1);
		}
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) => Translate(pos) * Rotate(q) * Scale(s);

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) {
			var r = new float[16];
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					for (int k = 0; k < 4; k++)
						r[i * 4 + j] += a.m[i * 4 + k] * b.m[k * 4 + j];
			return new Matrix4x4(r);
		}

		public Vector3 MultiplyPoint(Vector3 v) {
			float w = m[12] * v.x + m[13] * v.y + m[14] * v.z + m[15];
			return new Vector3(Row(0, v), Row(1, v), Row(2, v)) * (1 / w);
		}
		float Row(int i, Vector3 v) => m[i * 4] * v.x + m[i * 4 + 1] * v.y + m[i * 4 + 2] * v.z + m[i * 4 + 3];
	}

	public static class Mathf {
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180, Rad2Deg = 180 / PI;
		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
		public static float Sqrt(float f) => (float)Math.Sqrt(f);
		public static float Floor(float f) => (float)Math.Floor(f);
		public static float Ceil(float f) => (float)Math.Ceiling(f);
		public static int Max(int a, int b) => Math.Max(a, b);
		public static float Abs(float f) => Math.Abs(f);
		public static float Repeat(float t, float length) => t - Floor(t / length) * length;
	}

	public struct Color {
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color HSVToRGB(float h, float s, float v) {
			float sector = h * 6, f = sector - Mathf.Floor(sector);
			float p = v * (1 - s), q = v * (1 - s * f), t = v * (1 - s * (1 - f));
			switch ((int)Mathf.Floor(sector) % 6) {
				case 0: return new Color(v, t, p);
				case 1: return new Color(q, v, p);
				case 2: return new Color(p, v, t);
				case 3: return new Color(p, q, v);
				case 4: return new Color(t, p, v);
				default: return new Color(v, p, q);
			}
		}
	}

	public struct Rect {
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Bounds {
		public Vector3 center, extents;
		public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
	}

	public struct Ray {
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction * (1 / Mathf.Sqrt(direction.sqrMagnitude)); }
	}

	public struct Plane {
		public Vector3 normal;
		public float distance;
		public Plane(Vector3 inNormal, Vector3 inPoint) { normal = inNormal; distance = -Vector3.Dot(inNormal, inPoint); }
		public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(normal, point) + distance;
	}

	public static class Random {
		static System.Random s_random = new System.Random();
		/// <summary>
		/// A seed repeats the same sequence here, but not the numbers Unity gives for that seed,
		/// since System.Random is a different generator.
		/// </summary>
		public static void InitState(int seed) => s_random = new System.Random(seed);
		public static float value => (float)s_random.NextDouble();
		public static int Range(int min, int max) => max > min ? s_random.Next(min, max) : min;
		/// <summary>
		/// Never returns max, because value stays below 1; Unity's float Range can return max.
		/// </summary>
		public static float Range(float min, float max) => min + (max - min) * value;
		public static Vector2 insideUnitCircle {
			get {
				float angle = Range(0, 2 * Mathf.PI), r = Mathf.Sqrt(value);
				return new Vector2(r * Mathf.Cos(angle), r * Mathf.Sin(angle));
			}
		}
	}

	/// <summary>An orthographic camera looking along its forward axis; the first active one is main.</summary>
	public class Camera : Behaviour {
		internal static readonly List<Camera> all = new List<Camera>();
		public Camera() { all.Add(this); }
		/// <summary>
		/// Takes the first active and enabled camera in creation order, with no check of the
		/// MainCamera tag that Unity requires.
		/// </summary>
		public static Camera main => all.Find(c => c.isActiveAndEnabled);
		public float orthographicSize { get; set; } = 5;
		public float aspect { get; set; } = (float)Screen.width / Screen.height;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000;
	}

	public static class GeometryUtility {
		/// <summary>Left, right, bottom, top, near and far planes, their normals pointing inward.</summary>
		public static Plane[] CalculateFrustumPlanes(Camera camera) {
			Transform t = camera.transform;
			Vector3 pos = t.position, right = t.rotation * Vector3.right, up = t.rotation * Vector3.up, forward = t.rotation * Vector3.forward;
			float h = camera.orthographicSize, w = h * camera.aspect;
			return new[] {
				new Plane(right, pos - right * w), new Plane(-right, pos + right * w),
				new Plane(up, pos - up * h), new Plane(-up, pos + up * h),
				new Plane(forward, pos + forward * camera.nearClipPlane), new Plane(-forward, pos + forward * camera.farClipPlane),
			};
		}

		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds) {
			foreach (Plane p in planes) {
				Vector3 n = p.normal, e = bounds.extents;
				float reach = Mathf.Abs(n.x) * e.x + Mathf.Abs(n.y) * e.y + Mathf.Abs(n.z) * e.z;
				if (p.GetDistanceToPoint(bounds.center) + reach < 0)
					return false;
			}
			return true;
		}
	}

	public enum PlayMode { StopSameLayer, StopAll }

	public class AnimationClip : Object {
		public float length { get; set; }
	}

	public class Animation : Behaviour {
		readonly Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();
		public AnimationClip clip { get; private set; }
		public void AddClip(AnimationClip clip, string newName) => clips[newName] = clip;
		public AnimationClip GetClip(string name) => clips.TryGetValue(name, out AnimationClip c) ? c : null;
		/// <summary>
		/// Only records the clip and ignores the mode; it gives false for an unknown name, nothing
		/// animates, and the clip never ends.
		/// </summary>
		public bool Play(string animation, PlayMode mode) => clip = GetClip(animation);
	}

	/// <summary>Holds only a size: LoadImage reads it from a PNG's header.</summary>
	public class Texture2D : Object {
		public int width { get; private set; }
		public int height { get; private set; }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		/// <summary>
		/// Only PNG data is recognised: other formats Unity accepts, such as JPEG, give false, and
		/// no pixels are read.
		/// </summary>
		public bool LoadImage(byte[] data) {
			if (data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G')
				return false;
			width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
			height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
			return true;
		}
	}
}
