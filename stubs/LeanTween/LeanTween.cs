// Stand-in for the LeanTween tweening library: LeanTween.alphaCanvas, moveLocal, delayedCall and cancel, with
// the LTDescr settings the project uses (setDelay, setEase, setOnStart, setOnComplete) and the
// LeanTweenType eases it names. Tweens really run: a hidden object kept across scenes steps them
// once a frame by Time.deltaTime, from the frame after they are made. A tween starts when its delay
// is over: it reads its start value then and calls onStart; it sets its value each frame and calls
// onComplete when its time is up. A tween whose object was destroyed or cancelled stops without its
// callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum LeanTweenType
{
    linear,
    easeInOutQuad,
    easeInSine,
    easeOutSine
}

/// One running tween; the setters return it so that calls chain.
public class LTDescr
{
    internal float delay;
    internal float time;
    internal float passed;
    internal int madeInFrame;
    internal bool started;
    internal LeanTweenType ease = LeanTweenType.linear;
    internal Action onStart;
    internal Action onComplete;
    /// The tweened object, checked for destruction; null for a delayed call.
    internal UnityEngine.Object target;
    /// Reads the start value (when the tween starts).
    internal Action begin;
    /// Sets the value for an eased ratio in 0..1.
    internal Action<float> apply;
    internal bool cancelled;

    public LTDescr setDelay(float delay)
    {
        this.delay = delay;
        return this;
    }

    public LTDescr setEase(LeanTweenType easeType)
    {
        ease = easeType;
        return this;
    }

    public LTDescr setOnStart(Action onStart)
    {
        this.onStart = onStart;
        return this;
    }

    public LTDescr setOnComplete(Action onComplete)
    {
        this.onComplete = onComplete;
        return this;
    }

    /// Advances by dt seconds; true once the tween is over (done or its object gone).
    internal bool Step(float dt)
    {
        if (cancelled || (!ReferenceEquals(target, null) && target == null)) return true;
        if (!started)
        {
            delay -= dt;
            if (delay > 0f) return false;
            // The part of the frame beyond the delay already counts as tween time.
            dt = -delay;
            started = true;
            if (begin != null) begin();
            if (onStart != null) onStart();
            if (!ReferenceEquals(target, null) && target == null) return true;
        }
        passed += dt;
        float ratio = time > 0f ? Mathf.Clamp01(passed / time) : 1f;
        if (apply != null) apply(Ease(ease, ratio));
        if (ratio < 1f) return false;
        if (onComplete != null) onComplete();
        return true;
    }

    static float Ease(LeanTweenType type, float t)
    {
        switch (type)
        {
            case LeanTweenType.easeInOutQuad:
                return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) * 0.5f;
            case LeanTweenType.easeInSine:
                return 1f - Mathf.Cos(t * Mathf.PI * 0.5f);
            case LeanTweenType.easeOutSine:
                return Mathf.Sin(t * Mathf.PI * 0.5f);
            default:
                return t;
        }
    }
}

public static class LeanTween
{
    /// Fades a CanvasGroup's alpha to the value, over time seconds.
    public static LTDescr alphaCanvas(CanvasGroup canvasGroup, float to, float time)
    {
        var d = new LTDescr { time = time, target = canvasGroup };
        float from = 0f;
        d.begin = () => from = canvasGroup.alpha;
        d.apply = r => canvasGroup.alpha = from + (to - from) * r;
        return Add(d);
    }

    /// Moves a GameObject's local position to the point, over time seconds.
    public static LTDescr moveLocal(GameObject gameObject, Vector3 to, float time)
    {
        var d = new LTDescr { time = time, target = gameObject };
        Vector3 from = Vector3.zero;
        d.begin = () => from = gameObject.transform.localPosition;
        d.apply = r => gameObject.transform.localPosition = from + (to - from) * r;
        return Add(d);
    }

    /// Calls back once delayTime seconds have passed.
    public static LTDescr delayedCall(float delayTime, Action callback)
    {
        var d = new LTDescr { time = delayTime, onComplete = callback };
        return Add(d);
    }

    /// Stops the object's tweens where they are, without their callbacks.
    public static void cancel(GameObject gameObject)
    {
        if (updater == null) return;
        foreach (LTDescr d in updater.tweens)
            if (ReferenceEquals(d.target, gameObject)) d.cancelled = true;
    }

    static LeanTweenUpdater updater;

    static LTDescr Add(LTDescr d)
    {
        // Made again after the stand-in engine has been reset (which destroys kept objects too).
        if (updater == null)
        {
            var go = new GameObject("~LeanTween");
            go.hideFlags = HideFlags.HideAndDontSave;
            UnityEngine.Object.DontDestroyOnLoad(go);
            updater = go.AddComponent<LeanTweenUpdater>();
        }
        d.madeInFrame = Time.frameCount;
        updater.tweens.Add(d);
        return d;
    }
}

/// The hidden object's component that steps the tweens each frame.
sealed class LeanTweenUpdater : MonoBehaviour
{
    internal readonly List<LTDescr> tweens = new List<LTDescr>();

    void Update()
    {
        float dt = Time.deltaTime;
        // A copy, since callbacks may start new tweens; those wait for the next frame.
        foreach (LTDescr d in tweens.ToArray())
        {
            if (d.madeInFrame == Time.frameCount) continue;
            if (d.Step(dt)) tweens.Remove(d);
        }
    }
}
