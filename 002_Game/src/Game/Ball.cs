/*
 * Simulates the ball's flight with a closed-form trajectory for each axis, under gravity, linear
 * drag and a decaying swerve, anchored at an origin state and a clock that restarts at zero.
 * Setters only queue changes to position, velocity, swerve or spin. ExecBall applies those changes
 * first, re-anchoring the trajectory with SetZero. It then advances the clock one fixed step and
 * resolves ground and barrier contacts by bisection and impulse bounces. A touch resumes a
 * prediction coroutine that splits the coming flight into up to five segments between ground
 * bounces, which the height, interception and out-of-bounds queries read. The coroutine added in
 * Start drives ExecBall each frame unless the ball is held, in which case Update only applies
 * queued positions.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace Game {
 using static Messages;

 public class Ball : Entity {

  /// <summary>
  /// Set by both Awake and the constructor, so whichever ran last is the instance that the rest of
  /// the class reaches through _.
  /// </summary>
  public static Ball    _;
  public static Ball    instance { get { return _; } }
  /// <summary>
  /// Mass in kilograms as used by the drag model; with drag 0.13 the terminal falling speed is
  /// gravity*mass/drag, about -32.4 m/s.
  /// </summary>
  public float          mass = 0.43f;
  public float          gravity = -9.81f;
  /// <summary>
  /// Ground contact happens when the centre's height reaches this value, and most placements are
  /// clamped to stay at or above it.
  /// </summary>
  public float          radius = 0.11f;
  public float          visibleRadius = 0.132f;    // used by AI so they know what they can clear
  private const float   radiusConst = 0.11f;
  /// <summary>
  /// Used as the rate k in exp(-k*t) on the swerve term, so swerve influence halves about every
  /// 0.28 s; k*mass must differ from drag or the trajectory formulas divide by zero.
  /// </summary>
  private float         swerveDecay = 2.50f;       // time constant for swerve wear-down
  /// <summary>
  /// Linear drag coefficient c; the trajectory obeys m*dv/dt = m*g - c*(v - swerve*exp(-k*t)), so
  /// drag pulls the velocity toward the decaying swerve vector.
  /// </summary>
  private float         drag = 0.13f;

        public Vector3  positionNow;        // updated at end of ExecBall
        public Vector3  lastInPlayPosition;
        /// <summary>
        /// Counts ground bounces resolved in ExecBall; nothing here resets it.
        /// </summary>
        public int      bounceCount;
        /// <summary>
        /// Position before the current Update, recorded at its start.
        /// </summary>
        public Vector3  lastStepPos;

        public Vector3  velocityNow;

        /// <summary>
        /// Seconds since the trajectory was last re-anchored by SetZero; PositionAtTime(timeNow) is
        /// the current position.
        /// </summary>
        private  float      timeNow = 0;

        // don't use these directly, use PositionAtTime and VelocityAtTime 
        // to get description of trajectory
        public Vector3  prevPos;
        /// <summary>
        /// Swerve of the current flight segment; added through AddSwerveInternal and cleared by
        /// SetZero (unless preserved) and by every bounce.
        /// </summary>
        public Vector3  swerve;
        /// <summary>
        /// Backing store for positionZero, whose setter rejects heights below radius while the ball
        /// is free.
        /// </summary>
        private Vector3   positionZero__;
        private Vector3   velocityZero;

        /// <summary>
        /// Pending values written by the public setters and consumed by ExecBall, or by Update for
        /// newPosition while the ball is held.
        /// </summary>
        private Vector3  addVelocity;
        private Vector3  newVelocity;
        private Vector3  newPosition;
        private Vector3  newSwerve;
        private Vector3  newAngularVelocity;

        // flags to flip on Update
        private bool     newVelocityFlag;
        /// <summary>
        /// Each flag marks its pending value as waiting; ExecBall applies them in a fixed order and
        /// clears them.
        /// </summary>
        private bool     addVelocityFlag;
        private bool     newPositionFlag;
        private bool     newSwerveFlag;
        private bool     touchBallFlag;
        private bool     newAngularVelocityFlag;

        /// <summary>
        /// Game time of the last swerve application, stamped in ExecBall.
        /// </summary>
        private float   whenSwerveAdded;

        // used for inevitability determination
        public Vector3   predictedExitBounds;
        /// <summary>
        /// Game time at which the predicted flight first leaves the pitch, or 0 when no exit is
        /// predicted; written by UpdateExitBoundsPrediction.
        /// </summary>
        public float     predictedExitBoundsTime;
        public Vector3   lastExitBounds;

        public AngularPhysics angularPhysics;  // used for rotating
        /// <summary>
        /// Together with lastBallTouchFrame, stamped whenever ExecBall applies a touch while the
        /// ball is free.
        /// </summary>
        public float      lastBallTouch;                // when did I last touch the ball
        public int        lastBallTouchFrame;
        /// <summary>
        /// Raised by ExecBall after each touch; nothing in this class lowers it.
        /// </summary>
        public  bool      sendNetUpdate;
        public  float     integratorStartTime;               // our "zero" gameTime
        public  BallPlatform   ballPlatform;
        /// <summary>
        /// Hold type; zero means the ball is free, and any other value makes Update skip the
        /// physics coroutines.
        /// </summary>
        private int       ballHeld;
        private Player    ballHolder;
        /// <summary>
        /// Game time that the segment times in ballPrediction count from: one fixed step before
        /// integratorStartTime when the prediction ran.
        /// </summary>
        public  float     ballPredictionStartTime;
        /// <summary>
        /// Set during ExecBall, and by Update while held, when a queued change re-anchored the
        /// trajectory.
        /// </summary>
        public  bool      ballTouched;

        public void Awake() { _ = this; }

        public Ball( BallPlatform ballp ) { _ = this; ballPlatform = ballp; }
        public void Start() { 
            // The prediction coroutine and the segment list are created before the physics
            // coroutine is added, because ExecBall requests a prediction on its first touch.
            ballPredictionThread = new ProcThread( _BallPrediction_() );
            ballPrediction       = new List<BallState>(20);
              // Moment of inertia per unit mass of a thin spherical shell, 2r²/3 (about 0.0081 for
              // r = 0.11); unlike Bounce, no mass factor is applied.
              float inert = 2.0f * (radius*radius) / 3.0f;
              angularPhysics.inertia = inert;
            AddProc( _Normal_() );
        }
        /// <summary>
        /// Runs the main coroutine and then the prediction coroutine each frame; while held, only a
        /// queued position is applied, directly through SetZero with zero velocity and spin, so a
        /// held ball is placed without being integrated.
        /// </summary>
        public void Update()
        {
          lastStepPos = pos;
          if( IsBallHeld() ) {
            if( newPositionFlag ) {
              var p = newPosition;
              // Held positions are kept at or above ground-contact height.
              p.y = Mathf.Max( radius, p.y );
              SetZero( p, Vector3.zero );
              SetAngularVelocity( (Vector3)Vec3.zero );
              newPositionFlag = false;
              ballTouched = true;
            }
          } else {
            ProcExec();
            ballPredictionThread.ProcExec();
          }
        }

	#region thread methods

    /// <summary>
    /// Loop that steps ExecBall every frame without checking for a hold, and ends itself when an
    /// IsMaster message arrives.
    /// </summary>
    IEnumerable _ReceiveFromNetwork_()
    {
      On( typeof(IsMaster), m=> { TerminateMyself(); return true; } );
      yield return ProcThread.initialised;
      while( Loop() ) {
        ExecBall();
        yield return null;
      }
    }

    /// <summary>
    /// Steps the ball once per frame while free, and remembers the last position inside the pitch
    /// for SolveForOutOfBounds.
    /// </summary>
    IEnumerable _BallPhysics_()
    {
      yield return ProcThread.initialised;
      while( Loop() ) {
        if( !IsBallHeld() ) {
          ExecBall();
          if( Master.WithinPitchBounds(pos) )
            lastInPlayPosition = pos;
        }
        yield return null;
      }
    }
    /// <summary>
    /// Repeatedly runs _BallPhysics_ as a sub-procedure; an IsSlave or IsMaster message terminates
    /// the running sub-procedure, and the surrounding loop then yields a new _BallPhysics_ while
    /// Loop() holds.
    /// </summary>
    IEnumerable _Normal_()
    {
      On( typeof(IsSlave), pm=> {
        TerminateSubProc(true);
        return true; } );
      On( typeof(IsMaster), pm=> {
        TerminateSubProc(true);
        return true; } );
      yield return ProcThread.initialised;
      while( Loop() ) {
        yield return _BallPhysics_();
      }
    }
    #endregion

    ProcThread ballPredictionThread;      // thread to run ball prediction

    #region Accessors
    /// <summary>
    /// Reading gives the integrated position; writing is deferred through SetPosition, so the value
    /// takes effect only at the next ExecBall, and coordinates beyond 5000 in magnitude throw.
    /// </summary>
    public override Vector3 pos {
      get { return positionNow; }
      set {
        if( Mathf.Abs(value.x)>5000 || Mathf.Abs(value.y)>5000 || Mathf.Abs(value.z)>5000 )
          throw new Exception( "Where did it go????" );
        SetPosition(value);
      }
    }
    /// <summary>
    /// Comes from the platform object, not from this class's trajectory.
    /// </summary>
    public override Vector3 posND { get { return ballPlatform.posND; } }
    public override NetMask netMask { 
      get { return NetMask.pos; } 
    }
    /// <summary>
    /// The ball reports a fixed forward direction; assignments are ignored.
    /// </summary>
    public override Vector3 facing {
      get { return Vector3x.Z; }
      set { }
    }

    /// <summary>
    /// As with pos, setting is queued through SetVelocity and takes effect at the next ExecBall.
    /// </summary>
    public override Vector3 vel {
      get { return velocityNow; }
      set {
        if( Mathf.Abs(value.x)>5000 || Mathf.Abs(value.y)>5000 || Mathf.Abs(value.z)>5000 )
          throw new Exception( "Where did it go????" );
        SetVelocity( value );
      }
    }
    #endregion
    #region Diagnostic Helpers

      #region Predicates

      /// <summary>
      /// True only when the pitch checks find the position neither beyond the side lines, nor in a
      /// goal, nor beyond the goal lines.
      /// </summary>
      public bool isInPlay { 
        get { return !Master.BeyondSideLines(pos) && !Master.InGoal(pos) && !Master.BeyondGoalLines(pos); }}

      #endregion
      #endregion

  #region Controls on position

      /// <summary>
      /// Releases any hold and queues p with the current velocity; ExecBall then re-anchors the
      /// trajectory there, clears swerve and marks the ball touched, which re-runs the prediction.
      /// </summary>
      public void ForceBallPosition( Vector3 p ) {
        if( ballHolder != null ) {
          ballHeld = 0;
          ballHolder = null;
        }
        SetPosition( p );
        SetVelocity(velocityNow);
      }
      /// <summary>
      /// Queues the current state unchanged, which still restarts the trajectory from here at the
      /// next ExecBall, drops swerve and counts as a touch.
      /// </summary>
      public void ForceBallPosition() {
        if( ballHolder != null ) {
          ballHeld = 0;
          ballHolder = null;
        }
        SetPosition( positionNow );
        SetVelocity(velocityNow);
      }
    /// <summary>
    /// Leaves the ball resting on the ground: height set to radius, no linear or angular velocity.
    /// </summary>
    public void ForceBallPositionOnGround( Vector3 p ) {
      if( ballHolder != null ) {
        ballHeld = 0;
        ballHolder = null;
      }
      p.y = radius;
      SetPosition( p );
      SetVelocity( Vector3.zero );
      SetAngularVelocity( Vector3.zero );
    }

      /// <summary>
      /// Zero swerve is queued too; the queued position and velocity re-anchor first and clear
      /// swerve, and with zero velocity AddSwerveInternal derives zero spin.
      /// </summary>
      public void Stop(Vector3 p) {
        if( ballHolder != null ) {
          ballHeld = 0;
          ballHolder = null;
        }
        SetPosition( p );
        SetVelocity( Vector3.zero );
        SetAngularVelocity(Vector3.zero);
        SetSwerve( Vector3.zero );
      }

    /// <summary>
    /// Records who holds the ball and how; while ballHeld is non-zero, Update stops integration and
    /// only moves the ball to queued positions.
    /// </summary>
    public void BallHeld( int type, Player who, Vector3 p ) {
      p.y = Mathf.Max(p.y, radius );
      ballHeld = type;
      ballHolder = who;
      SetPosition( p );
      SetVelocity( Vector3.zero );
      SetAngularVelocity(Vector3.zero);
    }
    /// <summary>
    /// Acts only if holder is the current holder; clears the hold and queues the current state, so
    /// flight resumes from where the ball was last placed, with swerve zeroed.
    /// </summary>
    public void ReleaseBallFromHold( Player holder, Vector3 p ) {
      if( ballHolder == holder ) {
        p.y = Mathf.Max( _.radius, p.y );
        ForceBallPosition();    // sets up the trajectory from the next update
        SetSwerve( Vector3.zero );
      }
    }
    public bool IsBallHeld() {
      return ballHeld != 0;
    }
    public int BallHeldType() {
      return ballHeld;
    }
    public bool IsBallHeldByMe( Player who ) {
      return who == ballHolder;
    }

    /// <summary>
    /// Origin of the current trajectory segment; the setter throws for a free ball below ground
    /// height, guarding every re-anchor.
    /// </summary>
    private Vector3 positionZero {
      get {return positionZero__; }
      set {
        if( value.y < radius && !IsBallHeld() )
          throw new Exception( "setting positionZero with ball under ground!" );
        positionZero__ = value;
      }
    }
    /// <summary>
    /// Simulated seconds per fixed step, scaled by the platform's time scale, so a smaller scale
    /// shortens each step.
    /// </summary>
    private float   timeStep {
      get {
        return Platform.fixedDeltaTime * ballPlatform.timeScale;
      }
    }
    public float GetTimeNow() { return timeNow; }
    #endregion

    /// <summary>
    /// Evaluates the current segment t seconds after its anchor: x and z use no gravity, y uses
    /// gravity, and each axis uses its own swerve component.
    /// </summary>
    public Vector3 PositionAtTime( float t ) {
      float x, y, z;
      x = Pt( t, velocityZero.x, positionZero.x, 0, swerve.x );
      z = Pt( t, velocityZero.z, positionZero.z, 0, swerve.z );
      y = Pt( t, velocityZero.y, positionZero.y, gravity, swerve.y );
      return new Vector3( x, y, z );
    }

    /// <summary>
    /// Velocity on any segment, given its launch velocity v and swerve s; the prediction uses it to
    /// get the velocity at a bounce.
    /// </summary>
    public Vector3 VelocityAtTime( float t, Vector3 v, Vector3 s ) {
      float x, y, z;
      x = Vt( t, v.x, 0, s.x );
      z = Vt( t, v.z, 0, s.z );
      y = Vt( t, v.y, gravity, s.y );
      return new Vector3( x, y, z );
    }

    /// <summary>
    /// Same formula as PositionAtTime(t) for an arbitrary segment, so prediction states are
    /// evaluated without touching the live trajectory.
    /// </summary>
    public Vector3 PositionAtTime( float t, Vector3 p, Vector3 v, Vector3 s) {
      float x, y, z;
      x = Pt( t, v.x, p.x, 0, s.x );
      z = Pt( t, v.z, p.z, 0, s.z );
      y = Pt( t, v.y, p.y, gravity, s.y );
      return new Vector3( x, y, z );
    }
    public Vector3 VelocityAtTime( float t ) {
      float x, y, z;
      x = Vt( t, velocityZero.x, 0, swerve.x );
      z = Vt( t, velocityZero.z, 0, swerve.z );
      y = Vt( t, velocityZero.y, gravity, swerve.y );
      return new Vector3( x, y, z );
    }
    /// <summary>
    /// Acceleration of the trajectory model for one axis, the time derivative of Vt.
    /// </summary>
    private float At( float t, float v0, float g, float s ) {
      var k = swerveDecay;
      var c = drag;
      var m = mass;
      return k*c*s*Mathf.Exp(-k*t)/(k*m-c)-c*Mathf.Exp(-c*t/m)*(c*(m*m)*(k*v0+g)-c*c*m*v0+c*c*m*s-g*k*(m*m*m))/(m*m*(k*c*m-c*c));
    }
    /// <summary>
    /// Closed-form solution of dv/dt = g - (c/m)*(v - s*exp(-k*t)) with v(0) = v0. Example with v0
    /// = 0, s = 0 and gravity: v(1) = (g*m/c)*(1-exp(-c/m)) ≈ -32.45*0.261 ≈ -8.47 m/s, against
    /// -9.81 without drag; as t grows, v approaches g*m/c.
    /// </summary>
    private float Vt( float t, float v0, float g, float s ) {
      var k = swerveDecay;
      var c = drag;
      var m = mass;
      return Mathf.Exp(-c*t/m)*(c*(m*m)*(k*v0+g)-c*c*m*v0+c*c*m*s-g*k*(m*m*m))/(m*(k*c*m-c*c))-c*s*Mathf.Exp(-k*t)/(k*m-c)+g*m/c;
    }
    /// <summary>
    /// Integral of Vt from 0 to t plus p0, so Pt(0) = p0; the constant terms are divided by
    /// c*(k*c*m-c*c) and k*(k*m-c), so c must be non-zero and k*m must differ from c.
    /// </summary>
    private float Pt( float t, float v0, float p0, float g, float s) {
      var k = swerveDecay;
      var c = drag;
      var m = mass;
      return -((Mathf.Exp(-c*t/m)*(c*(m*m)*(k*v0+g)-c*c*m*v0+c*c*m*s-g*k*(m*m*m)))/(c*(k*c*m-c*c)))+(c*(m*m)*(k*v0+g)-c*c*m*v0+c*c*m*s-g*k*(m*m*m))/(c*(k*c*m-c*c))+(c*s*Mathf.Exp(-k*t))/(k*(k*m-c))+(g*m*t)/c-(c*s)/(k*(k*m-c))+p0;
    }

    public void SolveIntercept( float[] result, Vector3 p, float s ) {
        // Convenience overload that limits the search window to ten seconds.
        SolveIntercept(result, p, s, 10.0f);      // wait at most ten seconds
    }

    /// <summary>
    /// Finds times when a runner starting at p with speed s can meet the ball, using the flat
    /// PredictedPosition rather than the flight segments. The intercept function is distance/speed
    /// minus elapsed time, so a zero means arriving exactly when the ball does. An inflection
    /// (SolveD2) and the turning points on either side of it (SolveD1) split the window into up to
    /// three brackets, each searched for a zero; unfound slots stay -1.
    /// </summary>
    public void SolveIntercept( float[] result, Vector3 p, float s, float max ) {
      float  min = 0;     // wait at least zero seconds
      result[0] = result[1] = result[2] = -1;       // make false by default

      // derivative of intercept function can have three zeros
      var r0 = SolveD2( p.x, p.z, s, min, max );

      // No inflection is bracketed, so one zero is sought across the whole window.
      if( r0 < 0) {
        var t = SolveD0( p.x, p.z, s, min, max );
        // single zero
        result[0] = t;
      } else {
        // Turning point between the inflection and the window start; passing the bounds in reverse
        // makes the bisection look for the opposite sign change.
        var r1 = SolveD1( p.x, p.z, s, r0, min);
        if( r1 < 0 ) {
          var t = SolveD0( p.x, p.z, s, min, max );
          // single zero
          result[0] = t;
        } else {
          var r2 = SolveD1( p.x, p.z, s, r0, max );
          if( r2 < 0 ) {
            var t = SolveD0( p.x, p.z, s, min, max );
            // single zero
            result[0] = t;
          } else {
            // Three brackets: start to first turning point, second to first turning point
            // (reversed), and second turning point to max; each yields -1 when its ends do not
            // straddle a zero in the needed direction.
            var z1 = SolveD0( p.x, p.z, s, min, r1 );
            var z2 = SolveD0( p.x, p.z, s, r2, r1 );
            var z3 = SolveD0( p.x, p.z, s, r2, max );
            // pick non-negative
            if( z1 >= 0 )
              result[0] = z1;
            if( z2 >= 0 )
              result[1] = z2;
            if( z3 >= 0 )
              result[2] = z3;
          }
        }
      }
    }

    /// <summary>
    /// Bisection shared by the three solvers: it needs f(first bound) &gt;= 0 and f(second bound)
    /// &lt;= 0, otherwise it returns -1, and the bounds need not be in increasing order. Ten
    /// halvings leave 1/1024 of the interval, about 0.01 s over ten seconds.
    /// </summary>
    private float SolveD2( float x, float y, float s, float min, float max ) {
      float mid = (min+max)/2;
      // if pointed away, then it is false
      if( InterceptFunctionD2( min, x, y, s ) < 0
        || InterceptFunctionD2( max, x, y, s ) > 0 )
        return -1;
      for( int iter=0; iter<10; iter++ ) {
        if( InterceptFunctionD2( mid, x, y, s ) > 0 ) {
          min = mid;
          mid = (max+mid)/2;
        } else {
          max = mid;
          mid = (min+mid)/2;
        }
      }
      return mid;
    }

    /// <summary>
    /// Same bisection on the first-difference function, locating a turning point of the intercept
    /// function.
    /// </summary>
    private float SolveD1( float x, float y, float s, float min, float max ) {
      float mid = (min+max)/2;
      // if pointed away, then it is false
      if( InterceptFunctionD1( min, x, y, s ) < 0
        || InterceptFunctionD1( max, x, y, s ) > 0 )
        return -1;
      for( int iter=0; iter<10; iter++ ) {
        if( InterceptFunctionD1( mid, x, y, s ) > 0 ) {
          min = mid;
          mid = (max+mid)/2;
        } else {
          max = mid;
          mid = (min+mid)/2;
        }
      }
      return mid;
    }

    /// <summary>
    /// Same bisection on the intercept function itself, locating the meeting time.
    /// </summary>
    private float SolveD0( float x, float y, float s, float min, float max ) {
      float mid = (min+max)/2;
      // if pointed away, then it is false
      if( InterceptFunctionD0( min, x, y, s ) < 0
        || InterceptFunctionD0( max, x, y, s ) > 0 )
        return -1;
      for( int iter=0; iter<10; iter++ ) {
        if( InterceptFunctionD0( mid, x, y, s ) > 0 ) {
          min = mid;
          mid = (max+mid)/2;
        } else {
          max = mid;
          mid = (min+mid)/2;
        }
      }
      return mid;
    }
    // distance vs time, subtract off and see where we are
    public float InterceptFunction( float t, float pxt, float pyt, float s ) {
      // pythagoras plus speed equals time
      return Mathf.Sqrt(pxt*pxt+pyt*pyt)/s - t;
    }
    // adds predicted position
    private float InterceptFunctionD2( float t, float x, float y, float s ) {
      // Central second difference with a step of 0.01 s; SolveD2 uses only its sign, so it is not
      // divided by the squared step.
      var p = PredictedPosition(t-0.01f);
      p.x = p.x-x;
      p.z = p.z-y;
      // The ball's z is offset by the y argument, so y carries the target's z coordinate.
      var i0 = InterceptFunction( t-0.01f, p.x, p.z, s );
      p = PredictedPosition(t);
      p.x = p.x-x;
      p.z = p.z-y;
      var i1 = InterceptFunction( t, p.x, p.z, s );
      p = PredictedPosition(t+0.01f);
      p.x = p.x-x;
      p.z = p.z-y;
      var i2 = InterceptFunction( t+0.01f, p.x, p.z, s );
      return i2-2*i1+i0;
    }
    /// <summary>
    /// Central first difference with a step of 0.001 s, also left unscaled because only its sign is
    /// used.
    /// </summary>
    private float InterceptFunctionD1( float t, float x, float y, float s ) {
      var p = PredictedPosition(t-0.001f);
      p.x = p.x-x;
      p.z = p.z-y;
      var i0 = InterceptFunction( t-0.001f, p.x, p.z, s );
      p = PredictedPosition(t+0.001f);
      p.x = p.x-x;
      p.z = p.z-y;
      var i2 = InterceptFunction( t+0.001f, p.x, p.z, s );
      return i2-i0;
    }
    private float InterceptFunctionD0( float t, float x, float y, float s ) {
      var p = PredictedPosition(t);
      p.x = p.x-x;
      p.z = p.z-y;
      var i1 = InterceptFunction( t, p.x, p.z, s );
      return i1;
    }

    /// <summary>
    /// Flat-plane coasting model: velocity v*k^t integrates to p + v*(k^t - 1)/ln(k), which holds
    /// when ballPredictionLogOfK equals ln(ballPredictionK). Height is dropped, so the result has y
    /// = 0; for k below one the displacement approaches -v/ln(k).
    /// </summary>
    public Vector3 PredictedPosition( Vector3 p, Vector3 v, float t ) {
      v.y = 0;            // p(t) = (v*k^t)/ln(k)-v/ln(k)+p0
      var k = Mathf.Pow( Tunables.ballPredictionK, t );
          return new Vector3( p.x + v.x * k/Tunables.ballPredictionLogOfK - v.x/Tunables.ballPredictionLogOfK,
                      0,
                      p.z + v.z * k/Tunables.ballPredictionLogOfK - v.z/Tunables.ballPredictionLogOfK );
    }
    public Vector3 PredictedPosition( float t ) {
      // Projects from the current integrated state, so t counts from now.
      return PredictedPosition( positionNow, velocityNow, t );
    }

      public bool OffPitch() {
        // Tests the current position, not a predicted one.
        return !Master.WithinPitchBounds(positionNow);
      }

  #region Barrier Collision

    // dist per slope function
    private float DistSlope( float t1, float t2, BarrierCollision c ) {
      // Change in squared distance between the ball centre and the barrier box from t1 to t2. The
      // ball position is moved into the box's local frame (offset from its centre, rotated by the
      // inverse orientation), so the box is axis-aligned there with half extents localScale/2.
      var halfscale = c.localScale/2;
      var p1 = this.PositionAtTime( t1 );
      var p2 = this.PositionAtTime( t2 );
      var d1 = IntersectsFixed.Distance2ToAABB((Vec3)(-halfscale), (Vec3)halfscale, Quat.Conjugate((Quat)c.orientation)*(Vec3)(p1-c.position) );
      var d2 = IntersectsFixed.Distance2ToAABB((Vec3)(-halfscale), (Vec3)halfscale, Quat.Conjugate((Quat)c.orientation)*(Vec3)(p2-c.position) );
      return d2-d1;
    }

    /// <summary>
    /// Squared distance from the ball centre to the barrier box at time t1 of the current segment;
    /// contact means it is at most radius squared.
    /// </summary>
    private float Dist( float t1, BarrierCollision c ) {
      var halfscale = c.localScale/2;
      var p1 = this.PositionAtTime( t1 );
      var d1 = IntersectsFixed.Distance2ToAABB((Vec3)(-halfscale), (Vec3)halfscale, Quat.Conjugate((Quat)c.orientation)*(Vec3)(p1-c.position) );
      return d1;
    }

    /// <summary>
    /// Returns the first time in [timeA, timeB] when the ball touches barrier c, or positive
    /// infinity. If the ball is still clear at timeB, the distance must fall at timeA and rise at
    /// timeB, and 13 bisections on the slope locate the closest approach, which becomes the far
    /// bound. A touch at timeA returns timeA; otherwise 31 bisections between a clear time and a
    /// touching one find the first contact.
    /// </summary>
    private float BarrierBounceTime( float timeA, float timeB, BarrierCollision c ) {
      const float epsilon = 0.0001f;
      float t1 = timeA, t2 = timeA, t3 = timeB;

        // Ball clear of the barrier at the end of the step: any contact must occur around the
        // closest approach within it.
        if( Dist(t3,c) > radius*radius ) {
          if( DistSlope(t1,t1+epsilon, c) > 0 ) {
            // first derivative positive means "will be" going away
            return float.PositiveInfinity;
          }
          if( DistSlope(t3,t3+epsilon, c) < 0 ) {
            // If derivative at current point is negative (already going away, then the bounce occurs in the past)
            return float.PositiveInfinity;
          }
          int iter;
          // Bisection on the sign of the slope: a non-negative slope means the closest approach is
          // earlier.
          for( iter=0;iter<=12;iter++ ) {
            if( DistSlope(t2, t2+epsilon, c) >= 0 ) {
              t3 = t2;
            } else {
              t1 = t2;
            }
            t2 = (t1+t3)/2;
          }
          t3 = t2;
        } else
          t3 = timeB;     // if negative, lookup at timeB to find exact time of intersection
        // From here t1 is a clear time and t3 a time in contact, which the bisection below needs.
        t1 = timeA;
        if( Dist(t3, c) > radius*radius ) {
          // if t3 endpoint is up in the air, that's no bounce.
          return float.PositiveInfinity;
        }
        // Already in contact at the start of the step, so the bounce applies at once.
        if( Dist(t1, c) < radius*radius ) {
          return timeA;
        }
        int it2;
        for( it2=0;it2<=30;it2++ ) {
          if( Dist(t2, c) > radius*radius ) {
            t1 = t2;
          } else {
            t3 = t2;
          }
          t2 = (t1+t3)/2;
        }

        return t2;
    }

    #region Intersects Utilities

    #region Shape 2 Shape: AABB - AABB

    /// <summary>
    /// Squared distance from point C to the box [min, max], summing only the per-axis excess
    /// outside the box; zero inside. Example: a box from -1 to 1 on every axis and C = (2, 0, -3)
    /// give 1 + 0 + 4 = 5.
    /// </summary>
    private static float Distance2ToAABB(Vector3 min, Vector3 max, Vector3 C)
            {
                // Dist( C ) = ( V - Clamp( V, A, B ) )^2 =
                // = ( V - A ) ^2 = V^2 - 2 V A + A^2   if V < A
                // = 0                                               if A <= V <= B  
                // = ( V - B ) ^2 = V^2 - 2 V B + B^2   if V > B

                float sqDist = 0.0f;
                for( int i = 0; i < 3; ++i )
                {
                    // For each axis count any excess distance outside box extents
                    float d;
                    if( C[i] < min[i] )
                    {
                        d = C[i] - min[i];
                        sqDist += d*d;
                    } else if( C[i] > max[i] )
                    {
                        d = C[i] - max[i];
                        sqDist += d*d;
                    }
                }
                return sqDist;
            }

            /// <summary>
            /// Closest point of the box to C, found by clamping each coordinate into the box.
            /// </summary>
            private static Vector3 NearPointOnAABB(Vector3 min, Vector3 max, Vector3 C)
            {
                return new Vector3(
                    Mathf.Clamp(C.x, min.x, max.x),
                    Mathf.Clamp(C.y, min.y, max.y),
                    Mathf.Clamp(C.z, min.z, max.z));
            }

      #endregion
    #endregion
    /// <summary>
    /// Returns 0 when the segment is already below yhit a quarter second after timeNow; otherwise
    /// ten bisection steps over m, starting between timeNow+0.25 and 10, narrow down where the
    /// height at timeNow+m drops to zero.
    /// </summary>
    private float ImpactTimeY( float yhit ) {
      float t = timeNow+0.25f;
      var l = 10.0f;
      var m = (t+l)/2;
      var p1 = PositionAtTime(t);
      if( p1.y < yhit )
        return 0;

      // search for the exact time:
      for( int k=0; k<10; k++ ) {
        if( PositionAtTime(timeNow+m).y > 0 ) {
          t = m;
          m = (l+m)/2;
        } else {
          l = m;
          m = (t+m)/2;
        }
      }
      return m;
    }

  #endregion

  #region Controls on clock state
    /// <summary>
    /// Anchors the closed-form clock: from here timeNow counts seconds since this game time.
    /// </summary>
    private void ResetTime() {
      integratorStartTime = Platform.gameTime;
      timeNow = 0;
    }
  #endregion

  #region Controls on positionZero & state
    /// <summary>
    /// Re-anchors the trajectory: the given state becomes both the segment origin and the current
    /// state, time restarts at zero, and swerve is dropped unless preserveSwerve. Every queued
    /// change in ExecBall passes through here, so PositionAtTime(t) then measures t from this call.
    /// </summary>
    void SetZero( Vector3 pos, Vector3 vel, bool preserveSwerve = false ) {
      if (pos.y < radius && !IsBallHeld() )
        throw new Exception( "setting positionZero with ball under ground!" );
      positionZero = positionNow = pos;
      velocityZero = velocityNow = vel;
      if (!preserveSwerve)
        swerve = Vector3.zero;
      ResetTime();
    }
    #endregion
    #region Controls on velocity and position

    /// <summary>
    /// Rejects NaN and any component beyond 5000 in magnitude, then queues v for ExecBall, which
    /// re-anchors with this velocity and clears swerve.
    /// </summary>
    public void SetVelocity( Vector3 v ) {
      if( Mathf.Abs(v.x)>5000 || Mathf.Abs(v.y)>5000 || Mathf.Abs(v.z)>5000
        || float.IsNaN(v.x) || float.IsNaN(v.y) || float.IsNaN(v.z) )
        throw new Exception( "Where did it go????" );
      newVelocity = v;
      newVelocityFlag = true;
    }

    /// <summary>
    /// Only queues the value; ExecBall applies it, or Update while the ball is held.
    /// </summary>
    public void SetPosition( Vector3 v ) {
      newPosition = v.Round(1000);       // about a millimeter
      newPositionFlag = true;
    }

    /// <summary>
    /// Replaces any pending swerve; ExecBall adds it after position and velocity changes, so a
    /// swerve queued along with a velocity survives that velocity's re-anchoring.
    /// </summary>
    public void SetSwerve( Vector3 v ) {
      newSwerve = v.Round(1000);       // about a millimeter
      newSwerveFlag = true;
    }
    
    /// <summary>
    /// ExecBall turns this into a touch, which re-runs the prediction without changing the
    /// trajectory.
    /// </summary>
    public void TouchBall() {
      // make the ball behave as if it had been touched
      touchBallFlag = true;
    }

    /// <summary>
    /// ExecBall applies this directly to angularPhysics after any spin derived from swerve, so it
    /// overrides that spin.
    /// </summary>
    public void SetAngularVelocity( Vector3 v ) {
      newAngularVelocity = v.Round(1000);
      newAngularVelocityFlag = true;
    }
    #endregion

    #region User Input
    /// <summary>
    /// Accumulates, so several calls before the next ExecBall add up, and the swerve alone does not
    /// count as a touch, so the existing prediction is kept.
    /// </summary>
    public void AddSwerve( Vector3 v ) {
      newSwerve += v.Round(1000);       // about a millimeter
      newSwerveFlag = true;
      doNotInvalidateBallPrediction = true;     // don't recalculate
    }

    /// <summary>
    /// A later call before the next ExecBall replaces the pending amount instead of adding to it;
    /// when applied, swerve is preserved.
    /// </summary>
    public void AddVelocity( Vector3 v ) {
      addVelocity = v.Round(1000);       // about a millimeter
      addVelocityFlag = true;
    }

      /// <summary>
      /// Adds swerve and derives spin as 0.01 times the velocity crossed with (swerve + 20 up).
      /// Example: velocity (0, 0, 10) and no swerve give a cross product of (-200, 0, 0), so spin
      /// is (-2, 0, 0).
      /// </summary>
      void AddSwerveInternal( Vector3 v ) {
        swerve += v.Round(1000);       // about a millimeter
        var h = Vector3.Cross(velocityNow, swerve+Vector3x.Y*20);
        angularPhysics.angularVelocity = h*0.01f;

      }
    #endregion
    #region Integration
    /// <summary>
    /// Does the (rigid body) two-step bounce calculation where
    ///   it first does a non-tangential (Impulse-based) bounce, 
    ///   which is also frictionless and then does a tangential correction considering friction
    ///   and torque wind up.
    /// </summary>
    private Vector3 Bounce(ref AngularPhysics _angularPhysics, Vector3 _positionZero, Vector3 _velocityZero, Vector3 N, 
      float e, float fSlide, float fRoll, float fSpin, float fLoss ) {

      // The normal component is reflected and scaled by restitution: for v = (3, -5, 0), N up and
      // e = 0.5, the normal part (0, -5, 0) is removed 1.5 times, giving (3, 2.5, 0).
      var normalVelocityZero = ( Vector3.Dot( _velocityZero, N ) * N );
      var normalVelocity = normalVelocityZero.magnitude;
      // (don't forget the 1+e)
      _velocityZero -= (1+e) * normalVelocityZero ;

      // compute r cross w, the velocity of the ball at the point of contact
              var ballVelocityAtBounce = Vector3.Cross( N*radius, _angularPhysics.angularVelocity );
              // Velocity of the contact point: the linear velocity after the normal rebound plus
              // the spin term above.
              var relativeReboundVelocity = ballVelocityAtBounce + _velocityZero;
              // project onto plane, so we don't double-count the normal-velocity (e) - already happened.
              relativeReboundVelocity -= Vector3.Dot(relativeReboundVelocity, N) * N;

              // deltaV's are momentum and mass independent (reduced mass adjustment done)
              var I = 2.0f*(radius*radius)*mass/3.0f;  
              // With I = 2r²m/3 this reduces to M = 2m/5, about 0.172 kg for the default mass,
              // whatever the radius.
              var M = 1/(radius*radius/I + 1/mass);    // effective mass with inertial energy damping
              // * 2 because if spinning "down" and you compute new spin impulse it is wrongly getting canceled out
              // you want to remove old spin, and apply new spin..
              var reboundImpulse = M * 2 * relativeReboundVelocity;

              // clamp friction because they're not pushes, they're rotation forcers
                var spinSlideFriction = fSlide * ( normalVelocity * 0.2f + 1 );
              // Friction is capped, and the cap grows with impact speed: with fSlide 0.3 and a 5
              // m/s normal speed it is 0.3*(1+1) = 0.6; slip records how much of the impulse's
              // magnitude the cap removed.
              var impulse = reboundImpulse.Clamp( spinSlideFriction );
              var slip = reboundImpulse.magnitude - impulse.magnitude;
              // The capped impulse reduces the tangential velocity at the contact point.
              _velocityZero -= impulse/mass;

              var spinImpulse = Vector3.Cross( N*radius, impulse );
              // The same impulse becomes spin about the contact lever arm; dividing by timeStep
              // passes it to AddTorque as a torque acting over one step.
              _angularPhysics.AddTorque( spinImpulse  * 1 / timeStep );

              var spin = _angularPhysics.angularVelocity;
              // Rolling resistance fRoll and slip loss fLoss drain spin by subtracting the spin
              // clamped to (fRoll + slip*fLoss)*timeStep.
              _angularPhysics.angularVelocity = _angularPhysics.angularVelocity - spin.Clamp( (fRoll + slip * fLoss) * timeStep );
      return _velocityZero;
    }

    /// <summary>
    /// Ground contact bounces on the upward normal with the tuned restitution; barrier bounces in
    /// ExecBall use the same friction constants with the barrier's own restitution.
    /// </summary>
    private Vector3 DoGroundBounce( ref AngularPhysics _angularPhysics, Vector3 _positionZero, Vector3 _velocityZero ) {
      return Bounce( ref _angularPhysics, _positionZero, _velocityZero, Vector3x.Y, 
          Tunables.coefficientOfRestitution,
          0.3f, 21, 18, 30 );      
    }

    /// <summary>
    /// Bisects the current segment between an above-ground _t1 and a below-ground _t2 until they
    /// are within 1e-6 s, throwing after 31 halvings without converging. It returns the last time
    /// found above ground, rounded to 1e-4 s; ExecBall still clamps the bounce height to radius.
    /// </summary>
    private float FindCollisionTime( float _t1, float _t2 ) {
      float t, t1 = _t1, t2 = _t2;
      int iter = 30;
      while (Mathf.Abs(t1 - t2) > 1e-6f) {
        t = 0.5f * (t1 + t2);
        if( Pt( t, velocityZero.y, positionZero.y, gravity, swerve.y) < radius ) {
            t2 = t;
        } else
            t1 = t;
        if( iter-- < 0 )
          throw new Exception("Stuck!");
      }
      return t1.Round(10000);
    }    // end of FindCollisionTime()

    private float FindCollisionTime( float _t1, float _t2, float p, float v, float s ) {
      // Ground contact is when the centre reaches radius.
      return FindCollisionTime( _t1, _t2, p, v, s, radius );
    }

    /// <summary>
    /// Same bisection for any segment (launch height p, velocity v, swerve s) and any target height
    /// y, without rounding; the first bound must be at or above y and the second below it, so
    /// reversed bounds find a rising crossing.
    /// </summary>
    private float FindCollisionTime( float _t1, float _t2, float p, float v, float s, float y ) {
      float t, t1 = _t1, t2 = _t2;
      int iter = 30;
      while (Mathf.Abs(t1 - t2) > 1e-6f) {
        t = 0.5f * (t1 + t2);
        if( Pt( t, v, p, gravity, s) < y ) {
            t2 = t;
        } else
            t1 = t;
        if( iter-- < 0 )
          throw new Exception("Stuck!");
      }
      return t1;
    }    // end of FindCollisionTime() 
    /// <summary>
    /// A fixed twelve halvings with no convergence check and no exception, shrinking the interval
    /// to 1/4096 of its width; it returns the bound kept at or above y.
    /// </summary>
    private float FindCollisionTimeFast( float _t1, float _t2, float p, float v, float s, float y ) {
      float t, t1 = _t1, t2 = _t2;
      int iter = 10;
      while (true) {
        t = 0.5f * (t1 + t2);
        if( Pt( t, v, p, gravity, s) < y ) {
            t2 = t;
        } else
            t1 = t;
        if( iter-- < 0 )
          break;
      }
      return t1;
    }    // end of FindCollisionTimeFast() 
    /// <summary>
    /// Returns a time, not a height: bisection on the sign of the segment's vertical velocity finds
    /// the apex time within [a, b]. A ball already descending at the start converges to a, which
    /// callers read as having no rising part; a ball rising at 5 m/s peaks just under 0.51 s.
    /// </summary>
    public float FindMaxHeight( float a, float b, BallState bs ) {
      float t, t1 = a, t2 = b;
      int iter = 30;
      while (Mathf.Abs(t1 - t2) > 1e-6f) {
        t = 0.5f * (t1 + t2);
        if( Vt( t, bs.v0.y, gravity, bs.s0.y) < 0 ) {
            t2 = t;
        } else
            t1 = t;
        if( iter-- < 0 )
          throw new Exception("Stuck!");
      }
      return t1;
    }    // end of FindMaxHeight()
    /// <summary>
    /// Finds where segment bs crosses the pitch edge, searching back at most range seconds from its
    /// end; the end must be out of bounds, or it throws.
    /// </summary>
    public Vector3 SolveForOutOfBounds( BallState bs, float range ) {
      if( Master.WithinPitchBounds( PositionAtTime(bs.t,bs.p0,bs.v0,bs.s0) ) )
        throw new Exception( "SolveForOutOfBounds: ball state not out of bounds" );
      var tmin = Mathf.Max( 0.0f, bs.t-range );
      // Already outside at the start of the search window: bisect along the straight line from the
      // last in-play position to the end point, as a fraction from 0 to 1.
      if( !Master.WithinPitchBounds( PositionAtTime(tmin,bs.p0,bs.v0,bs.s0) )) {
        // it's so out of bounds it's out of bounds before range, so just project
        // the ball prediction back up to the sideline
        var p0 = lastInPlayPosition;
        var p1 = PositionAtTime(bs.t,bs.p0,bs.v0,bs.s0);
        float h = 1;
        tmin = 0;
        float ts = 0.5f;     // initial guess
        for( int iter=0; iter<10; iter++ ) {
          ts = (tmin+h)/2;
          if( Master.WithinPitchBounds(p0+(p1-p0)*ts) )
            tmin = ts;
          else
            h = ts;
        }
        return p0+(p1-p0)*ts;
      } else {
        // ball in bounds on targeted range, binary search on range
        var h = bs.t;
        // Inside at the window start and outside at the end: ten bisections narrow the crossing to
        // range/1024 seconds, and the last midpoint tried is returned.
        float ts = 0;
        for( int iter=0; iter<10; iter++ ) {
          ts = (tmin+h)/2;
          if( Master.WithinPitchBounds( PositionAtTime(ts,bs.p0,bs.v0,bs.s0)) )
            tmin = ts;
          else
            h = ts;
        }
        return PositionAtTime(ts,bs.p0,bs.v0,bs.s0);
      }
    }
    /// <summary>
    /// One flight segment between ground bounces: p0, v0 and s0 launch it and t is its duration. p
    /// and v are the state just after the bounce that ends it, tStart is its start in seconds after
    /// ballPredictionStartTime, and max is its apex time from FindMaxHeight.
    /// </summary>
    public struct BallState {
      public Vector3  p, v;
      public Vector3  p0, v0, s0;     // initial conditions for the ball flight path
      public AngularPhysics ap;
      public float t;          // used with ball prediction
      public float tStart;     // link back to game clock
      public float   max;
      public BallState( Vector3 p0, Vector3 v0, Vector3 s0, Vector3 p, Vector3 v, AngularPhysics ap, float t, float ts ) {
              this.p = p;   this.v = v;       this.p0 = p0;   this.v0 = v0; this.ap = ap; this.t = t; 
              this.s0 = s0;
              this.tStart = ts;
              this.ap = default(AngularPhysics);
              this.max = 0;
      }
      /// <summary>
      /// Multi-line dump that numbers each stored component.
      /// </summary>
      public override string ToString() { return "BallState:\n======\n" +
        "1\t" + p.x + "\n" + "2\t" + p.y + "\n" + "3\t" + p.z + "\n" + 
        "4\t" + v.x + "\n" + "5\t" + v.y + "\n" + "6\t" + v.z + "\n" + 
        "7\t" + p0.x + "\n" + "8\t" + p0.y + "\n" + "9\t" + p0.z + "\n" + 
        "10\t" + v0.x + "\n" + "11\t" + v0.y + "\n" + "12\t" + v0.z + "\n" + 
        "13\t" + s0.x + "\n" + "14\t" + s0.y + "\n" + "15\t" + s0.z + "\n" + 
        "16\t" + tStart + "\n" + "17\t" + max + "\n"
        ; }
    }
    /// <summary>
    /// A time window inside one segment when the ball's height lies within [lower, upper]; start
    /// and end count from the segment's launch, and relTime is the segment's tStart.
    /// </summary>
    public struct BallRange {
      public float         start, end, relTime;
      public Vector3       p0, v0, s0;
      public float         lower, upper;
      public BallRange( float start, float end, float relTime, Vector3 p0, Vector3 v0, Vector3 s0, float lower, float upper ) {
        this.start=start;
        this.end=end;
        this.relTime=relTime;
        this.p0=p0;
        this.v0=v0;
        this.s0=s0;
        this.lower=lower;
        this.upper=upper;
      }
    }
    /// <summary>
    /// Point on a prediction segment at segment-relative time t, with tStart linking it back to the
    /// prediction clock.
    /// </summary>
    public class PositionTime {
      public Vector3  p;
      public float    t;
      public float    tStart;
      public PositionTime( Ball ball, BallState bs, float t, float tStart ) {
        this.t = t;
        this.p = ball.PositionAtTime( t, bs.p0, bs.v0, bs.s0 );
        this.tStart = tStart;
      }
    }
    /// <summary>
    /// Up to five segments, rebuilt by the prediction coroutine after every touch and read by the
    /// query methods.
    /// </summary>
    public List<BallState>  ballPrediction;
    /// <summary>
    /// Set by AddSwerve so the next swerve application does not count as a touch; cleared once
    /// used.
    /// </summary>
    private bool            doNotInvalidateBallPrediction;

    /// <summary>
    /// Flags a rebuild and resumes the prediction coroutine at once; the loop that builds the table
    /// contains no yield, so a resumption that starts it fills the whole table before returning.
    /// </summary>
    private void ResetPredictedGroundCollisionTimes() {
      runBallPrediction = true;
      ballPredictionThread.ProcExec();
    }

    private bool runBallPrediction;

/// <summary>
/// _BallPrediction_() generates the list of flight segments between ground bounces
/// within which the velocity and position equations are solvable.
/// It restarts whenever a new prediction is requested.
/// </summary>
  IEnumerable _BallPrediction_() {
    yield return ProcThread.initialised;
    while( true ) 
 {
      while( Loop() ) {

      // Waits until a rebuild is requested; the flag is cleared before building, so a later
      // request is still seen.
      while( !runBallPrediction )
        yield return null;
      runBallPrediction = false;
      float _t1 = 0, _t2 = 0;
      // Starts from the live segment's anchor, not the current position, so segment times line up
      // with the integrator clock.
      var v = this.velocityZero;
      var p = this.positionZero;
      var s = this.swerve;
      if( this.ballPrediction == null )
        this.ballPrediction = new List<BallState>();
      var lbs = this.ballPrediction;
      var angp = angularPhysics;
      lbs.Clear();
      if (p.y < radius)
        throw new Exception( "Ball starting in the ground!" );
      float tTrack = 0;
      // Segment times count from one fixed step before the integrator was last anchored.
      ballPredictionStartTime = _.integratorStartTime-Platform.fixedDeltaTime;
      // At most five segments; a segment starting outside the pitch (with a radius margin) ends
      // the table early.
      while (lbs.Count < 5) {
        if( runBallPrediction )
          break;
        _t2 = 0;
        int iter = 10;
        // linear search until the ball goes into the ground
        while (Pt(_t2, v.y, p.y, gravity, s.y) >= radius ) {
          _t2 = _t2 + 3.0f;
          if( iter-- < 0 )
            throw new Exception( "Stuck!" );
        }
        // _t1 stays 0, so each search brackets from the segment's launch.
        var t = FindCollisionTime(_t1, _t2, p.y, v.y, s.y);
        var p0 = p; var v0 = v;
        p = PositionAtTime(t, p, v, s);
        p.y = Mathf.Max( radius, p.y );     // can't very well hit the ground here
        v = VelocityAtTime(t, v, s);
        v = DoGroundBounce( ref angp, p, v );
        // The segment's start on the game clock is passed so that the exit time lands on the game
        // clock.
        UpdateExitBoundsPrediction( tTrack+ballPredictionStartTime, _t1, t, p0, v0, s );
        var pState = new BallState(p0, v0, s, p, v, angp, t, tTrack);
        // A segment that starts off the pitch is not stored, and building stops.
        if( !Master.WithinPitchBounds( p0, -radius ) )
          break;
        tTrack += t;
        // Only the first segment carries swerve; each bounce clears it, as in ExecBall.
        s = Vector3.zero;
        pState.max = FindMaxHeight( 0, 5, pState );
        lbs.Add( pState );
        angp.Integrate(ballPlatform.timeScale * Platform.fixedDeltaTime);     // JUST ONCE
      }   // end of while( more up to simulation )
      }
      // Reached once Loop() reports false, which ends the coroutine.
      break;
    }         // end of while forever
  }           // end of _BallPrediction_


    /// <summary>
    /// Synchronous version of the prediction: the same five-segment build, without the off-pitch
    /// stop or the restart check, with exit times based on integratorStartTime, and with
    /// ballPredictionStartTime left unchanged.
    /// </summary>
    public void FindPredictedGroundCollisionTimes()
    {
      float _t1 = 0, _t2 = 0;
      var v = this.velocityZero;
      var p = this.positionZero;
      var s = this.swerve;
      if( this.ballPrediction == null )
        this.ballPrediction = new List<BallState>();
      var lbs = this.ballPrediction;
      var angp = angularPhysics;
      lbs.Clear();
      if (p.y < radius)
        throw new Exception( "Ball starting in the ground!" );
      float tTrack = 0;
      while (lbs.Count < 5) {
        _t2 = 0;
        int iter = 10;
        while (Pt(_t2, v.y, p.y, gravity, s.y) >= radius ) {
          _t2 = _t2 + 3.0f;
          if( iter-- < 0 )
            throw new Exception( "Stuck!" );
        }
        var t = FindCollisionTime(_t1, _t2, p.y, v.y, s.y);
        var p0 = p; var v0 = v;
        p = PositionAtTime(t, p, v, s);
        p.y = Mathf.Max( radius, p.y );     // can't very well hit the ground here
        v = VelocityAtTime(t, v, s);
        v = DoGroundBounce( ref angp, p, v );
        UpdateExitBoundsPrediction( tTrack + integratorStartTime, _t1, t, p0, v0, s );
        var pState = new BallState(p0, v0, s, p, v, angp, t, tTrack);
        tTrack += t;
        s = Vector3.zero;
        pState.max = FindMaxHeight( 0, 5, pState );
        lbs.Add( pState );
        angp.Integrate(ballPlatform.timeScale * Platform.fixedDeltaTime);     // JUST ONCE
      }   // end of while( more up to simulation )
    }
    // looks between a and b and computes where the ball is inside the band [l,u]
    private bool FindCollisionRange( out float t1, out float t2, float a, float b, 
      float p, float v, float s, float l, float u ) {
      // Classifies the heights at a and b as below l, inside [l, u) or at or above u, and finds
      // the band edges with FindCollisionTimeFast. The piece must be monotonic, which is why
      // callers split segments at the apex. Example on a rising piece: below l at a and above u at
      // b give t1 at the l crossing and t2 at the u crossing.
      t1 = 0;
      t2 = 0;     // default in case return false
        float pa = Pt(a,v,p,gravity,s);
        float pb = Pt(b,v,p,gravity,s);
        if( pa < l ) {
          if( pb < l ) {
            // no part of it is in the bound
            return false;
          } else if( pb < u ) {
            // Bounds are passed as (b, a) because the fast bisection expects its first bound to be
            // at or above the target height.
            t1 = FindCollisionTimeFast(b, a, p, v, s, l);             // find where it crosses lower boundary
            t2 = b;         // the whole thing is inbound from there.
            return true;
          } else {
            t1 = FindCollisionTimeFast(b, a, p, v, s, l);             // find where it crosses lower boundary
            t2 = FindCollisionTimeFast(b, a, p, v, s, u);             // find where it crosses upper boundary
            return true;
          }// end of finding which part is inbound if any
        } else if( pa < u ) {
          if( pb < l ) {
            // ball is inbound and then outbound.
            t1 = a;
            t2 = FindCollisionTimeFast(a, b, p, v, s, l);
            return true;
          } else if( pb < u ) {
            t1 = a;
            t2 = b;
            return true;
          } else {
            t1 = a;
            t2 = FindCollisionTimeFast(b, a, p, v, s, u);
            return true;
          }// end of finding which part is inbound if any
        } else {
          if( pb < l ) {
            // Falling piece: the band is entered at u and left at l.
            t1 = FindCollisionTimeFast( a, b, p, v, s, u );   // 'a' was coming down
            t2 = FindCollisionTimeFast( a, b, p, v, s, l );
            return true;
          } else if( pb < u ) {
            t1 = FindCollisionTimeFast(a, b, p, v, s, u);
            t2 = b;
            return true;
          } else {      // all above target- not hit
            return false;
          }// end of finding which part is inbound if any
        }
        }     // end of FindCollisionRange()

    /// <summary>
    /// Collects windows when the ball is within y ± spread, from at most five segments, counting
    /// skipped ones. Segments that start after a predicted exit from the pitch are passed over.
    /// Rising and falling halves are searched separately around the apex time; when the apex is at
    /// the very start, the whole segment is treated as one falling piece.
    /// </summary>
    public void SolvePredictionForHeightBand(
                List<BallRange> list, float y, float spread ) {
      int skipCount = 0;
      for( int k=0; k<ballPrediction.Count; k++ ) {
        var bs = ballPrediction[k];
        if( skipCount++ > 4 )
          break;
        // Compares the segment's start on the game clock with the predicted exit time; an exit
        // time of 0 means no exit, so nothing is skipped.
        if( _.predictedExitBoundsTime > 0 && bs.tStart+ballPredictionStartTime > _.predictedExitBoundsTime )
          continue;
        float t1, t2;
        if( bs.max > 1e-3f ) {
          if( FindCollisionRange(out t1, out t2, 0, bs.max, bs.p0.y, bs.v0.y, bs.s0.y, y-spread, y+spread) ) {
            // found a state where the ball is a valid interception target
            list.Add( new BallRange( t1, t2, bs.tStart, bs.p0, bs.v0, bs.s0, y-spread, y+spread ) );
          }
          if( FindCollisionRange(out t1, out t2, bs.max, bs.t, bs.p0.y, bs.v0.y, bs.s0.y, y-spread, y+spread) ) {
            // found a state where the ball is a valid interception target
            list.Add( new BallRange( t1, t2, bs.tStart, bs.p0, bs.v0, bs.s0, y-spread, y+spread ) );
          }
        } else if( FindCollisionRange(out t1, out t2, 0, bs.t, bs.p0.y, bs.v0.y, bs.s0.y, y-spread, y+spread) ) {
            // found a state where the ball is a valid interception target
            list.Add( new BallRange( t1, t2, bs.tStart, bs.p0, bs.v0, bs.s0, y-spread, y+spread ) );
        }
      }           // end of scanning state table
    }

      /// <summary>
      /// Position of the ball at a time in the future, taken from the predicted flight segments.
      /// </summary>
      /// <param name="t"> time from now </param>
      public Vector3 FuturePosition( float t ) {
        // Converts time from now into time since the prediction origin. Example: a prediction
        // anchored 0.5 s ago and t = 1 give 1.5; with segments [0, 0.9) and [0.9, 1.6), the second
        // is used at local time 0.6. Beyond the table, the flat projection is used, which reports
        // height 0.
        float futureTime = t+Platform.gameTime-ballPredictionStartTime;
        for( int k=0;k<ballPrediction.Count;k++ ) {
          var bs = ballPrediction[k];
          if( futureTime < bs.tStart || futureTime >= bs.t+bs.tStart)
            continue;
          return PositionAtTime(futureTime-bs.tStart, bs.p0, bs.v0, bs.s0);
        }
        // default to linear projection
        return PredictedPosition(t);
      }

      /// <summary>
      /// Takes the first segment still in flight at the given future time and bisects from there to
      /// the segment's end for the crossing of y; it throws when every segment ends earlier, and
      /// the bisection throws if it does not converge.
      /// </summary>
      public PositionTime SolvePredictionForHeightSimple( float t, float y) {
        float futureTime = t+Platform.gameTime-ballPredictionStartTime;
        foreach( var ball in ballPrediction ) {
          var bs = ball;
          if( futureTime > bs.t+bs.tStart )
            continue;
          // ball flight path only defined on [0,bs.t]
          return new PositionTime( this, bs, FindCollisionTime(futureTime-bs.tStart, bs.t, bs.p0.y, bs.v0.y, bs.s0.y, y ), bs.tStart );
        }
        throw new Exception( "Unhandled situation" );
      }

      /// <summary>
      /// For each of at most five segments whose apex reaches y, adds the descending crossing, and
      /// also the rising one when the segment is below y at timeNow. timeNow is the live clock,
      /// used here as a segment-relative time.
      /// </summary>
      public List<PositionTime> SolvePredictionForHeight(float y) {
        var rval = new List<PositionTime>();
        // at the same y, the ball can be below or above... do both.
        int skipCount = 0;
        foreach( var ball in ballPrediction ) {
          var bs = ball;
          if( skipCount++ > 4 )
            return rval;
          // Apex below y, so this segment never reaches that height.
          if( Pt(bs.max, bs.v0.y, bs.p0.y, gravity, bs.s0.y) < y )
            continue;
          if( Pt( timeNow, bs.v0.y, bs.p0.y, gravity, bs.s0.y ) >= y )
            rval.Add( new PositionTime( this, bs, FindCollisionTime( bs.max, bs.t, bs.p0.y, bs.v0.y, bs.s0.y, y ), bs.tStart ) );
          else {
            // Bounds are reversed (apex above, timeNow below), so the bisection finds a crossing
            // on the rising side.
            rval.Add( new PositionTime( this, bs, FindCollisionTime( bs.max, timeNow, bs.p0.y, bs.v0.y, bs.s0.y, y ), bs.tStart ) );
            rval.Add( new PositionTime( this, bs, FindCollisionTime( bs.max, bs.t, bs.p0.y, bs.v0.y, bs.s0.y, y ), bs.tStart ) );
          }
        }
        return rval;
      }

    /// <summary>
    /// Looks for the segment leaving the pitch between min and max. If the end is inside, there is
    /// no exit (time 0); if the start is inside and the end outside, ten bisections find the
    /// crossing; if both are outside, earlier values stay. Each call can overwrite results from
    /// earlier segments.
    /// </summary>
    private void UpdateExitBoundsPrediction( float tabs, float min, float max, Vector3 p0, Vector3 v0, Vector3 s0 ) {
      float mid = 0;
      if( !Master.WithinPitchBounds( _.PositionAtTime( max, p0, v0, s0 )) ) {
        if( Master.WithinPitchBounds( _.PositionAtTime( min, p0, v0, s0 ) )) {
          // binary search out of bounds crossing
          for( int iter=0;iter<10;iter++ ) {
            mid = (min+max)/2;
            if( Master.WithinPitchBounds( _.PositionAtTime( mid, p0, v0, s0 ) ) )
              min = mid;
            else
              max = mid;
          }
          // Crossings later than 9 s into the segment count as no exit.
          if( mid > 9 ) {
            predictedExitBoundsTime = 0;
          } else {
            predictedExitBounds = _.PositionAtTime( mid, p0, v0, s0 );
            // so that it hits the corner and doesn't sky indefinitely
            predictedExitBounds.x = Mathf.Clamp(predictedExitBounds.x, -Tunables.pitchWidth, Tunables.pitchWidth );
            predictedExitBounds.z = Mathf.Clamp(predictedExitBounds.z, -Tunables.pitchLength, Tunables.pitchLength );
            // Stored on the game clock, since tabs is the segment's start time.
            predictedExitBoundsTime = mid + tabs;
          }
        }     // else, it will hit the ground out of bounds before getting in here...
      } else {
        // it never left so it will never leave.
        predictedExitBoundsTime = 0;
      }
    }

    /// <summary>
    /// Snapshot of the live segment, with the current time in the duration slot and tStart 0.
    /// </summary>
    public BallState GetBallState() {
      return new BallState(positionZero, velocityZero, swerve, 
        positionNow, velocityNow, angularPhysics, timeNow, 0);
    }

    /// <summary>
    /// Advances the ball one fixed step. Queued changes are applied first in a fixed order
    /// (position, velocity, added velocity, swerve, touch, spin), each position or velocity change
    /// re-anchoring through SetZero. The closed-form trajectory then moves on by timeStep, and a
    /// loop resolves ground and barrier contacts in time order until none remains in the step.
    /// </summary>
    public void ExecBall() {
        ballTouched = false;
              // Position is applied with the current velocity; a velocity queued in the same frame
              // re-anchors again right after, so both take effect.
              if( newPositionFlag ) {
                SetZero( newPosition, velocityNow );
                newPositionFlag = false;
                ballTouched = true;
              }
              if( newVelocityFlag ) {
                SetZero( positionNow, newVelocity );
                newVelocityFlag = false;
                ballTouched = true;
              }
              if( addVelocityFlag ) {
                // Added velocity keeps the existing swerve.
                SetZero( positionNow, velocityNow+addVelocity, true );
                addVelocityFlag = false;
                ballTouched = true;
              }
              // Swerve comes after the re-anchors above, since SetZero would otherwise clear it.
              if( newSwerveFlag ) {
                whenSwerveAdded = Platform.gameTime;
                AddSwerveInternal( newSwerve );
                newSwerve = Vector3.zero;
                if( !doNotInvalidateBallPrediction )
                  ballTouched = true;	
                else
                  doNotInvalidateBallPrediction = false;
                newSwerveFlag = false;
              }
              if (touchBallFlag)
              {
                ballTouched = true;
                touchBallFlag = false;
              }
              if( newAngularVelocityFlag ) {
                angularPhysics.angularVelocity = newAngularVelocity;
                newAngularVelocityFlag = false;
              }

              // A touch re-runs the prediction, stamps the touch time and frame, and asks for a
              // network update; a held ball skips all of this.
              if( ballTouched && !IsBallHeld() ) {
                ResetPredictedGroundCollisionTimes();
                lastBallTouch = Platform.gameTime;
                lastBallTouchFrame = global::Frame.frameCount;
                sendNetUpdate = true;
              }

        // In the region with positive x and |z| under 4, a ball beyond pitchWidth+25 is queued
        // back to pitchWidth+24 at rest and a bell rings; elsewhere the damping below applies.
        if( _.pos.x > 0 && Mathf.Abs(_.pos.z) < 4 ) {
          if( _.pos.x > Tunables.pitchWidth+25 ) {
            var back = _.pos;
            back.x = Tunables.pitchWidth+24;
            _.SetPosition( back );
            _.SetVelocity( Vector3.zero );
            AudioManager._.Bell();
          }
        } else {
          // Did the ball jump track?
          if( (_.pos.x < -Tunables.pitchWidth-4 || _.pos.x > Tunables.pitchWidth+4)) {
            var newVel = velocityNow;
            newVel.x = newVel.x * 0.8f;
            newVel.z = newVel.z * 0.95f;
            // SetZero here also clears swerve.
            SetZero( positionNow, newVel );
          }
          if( (_.pos.z < -Tunables.pitchLength-6 || _.pos.z > Tunables.pitchLength+6)) {
            var newVel = velocityNow;
            newVel.x = newVel.x * 0.95f;
            newVel.z = newVel.z * 0.8f;
            SetZero( positionNow, newVel );
          }
        }
        // Collision searches run between timeOld and timeNew, the bounds of this step.
        float timeOld = timeNow;
        timeNow += timeStep;
        float timeNew = timeNow;
              prevPos = positionNow;  // "now" is about to change, update prevPos
        positionNow = PositionAtTime( timeNow );
        velocityNow = VelocityAtTime( timeNow );
        
        bool makingTemporalProgress = false;
        float tb = float.PositiveInfinity;
        var sanityCount = 0;      // just in case
        var groundBounces = 0;
        bool hitBarrier = false;
        // Each pass resolves the earliest contact, re-anchors there and carries on with the rest
        // of the step; passes repeat while a contact was handled.
        do {
          makingTemporalProgress = false;
          tb = float.PositiveInfinity;
          sanityCount++;
          // After ten passes the ball is put back at its position before this step, which stops
          // endless contact.
          if( sanityCount > 10 ) {
            // force the ball back to the last valid place
            positionZero = positionNow = prevPos;
            break;
          }
          // The ground is searched only when the end of the step is at or below contact height.
          if (positionNow.y <= radius) {
            tb = FindCollisionTime( timeOld, timeNew );
          }               // end of looking for ground_collision times

          // find the earliest barrier bounce time
          float tc = float.PositiveInfinity;
          BarrierCollision c = BarrierCollision.defaultBC;
          var cList = ballPlatform.GetCollisions();
          // Earliest barrier contact in this step; infinity means there is none.
          for( var k=0; k<cList.Count; k++ ) {
            var tx = BarrierBounceTime(timeOld, timeNew, cList[k]);
            if( tx == float.PositiveInfinity )
              continue;
            if( tx < tc ) {
              tc = tx;
              c = cList[k];
            }
          }

          // tb is the time the ball hit the ground, tc the time it hit a barrier
          // do the nearest thing first.
          if (tb != float.PositiveInfinity && tb <= tc) {
            // Ground contact comes first; ties go to the ground.
            bounceCount++;

            // Time left in the step after the bounce; the new segment is evaluated at this time.
            float remainingTime = timeNew-tb;
            // A second ground bounce in one step with no barrier involved ends the loop, so the
            // ground bounces the ball at most once per step in that case.
            if( groundBounces > 0 && tc == float.PositiveInfinity ) {
              break;
            }
            if( tb.Round(10000) > timeNow.Round(10000) ) {
              tb = timeNow;
              throw new Exception( "Collision happens in the future? "+tb+" "+timeNow );
            }
            if( tb > timeNow ) tb = timeNow;
            // The bounce point is rounded to 1e-4 and lifted to at least radius.
            var setZeroPos = PositionAtTime(tb).Round(10000);
            setZeroPos.y = Mathf.Max(radius, setZeroPos.y);
            positionZero = setZeroPos;
            velocityZero = VelocityAtTime(tb).Round(10000);
            // Bounce sound plays only for impacts faster than 1 m/s downward.
            if (velocityZero.y < -1.0f && AudioManager._ != null)
              AudioManager._.BallBounce(velocityZero.y);
            velocityZero = DoGroundBounce( ref angularPhysics, positionZero, velocityZero );
            swerve = Vector3.zero;
            timeOld = 0;
            timeNew = timeNow = remainingTime;
            positionNow = PositionAtTime(timeNow);
            positionNow.y = Mathf.Max(positionNow.y, radius );
            velocityNow = VelocityAtTime(timeNow);
            // If one more step from the new anchor would end at or below radius, the anchor and
            // current heights are pinned to radius, which keeps a weakly bouncing ball on the
            // ground.
            if (Pt(timeStep, velocityZero.y, positionZero.y, gravity, swerve.y) <= radius ) {
              var groundPos = positionZero;
              groundPos.y = radius;
              positionNow.y = radius;
              positionZero = groundPos;
            }   // end of bounce put the ball up hack
            groundBounces++;
            makingTemporalProgress = true;
          } else {
            groundBounces = 0;
            // Barrier contact: re-anchor at tc and bounce on the normal from the nearest box point
            // to the ball centre.
            if( tc < float.PositiveInfinity ) {
              float remainingTime = timeNew-tc;
              if( tc > timeNow )
                throw new Exception( "Collision happens in the future?" );
              positionZero = PositionAtTime(tc).Round(10000);
              velocityZero = VelocityAtTime(tc).Round(10000);
              // The ball centre goes into box space, the nearest point is found there, and it
              // returns to world space as the contact point.
              var localPos = (Vector3)(Quat.Conjugate((Quat)c.orientation)*(Vec3)(positionZero-c.position));
              var halfScale = c.localScale/2f;
              var nearestPoint = (Vector3)IntersectsFixed.ClosestPointToAABB((Vec3)(-halfScale), (Vec3)halfScale, (Vec3)localPos);
              var contactPoint = c.orientation*nearestPoint + c.position;
              var N = (positionZero - contactPoint).normalized;
              // NET: the ball can slip through the net
              if( c.isNetting ) {
                ballPlatform.CollideGoalNetAt( positionZero, velocityZero );
              }
              velocityZero = Bounce( ref angularPhysics, positionZero, velocityZero, N, c.bounce, 0.3f, 21, 18, 30 );
              swerve = Vector3.zero;
              timeOld = 0;
              timeNew = timeNow = remainingTime;
              positionNow = PositionAtTime(timeNow);
              velocityNow = VelocityAtTime(timeNow);
              // hack the ball up beyond the net
              if( c.isTopOfNet && !Master.InGoal(positionNow) ) {
                // At the top of the net with the ball outside the goal: spin about x plus a push
                // up and away along z, signed by the sign of the ball's z.
                angularPhysics.angularVelocity += Vector3x.X*2*Mathf.Sign(positionNow.z);
                velocityNow.y += 0.5f;
                velocityNow.z += Mathf.Sign(positionNow.z)*0.5f;
                positionNow.y += 0.04f;
              } else if( !c.isNetting && positionNow.y > radius && velocityNow.magnitude < 2 ) {
                // A slow ball (under 2 m/s) above the ground after a hit on anything but netting
                // gets a small lift.
                velocityNow.y += 0.5f;
                positionNow.y += 0.04f;
              }
              if( c.isPractice ) {
                ballPlatform.OutOfPlayFeedback(positionNow, false);
              }
              // After more than five passes, spin is cleared.
              if( sanityCount > 5 )
                angularPhysics.angularVelocity = Vector3.zero;
              makingTemporalProgress = true;          // you got to here so you want to revisit next time.
              hitBarrier = true;
              // Sound depends on the barrier kind; woodwork also informs the referee.
              if( c.isAdvertising ) {
                AudioManager._.BallHitAds( Vector3.Dot(velocityNow, N) );
              } else if( c.isPractice ) {
                AudioManager._.BallHitPractice( Vector3.Dot(velocityNow, N) );
              } else if( !c.isNetting ) {
                Referee._.InformOfWoodworkCollision();
                AudioManager._.BallHitPost();
                if( !Referee._.setPlayInAction )
                  AudioManager._.CrowdMiss();
              }
            }
          }     // end of looking for _any_ temporal progress
        } while( makingTemporalProgress );

      // After any barrier hit, the final state is queued, so the next ExecBall re-anchors there
      // and counts a touch, refreshing the prediction.
      if( hitBarrier ) {
        positionNow.y = Mathf.Max( radius+0.001f, positionNow.y );
        SetPosition( positionNow );
        SetVelocity( velocityNow );
      }
    }
    // project initial velocity such that the ball reaches p0 after time t

    private float FindVelocity( float t, float p0, float g, float s ) {
      // Inverts Pt for one axis: the launch velocity that gives displacement p0 after t seconds
      // under gravity g and swerve s. Pt is linear in v0, so this is closed form; t must be
      // positive. Check with g = 0 and s = 0: v0 = p0*c/(m*(1-exp(-c*t/m))), so 20 m in 1 s needs
      // about 23.2 m/s.
      var k = swerveDecay;
      var c = drag;
      var m = mass;
      var k2 = k * k;
      var m2 = m * m;
      var m3 = m2 * m;
      var c2 = c * c;
      var c3 = c2 * c;
      var rval = -(((g*k2*c*m2-g*k*c2*m) * t 
        + (k*c2*m-c3)*s
        + (k*c3 - k2*c2*m) * p0
        + -g*k2*m3 + g*k*c*m2) * Mathf.Exp((c*t)/m+k*t)
        +c3*s*Mathf.Exp((c*t)/m)
        + (-k*c2*m*s+g*k2*m3+-g*k*c*m2)
        * Mathf.Exp(k*t)) / ((k2*c*m2-k*c2*m)
        * Mathf.Exp((c*t)/m+k*t)+(k*c2*m-k2*c*m2)*Mathf.Exp(k*t));
        return rval;
      }         // end of FindVelocity()

    /// <summary>
    /// Ball.ShootBall() - sets velocity and swerve on the ball so that it reaches the target after the given time.
    /// Nothing happens until the next update.
    /// </summary>
    public void ShootBall(Vector3 target, float time, Vector3 swerve) {
      // The target is taken relative to the current position, and time counts from the re-anchor
      // at the next ExecBall; bounces and barriers on the way are not accounted for.
      var goal = target - positionNow;
      var vxi = FindVelocity( time, goal.x, 0, swerve.x );
      var vyi = FindVelocity( time, goal.y, gravity, swerve.y );
      var vzi = FindVelocity( time, goal.z, 0, swerve.z );
      // The velocity is limited by Clamp to 100; ExecBall applies it before the swerve, so the
      // swerve assumed here is kept.
      SetVelocity( new Vector3( vxi, vyi, vzi ).Clamp( 100 ) );
      SetSwerve( swerve );
      // Sound strength is the queued speed divided by 30.
      AudioManager._.KickBallShoot(newVelocity.magnitude/30);
    }    // end of ShootBall()
    #endregion
 }     // end class
}        // end namespace
