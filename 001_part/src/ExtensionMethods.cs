/*
 * Extends Unity vectors and floats with helpers for conversion to and from the Vec3 and Quat
 * types, angles and rotations in the x/z plane, shrinking and clamping of magnitudes, rounding to
 * a step, and reading a float's bits as a uint and back. The ground-plane helpers treat Y as
 * height and measure angles from +Z toward +X, either in degrees or as a unit angle where 1 is
 * half a turn. For unit x/z vectors, Vector3x.FromUnitAngle undoes UnitAngle. AsInt and AsFloat
 * share one static union, so each call overwrites the bits the previous call left.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

public static class ExtensionMethods {
  public static Vec3 ToVec3(this Vector3 v) {
    return v;
  }

  public static Vector3 ToVector3(this Vec3 v) {
    return v;
  }

  /// <summary>
  /// The vector rotated by the quaternion.
  /// </summary>
  public static Vec3 QuatAppliedTo(this Vector3 v, Quat q) {
    return q * (Vec3)v;
  }

  // Calculates unit angle (pi relative angle) of Vector3 v ignoring Y coordinate
  public static float UnitAngle(this Vector3 v) {
    // Example: v = (1, 0, 0) gives Atan2(1, 0) = pi/2, so 0.5, and v = (0, 0, -1) gives 1; results
    // lie in [-1, 1].
    return Mathf.Atan2(v.x, v.z) / Mathf.PI;
  }

  public static bool IsZero(this Vector3 v) {
    return (v.x == 0) && (v.y == 0) && (v.z == 0);
  }

  public static Vector3 ZeroY(this Vector3 v) {
    Vector3 a = v;
    a.y = 0f;
    return a;
  }

  public static Vector3 Rot90(this Vector3 v) {
    // Turns the vector a quarter turn in the x/z plane and drops Y, so (1, 0, 0) becomes (0, 0,
    // -1).
    return new Vector3(v.z, 0f, -v.x);
  }

  public static Vector3 SetY(this Vector3 v, float y) {
    Vector3 a = v;
    a.y = y;
    return a;
  }

  public static Vector3 XYtoXZ(this Vector3 v) {
    return new Vector3(v.x, 0, v.y);
  }

  public static Vector3 XYtoXZ(this Vector2 v) {
    return new Vector3(v.x, 0, v.y);
  }

  public static Vector2 XZtoXY(this Vector3 v) {
    return new Vector2(v.x, v.z);
  }

  // Converts the x/z plane to GUI x/y coordinates (y pointing down)
  public static Vector2 ToGUIVector(this Vector3 v) {
    return new Vector2(v.x, -v.z);
  }

  public static Vector3 Reduce(this Vector3 v, float amount) {
    // Shortens v by amount and keeps its direction, so a length of 5 reduced by 2 gives length 3;
    // an amount at or above the length gives zero rather than a reversed vector.
    float magnitude = v.magnitude;
    if (magnitude <= amount) {
      return Vector3.zero;
    }
    return v.normalized * (magnitude - amount);
  }

  public static Vector3 Increase(this Vector3 v, float amount) {
    return v.normalized * (amount + v.magnitude);
  }

  public static float Reduce(this float m, float amount) {
    if (m <= amount) {
      return 0;
    }
    return m - amount;
  }

  //move m towards target
  public static float MoveTo(this float m, float target, float amount) {
    // Steps toward target without overshooting, so m = 1, target = 2, amount = 5 gives 2; amount
    // is expected to be non-negative.
    if (m < target) {
      m += amount;
      if (m > target)
        m = target;
    }
    else {
      m -= amount;
      if (m < target)
        m = target;
    }
    return m;
  }

  public static Vector3 Clamp(this Vector3 v, float b) {
    float m = v.magnitude;
    if (m > b)
      return (v / m) * b;
    return v;
  }

  public static Vector3 Clamp(this Vector3 v, Vector3 min, Vector3 max) {
    return new Vector3(
      Mathf.Clamp(v.x, min.x, max.x),
      Mathf.Clamp(v.y, min.y, max.y),
      Mathf.Clamp(v.z, min.z, max.z)
    );
  }

  public static Vector3 ClampMagnitudeMinimum(this Vector3 v, float min) {
    float m = v.magnitude;
    if (m < min)
      return v.normalized * min;
    return v;
  }

  //componentwise reciprocal of a Vector3
  public static Vector3 Reciprocal(this Vector3 A) {
    return new Vector3(1 / A.x, 1 / A.y, 1 / A.z);
  }

  //returns signed angle in degrees between Z-axis and the vector v in the x/z plane

  public static float Degrees(this Vector3 v) {
    return Mathf.Atan2(v.x, v.z) * 180 / Mathf.PI;
  }

  public static Vector3 RotateXZ(this Vector3 A, Vector3 B) {
    // vTemp is B turned a quarter turn. The result's x is A dotted with vTemp and its z is A
    // dotted with B, so for a unit B, A is rotated in the x/z plane and keeps its Y. Example: A =
    // (0, 0, 1) and B = (1, 0, 0) give (-1, 0, 0).
    Vector3 vTemp = new Vector3(B.z, 0, -B.x);

    Vector3 vResult = new Vector3(A.x * vTemp.x + A.z * vTemp.z,
                                  A.y,
                                  A.x * B.x + A.z * B.z);

    return vResult;
  }

  public static Vector3 Round(this Vector3 A, float p) {
    // p is the number of steps per unit, so with p = 100 the value 1.234 becomes RoundToInt(123.4)
    // = 123 and then 1.23.
    return new Vector3(Mathf.RoundToInt(A.x * p) / p, Mathf.RoundToInt(A.y * p) / p, Mathf.RoundToInt(A.z * p) / p);
  }

  /// <summary>
  /// A is taken by reference, so the caller's vector itself is rounded.
  /// </summary>
  public static void RoundInPlace(this ref Vector3 A, float p) {
    A.x = Mathf.RoundToInt(A.x * p) / p;
    A.y = Mathf.RoundToInt(A.y * p) / p;
    A.z = Mathf.RoundToInt(A.z * p) / p;
  }

  public static float Round(this float v) {
    return Mathf.Round(v);
  }

  public static float Round(this float v, float p) {
    return Mathf.RoundToInt(v * p) / p;
  }

  public static double Round(this double v, double p) {
    return Math.Round(v * p) / p;
  }

  public static float Ceil(this float v) {
    return Mathf.Ceil(v);
  }

  public static int CeilToInt(this float v) {
    return Mathf.CeilToInt(v);
  }

  public static float Floor(this float v) {
    return Mathf.Floor(v);
  }

  public static int FloorToInt(this float v) {
    return Mathf.FloorToInt(v);
  }

  public static float Magnitude(this float v) {
    return Mathf.Abs(v);
  }

  /// <summary>
  /// Writing one field of this union and reading the other reads the same 32 bits without numeric
  /// conversion, so 1f reads back as 0x3F800000.
  /// </summary>
  private static FloatAndUIntUnion float2Int = new FloatAndUIntUnion();

  public static uint AsInt(this float v) {
    float2Int.FloatValue = v;
    return float2Int.UInt32Bits;
  }

  public static float AsFloat(this uint v) {
    float2Int.UInt32Bits = v;
    return float2Int.FloatValue;
  }

  [StructLayout(LayoutKind.Explicit)]
  public struct FloatAndUIntUnion {
    [FieldOffset(0)]
    public uint UInt32Bits;
    [FieldOffset(0)]
    public float FloatValue;
  }
}

public static class Vector3x {
  public static float CrossY(Vector3 b, Vector3 c) {
    return b.z * c.x - b.x * c.z;
  }

  public static float SignedDegrees(Vector3 b, Vector3 c) {
    // Example: b = (0, 0, 1) and c = (1, 0, 0) give CrossY = 1 and so +90. Mathf.Sign returns 1
    // for zero, so parallel or opposite vectors come out positive.
    return Mathf.Sign(CrossY(b, c)) * Vector3.Angle(b, c);
  }

  // axis unit vectors: Vector3x.Y etc

  public static Vector3 Y { get { return Vector3.up; } }
  public static Vector3 X { get { return Vector3.right; } }
  public static Vector3 Z { get { return Vector3.forward; } }

  public static Vector3 FromUnitAngle(float a) {
    // 0.5 gives (1, 0, 0) and 1 gives (0, 0, -1).
    float p = a * Mathf.PI;
    return new Vector3(Mathf.Sin(p), 0, Mathf.Cos(p));
  }

  public static float DistanceZeroY(Vector3 a, Vector3 b) {
    a.y = 0f;
    b.y = 0f;
    return Vector3.Distance(a, b);
  }
}
