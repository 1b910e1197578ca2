/*
 * Starts and stops a spinning ball animation and a beacon effect together. Play runs on enable
 * only when playOnEnable is set, while disabling always stops both and passes true to the beacon's
 * Stop.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// This class handles the base behaviour of a spinner.
/// </summary>
public class Spinner : MonoBehaviour
{
    public AnimatedImage spinningBall;
    public BeaconEffect beaconEffect;
    public bool playOnEnable = false;

    public virtual void Play()
    {
        spinningBall.Play();
        beaconEffect.Play();
    }

    public virtual void Stop()
    {
        spinningBall.Stop();
        beaconEffect.Stop(true);
    }

    protected virtual void OnEnable()
    {
        if (playOnEnable)
        {
            Play();
        }
    }

    protected virtual void OnDisable()
    {
        Stop();
    }
}
