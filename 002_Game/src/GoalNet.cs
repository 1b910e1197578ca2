/*
 * Simulates a goal net as a mass-spring cloth built from its quad mesh, writes the result back
 * into the mesh, and takes part in replay recording. Start builds one mass per distinct vertex
 * position, fixing those inside child box colliders, and one spring per corner pair of every quad.
 * It then registers a coroutine that, on each run, sets gravity, adds spring forces, integrates
 * the masses and copies positions to the render vertices. StepUpdate advances that coroutine only
 * within six seconds of the last ball contact, while enabled and with the ball on the net's side.
 * Ball hits push nearby masses and are held in a frame record that SaveState hands out once.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;
using System.Collections.Generic;

/// <summary>
/// Replay record for one frame of a net: either just the enabled flag, or, through the
/// three-argument constructor, a ball hit whose position and velocity RestoreState applies again.
/// </summary>
public class GoalNetFrameStateRecord : FrameStateRecord
{
    public GoalNetFrameStateRecord(IRecordable target, bool status)
        :base(target)
    {
        collided = false;
        collidePos = Vector3.zero;
        collideVelocity = Vector3.zero;
        enabled = status;
    }

    public GoalNetFrameStateRecord(IRecordable target, Vector3 pos, Vector3 vel)
        : base(target)
    {
        collided = true;
        collidePos = pos;
        collideVelocity = vel;
        enabled = true;
    }

    public bool collided { get; private set; }
    public Vector3 collidePos { get; private set; }
    public Vector3 collideVelocity { get; private set; }
    public bool enabled{get;private set;}

    public override String ToString()
    {
        string formatString = "BallFrameStateRecord for target : {0}";
        formatString += "\nenabled ? {1}\ncollided ? {2}\ncollidePos : {3}\ncollideVelocity : {4}";
        return string.Format(formatString, target, enabled.ToString(), collided.ToString(),collidePos.ToString("F2"),collideVelocity.ToString("F2"));
    }
}

public class GoalNet : ProcBehaviour, IRecordable
{
    /// <summary>
    /// Stiffness, damping and mass are copied into each spring and mass at build time, so edits
    /// after Start don't reach them; ballImpactFactor is read on every hit.
    /// </summary>
    public float springsStiffness = .3f;
    public float springsDamping = .4f;
    public float massesMass = .1f;
    public float gravity = 9.8f;
    public float ballImpactFactor = 100f;

    public GoalNet()
    {}

    protected List<Mass> m_masses = new List<Mass>();
    /// <summary>
    /// Returns the index of an existing mass with the same rest position or appends a new one; for
    /// a repeated position the fixed flag from the first call is kept.
    /// </summary>
    protected int AddMass(Vector3 vertex, bool fix)
    {
        int i = m_masses.FindIndex(m => m.originalPos == vertex);
        if (i == -1)
        {
            i = m_masses.Count;
            m_masses.Add(new Mass(vertex, massesMass, fix));
        }
        return i;
    }

    protected List<Spring> m_springs = new List<Spring>();
    /// <summary>
    /// Deduplicates by ordered pair only, so (a,b) and (b,a) would be two springs; CreateNetwork
    /// sorts indices so shared edges match.
    /// </summary>
    protected int AddSpring(Mass m1, Mass m2)
    {
        int i = m_springs.FindIndex(s => s.mass1 == m1 && s.mass2 == m2);
        if (i == -1)
        {
            i = m_springs.Count;
            m_springs.Add(new Spring(m1, m2, springsStiffness, springsDamping));
        }
        return i;
    }

    private IEnumerable _Base_()
    {
        // Computed once when the coroutine starts, from gravity and the fixed step at that moment,
        // so later changes to either don't reach a running net.
        Vector3 massToForceFactor = Vector3.forward * -gravity *Platform.fixedDeltaTime;

        yield return initialised;

        // Order matters: forces are first overwritten with weight, then springs add to them, then
        // masses integrate and zero them.
        while (Loop(50))
        {
            // Run reactionary forces on mass
            yield return _RegisterMassReaction_(massToForceFactor);

            // Update spring values
            yield return  _UpdateSprings_();

            // Compute new mass positions
            yield return  _UpdateMasses_();

            // Update render vertices
            for (int i = 0; i < m_mapPhysToRender.Length; i++)
            {
                // Several render vertices can share one mass, so each reads its mass through
                // m_mapPhysToRender.
                m_renderVertices[i] = m_masses[m_mapPhysToRender[i]].position;
            }

            // Apply changes to mesh
            m_mesh.vertices = m_renderVertices;

            yield return null;
        }
    }

    private IEnumerable _RegisterMassReaction_(Vector3 massToForceFactor)
    {
        yield return initialised;

        for (int i = 0; i < m_masses.Count; ++i)
        {
            var mass = m_masses[i];
            // Assignment, not addition, so each step's force starts from weight alone.
            mass.force = mass.mass * massToForceFactor;
        }
    }

    private IEnumerable _UpdateSprings_()
    {
        yield return initialised;

        for (int i = 0; i < m_springs.Count; ++i)
        {
            var spring = m_springs[i];
            spring.Update();
        }
    }

    private IEnumerable _UpdateMasses_()
    {
        yield return initialised;

        for (int i = 0; i < m_masses.Count; ++i)
        {
            var mass = m_masses[i];
            mass.Update(Platform.fixedDeltaTime);
        }
    }

    public void StepUpdate()
    {
		// lastNetTouch starts at 0, so nets simulate for the first 6 seconds of game time, then
		// freeze in their current shape until a ball touches them.
		if(Platform.gameTime - lastNetTouch > 6)
			return;

		if(!this.enabled)
			return;

		//just end update if ball is on different side of the net
		var p = transform.position;
		// XOR is true when net and ball z differ in sign (z of exactly 0 counts as negative), so
		// only the net at the ball's end updates.
		if(p.z>0 ^ Game.Ball._.pos.z>0)
			return;
		
        ProcExec();
    }

	private float lastNetTouch;
    /// <summary>
    /// Stores the hit for SaveState, then adds velocity to free masses within a radius that grows
    /// with impact speed.
    /// </summary>
    public void BallCollideAt(Vector3 collidePos,Vector3 velocity)
    {
        lastNetTouch = Platform.gameTime;
        // Apply ball impact to all vertices close to collision pos
         m_currentRecord = new GoalNetFrameStateRecord(this,collidePos,velocity);

        List<int> indicesToDeform = new List<int>();
        for (int j = 1; j < m_masses.Count; j++)
        {
            if (m_masses[j].isFixed)
                continue;

            float distance =Vector3.Distance(collidePos,transform.TransformPoint(m_masses[j].position));
            // The radius grows linearly from 0 at rest to 0.8 at speed 5 or more; speed 2.5 gives
            // 0.4.
            float maxDist = Mathf.Lerp(0f, .8f, Mathf.Clamp01(velocity.magnitude / 5f));
            if (distance < maxDist)
            {
                indicesToDeform.Add(j);
            }
        }

        foreach (var i in indicesToDeform)
        {
            float distanceWeight = Vector3.Distance(collidePos, transform.TransformPoint(m_masses[i].position));
            // The impulse is the ball velocity times ball mass times ballImpactFactor, in local
            // space, divided by distance plus one: a mass at the hit point gets all of it, and one
            // 0.4 away gets 1/1.4.
            m_masses[i].velocity += transform.InverseTransformDirection(velocity * Game.Ball._.mass * ballImpactFactor) / (distanceWeight + 1f);
        }
    }

    List<BoxCollider> m_colliders;
    GoalNetFrameStateRecord m_currentRecord;
    public void Start()
    {
        CreateNetwork();
        // CreateNetwork has filled masses, springs and mesh data before the simulation coroutine
        // is registered.
        AddProc(_Base_());

        //for UDR
        m_currentRecord = new GoalNetFrameStateRecord(this,this.enabled);

        if (UGameRecorder._ != null)
        {
            UGameRecorder._.AddToTargets(this);
        }
    }

    protected void CreateNetwork()
    {
        m_mesh = GetComponent<MeshFilter>().mesh;
        var topology = m_mesh.GetTopology(0);
        // Springs are built four indices at a time, so only quads are supported; otherwise the
        // component disables itself and builds nothing.
        if (topology != MeshTopology.Quads)
        {
            Debug.LogError("Goal nets mesh must be made of quads");
            enabled = false;
            return;
        }

        // Child box colliders mark the fixed border: a vertex whose world position lies in any of
        // their bounds gets a fixed mass.
        m_colliders = new List<BoxCollider>(GetComponentsInChildren<BoxCollider>());

        m_renderVertices = m_mesh.vertices;
        m_mapPhysToRender = new int[m_renderVertices.Length];

        // Physic masses
        var physVertices = new List<Vector3>();
        for (int j = 0; j < m_renderVertices.Length; j++)
        {
            var vertex = m_renderVertices[j];
            // Render vertices at identical positions share one physics index.
            var physIndex = physVertices.IndexOf(vertex);
            if (physIndex != -1)
            {
                m_mapPhysToRender[j] = physIndex;
                continue;
            }

            m_mapPhysToRender[j] = physVertices.Count;
            physVertices.Add(vertex);

            bool isOnBorder = false;
            foreach (var collider in m_colliders)
            {
                if (collider.bounds.Contains(transform.TransformPoint(vertex)))
                {
                    isOnBorder = true;
                    break;
                }
            }
            AddMass(vertex, isOnBorder);
        }
        
        // Springs
        var indexes = new int[4];
        var tris = m_mesh.GetIndices(0);
        for (int i = 0; i < tris.Length; i += 4)
        {
            for (int k = 0; k < 4; k++)
            {
                indexes[k] = m_mapPhysToRender[tris[i + k]];
            }

            // Sorting puts the lower index first in every pair, so edges shared by neighbouring
            // quads are found by AddSpring's ordered check whatever the winding.
            Array.Sort(indexes);

            // All six corner pairs, both diagonals included, get a spring.
            AddSpring(m_masses[indexes[0]], m_masses[indexes[1]]);
            AddSpring(m_masses[indexes[0]], m_masses[indexes[2]]);
            AddSpring(m_masses[indexes[0]], m_masses[indexes[3]]);
            AddSpring(m_masses[indexes[1]], m_masses[indexes[2]]);
            AddSpring(m_masses[indexes[1]], m_masses[indexes[3]]);
            AddSpring(m_masses[indexes[2]], m_masses[indexes[3]]);
        }
    }

    public void Reset()
    {
        foreach (Mass m in m_masses)
            m.Reset();
    }

    /// <summary>
    /// Returns the record built since the last call and starts a fresh no-hit one, so a saved frame
    /// carries at most the latest hit since the previous save.
    /// </summary>
    public FrameStateRecord SaveState()
    {
        FrameStateRecord ret = m_currentRecord;
        m_currentRecord = new GoalNetFrameStateRecord(this, enabled);
        return ret;
    }

    /// <summary>
    /// Replays a recorded hit through BallCollideAt, which also refreshes lastNetTouch and stores a
    /// new record.
    /// </summary>
    public void RestoreState(FrameStateRecord state, float frameTime, float speed)
    {
        var netState = (state as GoalNetFrameStateRecord);
        this.enabled = netState.enabled;
        if (netState.collided)
        {
            BallCollideAt(netState.collidePos, netState.collideVelocity);
        }
    }

    /// <summary>
    /// Returns every mass to its rest position and zero motion, so replayed hits act on the
    /// undeformed net.
    /// </summary>
    public void OnReplayStart()
    {
        Reset();
    }

    public void OnReplayEnd()
    {
    }

    Mesh m_mesh;
    int[] m_mapPhysToRender;
    Vector3[] m_renderVertices;
    /// <summary>
    /// Point mass integrated with semi-implicit Euler: velocity updates from force first, then
    /// position from the new velocity.
    /// </summary>
    public class Mass
    {
        public Mass(Vector3 vertex, float m, bool fix)
        {
            originalPos = vertex; 
            m_position = vertex;
            force = Vector3.zero;
            velocity = Vector3.zero;
            isFixed = fix;

            mass = m;
        }
        public Vector3 originalPos {get; private set;}
        public bool isFixed { get; private set; }

        public Vector3 position
        {
            get { return m_position; }
            // Fixed masses ignore position writes, though their velocity and force still change;
            // Reset writes the field directly.
            set { if ( !isFixed ) m_position = value; }
        }
        Vector3 m_position = Vector3.zero;

        public float mass { get; private set; }

        public Vector3 force;
        public Vector3 velocity;

        public void Update(float dt)
        {
            // The acceleration...
            var acc = force * (1f / mass);
            // Add it to velocity
            velocity += acc * dt;
            // Add velocity to pos
            position += velocity * dt;
            // And zero force
            force = Vector3.zero;
        }

        public void Reset()
        {
            m_position = originalPos;
            force = Vector3.zero;
            velocity = Vector3.zero;
        }
    }

    public class Spring
    {
        public Spring(Mass m1, Mass m2, float stiff, float damp)
        {
            mass1 = m1;
            mass2 = m2;
            // The rest length is 98% of the starting distance, so every spring starts slightly
            // stretched and pulls the net taut.
            m_originalLength = (mass2.position - mass1.position).magnitude * 0.98f;
            stiffness = stiff;
            damping = damp;
        }

        public Mass mass1{get;private set;}
        public Mass mass2{get;private set;}

        float m_originalLength;
        float stiffness;
        float damping;

        public void Update()
        {
            var vector = mass2.position - mass1.position;

            var direction = vector.normalized;

            //Actual length of the spring
            float actualLength = vector.magnitude;

            //Value we try to reach to stabilize the thing
            float stretch = actualLength - m_originalLength;
            // A positive stretch pulls the two masses together; with rest length 1, actual length
            // 1.5 and stiffness 0.3, the force is 0.15.
            float force = stretch * stiffness;

            //We need to apply some damping and compute directional thing
            var velDiff = mass2.velocity - mass1.velocity;

            // Relative velocity along the spring only, so damping resists closing and separating,
            // not sideways motion.
            float dot = Vector3.Dot(direction, velDiff);

            dot *= damping;

            var total = direction * (dot + force);

            //Apply force to masses
            mass1.force += total;
            // The force along mass1-to-mass2 goes to mass1 and its opposite to mass2; the next two
            // lines add a drag of 0.1 times velocity on each end.
            mass2.force -= total;

            //Global damping
            mass1.force -= mass1.velocity * .1f;
            mass2.force -= mass2.velocity * .1f;

            // On about 0.1% of updates mass1 gets an extra random force scaled by 30.
            if (Random.value < .001f)
            {
                mass1.force += new Vector3(Random.Range(-1, 1), Random.Range(-1, 1), Random.Range(-1, 1)) * 30;
            }
        }
    }

}
