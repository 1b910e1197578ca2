/*
 * Counts fixed-length frames with a Step delegate that Init registers once through
 * Factotum.RegisterForUpdate. Step adds each frame's delta and converts whole fixedDeltaTime
 * intervals into frameCount. time returns the count times the interval, so it advances in steps of
 * 1/framesPerSec whatever the render rate; reading it before Init throws.
 */
using UnityEngine;
using System;

public static class UniversalTime {
    private static uint frameCount = 0;
    private static bool initialized = false;

    public static void Init() {
        if (initialized) {
            return;
        }

        if (updateDelegate == null) {
            updateDelegate = Step;
        }

        Factotum.RegisterForUpdate(updateDelegate);
        frameCount = 0;

        initialized = true;
    }

    public static double time {
        get {
            if (!initialized) {
                throw new UnauthorizedAccessException("UniversalTime has not been initialized");
            }

            // For example, 90 counted frames at 60 fps give 1.5 seconds.
            return ((float)frameCount * Platform.fixedDeltaTime);
        }
    }

    private static float cumulatedTime = 0;

    private static Factotum.VoidDelegate updateDelegate;

    private static void Step() {
        cumulatedTime += Time.deltaTime;
        // The comparison is strict, so an accumulated time exactly equal to one interval is
        // counted on a later frame.
        while (cumulatedTime > Platform.fixedDeltaTime) {
            frameCount += 1;
            cumulatedTime -= Platform.fixedDeltaTime;
        }
    }
}
