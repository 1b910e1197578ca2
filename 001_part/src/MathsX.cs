/*
 * Computes when and where a mover with a fixed speed meets a target moving at constant velocity,
 * wraps unit angles (1 = half turn), and evaluates Lambert W numerically. The intercept functions
 * return -1 when there is no solution. FirstOrderIntercept moves into the shooter's frame and
 * passes relative position and velocity to FirstOrderInterceptTime.
 */
using UnityEngine;
using System;

public class MathsX {
  public const float YARD_TO_METER = 0.9144f;
  public const float METER_TO_YARD = 1.0936f;
  /// <summary>
  /// Solves |p2 + v2·t| = s1·t in the x/z plane for a pursuer starting at the origin. r is p2 +
  /// v2·t, so it keeps p2's Y shifted by v2.y. A target that is nearly still returns its full 3D
  /// distance divided by s1.
  /// </summary>
  public static float LinearInterceptXZ(out Vector3 r, float s1, Vector3 p2, Vector3 v2) {
    if (v2.magnitude < 0.001f) {
      r = p2;
      return p2.magnitude / s1;
    }
    float v2xx = v2.x * v2.x;
    float v2zz = v2.z * v2.z;
    float v2x2 = v2.x * 2;
    float v2z2 = v2.z * 2;
    float p2xx = p2.x * p2.x;
    float p2zz = p2.z * p2.z;
    float s1ss = s1 * s1;
    float normed_time;

    float under_sqrt;
    // When the target's speed equals s1, the t² terms cancel and the equation becomes linear, t =
    // -|p2|²/(2·v2·p2), capped at 10.
    if (Mathf.Abs(v2xx + v2zz - s1ss) < 0.001f) {
      normed_time = (-p2xx - p2zz) / (v2x2 * p2.x + v2z2 * p2.z);
      if (normed_time > 10) {
        normed_time = 10f;
      }
      if (normed_time < 0) {
        r = Vec3.zero;
        return -1;
      }
      r = p2 + v2 * normed_time;
      return normed_time;
    }
    // This is a quarter of the discriminant of (s1² - |v2|²)t² - 2(v2·p2)t - |p2|² = 0, and only
    // the + root is taken.
    under_sqrt = s1ss * p2xx + s1ss * p2zz + 2 * v2.x * v2.z * p2.x * p2.z - v2xx * p2zz - v2zz * p2xx;
    if (under_sqrt >= 0) {
      normed_time = (Mathf.Sqrt(under_sqrt) + v2.x * p2.x + v2.z * p2.z) / (s1ss - v2xx - v2zz);
    }
    else {
      r = Vec3.zero;
      return -1;
    }
    r = p2 + v2 * normed_time;
    return normed_time;
  }
  /// <summary>
  /// Wraps a into (-1, 1] for inputs above -100: 1.5 gives 101.5 % 2 = 1.5, which returns -0.5.
  /// </summary>
  public static float UnitAngleReset(float a) {
    float x = (100f + a) % 2;
    return (x > 1 ? (x - 2) : x);
  }
  public static bool CheckDomainLambertW(double z) {
    return z >= -0.36787944117144233;
  }
  public static double LambertW(double z) {
    if (z < -0.36787944117144233) {
      Debug.LogError("LambertW: bad argument " + z);
    }
    if (z == 0)
      return 0;
    if (z < -0.36777944117144235) {
      double q = z + 0.36787944117144233, sq = System.Math.Sqrt(q), q2 = q * q, q3 = q2 * q;
      return -1 + 2.331643981597124 * sq - 1.8121878856393634 * q + 1.9366311144923598 * sq * q - 2.3535512018816145 * q2 + 3.0668589010506317 * sq * q2 - 4.175335600258177 * q3 + 5.858023729874774 * sq * q3 - 8.401032217523978 * q3 * q;

    }
    int i;
    double w, ew, wewz, dw, p;
    if (z < 1) {
      p = System.Math.Sqrt(2 * (System.Math.E * z + 1));
      w = -1 + p * (1 + p * (-1.0 / 3 + p * (11.0 / 72)));
    }
    else {
      w = System.Math.Log(z);
    }

    if (z > 3)

      w -= System.Math.Log(w);

    // Refines w with Halley's method on w·e^w - z for up to 10 steps and stops once the step falls
    // below 4e-8 relative to |w|. If it does not converge, it logs an error and returns the last
    // estimate.
    for (i = 0; i < 10; i++) {
      ew = System.Math.Exp(w);
      wewz = w * ew - z;
      p = w + 1;
      dw = wewz / (ew * p - 0.5 * (p + 1) * wewz / p);
      w -= dw;

      if (System.Math.Abs(dw) < 4e-8 * (1 + System.Math.Abs(w)))
        return w;
    }

    Debug.LogError("LambertW: No convergence at z=" + z);
    return w;
  }

  public static float FirstOrderIntercept
  (
      Vector3 shooterPosition,
      Vector3 shooterVelocity,
      float shotSpeed,
      Vector3 targetPosition,
      Vector3 targetVelocity,
      out Vector3 pos
  ) {
    Vector3 targetRelativePosition = targetPosition - shooterPosition;
    Vector3 targetRelativeVelocity = targetVelocity - shooterVelocity;
    float t = FirstOrderInterceptTime
    (
        shotSpeed,
        targetRelativePosition,
        targetRelativeVelocity
    );
    if (t >= 0)
      pos = targetPosition + t * targetRelativeVelocity;
    else
      pos = targetPosition;
    return t;
  }

  public static float FirstOrderInterceptTime
  (
      float shotSpeed,
      Vector3 targetRelativePosition,
      Vector3 targetRelativeVelocity
  ) {
    float sqrR;
    sqrR = targetRelativeVelocity.sqrMagnitude;
    // A target with no relative motion returns 0 at once, whatever its distance.
    if (sqrR < .001f)
      return 0;
    float a = sqrR - shotSpeed * shotSpeed;
    float t;
    // Equal speeds make the quadratic linear, and a negative time is clamped to 0.
    if (Mathf.Abs(a) < .001f) {
      t = -targetRelativePosition.sqrMagnitude /
          (2 * Vector3.Dot(targetRelativeVelocity, targetRelativePosition));
      return Mathf.Max(t, 0); // don't shoot lame ass
    }
    float b = 2 * Vector3.Dot(targetRelativeVelocity, targetRelativePosition);
    float c = targetRelativePosition.sqrMagnitude;
    float d = b * b - 4 * a * c;

    // Of two positive roots the smaller is returned. Example: relative position (10, 0, 0),
    // velocity (0, 0, 1) and speed 2 give a = -3, b = 0, c = 100 and d = 1200, so the roots are
    // ±5.77 and the result is 5.77.
    if (d > 0) {
      float t1 = (-b + Mathf.Sqrt(d)) / (2 * a);
      float t2 = (-b - Mathf.Sqrt(d)) / (2 * a);
      if (t1 > 0) {
        if (t2 > 0)
          return Mathf.Min(t1, t2); // take the smaller of two
        else
          return t1;
      }
      else {
        if (t2 > 0)
          return t2;
        else
          return -1;
        // both are negative
        // can't hit the target
      }
    }
    else if (d < 0) {
      return -1;
    }
    else {
      return Mathf.Max(-b / (2 * a), 0); // don't shoot lame ass
    }
  }

}
