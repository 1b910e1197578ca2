/*
 * Provides game timing and seeded random numbers through static members. gameTime comes from the
 * getGameTime delegate when one is set, and otherwise from Unity's Time.time. fixedDeltaTime is
 * derived from framesPerSec (60 gives about 0.01667 s), and UniversalTime's frame clock also uses
 * it; Init starts that clock once. Every random helper draws through rand(), which reads one
 * shared System.Random that SetRandomSeed replaces. rand() throws unless
 * Determinism.deterministicExecution is set, so each helper carries that precondition.
 */
using UnityEngine;
using System;

public static class Platform {
    public static int framesPerSec = 60;

    public delegate float TimeDelegate();
    public static TimeDelegate getGameTime;
    public static TimeDelegate getSystemTime;

    public static bool disableStepsInterpolation = true;

    public static float gameTime {
        get { return (getGameTime == null) ? (Time.time) : (getGameTime()); }
    }

    public static float systemTime {
        get { return getSystemTime(); }
    }

    public static double universalTime {
        get { return UniversalTime.time; }
    }

    public static float realtimeSinceStartup {
        get { return Time.realtimeSinceStartup; }
    }

    public static float fixedDeltaTime {
        get { return (1.0f / Platform.framesPerSec); }
    }

    private static System.Random rng = new System.Random();

    private static bool initialized = false;

    public static void SetRandomSeed(int s) {
        rng = new System.Random(s);
    }

    /// <summary>
    /// Returns a value in [0, 1) from NextDouble. The determinism check throws before any draw, so
    /// a rejected call does not advance the shared sequence.
    /// </summary>
    public static float rand() {
        if (!Determinism.deterministicExecution) {
            throw new Exception("Random number generator called non-deterministically");
        }

        return (float)rng.NextDouble();
    }

    public static float rand(float max) {
        return rand() * max;
    }

    public static float randPlusMinus(float max) {
        return max * (rand() * 2 - 1);
    }

    public static float rand(float min, float max) {
        return rand(max - min) + min;
    }

    public static int randInt(int max) {
        return rand(max).FloorToInt();
    }

    /// <summary>
    /// The result lies in [min, max) when max &gt; min, because rand(max - min) stays below max -
    /// min. For example, min 3 and max 7 with a draw of 0.9 gives 3 + FloorToInt(3.6) = 6.
    /// </summary>
    public static int randInt(int min, int max) {
        return min + rand(max - min).FloorToInt();
    }

    public static bool coinToss() {
        return rand() >= .5f;
    }

    /// <summary>
    /// Odds at or below 0, or at or above 1, return without calling rand(). Such calls neither
    /// consume a value from the sequence nor reach the determinism check.
    /// </summary>
    public static bool randChance(float odds) {
        if (odds <= 0) {
            return false;
        }
        else if (odds >= 1) {
            return true;
        }

        return (rand() < odds);
    }

    public static Vector3 Random(float x, float x2, float y, float y2, float z, float z2) {
        return new Vector3(rand() * (x2 - x) + x, rand() * (y2 - y) + y, rand() * (z2 - z) + z);
    }

    public static Vector3 RandomPositionInsideCircle(Vector3 center, float radius) {
        float randomAngle = rand(0, 2 * Mathf.PI);
        // The offset lies in the XZ plane, so the radius is measured in that plane.
        var direction = new Vector3(Mathf.Cos(randomAngle), 0f, Mathf.Sin(randomAngle));

        // The distance is uniform in [0, radius), so points gather toward the center instead of
        // spreading evenly over the disc.
        return center + direction * rand(0, radius);
    }

    /// <summary>
    /// Averages n uniform draws in [-1, 1), which gives a bell-shaped value in that range. With n =
    /// 0 the result is 0 divided by 0, which is NaN.
    /// </summary>
    public static float RandNorm(int n) {
        float f = 0;
        for (int i = 0; i < n; ++i) {
            f += rand() * 2 - 1;
        }
        return f / n;
    }

    /// <summary>
    /// Takes the whole part of f as full draws, adds one more draw scaled by the fractional part,
    /// and divides by f. For example, f = 2.5 sums two draws plus half of a third draw, then
    /// divides by 2.5.
    /// </summary>
    public static float RandNorm(float f) {
        int n = (int)f;
        float v = 0;
        for (int i = 0; i < n; ++i) {
            v += rand() * 2 - 1;
        }
        float r = f - n;
        v += (rand() * 2 - 1) * r;
        return v / (n + r);
    }

    /// <summary>
    /// Passes both the elapsed game time since time and the limit through Round(10000f) before
    /// comparing. The comparison is strict; TimeExceededInclusive below also accepts equality.
    /// </summary>
    public static bool TimeExceeded(float time, float limit) {
        return (gameTime - time).Round(10000f) > limit.Round(10000f);
    }

    public static bool TimeExceededInclusive(float time, float limit) {
        return (gameTime - time).Round(10000f) >= limit.Round(10000f);
    }

    public static void Init() {
        if (initialized) {
            return;
        }

        UniversalTime.Init();

        initialized = true;
    }
}
