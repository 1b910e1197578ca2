/*
 * Connects a scene object to a Game.Ball simulation. Awake creates the simulation ball and sets
 * the static reference. Start gathers barrier sets tagged "BarrierSet", attaches an AngularPhysics
 * that rotates this transform, and registers with the recorder. StepUpdate rebuilds the barrier
 * colliders near the ball, applies an optional scheduled kick, and advances the ball and its spin.
 * Update then places the transform between the last two step positions, and LateUpdate scales the
 * ball and its ground marker by height. BallFrameStateRecord snapshots carry transform pose for
 * replay, while SerializeGameState and DeserializeGameState move the simulation state as four
 * vectors.
 */
using UnityEngine;
using Game;
using System.Collections.Generic;
using System.IO;

public class UBall : MonoBehaviour, BallPlatform, IRecordable
{
    /// <summary>
    /// Returns the transform's world position, which Update sets from the mapped game-space
    /// position, so it is not gameBall.pos itself.
    /// </summary>
    public Vector3 posND { get { return transform.position; } }
	/// <summary>
	/// Set in Awake to the instance that woke most recently.
	/// </summary>
	public static UBall _;

    public Vector3 initialPosition;
    public Vector3 initialVelocity;
    /// <summary>
    /// Frame at which StepUpdate resets the ball to initialPosition and initialVelocity once; zero
    /// or below disables it.
    /// </summary>
    public int kickAtFrame;
    private bool initialKickDone;
    public Game.Ball gameBall;
    public ParticleSystem ballTapFeedbackEffect;
    public GameObject ballShootFeedbackEffect;
    public ParticleSystem ballOutFeedbackEffect;
    public ParticleSystem ballOutFeedbackHeightEffect;
    public ParticleSystem ballFeedbackGroundMarker;

    private ParticleSystem instancedBallTapFeedbackEffect;
    private GameObject instancedBallShootFeedbackEffect;
    private ParticleSystem instancedBallOutFeedbackEffect;
    private ParticleSystem instancedBallOutFeedbackHeightEffect;
    private ParticleSystem instancedballFeedbackGroundMarker;

    //-----------------------------------------------------------------------------

    private GameObject dynSkew;

    /// <summary>
    /// Multiplies the delta time used for spin integration in StepUpdate.
    /// </summary>
    public float _timeScale = 1.0f;
    public float timeScale { get { return _timeScale; } }

    //barriers
    List<BarrierSet> barrierSets = new List<BarrierSet>();
    /// <summary>
    /// Refilled on every StepUpdate. GetCollisions hands out this same instance, so callers see its
    /// contents change between steps.
    /// </summary>
    List<BarrierCollision> colliderList = new List<BarrierCollision>(20);

    private void InitialiseBarriers()
    {
        colliderList.Add(BarrierCollision.defaultBC);
        colliderList.Clear();
        // Only direct children carrying a Barrier join a set; deeper descendants are not searched.
        // The set object's own Collider supplies the bounds test used in UpdateColliderList.
        GameObject[] barriersets = GameObject.FindGameObjectsWithTag("BarrierSet");
        foreach (GameObject barriergo in barriersets)
        {
            BarrierSet set = new BarrierSet();
            set.gameObject = barriergo;
            set.collider = barriergo.GetComponent<Collider>();
            for (int y = 0; y < barriergo.transform.childCount; y++)
            {
                GameObject child = barriergo.transform.GetChild(y).gameObject;
                if (child.GetComponent<Barrier>() != null)
                {
                    set.list.Add(child.GetComponent<Barrier>());
                }
            }
            barrierSets.Add(set);
        }
    }

    public List<BarrierCollision> GetCollisions()
    {
        return colliderList;
    }

    //visual feedback functions

    public void TapFeedback()
    {
        instancedBallTapFeedbackEffect = Instantiate(
            ballTapFeedbackEffect, transform.position, Quaternion.Euler(270, 0, 0));
    }

    /// <summary>
    /// Orients the effect along the cross product of the shot direction and Vector3x.Y,
    /// perpendicular to both.
    /// </summary>
    public void ShootFeedback(Vector3 dir)
    {
        instancedBallShootFeedbackEffect = Instantiate(
            ballShootFeedbackEffect, transform.position, Quaternion.LookRotation(Vector3.Cross(dir, Vector3x.Y)));
    }

    public void OutOfPlayFeedback(Vector3 p, bool sides)
    {
        // p arrives in game space and is mapped to world space before both effects are spawned
        // there.
        p = Global._.MapGameToWorldSpace(p);
        instancedBallOutFeedbackEffect = Instantiate(ballOutFeedbackEffect, p, Quaternion.identity);
        instancedBallOutFeedbackHeightEffect = Instantiate(ballOutFeedbackHeightEffect, p, Quaternion.Euler(0, 0, -90));
    }

    //-----------------------------------------------------------

    private void Awake()
    {
        // Set in Awake so that other objects can reach UBall._ and gameBall during their own
        // Start.
        _ = this;
        gameBall = new Game.Ball(this);
    }

    private void Start()
    {
        dynSkew = GameObject.Find("DynSkew");

        InitialiseBarriers();
        // Assigned before gameBall.Start() runs; Integrate rotates this GameObject's transform
        // directly.
        gameBall.angularPhysics = new AngularPhysics(gameObject);

        gameBall.Start();
        // Seeds the simulation position from where the object was placed in the scene.
        gameBall.pos = transform.position;

        //ground target prefab
        instancedballFeedbackGroundMarker = Instantiate(ballFeedbackGroundMarker, Vector3.zero, Quaternion.identity);

        // Registration only happens when a recorder exists in the scene.
        if (UGameRecorder._ != null)
            UGameRecorder._.AddToTargets(this);
    }

    private void LateUpdate()
    {
        if (Frame.skipUpdate)
            return;

        //Game state originated post update (do not apply rendering interpolation)
        if (instancedBallTapFeedbackEffect)
            instancedBallTapFeedbackEffect.gameObject.transform.position = transform.position;

        //target on ground
        instancedballFeedbackGroundMarker.transform.position = (transform.position.ZeroY() + Vector3x.Y * 0.05f);
        float scale = 1;
        // Ground marker scale grows from height 2 to 10. For example, y=2 gives 0.02, y=6 gives
        // 0.52, and y≥10 gives 1.02.
        scale = Mathf.Clamp01((transform.position.y - 2.0f) / 8.0f) + 0.02f;
        instancedballFeedbackGroundMarker.transform.localScale = Vector3.one * scale;

        //scale up ball with height
        scale = Mathf.Clamp(transform.position.y / 8.0f, 0, 2.0f) + 1;
        transform.localScale = Vector3.one * scale;
    }

    private void UpdateColliderList()
    {
        colliderList.Clear();

        // Dividing by DynSkew's scale brings world-space barrier transforms back into game space;
        // a zero scale component would produce infinities.
        Vector3 invScale = new Vector3(1.0f / dynSkew.transform.localScale.x, 1.0f / dynSkew.transform.localScale.y, 1.0f / dynSkew.transform.localScale.z);

        for (int i = 0; i < barrierSets.Count; i++)
        {
            BarrierSet barrierSet = barrierSets[i];
            // The ball's game position is multiplied by the skew scale before testing the set
            // bounds. For example, skew (1,0.5,1) and ball (3,2,4) tests (3,1,4). Only sets that
            // contain the ball contribute barriers.
            if (barrierSet.collider.bounds.Contains(Vector3.Scale(gameBall.pos, dynSkew.transform.localScale)))
            {
                for (int barrierIndex = 0; barrierIndex < barrierSet.list.Count; barrierIndex++)
                {
                    Barrier barrier = barrierSet.list[barrierIndex];
                    BarrierCollision newCollider = new BarrierCollision();

                    Collider blockerCollider = barrier.collider;
                    newCollider.bounce = barrier.bounce;
                    // Barrier position and scale are divided by the skew to match gameBall.pos
                    // space, while rotation is copied unchanged.
                    newCollider.localScale = Vector3.Scale(blockerCollider.transform.localScale, invScale);
                    newCollider.position = Vector3.Scale(blockerCollider.transform.position, invScale);
                    newCollider.orientation = blockerCollider.transform.rotation;
                    newCollider.isNetting = barrier.isNetting;
                    newCollider.isTopOfNet = barrier.isTopOfNet;
                    newCollider.isPractice = barrier.isPractice;
                    newCollider.isAdvertising = barrier.isAdvertising;

                    colliderList.Add(newCollider);
                }
            }
        }
    }
    
    /// <summary>
    /// Reads the file as consecutive 4-byte floats until end of stream, replacing the static
    /// ballRecorderData list. A trailing partial float throws EndOfStreamException.
    /// </summary>
    private void StartPlayback()
    {
        FileStream f = File.OpenRead("BallRecording.data");
        BinaryReader r = new BinaryReader(f);
        ballRecorderData = new List<float>();
        while (r.BaseStream.Position != r.BaseStream.Length)
        {
            ballRecorderData.Add(r.ReadSingle());
        }
        r.Close();
    }

    public void StepUpdate()
    {
        //create updated lists of colliders for the ball to respond to:
        UpdateColliderList();
        // Colliders are rebuilt even while paused, because this return comes after
        // UpdateColliderList.
        if (Pause.pause)
            return;

        // Fires once, on the first step at or after kickAtFrame, and overrides whatever position
        // and velocity the ball had.
        if (kickAtFrame > 0 && !initialKickDone && Frame.frameCount >= kickAtFrame)
        {
            gameBall.pos = initialPosition;
            gameBall.vel = initialVelocity;
            initialKickDone = true;
        }

        gameBall.Update();
        // Spin advances by the fixed delta time scaled by timeScale, after the linear update.
        gameBall.angularPhysics.Integrate(Platform.fixedDeltaTime * this.timeScale);
    }
	
    public static List<float> ballRecorderData = new List<float>();

    private void Update()
    {
        if (Frame.skipUpdate)
        {
            return;
        }
       
        //Update Rendering Position:	
        if (!gameBall.IsBallHeld() && (UGameRecorder._ == null || !UGameRecorder._.replaying))
        {
            float timeRemainder = Frame.frameTimeRemainder;

            Vector3 renderingPosition;
            // Interpolation is off when disabled by the platform, while paused, or at any play
            // speed other than 1.
            if (Platform.disableStepsInterpolation || Pause.pause || Frame.currentPlaySpeed != 1.0f)
            {
                //no rendering interpolation
                renderingPosition = gameBall.pos;
            }
            else
            {
                // Linear blend between steps. With a remainder of 0.25, the result is 75%
                // lastStepPos plus 25% pos.
                renderingPosition = gameBall.lastStepPos * (1 - timeRemainder) + gameBall.pos * (timeRemainder);
            }
            transform.position = Global._.MapGameToWorldSpace(renderingPosition);
        }
    }

    /// <summary>
    /// Write order must match DeserializeGameState: position, velocity, swerve, then angular
    /// velocity.
    /// </summary>
    public void SerializeGameState(BinaryWriter w)
    {
        w.Write(gameBall.pos);
        w.Write(gameBall.vel);
        w.Write(gameBall.swerve);
        w.Write(gameBall.angularPhysics.angularVelocity);
    }

    public void DeserializeGameState(BinaryReader r)
    {
        gameBall.SetPosition(r.ReadVector3());
        gameBall.SetVelocity(r.ReadVector3());
        gameBall.SetSwerve(r.ReadVector3());
        gameBall.SetAngularVelocity(r.ReadVector3());
    }

    public FrameStateRecord SaveState()
    {
        // Captures the world-space transform rather than simulation state, so restoring it only
        // moves the visuals.
        return new BallFrameStateRecord(this, transform.position, transform.rotation);
    }

    public void RestoreState(FrameStateRecord state, float frameTime, float speed)
    {
        // A record of any other type makes bs null, so the next line throws.
        BallFrameStateRecord bs = state as BallFrameStateRecord;
        transform.position = bs.position; ;
        transform.rotation = bs.heading;
    }

    public void OnReplayStart()
    {
        
    }

    public void OnReplayEnd()
    {
        
    }

    public void CollideGoalNetAt(Vector3 collidePos, Vector3 velocity)
    {
        // velocity is passed on unmapped, while the position is converted to world space.
        Vector3 worldPos = Global._.MapGameToWorldSpace(collidePos);
        //find nearest net and inject collision position and velocity
        var nets = FindObjectsOfType<GoalNet>();
        GoalNet nearest = null;
        // Picks the GoalNet whose transform is closest to the hit; at least one GoalNet must exist
        // in the scene.
        foreach (var n in nets)
        {
            if (nearest == null)
            {
                nearest = n;
                continue;
            }
            if (Vector3.Distance(worldPos, n.transform.position) < Vector3.Distance(worldPos, nearest.transform.position))
            {
                nearest = n;
            }
        }
        nearest.BallCollideAt(worldPos, velocity);
    }
}

/// <summary>
/// Spin state for one GameObject. Torque added through AddTorque accumulates until Integrate
/// applies it and clears it. The angular velocity then rotates the object's transform.
/// </summary>
public struct AngularPhysics
{
    public GameObject gameObject;
    public Vector3 angularVelocity;
    public float inertia;
    Vector3 torqueAccumulator;

    public AngularPhysics(GameObject g)
    {
        gameObject = g;
        torqueAccumulator = Vector3.zero;
        angularVelocity = Vector3.zero;
        inertia = 0;
    }

    /// <summary>
    /// Copies every field into r, including the private torque accumulator.
    /// </summary>
    public void Copy(ref AngularPhysics r)
    {
        r.gameObject = gameObject;
        r.angularVelocity = angularVelocity;
        r.inertia = inertia;
        r.torqueAccumulator = torqueAccumulator;
    }
    
    public void Integrate(float timeDelta)
    {
        // Torque changes angular velocity by torque·dt/inertia, so an inertia of zero yields
        // infinite values.
        angularVelocity += (torqueAccumulator * timeDelta / inertia);
        torqueAccumulator = Vector3.zero;
        Vector3 axis = angularVelocity;
        // Angle is |ω|·dt converted to degrees. For example, ω=(0,2π,0) and dt=0.5 gives 180°
        // about Y. Left-multiplying applies it about a world-space axis.
        float angle = Mathf.Rad2Deg * angularVelocity.magnitude * timeDelta;
        gameObject.transform.rotation = Quaternion.AngleAxis(angle, axis.normalized) * gameObject.transform.rotation;
    }

    public void AddTorque(Vector3 torque)
    {
        torqueAccumulator += torque;
    }
}
/// <summary>
/// Ball snapshot of world position and rotation, read back by UBall.RestoreState.
/// </summary>
public class BallFrameStateRecord : FrameStateRecord { 

    public BallFrameStateRecord(IRecordable target, Vector3 pos, Quaternion rot)
        : base(target)
    {
        position = pos;
        heading = rot;
    }

    public Vector3 position { get; private set; }
    public Quaternion heading { get; private set; }

    public override string ToString()
    {
        string reportString = "BallFrameStateRecord for target : {0}";
        reportString += "\nposition : {1}\nheading : {2}";
        return string.Format(reportString, 
            target.ToString(),
            position.ToString("F2"), 
            heading.ToString("F2"));
    }
}
