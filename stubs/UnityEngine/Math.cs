// Stand-in for the Unity engine's vector and math types: only the members that the scripts call.
using System;

namespace UnityEngine {
  public struct Vector2 {
    public float x;
    public float y;

    public Vector2(float x, float y) {
      this.x = x;
      this.y = y;
    }

    public static Vector2 operator -(Vector2 a, Vector2 b) {
      return new Vector2(a.x - b.x, a.y - b.y);
    }
  }

  public struct Vector3 {
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z) {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    public Vector3(float x, float y) : this(x, y, 0f) {
    }

    public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }

    public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }

    public float sqrMagnitude { get { return x * x + y * y + z * z; } }

    public static Vector3 operator -(Vector3 a, Vector3 b) {
      return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    }

    public static implicit operator Vector2(Vector3 v) {
      return new Vector2(v.x, v.y);
    }

    /// <summary>The fraction is clamped to 0..1; a fraction of 1 gives exactly b.</summary>
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) {
      t = Math.Clamp(t, 0f, 1f);
      return new Vector3(a.x * (1f - t) + b.x * t, a.y * (1f - t) + b.y * t, a.z * (1f - t) + b.z * t);
    }
  }

  public static class Mathf {
    public const float Deg2Rad = (float)(Math.PI / 180.0);

    public static float Tan(float f) {
      return (float)Math.Tan(f);
    }

    public static float Abs(float f) {
      return Math.Abs(f);
    }

    /// <summary>Equal within a millionth of the larger magnitude, or 1e-5 near zero.</summary>
    public static bool Approximately(float a, float b) {
      return Math.Abs(a - b) <= Math.Max(1e-6f * Math.Max(Math.Abs(a), Math.Abs(b)), 1e-5f);
    }

    public static int FloorToInt(float f) {
      return (int)Math.Floor(f);
    }

    /// <summary>Wraps t into [0, length).</summary>
    public static float Repeat(float t, float length) {
      return t - (float)Math.Floor(t / length) * length;
    }
  }
}
