/*
 * Coroutine behaviours that move a player through set plays: throw-ins, corners, kick-offs, goal
 * kicks, free kicks, penalties and defensive walls, plus a thread that picks the AI's on-ball
 * action. Each IEnumerable registers its message handlers, OnExit cleanup and interruptible query,
 * then yields initialised or immediate, and then yields nested procs to run them in order. Takers
 * follow the same path: run to position, wait for GameFlow_StartSetPlay, kick by joystick or AI,
 * send Referee_Go, then wait until someone else touches the ball. The busy, joyLock and joyBlock
 * flags, the Master possessor, the Referee last touch and the captains' shared
 * tacticalPositionOffset are set here and reset on exit.
 */
using UnityEngine;
using VectorVectorTypes;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bridge;

/*****************************************/
/*                 Player                */
/*****************************************/

namespace Game
{
	public partial class Player : Entity
	{
		public partial class OneShotAnim_Thread : ProcThread
		{
			Player player;
			bool catchBall;
			int cpIndex;
			public bool constrainBallToPenaltyArea = false;
			
			bool ballHeld = false;
		}
		
		/// <summary>
		/// Runs the whole throw-in for the taker: preparation, holding the ball in the throw
		/// animation, aiming (stick-driven for the joystick player, one second of random aiming
		/// otherwise), releasing the ball with throwDir, then waiting for another player to touch
		/// it.
		/// </summary>
		IEnumerable _TakeThrowIn_()
		{
			// busy is only lowered while waiting for the start signal, and OnExit lowers it for
			// good.
			busy = true;
		
			// These two handlers only return true, doing nothing else with SlideTackled or
			// EndJoystickControl while the throw runs.
			On (typeof(Messages.SlideTackled), (ProcMessage m) => {
				return true;
			});
			
			On (typeof(Messages.EndJoystickControl), (ProcMessage m) => {
				return true;
			});
			
			// The cleanup runs when the proc exits, so the shared offset, possessor and joystick
			// flags are restored even if the throw is cut short. Both captains' offsets are zeroed
			// together because the aiming loop writes the same value into both.
			OnExit (() => {
                captain.other.tacticalPositionOffset = captain.tacticalPositionOffset = Vector3.zero;
                Master._.ClearPossessor(this);
                joyLock = false;
                joyBlock = false;
                busy = false;
                if (captain.joyPlayer == this)
                    captain.ClearJoyPlayer();
                pos = pos.ZeroY();
				return true;
			});
			
			// Possession and last touch are claimed before the initialised yield and set again
			// after preparation, so the referee sees this player as the last touch when the ball
			// is released.
			Master._.SetPossessor(this);
			Referee._.SetLastTouch(this);
			
			yield return initialised;
			
			yield return _TakeThrowIn_Prep_();
			
			Referee._.SetLastTouch(this);
			
			joyLock = true;

			// The one-shot throw-in animation runs on its own thread. _WaitTillBallHeld_ blocks
			// until the ball is in hand, and the animation stays held until HoldOneShotAnim(false)
			// further down.
			AddThread(new OneShotAnim_Thread(this, UPlayer.Anims.os_throwIn, true, true));
			yield return _WaitTillBallHeld_();
			busy = false;
			yield return _WaitForMessage_(typeof(Messages.GameFlow_StartSetPlay));
			busy = true;
			
			Vector3 throwDir = Vector3.zero;

            if (captain.joyPlayer == this)
            {
                while (Loop())
                {
                    Vector3 stickDir = captain.input.stick[0].dir;

                    // Move set play tactical position
                    {
                        Captain c = captain;
                        Captain o = c.other;
                        // Moves the offset 5% of the way toward stick times 20 each frame. From
                        // zero with a full stick along x, it becomes 1, then 1.95, then about
                        // 2.85, approaching 20.
                        Vector3 v = c.tacticalPositionOffset + (stickDir * 20.0f - c.tacticalPositionOffset) * 0.05f;
                        o.tacticalPositionOffset = v;
                        // Both teams get the same offset, so the support and defence ring radii in
                        // _SupportThrowIn_ and _DefendThrowIn_ grow together.
                        c.tacticalPositionOffset = v;
                    }

                    // Adjust throw
                    Vector3 throwToPos = stickDir;
                    // A thrower on the negative-x touchline may only aim toward +x, and one on the
                    // positive side only toward -x, so the stick can never point the throw back
                    // off the pitch.
                    if (this.pos.x < 0.0f)
                        throwToPos.x = Mathf.Max(0.0f, throwToPos.x);
                    else
                        throwToPos.x = Mathf.Min(0.0f, throwToPos.x);
                    // With the stick near rest, the aim defaults to a unit vector pointing infield
                    // along x. For pos.x of -30 this is (1,0,0).
                    if (throwToPos.magnitude < 0.2f)
                        throwToPos = (Vector3x.X * -this.pos.x).normalized;

                    // Apply throw to facing
                    {
                        // Facing turns 10% toward the aim per frame. Normalising is needed because
                        // the aim vector can be shorter than one.
                        Vector3 v = Vector3.Lerp(facing, throwToPos, 0.1f);
                        facing = v.normalized;
                    }

                    // Apply throw dir
                    float speed = Mathf.Max(stickDir.magnitude * 20.0f, 5.0f);
                    // Speed follows stick deflection with a floor of 5: a full stick of magnitude
                    // 1 gives 20 and a resting stick gives 5. Five units of upward velocity are
                    // always added.
                    throwDir = facing * speed + Vector3x.Y * 5.0f;

                    // Finish
                    if (captain.input.CheckSetPlayExecute())
                        break;

                    yield return null;
                }
            }
            else
            {
                float startTime = Platform.gameTime;

                // Angle of the direction to the target goal in the XZ plane, in degrees, measured
                // from +x toward +z.
                Vector3 playPos = captain.targetGoalPosition - this.pos;
                float angleToGoal = Mathf.Atan2(playPos.z, playPos.x) * Mathf.Rad2Deg;

                // Calculate limits on facing direction to tilt player to keep him in the pitch
                float spaceConsideration = 30.0f;
                float limit90 = 5.0f; // Avoid facing outside of pitch - "up"
                float limitUp = +70.0f; // Upper limit
                float limitDown = -70.0f; // Lower limit
                {
                    // Near an end line, the allowed angle range is narrowed with asin(distance /
                    // 30). At 15 units from the positive end, limitUp becomes asin(0.5) = 30
                    // degrees. Under 5 units it becomes 0, and beyond 30 units it stays at 70.
                    Vector3 p = this.pos;
                    if (p.z > 0.0f)
                    {
                        // Z is positive
                        float dist = Tunables.pitchLength - this.pos.z;
                        if (dist < spaceConsideration)
                        {
                            if (dist < limit90)
                                limitUp = 0.0f;
                            else
                                limitUp = Mathf.Asin(dist / spaceConsideration) * Mathf.Rad2Deg;
                        }
                    }
                    else
                    {
                        // Z is negative
                        float dist = -Tunables.pitchLength - this.pos.z;
                        if (-dist < spaceConsideration)
                        {
                            if (-dist < limit90)
                                limitDown = 0.0f;
                            else
                                limitDown = Mathf.Asin(dist / spaceConsideration) * Mathf.Rad2Deg;
                        }
                    }

                    // On the positive-x touchline, throws face -x, so both limits are mirrored
                    // about the z axis. A limitDown of -70 becomes -110.
                    if (p.x > 0.0f)
                    {
                        limitUp = FlipSignedAngleAboutY(limitUp);
                        // limitDown is never above 0, so its mirror is -180 - limitDown; the
                        // helper would take a limit of 0 as +0 and give 180.
                        limitDown = -180.0f - limitDown;
                    }
                }

                float targetAngle = angleToGoal;
                Vector3 targetDir = new Vector3(Mathf.Cos(targetAngle * Mathf.Deg2Rad), 0.0f, Mathf.Sin(targetAngle * Mathf.Deg2Rad));
                while (Loop())
                {
                    // AI aiming is capped at one second of game time.
                    if (Platform.gameTime - startTime > 1.0f) break;

                    // Random targeting
                    if (Platform.rand() < 0.1f)
                    {
                        targetAngle = Platform.RandNorm(2) * 60.0f + angleToGoal;

                        // Clamp throw-ins to ensure there is no chance of throwing outside the pitch
                        if (this.pos.x < 0.0f)
                            targetAngle = Mathf.Clamp(targetAngle, limitDown, limitUp);
                        else if (targetAngle > 0.0f)
                            targetAngle = Mathf.Clamp(targetAngle, limitUp, 180.0f);
                        else
                            targetAngle = Mathf.Clamp(targetAngle, -180.0f, limitDown);
                    }

                    // targetDir is rebuilt every frame with length 0.7 plus randPlusMinus(0.3).
                    // The final frame's length scales the throw's horizontal speed.
                    targetDir = new Vector3(Mathf.Cos(targetAngle * Mathf.Deg2Rad), 0.0f, Mathf.Sin(targetAngle * Mathf.Deg2Rad)) * (Platform.randPlusMinus(0.3f) + 0.7f);

                    // Point in throw direction
                    facing = Vector3.Slerp(facing, targetDir, 0.1f).ZeroY().normalized;

                    yield return null;
                }

                // Horizontal speed is 20 times the last targetDir length, with the same 5 upward
                // that the human path uses.
                throwDir = targetDir.ZeroY() * 20.0f + Vector3x.Y * 5.0f;
            }
			
			// Letting the animation go on and waiting for the release frame means the velocity is
			// set only once the ball has left the hands.
			playerPlatform.HoldOneShotAnim(false);
			
			yield return _WaitTillBallReleased_();
			
			Ball._.SetVelocity(throwDir);

			Master._.ClearPossessor(this);
			joyLock = false;
			// joyBlock stays raised after the throw until OnExit clears it.
			joyBlock = true;
			if (captain.joyPlayer == this)
				captain.ClearJoyPlayer();
			
			// Referee_Go is sent only after the ball is moving.
			SendMessage (Referee._, new Messages.Referee_Go ());
			
			yield return _WaitForAnimation_();
			
			yield return _WaitForBallTouchedByAnother_();
		}
		
		/// <summary>
		/// Sends the corner taker to a spot 3 units beyond both the touchline and the end line in
		/// the ball's quadrant. A ball at negative x and positive z gives (-pitchWidth-3, 0,
		/// pitchLength+3). This proc cannot be interrupted.
		/// </summary>
		IEnumerable _TakeCorner_Prep_()
		{
			OnInterruptableQuery (() => {
				return false;
			});
			
			yield return initialised;
			
			Vector3 ballPos = Referee._.setPlayBallPosition;

			float x = ballPos.x < 0.0f ? -Tunables.pitchWidth - 3.0f : Tunables.pitchWidth + 3.0f;
			float z = ballPos.z < 0.0f ? -Tunables.pitchLength - 3.0f : Tunables.pitchLength + 3.0f;
			
			Vector3 takeFrom = new Vector3(x, 0.0f, z);
			yield return _URunToPosition_(takeFrom);

			FaceBall();
		}
		
		/// <summary>
		/// Runs a corner: constrainToPitch is turned off so the taker can stand outside the lines,
		/// and OnExit turns it back on.
		/// </summary>
		IEnumerable _TakeCorner_()
		{
			OnExit (() => {
				busy = false;
				joyBlock = false;
				constrainToPitch = true;
				return true;
			});
		
			constrainToPitch = false;
			
			yield return initialised;
			
			yield return _TakeCorner_Prep_();
			
			yield return _WaitForMessage_(typeof(Messages.GameFlow_StartSetPlay));
			// Possession and busy are only claimed once the start signal arrives.
			Master._.SetPossessor(this);
			busy = true;
			
			if (captain.isHuman)
			{
				yield return _JoystickControlSetPlayTaker_(SetPlayKicks.Corner);
			}
			else
			{
				yield return _RunToBall_();
				
				// The AI aims at a point cornerShotZTarget in from the positive end line, jittered
				// in x and z. The shot duration is jittered as well.
				Vector3 target = new Vector3(0.0f,0.0f,Tunables.pitchLength - Tunables.cornerShotZTarget);
				target.x += Platform.randPlusMinus(Tunables.cornerShotXAccurracy);
				target.z += Platform.randPlusMinus(Tunables.cornerShotZAccurracy);
				
				// A taker at negative z mirrors the target to that end.
				if (this.pos.z < 0)
					target.z *= -1.0f;
				
				Ball._.ShootBall(target, Tunables.cornerShotDuration + Platform.randPlusMinus(Tunables.cornerShotDurationAccurracy), Vector3.zero);
				Referee._.SetLastTouch(this);
				
				Master._.ClearPossessor(this);
				
				// Only the AI path sends Referee_Go here, half a second after the kick.
				yield return _PauseWait_(0.5f);

                SendMessage(Referee._, new Messages.Referee_Go());
			}
			
			yield return _WaitForBallTouchedByAnother_();
		}
		
		/// <summary>
		/// Runs toward the kick-off tactical position, which is recomputed every frame, until
		/// RunTowardsAndStopFast returns under 0.1. The player then stops and faces the ball. This
		/// proc cannot be interrupted, and OnExit restores the normal animation.
		/// </summary>
		public IEnumerable _RunToKickOffPosition_Prep_()
		{
			OnExit (() => {
				playerPlatform.AnimNormal();
				return true;
			});
		
			OnInterruptableQuery (() => {
				return false;
			});
			
			yield return initialised;
			
			while (Loop())
			{
				Vector3 kickOffPos = captain.GetTacticalPosition_KickOff(this);

				if ((RunTowardsAndStopFast(kickOffPos)) < 0.1f)
				{
					vel = Vector3.zero;
					FaceBall();
					break;
				}

                // Celebrations!
                if (Referee._.celebrations && Referee._.lastGoalSide == captain.side && Platform.rand() < 0.01f)
                {
                    if (!captain.other.noPlayers || !Debugging.DAFn())
                    {
                        if (Platform.rand() < 0.5)
                            yield return _Celebration_SomersaultFlip_();
                        else
                            yield return _Celebration_FistPump_();
                    }
                }
				
				yield return null;
			}
		}
		
		public IEnumerable _RunToKickOffPosition_()
		{
			// A booking that arrives during the run starts _ReceiveBooking_ as a separate proc, so
			// the run continues.
			On (typeof(Messages.GameFlow_ReceiveBooking), (ProcMessage m) => {
				AddProc (_ReceiveBooking_());
				return true;
			});
		
			yield return immediate;
			
			yield return _RunToKickOffPosition_Prep_();
			
			yield return _WaitForGo_();
		}
		
		/// <summary>
		/// Runs the kick-off taker: it claims possession, walks to its spot, and polls makePass
		/// each frame. GameFlow_StartSetPlay sets makePass, so a signal that arrives during the run
		/// ends the wait on the first poll. The taker then runs to the ball and passes to receiver.
		/// </summary>
		public IEnumerable _TakeKickOffOnGo_(Player receiver)
		{
			bool makePass = false;
			OnExit (() => {
				joyBlock = false;
				Master._.ClearPossessor(this);
				return true;
			});
			On (typeof(Messages.GameFlow_StartSetPlay), (ProcMessage m) => {
				makePass = true;
				return true;
			});
			// LosePossession is handled by only returning true while the kick-off is pending.
			On (typeof(Messages.LosePossession), (ProcMessage a) => {
				return true;
			});
			joyBlock = true;
			Master._.SetPossessor(this);
			
			yield return immediate;
			
			yield return _RunToKickOffPosition_Prep_();
			
			while (Loop())
			{
				if (makePass)
					break;
				
				yield return null;
			}
			
			yield return _RunToBall_();
			
			// The pass duration is distance divided by angularVelocitySlowsownFactor, used as a
			// speed. A receiver 10 units away with a factor of 10 takes one second.
			Vector3 passV = receiver.pos - this.pos;
			float speed = angularVelocitySlowsownFactor;
			
			Referee._.SetLastTouch(this);
			Ball._.ShootBall(receiver.pos, passV.magnitude / speed, Vector3.zero);
			
			// ReceivePass releases the receiver from its wait in _WaitToReceiveKickOff_.
			SendMessage(receiver, new Messages.ReceivePass());

            yield return _PauseWait_(0.5f);
		}
		
		/// <summary>
		/// The kick-off receiver walks to its spot and waits for ReceivePass. For a human team it
		/// is first made the locked joystick player, and OnExit unlocks it.
		/// </summary>
		public IEnumerable _WaitToReceiveKickOff_(Player kicker)
		{
			OnExit (() => {
			    if (captain.isHuman)
                    joyLock = false;
				return true;
			});
			
		    if (captain.isHuman)
		    {
                captain.ClearJoyPlayer(keepFrameCaches: true);
                captain.SetJoyPlayer(this, false);
                joyLock = true;
		    }
		
			yield return immediate;
		
			yield return _RunToKickOffPosition_Prep_();
			
			yield return _WaitForMessage_(typeof(Messages.ReceivePass));
			
			// From here this proc is replaced by the pass-receiving behaviour.
			ReplaceMyself(_WaitForPassFrom_(kicker));
		}
		
		/// <summary>
		/// Same walk as the kick-off preparation, but with the goal-kick tactical position and
		/// RunTowardsAndStop. The caller's flag decides whether the walk can be interrupted.
		/// </summary>
		public IEnumerable _RunToGoalKickPosition_Prep_(bool interruptable = false)
		{
			OnExit (() => {
				playerPlatform.AnimNormal();
				return true;
			});
			OnInterruptableQuery (() => {
				return interruptable;
			});
			
			yield return initialised;
			
			while (Loop())
			{
				Vector3 target = captain.GetTacticalPosition_GoalKick(this);

                if (RunTowardsAndStop(target) < 0.1f)
				{
					vel = Vector3.zero;
					FaceBall();
					break;
				}
				
				yield return null;
			}
		}
		
		/// <summary>
		/// Differs from _RunToGoalKickPositionInterruptable_ only in passing false for
		/// interruptability.
		/// </summary>
		public IEnumerable _RunToGoalKickPosition_()
		{
			yield return immediate;
			
			yield return _RunToGoalKickPosition_Prep_();
			
			yield return _WaitForGo_();
		}
		
		public IEnumerable _RunToGoalKickPositionInterruptable_()
		{
			yield return immediate;
			
			yield return _RunToGoalKickPosition_Prep_(true);
			
			yield return _WaitForGo_();
		}
		
		/// <summary>
		/// Keeps the player on a ring around the set-play ball, on the line toward its tactical
		/// position. The radius is offset magnitude / 3 + 5, so an offset of 15 gives 10. Defenders
		/// use +6 and sit one unit further out.
		/// </summary>
		IEnumerable _SupportThrowIn_()
		{
			yield return initialised;
		
			yield return _TrackToPosition_(() => {
				float radiusModifier = captain.tacticalPositionOffset.magnitude / 3.0f + 5.0f;
				Vector3 targetDir = GetTacticalPosition() - Referee._.setPlayBallPosition;
				Vector3 targetPos = Referee._.setPlayBallPosition + (targetDir.normalized * radiusModifier);

				return targetPos;
			});
		}
		
		IEnumerable _DefendThrowIn_()
		{
			yield return initialised;
		
			yield return _TrackToPosition_(() => {
				float radiusModifier = captain.tacticalPositionOffset.magnitude / 3.0f + 6.0f;
				Vector3 targetDir = GetTacticalPosition() - Referee._.setPlayBallPosition;
				Vector3 targetPos = Referee._.setPlayBallPosition + (targetDir.normalized * radiusModifier);

				return targetPos;
			});
		}
		
		/// <summary>
		/// Damps velocity by 10% per frame until the referee's last touch is another player.
		/// </summary>
		IEnumerable _WaitForBallTouchedByAnother_()
		{
			yield return initialised;
			
			while (Loop())
			{
				vel *= 0.9f;
				
				if (Referee._.lastTouch != this)
					break;
					
				yield return null;
			}
		}
		
		/// <summary>
		/// The kicker stands 3 units behind kickPos, on the side away from the target goal. With
		/// the goal at +z and the ball at z = 20, that is z = 17. The player then faces the ball
		/// spot.
		/// </summary>
		IEnumerable _TakeSetPlayKick_Prep_(Vector3 kickPos)
		{
			OnInterruptableQuery (() => {
				return false;
			});
		
			yield return initialised;
			
			Vector3 kickerOffset = ((captain.targetGoalPosition - kickPos).normalized) * -3.0f;
			
			yield return _URunToPosition_(kickPos + kickerOffset);
			
			FacePosition(kickPos);
		}
		
		/// <summary>
		/// Runs a free kick, penalty, shootout kick or goal kick for the taker. Human teams hand
		/// control to the joystick routine. The AI waits, reaches the ball, kicks by type, then
		/// sends Referee_Go and clears possession. A shootout taker then idles in _DoNothing_
		/// instead of waiting for a touch.
		/// </summary>
		public IEnumerable _TakeSetPlayKick_(SetPlayKicks kickType, Vector3 kickPos)
		{	
			OnExit (() => {
				{
					busy = false;
				}
				joyBlock = false;
				return true;
			});
			
			yield return initialised;
			
			yield return _TakeSetPlayKick_Prep_(kickPos);
			
			yield return _WaitForMessage_(typeof(Messages.GameFlow_StartSetPlay));
			Master._.SetPossessor(this);
			
			FaceBall();
			busy = true;
			
			if (captain.isHuman)
			{
				yield return _JoystickControlSetPlayTaker_(kickType);
			}
			else
			{
				// Waits between 0.5 and 2.5 seconds before running in.
				yield return _Pause_(Platform.rand() * 2.0f + 0.5f); // Wait with kicking

				yield return _RunToBall_();
				
				Referee._.SetLastTouch(this);
				
				Vector3 target = Vector3.zero;
				switch (kickType)
				{
				case SetPlayKicks.PenaltyKick:
				case SetPlayKicks.PenaltyShootout:
					yield return _AIShoot_(false,false,false);
					break;

				case SetPlayKicks.FreeKick:
					ClearKick();
					break;
					
				case SetPlayKicks.GoalKick:
					GoalKick();
					break;
						
					
				// Any kick type the AI has no case for, a corner included, throws here.
				default:
					throw new Exception("Unsupported kick type");
				}
				
				SendMessage (Referee._, new Messages.Referee_Go());
				
				Master._.ClearPossessor(this);

                yield return _PauseWait_(0.5f);
			}
			
			if (kickType == SetPlayKicks.PenaltyShootout)
				yield return _DoNothing_();
			else
				yield return _WaitForBallTouchedByAnother_();
		}
		
		/// <summary>
		/// Positions a defending player for the given kick type. In a shootout, joyBlock and busy
		/// stay raised until exit. An unhandled type ends the proc at once, without the _DoNothing_
		/// idle.
		/// </summary>
		public IEnumerable _DefendSetPlayKick_(SetPlayKicks kickType, Vector3 kickPos)
		{
			bool shootout = kickType == SetPlayKicks.PenaltyShootout;
			joyBlock = shootout;
			busy = shootout;
			
			OnExit (() => {
				joyBlock = false;
				busy = false;
				return true;
			});
			
			yield return initialised;
			
			switch (kickType)
			{
			case SetPlayKicks.FreeKick:
				yield return _DefendFreeKick_(kickPos);
				break;
			case SetPlayKicks.PenaltyKick:
			case SetPlayKicks.PenaltyShootout:
				yield return _DefendPenaltyKick_(kickPos, shootout);
				break;
			case SetPlayKicks.GoalKick:
				yield return _DefendGoalKick_();
				break;
			case SetPlayKicks.Corner:
				yield return _DefendCorner_();
				break;
				
			default:
				yield break;
			}
			
			yield return _DoNothing_();
		}

        /// <summary>
        /// Mirrors _DefendSetPlayKick_ for the kicking side, except that joyBlock is always raised.
        /// For a goal kick, the supporter runs _TakeGoalKick_.
        /// </summary>
        public IEnumerable _SupportSetPlayKick_(SetPlayKicks kickType, Vector3 kickPos)
        {
            bool shootout = kickType == SetPlayKicks.PenaltyShootout;
            joyBlock = true;
            busy = shootout;

            OnExit(() =>
            {
                joyBlock = false;
                busy = false;
                return true;
            });

            yield return initialised;

            switch (kickType)
            {
                case SetPlayKicks.FreeKick:
                    yield return _SupportFreeKick_(kickPos);
                    break;
                case SetPlayKicks.PenaltyKick:
                case SetPlayKicks.PenaltyShootout:
                    yield return _SupportPenaltyKick_(kickPos, shootout);
                    break;
                case SetPlayKicks.GoalKick:
                    yield return _TakeGoalKick_();
                    break;
                case SetPlayKicks.Corner:
                    yield return _SupportCorner_();
                    break;

                default:
                    yield break;
            }

            yield return _DoNothing_();
        }
		
		public IEnumerable _DefendFreeKick_(Vector3 kickPos)
		{
			yield return initialised;
			
			yield return _RunToTPFreeKick_(kickPos);
		}
		
		public IEnumerable _SupportFreeKick_(Vector3 kickPos)
		{
			yield return initialised;
			
			yield return _RunToTPFreeKick_(kickPos);
		}
		
		/// <summary>
		/// Tracks the tactical position pushed outside a circle around the ball and passed through
		/// ModifyPositionOffisdeMitigation. 9.144 is ten yards in metres. The target is recomputed
		/// only on frames whose count modulo 20 equals spot, once every 20 frames, and the cached
		/// value is returned in between.
		/// </summary>
		public IEnumerable _RunToTPFreeKick_(Vector3 kickPos)
		{
			yield return initialised;
			
			// Make players check if they are near directly initially
			const float exclusionRadius = 9.144f;
			Vector3 target = GetPositionOutsideCircle(captain.GetTacticalPosition(this), kickPos, exclusionRadius, 0.5f);
			target = ModifyPositionOffisdeMitigation(target);

			yield return _TrackToPosition_(() =>
			{
                if (Frame.frameCount % 20 == spot)
                {
                    target = GetPositionOutsideCircle(captain.GetTacticalPosition(this), kickPos, exclusionRadius, 0.5f);
                    target = ModifyPositionOffisdeMitigation(target);
                }
				
				return target;
			});
		}
		
		public IEnumerable _DefendPenaltyKick_(Vector3 kickPos, bool shootout)
		{
			yield return initialised;
			
			if (!shootout)
			{
				yield return _RunToTPPenalty_(kickPos);
			}
			else
			{
				// In a shootout, non-kickers gather at a random point inside the centre circle and
				// face the spot.
				Vector3 posInCenter = Platform.RandomPositionInsideCircle(Vector3.zero, Tunables.centerCircleRadius);
				yield return _RunToPosition_(posInCenter);
				FacePosition(kickPos);
			}
		}

        public IEnumerable _SupportPenaltyKick_(Vector3 kickPos, bool shootout)
        {
            yield return initialised;

            if (!shootout)
            {
                yield return _RunToTPPenalty_(kickPos);
            }
            else
            {
                Vector3 posInCenter = Platform.RandomPositionInsideCircle(Vector3.zero, Tunables.centerCircleRadius);
                yield return _RunToPosition_(posInCenter);
                FacePosition(kickPos);
            }

        }
		
		/// <summary>
		/// Same refresh pattern as _RunToTPFreeKick_, but targets come from the penalty positioning
		/// rules, with the end chosen by the sign of kickPos.z.
		/// </summary>
		public IEnumerable _RunToTPPenalty_(Vector3 kickPos)
		{
			yield return initialised;
			
			// Make players check if they are near directly initially
			const float exclusionRadius = 9.144f;
			float margin = 0.5f;
			Vector3 target = GetPositionPenaltyRules(captain.GetTacticalPosition(this), kickPos.z > 0, kickPos, exclusionRadius, margin);

			yield return _TrackToPosition_(() =>
			{
                if (Frame.frameCount % 20 == spot)
                {
                    target = GetPositionPenaltyRules(captain.GetTacticalPosition(this), kickPos.z > 0, kickPos, exclusionRadius, margin);
                }

				return target;
			});
		}
		
		/// <summary>
		/// A point inside the radius is pushed out along the line from center, to radius + margin.
		/// With center at the origin, radius 9.144, margin 0.5 and point (3,0,4), the result is
		/// about (5.79,0,7.72). A point exactly at center gives a zero direction and stays at
		/// center.
		/// </summary>
		public Vector3 GetPositionOutsideCircle(Vector3 checkPos, Vector3 center, float radius, float margin = 0.2f)
		{
			Vector3 returnPos = checkPos;
			
			if (Vector3.Distance(returnPos, center) < radius)
			{
				returnPos = center + (returnPos - center).normalized * (radius + margin);
			}
			
			return returnPos;
		}
		
		/// <summary>
		/// A point inside the penalty area is pushed out through whichever edge is nearer: the side
		/// (x) or the front line (z), with margin added. Mathf.Sign gives 1 for zero, so a point at
		/// x = 0 or z = 0 is pushed toward positive values.
		/// </summary>
		public Vector3 GetPositionOutsidePenaltyArea(Vector3 checkPos, bool top, float margin = 0.2f)
		{
			Vector3 returnPos = checkPos;
			
			if (Master.WithinPenaltyArea(returnPos, top))
			{
				float penaltyLineZ = Tunables.pitchLength - Tunables.penaltyAreaLength;
				float distExpulseX = Tunables.penaltyAreaHalfWidth - Mathf.Abs(returnPos.x);
				float distExpulseZ = Mathf.Abs(returnPos.z) - penaltyLineZ;
				
				if (distExpulseX < distExpulseZ)
				{
					returnPos.x += (distExpulseX + margin) * Mathf.Sign(returnPos.x);
				}
				else
				{
					returnPos.z -= (distExpulseZ + margin) * Mathf.Sign(returnPos.z);
				}
			}
			
			return returnPos;
		}
		
		public Vector3 GetPositionPenaltyRules(Vector3 checkPos, bool top, Vector3 center, float radius, float margin = 0.2f)
		{
			// The player is first held behind the ball in z, at least margin away from it, on the
			// side it faces for that end.
			checkPos.z = top ? Mathf.Min(Ball._.pos.z - margin, checkPos.z) : Mathf.Max(Ball._.pos.z + margin, checkPos.z);

			Vector3 returnPos = GetPositionOutsidePenaltyArea(checkPos, top, margin);
			returnPos = GetPositionOutsideCircle(returnPos, center, radius, margin);
			
			// If the circle push moved the player back into the area, they are placed on the line
			// margin outside the area's front, where the circle of radius + margin meets it. With
			// radius 9.144, margin 0.5 and 5.5 units from the centre to that line, the offset is
			// sqrt(93.01 - 30.25), about 7.92, to the left or right as checkPos.x lies.
			if (Master.WithinPenaltyArea(returnPos, top))
			{
				float penaltyLineZ = (Tunables.pitchLength - Tunables.penaltyAreaLength - margin) * (top ? 1 : -1);
				
				// Calculations needed to create new point at the circumference of the negative radius
				{
					float distZPen = Mathf.Abs(center.z - penaltyLineZ);
					float newRadius = radius + margin;
					float circDist = Mathf.Sqrt(newRadius * newRadius - distZPen * distZPen);
					
					returnPos.z = penaltyLineZ;
					if (checkPos.x <= center.x)
					{
						returnPos.x = center.x - circDist;
					}
					else
					{
						returnPos.x = center.x + circDist;
					}
				}
			}
			
			return returnPos;
		}
		
		/// <summary>
		/// Leads a free-kick wall: runs to wallDistanceFromKicker from the kick toward its own goal
		/// and holds there until Player_GoToBaseState, then jumps. A human team steers it as the
		/// locked joystick player, and OnExit unlocks it.
		/// </summary>
		public IEnumerable _LeadWall_(Vector3 kickPos, List<Player> wallMembers)
		{
			BallDeflectHandler ();
			
			bool go = false;
			On (typeof(Messages.Player_GoToBaseState), (ProcMessage m) => {
				go = true;
				return true;
			});
			
			OnExit (() => {
				playerPlatform.AnimNormal();
				inWall = false;
				
				if (captain.isHuman && captain.joyPlayer == this)
				{
					joyLock = false;
					captain.ClearJoyPlayer();
				}
				return true;
			});
			
			yield return initialised;
			
			inWall = true;
			
			float pitchDetectionMargin = 0.6f;
			Vector3 wallPos = kickPos + ((captain.goalPosition - kickPos).normalized) * Tunables.wallDistanceFromKicker;
			
			yield return _RunToPosition_(wallPos);
			
			if (captain.isHuman)
			{
				captain.ClearJoyPlayer(keepFrameCaches: true);
                captain.SetJoyPlayer(this, false);
				joyLock = true;
			}
			
			while (Loop())
			{
				if (captain.isHuman)
				{
					InputMoveWall();

                    bool obstruction = false;
                    {
                        for (int i = 0; i < wallMembers.Count && !obstruction; ++i)
                        {
                            Player player = wallMembers[i];
                            // Movement is cancelled if the leader's velocity heads toward the ball
                            // while any member is within 9.144 of it, or toward the goal while any
                            // member is within 2 of it. The leader's own velocity is used for
                            // every member.
                            bool interceptsBallTrajectory = Vector3.Dot(vel, (Ball._.pos - this.pos).normalized) > 0.0f;
                            obstruction = interceptsBallTrajectory && Vector3.Distance(player.pos, Ball._.pos) <= 9.144f;

                            bool interceptsGoalTrajectory = Vector3.Dot(vel, (captain.goalPosition - this.pos).normalized) > 0.0f;
                            obstruction = obstruction || (interceptsGoalTrajectory && Vector3.Distance(player.pos, captain.goalPosition) <= 2.0f);
                        }
                    }

                    obstruction = obstruction || IsGoingOutsidePitch(pitchDetectionMargin);

                    // With more than one member, the last member is tested with the leader's
                    // velocity, since it is the far end of the wall.
                    if (wallMembers.Count > 1)
                    {
                        Player lastP = wallMembers[wallMembers.Count - 1];
                        obstruction = obstruction || lastP.IsGoingOutsidePitch(vel, pitchDetectionMargin);
                    }

                    if (obstruction)
                        vel = Vector3.zero;
				}
				
				if (go)
					break;

                // Facing is reset every frame to point from the goal toward the kick.
                facing = (kickPos.ZeroY() - captain.goalPosition).normalized;
				
				yield return null;
			}
			
			yield return _WallJump_();
		}
		
		/// <summary>
		/// After a random delay of up to 0.3 seconds, plays one of four animations, with AnimKick
		/// on two of the cases, then pauses half a second.
		/// </summary>
		public IEnumerable _WallJump_()
		{
			yield return initialised;
			
			float time = Platform.rand() * 0.3f;
			
			yield return _Pause_(time);
			
			int rand = Platform.randInt(4);
			
			switch (rand)
			{
			case 0:
				playerPlatform.AnimHeader();
				break;
				
			case 1:
				playerPlatform.AnimKick();
				break;
				
			case 2:
				playerPlatform.AnimWaitAirBall();
				break;
				
			case 3:
				playerPlatform.AnimKick();
				break;
			}

            yield return _Pause_(0.5f);
		}
		
		/// <summary>
		/// A wall member repeatedly runs to the leader's position plus its offset, facing the ball.
		/// go is only checked between nested runs, so the jump can start one run after the message
		/// arrives.
		/// </summary>
		public IEnumerable _JoinWall_(Player wallLeader, Vector3 offset)
		{
			BallDeflectHandler ();
			
			bool go = false;
			On (typeof(Messages.Player_GoToBaseState), (ProcMessage m) => {
				go = true;
				return true;
			});
			
			OnExit (() => {
				inWall = false;
				return true;
			});
			
			yield return initialised;
			
			inWall = true;
			
			while (Loop())
			{
				if (go)
					break;
				
				yield return _RunToPosition_(wallLeader.pos + offset, (Referee._.setPlayBallPosition - this.pos).ZeroY().normalized);
			}
			
			yield return _WallJump_();
		}
		
		/// <summary>
		/// Wall shuffling moves at a quarter of the player's pace.
		/// </summary>
		void InputMoveWall()
		{
            InputMoveRun(pace * 0.25f);
		}
		static bool nm(ProcMessage m)
		{
			return true;
		}
		
		/// <summary>
		/// Thread that runs an AI on-ball decision loop. It sets the static
		/// currentActionSolverOwner when it starts.
		/// </summary>
		class ChooseAction : ProcThread
		{
			Player player;
			
			public ChooseAction(Player player)
			{
				this.player = player;
				AddProc(_ChooseAction_());
			}
			
			IEnumerable _ChooseAction_()
			{
				Player.currentActionSolverOwner = player;
				
				// Only the current owner clears the static and resets the captain's last decision,
				// so a thread that started later for another player is not wiped.
				OnExit (() => {
					if (Player.currentActionSolverOwner == player)
					{
						Player.currentActionSolverOwner = null;
						player.captain.lastAIDecision.decision = Player.Action.None;
					}
					return true;
				});
				
				yield return initialised;
				
				yield return _ChooseAction_Normal_();
			}
			
			/// <summary>
			/// Walks the decision ladder each frame: shoot, two random pass searches, dribble
			/// searches over two ranges at full pace and one at 75% pace, an occasional half-pace
			/// strafe, and finally shoot or clear. Any success commits and restarts next frame.
			/// Once shooting is chosen, it repeats every frame.
			/// </summary>
			IEnumerable _ChooseAction_Normal_()
			{
				yield return initialised;
				
				bool shoot = false;
				
				while (Loop())
				{
					Vector3 target = player.captain.targetGoalPosition;
					AIActionLogic.currentPlayerDebug = player;
					
					if (shoot || player.ShouldIShoot())
					{
						player.ShootDecision();
						shoot = true;
						yield return null;
						continue;
					}
					
					if (Platform.rand() < 0.3f)
					{
						yield return AIActionLogic._PassSearch_(player, 1.2f, 25.0f, 0, 16, 1.0f);
						// Search results come from shared static state in AIActionLogic, where
						// found is negative when nothing was found.
						if (AIActionLogic.passSearchState.found >= 0)
						{
							player.PassDecision();
							yield return null;
							continue;
						}
					}
					
					if (Platform.rand() < 0.3f)
					{
						yield return AIActionLogic._PassSearch_(player, 0.8f, Player.angularVelocitySlowsownFactor, 0, 16, 1.0f);
						if (AIActionLogic.passSearchState.found >= 0)
						{
							player.PassDecision();
							yield return null;
							continue;
						}
					}
					
					yield return AIActionLogic._InterceptTimeSearch_(player, player.pace, -0.3f, 0, 16);
					if (AIActionLogic.dribbleSearchState.found >= 0)
					{
						player.DribbleDecision(player.pace);
						yield return null;
						continue;
					}
					
					if (Platform.rand() < 0.3f)
					{
						yield return AIActionLogic._PassSearch_(player, 0.6f, 10.0f, 0, 32, 1.0f);
						if (AIActionLogic.passSearchState.found >= 0)
						{
							player.PassDecision();
							yield return null;
							continue;
						}
					}
					
					yield return AIActionLogic._InterceptTimeSearch_(player, player.pace, -0.3f, 17, 32);
					if (AIActionLogic.dribbleSearchState.found >= 0)
					{
						player.DribbleDecision(player.pace);
						yield return null;
						continue;
					}
					
					yield return AIActionLogic._InterceptTimeSearch_(player, player.pace * 0.75f, -0.3f, 0, 32);
					if (AIActionLogic.dribbleSearchState.found >= 0)
					{
						player.DribbleDecision(player.pace * 0.75f);
						yield return null;
						continue;
					}
					
					// The strafe is tried only when the opponents' best intercept time exceeds
					// 0.3, the ball is in the half this team plays toward, and a draw falls below
					// 0.1.
					if (player.captain.other.bestInterceptTime > 0.3f && (Ball._.pos.z > 0.0f) == player.captain.playUpwards && Platform.rand() < 0.1f)
					{
						yield return AIActionLogic._InterceptTimeSearch_(player, player.pace * 0.5f, -0.3f, 0, 32);
						if (AIActionLogic.dribbleSearchState.found >= 0)
						{
							player.StrafeDecision(player.pace * 0.5f);
							yield return null;
							continue;
						}
					}
					
					if (player.ShouldIShootInsteadOfClear())
					{
						player.ShootDecision();
						shoot = true;
					}
					else
					{
						player.ClearDecision();
					}
					
					yield return null;
				}
			}
		}
	}
}
