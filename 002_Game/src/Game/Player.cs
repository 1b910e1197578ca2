/*
 * Simulates one football player as an Entity: its movement, facing, pitch constraints,
 * ball-intercept estimate, celebration procs and the AI decisions it records on its captain.
 * StepUpdate drives each simulation step in a fixed order: animation clock, pause check,
 * ball-contact flags, turn-rate average, a staggered intercept update, the proc queue (ProcExec),
 * pitch clamping and finally position integration. Movement helpers turn a target or a stick
 * direction into `vel` and `facing`. Both setters round the value, and the facing setter also
 * pushes facing to the PlayerPlatform. The intercept fields written by InterceptCalculation are
 * read by KeeperChaseDownBall and by CompareInterceptTimes callers.
 */
using UnityEngine;
using System;
using System.Collections;
using Game.SolveActions;
using System.Diagnostics;

namespace Game 
{
	public partial class Player : Entity
	{
		public bool constrainToPitch = true;
		/// <summary>
		/// Default run speed, read by most movement helpers when no explicit speed is given.
		/// </summary>
		public float pace = Tunables._.player.speedFactor;
		/// <summary>
		/// Used as the divisor when a heading change is turned into a 0..1 slowdown sample in
		/// AngularVelocityUpdate. _GoalCelebration_ also uses it as a 15-unit distance threshold.
		/// </summary>
		private const float angularVelocitySlowsownFactor = 15f;

		public bool inPlay = true;
		Vector3 ___indirect_facing;
		public Player _;

		public float direction_UnitAngle;
		float direction_UnitAngle_;
		Vector3 vel_;
		/// <summary>
		/// Cloned so each player keeps its own running average of turn rate. InputMoveRun and the
		/// InputMoveRunAI variants scale speed by one minus this value.
		/// </summary>
		public MovingAverage_fixed angularVelocityAverage = Tunables._.player.angularVelocityAverage.Clone();

		public bool touchingBall{get;set;}

		Vector3 positionNow;
		public override Vector3 pos { get{ return positionNow; } 
			set{ 
				// Stored through Round(1000), so positions are quantised the same way on every
				// write.
				positionNow = value.Round(1000); 
			} 
		}

		public override Vector3 posND { get {return playerPlatform.posND;} }

		Vector3 velocityNow;

		public Vector3 lastStepPos;

		public override Vector3 vel
		{
			get{ return velocityNow; }
			set {
				velocityNow = value;
				velocityNow.RoundInPlace(1000);
				// The heading is derived here on every velocity write, so AngularVelocityUpdate
				// always compares headings of rounded velocities.
				direction_UnitAngle = velocityNow.UnitAngle();
			}
		}

		public override Entity.NetMask netMask{ get{ return NetMask.pos | NetMask.facing | NetMask.posFromVel;}}

		public override Vector3 facing 
		{ 
			get{ return ___indirect_facing; }
			set { 
				___indirect_facing = value;
				___indirect_facing.RoundInPlace(1000);
				// Mirrors the rounded facing onto the platform so the visual side turns with the
				// simulated player.
				playerPlatform.facing = ___indirect_facing; 
			}
		}

		public int cautions;

		public float foulPoints;

		public bool joyLock;
		public bool joyBlock;

		float lastBallDelfection;

		public Vector3 joystickerinterceptPosition;

		public float joystickerInterceptDot;

		float aiSpeed;
		Vector3 currentAIStick;

		Vector3 aiStick;

		public PlayerPlatform playerPlatform;
		public Captain captain;

		public float currentMaxSpeed;
		public float interceptTime;
		public float lastInterceptTime;
		public int lastInterceptFrame;
		public float interceptTimeXZ;

		public bool interceptFromAir;

		public Vector3 interceptPosition;
		public Vector3 interceptPositionXZ;

		/// <summary>
		/// Orders two intercept times, where a negative time means no intercept. Any valid time
		/// sorts before an invalid one. With a=2, b=3, margin=0.5, Sign(0.5) gives 1; with b=2.3,
		/// Sign(-0.2) gives -1. Mathf.Sign(0) returns 1, so a difference exactly equal to the
		/// margin counts as 1.
		/// </summary>
		public static int CompareInterceptTimes(float a, float b, float margin) {
			if(a<0) { if(b>=0) return 1; return 0; }
			if(b>=0) return (int) Mathf.Sign(b-a-margin); return -1;
		}

		/// <summary>
		/// Scratch buffer filled by Ball.SolveIntercept with three candidate times, reused every
		/// call to avoid allocation.
		/// </summary>
		float[] interceptResult = new float[3];

		public PlayerAttributes playerAttributes = new PlayerAttributes();
		/// <summary>
		/// Order matters here: Start reads captain.targetGoalPosition and playerPlatform, so both
		/// must be assigned before it runs. spot is taken from the platform.
		/// </summary>
		public Player(PlayerPlatform c, Captain cap, PlayerData playerData) {
			_ = this;
			playerPlatform = c;
			captain = cap;
			spot = playerPlatform.spot;
			data = playerData;
			Start();
		}

		public Player GetNext() { return captain.GetNextPlayer(this); }
		/// <summary>
		/// Passing null to GetNextPlayer yields the captain's first player.
		/// </summary>
		public Player GetFirst() { return captain.GetNextPlayer(null); }

		public override string ToString() 
		{
			return "Player " + captain.side + " " + spot;
		}

		public bool busy;
		public bool inWall;

		public bool isKeeper { get { return spot == Spots.Keeper; } }

		public int spot;
		public object gamePlayer { get; private set; } // network gamePlayer
		public PlayerData data { get; private set; }

		private bool toggle = true;

		public void SetCaptain(Captain capt) { captain = capt; }

		void Start() { 
			cautions = 0;
			foulPoints = 0;

			// Places the player beyond the +x clamp edge (pitchWidth) by 40 - 2*spot; spot 3 gives
			// pitchWidth + 34. It is pushed along z away from the target goal by 2 plus
			// randPlusMinus(0.5).
			pos = new Vector3(Tunables.pitchWidth + 40 - spot * 2, 0, 0) - Vector3.Scale(captain.targetGoalPosition, Vector3x.Z).normalized * (2 + Platform.randPlusMinus(0.5f));

			// A platform-supplied starting proc takes priority; otherwise keepers get the keeper
			// base proc and everyone else the generic one.
			var v = playerPlatform.GetStartingProc(this); 
			if (v != null) AddProc(v);
			else {
				if (spot == Spots.Keeper)
					AddProc(_KeeperBase_());
				else 
					AddProc(_Base_());
			}
		}

		float lastShootCheck;

		bool hysteresis_strafe;

		public float ballDistance;
		bool lastBallHit;

		public static Player currentActionSolverOwner;
		public UAnimData.SearchThread animSearch;
		public UAnimData.Solution solCopy;

		float saveDecisionTime; // update decision if this time is greater than this.
		Vector3 coverTarget;
		bool firstCoverTarget;

		int decision;
		public static string debugKeeperState;

		bool reactionTimeState;
		bool backPassFlag;

		float lastKeeperPossessionGain;
		float lastTrapFlick;
		float flickFatigueScore;

		/// <summary>
		/// Advances the animation clock by one fixed step. Outside replay, the animation speed
		/// follows pause state and play speed. A held animation forces speed 0 and freezes time.
		/// During replay, time keeps running even while paused.
		/// </summary>
		public void AnimUpdate() {

			if (!UGameRecorder._.replaying) {
				if (Pause.pause) playerPlatform.currentAnimSpeed = 0;
				else playerPlatform.currentAnimSpeed = Frame.currentPlaySpeed;
			};

			if (playerPlatform.isAnimHeld) playerPlatform.currentAnimSpeed = 0;
			if (!Pause.pause || UGameRecorder._.replaying) 
			if (!playerPlatform.isAnimHeld)
				playerPlatform.currentAnimTime += Platform.fixedDeltaTime;
		}

		void AngularVelocityUpdate() {
			// Feeds one sample per step: the heading change, scaled by 180 and divided by 15,
			// clamped to 0..1. A change of 0.05 gives 9/15 = 0.6. The sample is 0 when either this
			// or the previous speed is at most 0.1, since headings of near-zero velocities are
			// noise.
			if (vel.magnitude > 0.1f && vel_.magnitude > 0.1f)
				angularVelocityAverage.Next(Mathf.Clamp01(Mathf.Abs(MathsX.UnitAngleReset(direction_UnitAngle - direction_UnitAngle_) * 180f) / (angularVelocitySlowsownFactor)));
			else
				angularVelocityAverage.Next(0);
			// Remembered after sampling, so the next call measures a one-step change.
			direction_UnitAngle_ = direction_UnitAngle;
			vel_ = vel;	
		}

		/// <summary>
		/// Clamps x to ±(pitchWidth + marginX) and z to ±(pitchLength + marginZ), then writes back
		/// through the rounding setter. Returns true if any axis was clamped.
		/// </summary>
		public bool ConstrainToPitch(float marginX, float marginZ) { 
			bool constrained = false;
			var pos = this.pos;
			if (pos.x < -Tunables.pitchWidth - marginX){ pos.x = -Tunables.pitchWidth - marginX; constrained = true;}
			if (pos.x >  Tunables.pitchWidth + marginX) { pos.x = Tunables.pitchWidth + marginX; constrained = true;}
			if (pos.z < -Tunables.pitchLength - marginZ) { pos.z = -Tunables.pitchLength - marginZ; constrained = true;}
			if (pos.z >  Tunables.pitchLength + marginZ) { pos.z = Tunables.pitchLength+ marginZ; constrained = true;}
			this.pos = pos;
			return constrained;
		}

		public void ConstrainToPenaltyArea(float margin)
		{ 
			Vector3 pos = this.pos;
			if (pos.x < -Tunables.penaltyAreaHalfWidth - margin){ pos.x = -Tunables.penaltyAreaHalfWidth - margin;}
			if (pos.x >  Tunables.penaltyAreaHalfWidth + margin) { pos.x = Tunables.penaltyAreaHalfWidth + margin;}
			// The half is chosen by the sign of z; z == 0 falls to the negative half. On the
			// positive half, z is held between pitchLength - penaltyAreaLength - margin and
			// pitchLength + margin; the negative half mirrors this.
			if (pos.z > 0) {
				
				if (pos.z < Tunables.pitchLength - Tunables.penaltyAreaLength - margin) 
					pos.z = Tunables.pitchLength - Tunables.penaltyAreaLength - margin;

				if (pos.z > Tunables.pitchLength + margin) 
					pos.z = Tunables.pitchLength+ margin;
			} else {
				if (pos.z > -Tunables.pitchLength + Tunables.penaltyAreaLength - margin) 
					pos.z = -Tunables.pitchLength + Tunables.penaltyAreaLength - margin;
				
				if (pos.z < -Tunables.pitchLength - margin) 
					pos.z = -Tunables.pitchLength- margin;
			}
			this.pos = pos;
		}

		public void StepUpdate()
		{
			AnimUpdate();
			// Pause stops everything after the animation update, so no contact, intercept or proc
			// logic runs while paused.
			if (Pause.pause) {playerPlatform.currentAnimSpeed = 0; return;}
			// Captured before any movement this step, so it holds the position at the start of the
			// step.
			lastStepPos = pos;
			ballDistance = Vector3x.DistanceZeroY(Ball._.pos, pos);

			touchingBall =  ballDistance < Tunables.farTouch && Ball._.pos.y < Tunables.farTouchY;
			bool ballHit = (ballDistance < 2f) && Ball._.pos.y < 3f;
			// Sends BallHitYou only on the step the ball first comes within 2 units planar and
			// below 3 height, not on every step it stays there.
			if (lastBallHit != ballHit) {
				if (ballHit) SendMessage(this, Messages.BallHitYou._, false);
			}
			lastBallHit = ballHit;

			AngularVelocityUpdate();

			// Staggers intercept work across players: spot 0 updates on frames 0, 11, 22 and so
			// on, and spot 1 one frame later. A spot of 11 or more never matches this test.
			if (Frame.frameCount % 11 == spot)
				InterceptCalculation();
			this.ProcExec();
			// Runs after ProcExec so any velocity or position a proc sets this step is clamped,
			// with margins 2 on x and 3 on z.
			if (constrainToPitch)
				ConstrainToPitch(2,3);

			// When a calibrated one-shot animation is playing, the velocity is not integrated into
			// position.
			if (!playerPlatform.isAnimOneShot || !playerPlatform.isAnimCalibrated)
			 	pos += vel * Platform.fixedDeltaTime;
		}

		/// <summary>
		/// Returns the cosine between the player's velocity direction and the direction from the
		/// ball to a point `dist` ahead along facing at height `targy`. A value of 1 means the
		/// player is moving exactly along that ball-to-point line.
		/// </summary>
		private float MagnetQuery(Ball ball, float dist, float targy, float playerSpeedFactor) {
			Vector3 vnormalized;
			var v = vel;
			vnormalized = v.normalized;
			var c = (facing * dist) + pos;
			c.y = targy;
			var b = c - Ball._.pos;
			return Vector3.Dot(vnormalized, b.normalized);
		}

		public float RunTowards (Vector3 target)
		{
			return RunTowards(target, pace);
		}

		void FaceBall() { FacePosition(Ball._.pos); }
		/// <summary>
		/// Works in the ground plane. Below 0.01 distance, facing is left unchanged to avoid
		/// dividing by a near-zero length.
		/// </summary>
		void FacePosition(UnityEngine.Vector3 target) {
			var mag = (target-pos).ZeroY().magnitude;
			if (mag > 0.01f) facing = (target - pos).ZeroY() / mag;
		}

		[Conditional("DEBUG_FACILITIES")]
		void DebugEvent(string s) {
		}

		[Conditional("DEBUG_FACILITIES")]
		void DebugEvent() {
		}

		/// <summary>
		/// Snaps to full speed with no input curve and no turn-rate slowdown, capped at
		/// speedFactor. It stops inside 0.1 units and returns the planar distance to the target.
		/// </summary>
		float RunTowardsImmediate(Vector3 target, float speed, Vector3 faceTo)
		{
			currentMaxSpeed = Tunables._.player.speedFactor;
			if (speed > currentMaxSpeed) speed = currentMaxSpeed;
			var pd = (target-pos).ZeroY();
			var fd = (faceTo-pos).ZeroY();
			var m = pd.magnitude;
			if (m < 0.1f) vel = Vector3.zero;
			else			
			if (m > 0.01f) {
				InputMoveRunAIImmediate (speed, pd / m);
				facing = fd.ZeroY().normalized;
			}

			return m;
		}

		/// <summary>
		/// Uncapped variant that goes through InputMoveRunAI, so the input curve and turn-rate
		/// slowdown apply. Within 0.01 of the target, vel and facing are left as they were.
		/// </summary>
		float RunTowards (Vector3 target, float speed, Vector3 faceTo) {
			var pd = (target-pos).ZeroY();
			var fd = (faceTo-pos).ZeroY();
			var m = pd.magnitude;
			if (m > 0.01f) {
				InputMoveRunAI (speed, pd / m);
				facing = fd.normalized;
			}

			return m;
		}

		/// <summary>
		/// Caps speed at speedFactor, then moves at that speed reduced only by the turn-rate
		/// factor. Facing changes only if the face point is more than 0.01 away.
		/// </summary>
		float RunTowardsSimple (Vector3 target, float speed, Vector3 faceTo)
		{
			currentMaxSpeed = Tunables._.player.speedFactor;
			if (speed > currentMaxSpeed) speed = currentMaxSpeed;
			var pd = (target-pos).ZeroY();
			var fd = (faceTo-pos).ZeroY();
			var m = pd.magnitude;
			if (m > 0.01f) {
				InputMoveRunAISimple (speed, pd / m);
				if ( fd.magnitude > 0.01f)
					facing = fd.ZeroY().normalized;
			}
			return m;
		}

		float RunTowards (Vector3 target, float speed) {
			return RunTowards(target, speed, target);
		}

		/// <summary>
		/// Hysteresis between running and strafing: strafing starts inside 3 units and continues
		/// until beyond 4. A player at 3.5 keeps whichever mode it was in. While strafing it faces
		/// the ball, and guard forces the keeper-guard strafe at any distance. Returns the 3D
		/// distance when stopping, and the planar distance otherwise.
		/// </summary>
		public float RunTowardsAndStop(Vector3 target, bool guard, float strafeSpeed)
		{		
			const float defaultStrafeDistMin = 3;
			const float defaultStrafeDistMax = 4;
			var m = (target - pos).magnitude;

			float strafeDist = hysteresis_strafe ? defaultStrafeDistMax : defaultStrafeDistMin;
			if (m < strafeDist || guard ) {
				if (guard) {
					playerPlatform.AnimKeeperGuard();
				} else {
					playerPlatform.AnimStrafe();
				}

				hysteresis_strafe = true;
				if (m < 0.1f) vel = Vector3.zero;
				else
					m = RunTowardsSimple(target, strafeSpeed, Ball._.pos);
			} else {
				playerPlatform.AnimNormal();
				hysteresis_strafe = false;
				m = RunTowardsSimple(target, pace, target);
			}
			return m;
		}

		/// <summary>
		/// Same hysteresis with caller-chosen radii and speeds. Unlike the overload above, it does
		/// not zero velocity near the target.
		/// </summary>
		public float RunTowardsAndStop(Vector3 target, bool guard, float speed, float strafeSpeed, float strafeDistMinus = 3f, float strafeDistPlus = 4f)
		{		
			float m;
			float strafeDist = hysteresis_strafe ? strafeDistPlus : strafeDistMinus;
			if ((target - pos).magnitude < strafeDist) {
				if (guard) {
					playerPlatform.AnimKeeperGuard();
				} else {
					playerPlatform.AnimStrafe();
				}

				hysteresis_strafe = true;
				m = RunTowardsSimple(target, strafeSpeed, Ball._.pos);
			} else {
				playerPlatform.AnimNormal();
				hysteresis_strafe = false;
				m = RunTowardsSimple(target, speed, target);
			}
			return m;
		}

		public float RunTowardsAndStopFast(Vector3 target)
		{		
			float m;
			float strafeDist = hysteresis_strafe ? 4 : 3;
			if ((target - pos).magnitude < strafeDist) {
				playerPlatform.AnimStrafe();
				hysteresis_strafe = true;
				// The 20 requested here is still capped at speedFactor inside RunTowardsSimple.
				m = RunTowardsSimple(target, 20, Ball._.pos);
			} else {
				playerPlatform.AnimNormal();
				hysteresis_strafe = false;
				m = RunTowardsSimple(target, 20, target);
			}
			return m;
		}

		public void KeeperChaseDownBall(float speed = 0, bool direct = false) {
			// Skips the update with probability 1 - keeperChaseDownBallInterceptUpdateProbability,
			// leaving last step's velocity in force as a reaction delay.
			if (Platform.rand() > playerAttributes.keeperChaseDownBallInterceptUpdateProbability) return;

			if (speed==0) speed = pace;

			if (!Master.WithinPitchBounds(Ball._.pos, 0)) {
				vel = Vector3.zero;
				return;
			}

			var remain = Ball._.predictedExitBoundsTime - Platform.gameTime;
			var dest = interceptPosition.ZeroY();
			Vector3 faceTo;
			if (!direct) {
				// Falls back to the predicted exit point when there is no intercept (negative
				// time), or when the intercept comes after the ball is predicted to leave play.
				if (interceptTime < 0 || (interceptTime > remain && Ball._.predictedExitBoundsTime > 0))
					dest = Ball._.predictedExitBounds.ZeroY();
				if (Ball._.pos.y <= 3) {
					if (ballDistance < 10)
						playerPlatform.AnimKeeperGuard();
					else
						playerPlatform.AnimNormal();
				}
			} else {
				dest = Ball._.pos;
			}


			// Near captain.other.targetGoalPosition, faceTo becomes (0, 0, ±1) by the sign of
			// captain.targetGoalPosition.z; elsewhere the keeper faces the ball.
			if (Vector3.Distance(Ball._.pos, captain.other.targetGoalPosition) < 7) 
				faceTo = new Vector3(0, 0, captain.targetGoalPosition.z).normalized;
			else
				faceTo = Ball._.pos;

			if ((Vector3.Distance(dest, pos) > 0.2f))
				RunTowardsSimple(dest, speed, faceTo);
			else {
				// On arrival (within 0.2), the keeper snaps to dest and stops, playing the
				// air-ball wait animation if the ball is above 3.
				if (Ball._.pos.y > 3)
					playerPlatform.AnimWaitAirBall();
				vel = Vector3.zero;
				pos = dest;
			}
		}

		public float StrafeTowardsAndStop(Vector3 target, float speed, Vector3 face)
		{		
			return RunTowardsSimple(target, speed, face);
		}

		/// <summary>
		/// Spring-damper on the ball toward a point `dist` ahead of facing at height `targy`,
		/// damped relative to the player's scaled velocity. With delta 1 on z, strength 0.2, ball
		/// vel 5, player vel 4, factor 1 and damp 0.5, the added z velocity is 0.2 - 0.5 = -0.3.
		/// </summary>
		void Magnet(Ball ball, float strength, float damp, float dist, float targy, float playerSpeedFactor) {
			var a = (facing * dist) + pos;
			a.y = targy;
			var boundVelocity = vel * playerSpeedFactor;
			var delta = (a - ball.pos);
			var currentVelocity = (ball.vel - boundVelocity);
			var frameVel = delta*strength - currentVelocity*damp;
			ball.vel = ball.vel + frameVel;
		}

		/// <summary>
		/// Same spring-damper as Magnet, but toward an explicit target point.
		/// </summary>
		void Magnet2(Ball ball, float strength, float damp, Vector3 target, float playerSpeedFactor) {
			var boundVelocity = vel * playerSpeedFactor;
			var delta = (target - ball.pos);
			var currentVelocity = (ball.vel - boundVelocity);
			var frameVel = delta*strength - currentVelocity*damp;
			ball.vel = ball.vel + frameVel;
		}

		public void InterceptCalculation() {
			interceptFromAir = false;

			// Guards against computing more than once per frame, so repeated calls in one frame
			// keep the first result.
			if (lastInterceptFrame < Frame.frameCount) {
				lastInterceptFrame = Frame.frameCount;
				lastInterceptTime = Platform.gameTime;

				if (Master._.currentPossessor != null && Master._.currentPossessor.touchingBall) {
					Vector3 r;
					// While someone has the ball at their feet, the estimate is a straight-line
					// chase of that possessor's current motion at pace, not of the ball.
					interceptTime = MathsX.LinearInterceptXZ(out r, pace, Master._.currentPossessor.pos - pos, Master._.currentPossessor.vel);
					interceptPositionXZ = interceptPosition = pos + r;
				} else {
					// Uses the mean of currentMaxSpeed and pace as the assumed run speed.
					Ball._.SolveIntercept (interceptResult, pos, (currentMaxSpeed + pace)/2);

					var w = interceptResult[0];
					// Takes the first non-negative of the three candidate times, in index order.
					// If all are negative, interceptTime stays negative, meaning no intercept.
					if (w < 0) w = interceptResult[ /*preBounce*/ 1];
					if (w < 0) w = interceptResult[2];
					interceptTimeXZ = interceptTime = w;

					if (interceptTime > 0) {
						var interceptPosXZ = Ball._.FuturePosition(interceptTime);
						var predictedInterceptPoint = Ball._.PredictedPosition(interceptTime);

						predictedInterceptPoint = (interceptPosXZ + predictedInterceptPoint) / 2;
						predictedInterceptPoint.y = interceptPosXZ.y;
						interceptPositionXZ = interceptPosition = Ball._.FuturePosition(interceptTime);
						// For a ball above height 1, the target becomes the point where it is
						// predicted to drop to height 1. tgameTime converts that solution into
						// time from now. With c as the run time there: if c < tgameTime, the time
						// is tgameTime + c/5 (1.5 and 1 gives 1.7); otherwise it is c + 2 (c = 2
						// gives 4). interceptTimeXZ keeps the unadjusted value.
						if (interceptPosition.y > 1) {
							interceptFromAir = true;
							var r = Ball._.SolvePredictionForHeightSimple(interceptTime, 1f);
							interceptPosition = r.p;
							var tgameTime = r.t + r.tStart - (Platform.gameTime - Ball._.integratorStartTime);
							var d = pos - interceptPosition.ZeroY();
							var c = d.magnitude / pace;
							if (c < tgameTime) {
								interceptTime = tgameTime + c / 5f;
							} else {
								interceptTime = c + 2;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Not for intercepting! Just for celebrating!!
		/// </summary>
		IEnumerable _GoalCelebration_()
		{ 
			On(typeof(Messages.SlideTackled), m => true); // Freeze and goalcelebration till the message exit conditoin is met.
			yield return initialised;
			while (Loop()) {
				// A new target around the last deliberate touch is drawn each loop pass.
				var target = Referee._.lastDeliberateTouch.pos + Platform.Random(-5,5, 0,0, -3,3);
				var speed = pace;
				var dist = Vector3.Distance(target, pos);
				// Walks at 2 inside 10 units and at 4 inside 15; farther away, it yields a stop
				// first.
				if (dist < 10) speed = 2;
				else if (dist < angularVelocitySlowsownFactor) speed = 4;
				else yield return _Stop_(0);
					
				
					var r = RunTowardsAndStop(target, false, speed, 3, 3, 4);

					if (r < 0.2f) facing = -Vector3x.Z;

				if (Platform.rand() > 0.02f)
					yield return _RandomCelebration_();
				
				yield return null;
			}
		}
		/// <summary>
		/// Faces along velocity when moving faster than 1, otherwise -Z. It then picks a fist pump
		/// or a somersault with equal chance.
		/// </summary>
		IEnumerable _RandomCelebration_()
		{ 
			yield return initialised;
			facing = vel.magnitude > 1 ? vel.normalized : -Vector3x.Z; 
			if (Platform.rand() < 0.5f)
				yield return _Celebration_FistPump_();
			else
				yield return _Celebration_SomersaultFlip_();
		}

		IEnumerable _GoalScorerCelebration_()
		{
			On(typeof(Messages.SlideTackled), m => true); // Freeze and goalcelebration till the message exit conditoin is met.
			yield return initialised;
			// Halves the top speed at entry so the scorer does not burst away at full pace.
			vel = Vector3.ClampMagnitude(vel, pace/2);

			var target = captain.targetGoalPosition;
			// The target is the target goal pulled to 90% of its z. With 20% chance, the x moves
			// to 95% of pitchWidth on a random side, since Sign of rand - 0.5 gives ±1.
			target.z = target.z * 0.9f;
			yield return _RandomCelebration_();
			if (Platform.rand() < 0.2f) { // Run to corner
				target.x = Mathf.Sign(Platform.rand() - 0.5f) * (Tunables.pitchWidth* 0.95f);
				yield return _RunToPosition_(target);
			}

			// Never ends by itself; the proc runs until something outside ends it.
			for(;;) {
				yield return _RandomCelebration_();
				RunTowardsAndStop(target, false, pace/4, 3, 3, 4);
				if (Platform.rand() > 0.02f)
					yield return _RandomCelebration_();
				if (vel.magnitude < 3) facing = -Vector3x.Z;

				yield return null;
			}
		}

		IEnumerable _Celebration_SomersaultFlip_()
		{ 
			// The exit handler restores the normal animation however the proc ends. The 0.1 pause
			// before the animation and the 0.5 hold after it set the timing.
			OnExit(() => {playerPlatform.AnimNormal(); return true;});
			yield return initialised;
			yield return _Pause_(0.1f);
			playerPlatform.AnimCelebration_SomersaultFlip();
			yield return _Pause_(0.5f);
		}

		IEnumerable _Celebration_FistPump_()
		{ 
			OnExit(() => {playerPlatform.AnimNormal(); return true;});
			yield return initialised;
			yield return _Pause_(0.1f);
			playerPlatform.AnimCelebration_FistPump();
			yield return _Pause_(0.7f);
		}
		IEnumerable _OwnGoalCelebration_()
		{
			// The query always answers false, and the exit handler restores the normal animation.
			OnInterruptableQuery(() => false);
			OnExit(() => {playerPlatform.AnimNormal(); return true;});
			yield return initialised;
			yield return _Pause_(0.1f);
			vel = Vector3.zero;
			playerPlatform.AnimThriller_part_4();
			yield return _Pause_(10);
		}

		IEnumerable _Celebration_GoalLoss_()
		{ 
			OnExit(() => {playerPlatform.AnimNormal(); return true;});
			yield return initialised;
			yield return _Stop_(0.5f);
			vel = Vector3.zero;

			while (Loop()) {
				
				// Each looping frame has a 2% chance to start the walk of shame. Speed factor rvar
				// is 0.8–1.2, and the heading is turned up to ±10° about Y.
				if (Platform.rand() < 0.02f) {
					playerPlatform.AnimCelebration_WalkOfShame();
					var rvar = Platform.rand() * 0.4f + 0.8f;
					var rvar2 = Platform.rand() * 20 - 10;


					// -Z * sign(pos.z) points toward z = 0, so the player walks back toward the
					// halfway line. At z == 0, Sign gives 1 and the heading is -Z.
					facing = Quaternion.AngleAxis(rvar2, Vector3x.Y) * (-Vector3x.Z * Mathf.Sign(pos.z));

					// Ground speed is 2 * rvar (1.6–2.4), and the animation speed is set to rvar
					// so stride matches speed. The inner loop then holds this until Loop ends.
					vel = facing * 2 * rvar;
					playerPlatform.currentAnimSpeed = rvar;
					
					while (Loop()) {
						yield return null;
					}
				}
				yield return null;
			}
		}

		IEnumerable _Celebration_Cautioned_()
		{ 
			OnExit(() => {playerPlatform.AnimNormal(); return true;});
			yield return initialised;
			// The player stops, faces -Z and stands for 2 seconds.
			yield return _Stop_(0.5f);
			facing = -Vector3x.Z;
			vel = Vector3.zero;
			yield return _Pause_(2);
		}

		const float collisionDistance = 1;

		void InputMoveRun() {
			InputMoveRun(pace);
		}
		
		void InputMoveRun(float s) {

            // Only the captain's joystick-assigned player may read stick input. Anything else is
            // treated as a fatal desync.
            if (captain.joyPlayer != this)
            {
                throw new System.Exception("Jostick assignment desync captain says: " + captain.joyPlayer + ", I am " + this);
            }
			
			// Slows down while turning: an average of 0.6 leaves 40% of s.
			var currentAngularVelocityFactor = 1 - Mathf.Abs(angularVelocityAverage.Get());
			currentMaxSpeed = s*currentAngularVelocityFactor; 
			var dir = captain.input.stick[0].dir; 
			if (dir.magnitude > 0.01f) {
				vel = dir;
				// Facing follows the stick only above 0.2 deflection, so small stick movements
				// move the player without turning it.
				if (vel.magnitude > 0.2f)
				facing = vel.normalized;
				vel = vel.normalized;

				// Speed is the input curve of the raw stick magnitude times the slowed maximum.
				vel *= Tunables._.player.playerInputSpeedCurve.f(dir.magnitude);
				vel *= currentMaxSpeed;
			} else 
				vel = Vector3.zero;
		}

		void InputMoveRunAIImmediate(float s, Vector3 direction) 
		{
			// The AI stick resets when nearly stopped. The result is full speed s along the
			// flattened direction, with no curve or turn slowdown.
			if (vel.magnitude < 0.1f) currentAIStick = Vector3.zero;
			var delta = direction - currentAIStick;
			var mag = delta.magnitude;
			currentAIStick = direction;
			currentAIStick.y = 0;
			if (currentAIStick.magnitude > 0.01f) {
				vel = currentAIStick;
				facing = vel.normalized;
			
				vel = facing * s;
			} else 
				vel = Vector3.zero;
		}

		void InputMoveRunAI(float s, Vector3 direction, bool leaveFacing = false)
		{
			var currentAngularVelocityFactor = 1 - Mathf.Abs(angularVelocityAverage.Get());
			currentMaxSpeed = s*currentAngularVelocityFactor; 
	
	
			if (vel.magnitude < 0.1f) currentAIStick = Vector3.zero;

			currentAIStick = direction;
			var delta = direction - currentAIStick;
			var mag = delta.magnitude;
			currentAIStick.y = 0;
			// Callers pass unit directions, so the input curve is evaluated at 1. leaveFacing
			// allows moving without turning.
			if (currentAIStick.magnitude > 0.01f) {
				vel = currentAIStick.normalized;
				vel *= Tunables._.player.playerInputSpeedCurve.f(currentAIStick.magnitude);
				vel *= currentMaxSpeed;
				if (!leaveFacing) facing = currentAIStick.normalized;
			} else 
				vel = Vector3.zero;
		}

		void InputMoveRunAISimple(float s, Vector3 direction)
		{
			var currentAngularVelocityFactor = 1 - Mathf.Abs(angularVelocityAverage.Get());
			currentMaxSpeed = s * currentAngularVelocityFactor; 

			currentAIStick = direction;
			currentAIStick.y = 0;
			var m = currentAIStick.magnitude;
			// Facing is the flattened unit direction, and velocity is that direction times the
			// turn-slowed speed.
			if (m > 0.01f) {
				facing = currentAIStick / m;
				vel = facing * currentMaxSpeed;
			} else 
				vel = Vector3.zero;
		}

		/// <summary>
		/// Dribble-control movement at speedFactor fraction of pace, default half. It uses a 0.1
		/// stick threshold and no turn-rate slowdown.
		/// </summary>
		void InputMoveTrap(float speedFactor = 0.5f) {
			currentMaxSpeed = pace; 
			if (captain.input.stick[0].dir.magnitude > 0.1f) {
				vel = captain.input.stick[0].dir;
				vel = vel.normalized * Tunables._.player.playerInputSpeedCurve.f(vel.magnitude) * currentMaxSpeed * speedFactor;
			} else 
				vel = Vector3.zero;
		}

		void ShootKick(Vector3 dir, float speed, float vert, float boost = 1) {
			// The launch vector is rounded before boost is applied, so boost scales the rounded
			// vector.
			var v = (dir.normalized * speed + Vector3x.Y * vert).Round(10000);

			Ball._.vel = v*boost;

			var pos = Ball._.pos;
			// Raises a ball resting below 0.111 to that height before it moves.
			if (pos.y < 0.111f) 
				Ball._.pos = new Vector3(Ball._.pos.x, 0.111f, Ball._.pos.z);
			// Kick sound volume scales with launch speed; 30 maps to 1.
			AudioManager._.KickBallShoot(((v*boost).magnitude) / 30);
		}

		/// <summary>
		/// Travel direction, falling back to facing when speed is under useFaceVelThreshold, where
		/// the velocity direction would be unreliable.
		/// </summary>
		Vector3 dirFace { 
			get {
				var vm = vel.magnitude;
				if (vm < Tunables._.player.useFaceVelThreshold) return facing;
				return vel / vm;
			}
		}

		/// <summary>
		/// On success, v holds the pass target returned by AIActionLogic.PassSearch and receiver
		/// holds the chosen friend. Otherwise both are cleared and it returns false.
		/// </summary>
		bool PassKick(out Vector3 v, out Player receiver, Vector3 dir) {
			UnityEngine.Debug.DrawRay(pos + Vector3x.Y, dir, Color.white, 1);

			var v2 = vel;
			Vector3 normVel;
			normVel = v2.normalized;

			Player friend = null;
			Vector3 target = new Vector3();
			friend = AIActionLogic.PassSearch(out target, this, dir);
			if (friend != null) { v = target; receiver = friend; return true;}			

			v = Vector3.zero; receiver = null; return false; 
		}

		public bool waiting;
		public bool amChasing;
		public bool actionInProgress;

		/// <summary>
		/// Records the AI choice on the captain's shared lastAIDecision, stamped with time and
		/// frame. The aim point is taken from the latest dribble search.
		/// </summary>
		void StrafeDecision(float speed) {
			captain.lastAIDecision.decision = Action.Strafe;
			captain.lastAIDecision.aiDribbleSpeed = speed;
			captain.lastAIDecision.aiOwner = this;
			captain.lastAIDecision.aiDecisionTime = Platform.gameTime;
			captain.lastAIDecision.aiPassPoint = AIActionLogic.dribbleSearchState.point;
			captain.lastAIDecision.aiDecisionTime = Platform.gameTime;
			captain.lastAIDecision.aiDecisionFrame = Frame.frameCount;
		}

		void DribbleDecision(float speed) {
			captain.lastAIDecision.decision = Action.Dribble;
			captain.lastAIDecision.aiDribbleSpeed = speed;
			captain.lastAIDecision.aiOwner = this;
			captain.lastAIDecision.aiDecisionTime = Platform.gameTime;
			captain.lastAIDecision.aiPassPoint = AIActionLogic.dribbleSearchState.point;
			captain.lastAIDecision.aiDecisionTime = Platform.gameTime;
			captain.lastAIDecision.aiDecisionFrame = Frame.frameCount;
		}

		void NoDecision() {
			captain.lastAIDecision.decision = Action.None;
			captain.lastAIDecision.aiOwner = this;
			captain.lastAIDecision.aiDecisionTime = Platform.gameTime;
			captain.lastAIDecision.aiDecisionFrame = Frame.frameCount;
		}
		/// <summary>
		/// The pass point is pos plus a unit vector from the searched direction, scaled by the
		/// searched pass distance.
		/// </summary>
		void PassDecision() {
			captain.lastAIDecision.decision = Action.Pass;
			captain.lastAIDecision.aiOwner = this;
			captain.lastAIDecision.aiDecisionTime = Platform.gameTime;
			captain.lastAIDecision.aiDecisionFrame = Frame.frameCount;
			captain.lastAIDecision.aiPassReceiver = AIActionLogic.passSearchState.friend;
			captain.lastAIDecision.aiPassTime = AIActionLogic.passSearchState.passTime;
			captain.lastAIDecision.aiPassPoint = pos + Vector3x.FromUnitAngle(AIActionLogic.passSearchState.outdir) * AIActionLogic.passSearchState.passDistance;
		}

		/// <summary>
		/// Still bound by the once-per-frame guard in InterceptCalculation, so a second call in the
		/// same frame changes nothing.
		/// </summary>
		void UpdateInterceptCalculationNow() {
			InterceptCalculation();
		}

		float lastDribbleKick;
	}
}
