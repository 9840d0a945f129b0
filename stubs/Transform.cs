// Stand-in for the Unity engine's vectors, math and transforms (UnityEngine), with only the members
// that the game's scripts and the example host call. Rotations are kept as the Euler angles last set
// (0 to 360; x pitches down, y turns right) and a child's angles add to its parent's, which is
// exact while parents turn about one axis; there is no scale.
using System;
using System.Collections.Generic;
using System.Globalization;
using N = System.Numerics;

namespace UnityEngine {
	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 down => new Vector3(0, -1, 0);
		public static Vector3 left => new Vector3(-1, 0, 0);
		public static Vector3 right => new Vector3(1, 0, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public static Vector3 back => new Vector3(0, 0, -1);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float f) => new Vector3(a.x * f, a.y * f, a.z * f);
		public static Vector3 operator /(Vector3 a, float f) => new Vector3(a.x / f, a.y / f, a.z / f);
		internal float this[int i] => i == 0 ? x : i == 1 ? y : z;
		internal N.Vector3 n => new N.Vector3(x, y, z);
		internal static Vector3 From(N.Vector3 v) => new Vector3(v.X, v.Y, v.Z);

		public override string ToString() {
			// Adding 0 turns -0 into 0.
			return "(" + (x + 0f).ToString("0.##", CultureInfo.InvariantCulture) + ", " + (y + 0f).ToString("0.##", CultureInfo.InvariantCulture) + ", " + (z + 0f).ToString("0.##", CultureInfo.InvariantCulture) + ")";
		}
	}

	/// <summary>Only the identity rotation is passed to Instantiate.</summary>
	public struct Quaternion {
		public static Quaternion identity => new Quaternion();
	}

	public static class Mathf {
		public static float Round(float f) => (float)Math.Round(f);
		public static int RoundToInt(float f) => (int)Math.Round(f);
		public static float Floor(float f) => (float)Math.Floor(f);
		public static float Min(float a, float b) => Math.Min(a, b);
		public static float Max(float a, float b) => Math.Max(a, b);
		public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
		public static float Sign(float f) => f >= 0 ? 1 : -1;
		public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
	}

	public class Transform : Component {
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		Vector3 angles;
		public Vector3 localPosition;

		/// <summary>Setting the parent keeps the local position and angles.</summary>
		public Transform parent {
			get => parentTransform;
			set {
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
			}
		}

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		public Vector3 position {
			get => parent == null ? localPosition : parent.position + parent.Rotate(localPosition);
			set => localPosition = parent == null ? value : Vector3.From(N.Vector3.Transform((value - parent.position).n, N.Quaternion.Inverse(parent.rotation)));
		}

		public Vector3 localEulerAngles {
			get => angles;
			set => angles = Wrap(value);
		}

		public Vector3 eulerAngles {
			get => parent == null ? angles : Wrap(parent.eulerAngles + angles);
			set => angles = Wrap(parent == null ? value : value - parent.eulerAngles);
		}

		public Vector3 forward => Rotate(Vector3.forward);

		/// <summary>Moves in own space.</summary>
		public void Translate(Vector3 translation) {
			position += Rotate(translation);
		}

		/// <summary>Moves in the space of another transform.</summary>
		public void Translate(float x, float y, float z, Transform relativeTo) {
			position += relativeTo.Rotate(new Vector3(x, y, z));
		}

		// The engine turns about z, then x, then y.
		N.Quaternion rotation => N.Quaternion.CreateFromYawPitchRoll(eulerAngles.y * MathF.PI / 180, eulerAngles.x * MathF.PI / 180, eulerAngles.z * MathF.PI / 180);

		internal Vector3 Rotate(Vector3 v) => Vector3.From(N.Vector3.Transform(v.n, rotation));

		static Vector3 Wrap(Vector3 v) => new Vector3((v.x % 360 + 360) % 360, (v.y % 360 + 360) % 360, (v.z % 360 + 360) % 360);
	}
}
