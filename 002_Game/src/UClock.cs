/*
 * Wraps a Game.Clock. Awake sets the static reference, Start creates the clock, and StepUpdate
 * advances it only while this GameObject is active.
 */
using UnityEngine;
using Game;

public class UClock : MonoBehaviour, ClockPlatform
{
    private Clock gameClock;
    public static UClock _;

    public bool __pausedOnStart = true;
    public bool pausedOnStart { get { return __pausedOnStart; } }

    private void Awake()
    {
        _ = this;
    }

    private void Start()
    {
        gameClock = new Clock(this);
    }

    public void StepUpdate()
    {
        if(gameObject.activeSelf)
            gameClock.Update();
    }
}
