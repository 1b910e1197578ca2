/*
 * Holds a snapshot of one player for a single recorded frame. Position, facing and velocity are
 * fixed when it is constructed. The animation fields keep their defaults, with animated false,
 * until SetAnimationData is called. ToString formats everything into a readable multi-line dump.
 */
using UnityEngine;
using Game;
using Platforms.Unity;

public class PlayerFrameStateRecord : FrameStateRecord {
    public PlayerFrameStateRecord(IRecordable target, Vector3 pos, Vector3 vel, Vector3 rot) : base(target)
    {
        position = pos;
        velocity = vel;
        facing = rot;
        animated = false;
    }

    public Vector3 position { get; private set; }
    public Vector3 facing { get; private set; }
    public Vector3 velocity { get; private set; }
    public bool animated { get; private set; }
    public int animationHash { get; private set; }
    public bool animationOneShot { get; private set; }
    public bool animationHeld { get; private set; }
    public float animationStartTime { get; private set; }

    /// <summary>
    /// Sets animated to true along with the other fields, so a record only reports animation data
    /// after this call.
    /// </summary>
    public void SetAnimationData(int hash, float startTime, bool oneShot, bool held)
    {
        animated = true;
        animationHash = hash;
        animationStartTime = startTime;
        animationOneShot = oneShot;
        animationHeld = held;
    }

    /// <summary>
    /// Vectors are printed with two decimals ("F2"), while the animation values use their default
    /// formatting.
    /// </summary>
    public override string ToString()
    {
        string reportString = "PlayerFrameStateRecord for target : {0}";
        reportString += "\nposition : {1}\nfacing : {2}\nvelocity : {3}";
        reportString += "\nanimation data:\nanimated ? {4}\nhash : {5}\noneShot ? {6}\nheld ? {7}\nstart time : {8}";
        return string.Format(reportString,
            target.ToString(),
            position.ToString("F2"),
            facing.ToString("F2"),
            velocity.ToString("F2"),
            animated.ToString(),
            animationHash,
            animationOneShot,
            animationHeld,
            animationStartTime);
    }

}
