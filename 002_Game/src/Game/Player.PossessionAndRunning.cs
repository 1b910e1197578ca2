/*
 * Runs a player's per-frame behaviours as coroutine procs: keeping the ball while dribbling,
 * receiving a pass, chasing, being knocked about, and moving to set or tactical positions. Most
 * procs register message, exit and interruptability handlers before yielding `initialised`, then
 * loop on `Loop()` and yield null once per frame. They hand over with ReplaceMyself or run another
 * proc nested through `yield return`. Possession lives in Master._: procs claim it on entry, clear
 * it in OnExit, and throw if Master's possessor drifts out of sync. Tactical targets are limited
 * to the deepest outfield opponent and moved away from a teammate on the ball.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using GeneralUtils;
using UnityEngine.EventSystems;

namespace Game
{
	public partial class Player : Entity
	{
		/// <summary>
		/// Each frame this either magnets the ball toward a point ahead of the player or taps it
		/// forward once. `previousSticky` is passed by ref so the caller carries it between frames;
		/// the kick fires only on the frame the magnet turns off. `forceSticky` above zero forces
		/// the magnet on, below zero forbids it, and zero leaves it to the angle and speed tests.
		/// Returns the ball's distance from the player.
		/// </summary>
		private float DribbleBallKick (ref bool previousSticky, int forceSticky = 0, float boost = 1f)
		{
			Vector3 ballVec = (Ball._.pos - pos).ZeroY ();
			float ballDistance = ballVec.magnitude;
			Vector3 dir;
			float magnetDistance;
			// Near standstill the velocity direction is unreliable, so the facing direction and
			// the still-player magnet distance are used instead.
			if (vel.magnitude < Tunables._.player.useFaceVelThreshold) {
				dir = facing.normalized;
				magnetDistance = Tunables._.dribbling.magnetForwardDistanceStill;
			} else {
				dir = vel.normalized;
				magnetDistance = Tunables._.dribbling.magnetForwardDistance;
			}

			Vector3 ballVecDir = ballVec / ballDistance;
			// leftRight is the sideways axis, and leftRightMag is how far the ball sits off the
			// line of travel along it.
			Vector3 leftRight = dir.Rot90 ();
			float leftRightMag = Vector3.Dot (ballVec, leftRight);
			// The forward offset grows with player speed and is full at 10 or more: at speed 5, m
			// is 0.5, so the target is half of magnetDistance ahead and magnetHeight up.
			float m = Mathf.Clamp01 (vel.magnitude / 10f);
			Vector3 target = pos + dir * magnetDistance * m + Vector3x.Y * Tunables._.dribbling.magnetHeight;
			float cosAngle = Vector3.Dot (ballVecDir, dir);

			// The magnet engages when the ball's angle from the travel direction is wider than the
			// one whose cosine is stickyCosAngle, that is when the ball has drifted to the side or
			// behind.
			bool magnetOn = cosAngle < Tunables._.dribbling.stickyCosAngle;

			bool sticky = true;

			bool payAttention = false;
			// Despite its name, ballSlow compares the player's own speed with stickySpeed.
			bool ballSlow = vel.magnitude < Tunables._.dribbling.stickySpeed;
			// sticky is always true here, so with forceSticky at zero the magnet runs when
			// magnetOn or ballSlow holds.
			if ((sticky && (magnetOn || payAttention || ballSlow) || forceSticky > 0) && forceSticky >= 0) {
				Magnet2 (Ball._, Tunables._.dribbling.magnetForce, Tunables._.dribbling.magnetDamp,
					target, Tunables._.dribbling.magnetPlayerSpeedFactor);
				Ball._.angularPhysics.angularVelocity *= Tunables._.dribbling.stickySpinDamping;
				previousSticky = true;
			} else {
				// The tap happens only on the sticky-to-free transition, so the ball is struck
				// once and then runs loose until the magnet catches it again.
				if (previousSticky) {
					Vector3 kickDir = dir;
					float speed = vel.magnitude;
					if (speed < 0f) speed = 0f;
					// Horizontal kick strength comes from dribbleKickCurve at speed divided by
					// speedFactor, scaled by boost. The vertical part comes separately from
					// dribbleKickCurveY at the raw speed.
					kickDir = kickDir * (Tunables._.player.dribbleKickCurve.f (speed / Tunables._.dribbling.speedFactor) * boost);
					kickDir.y = Tunables._.player.dribbleKickCurveY.f (speed);
					// The sideways term sends the ball back toward the line of travel in
					// proportion to how far off-centre it was.
					Ball._.vel = kickDir + (leftRight * leftRightMag * Tunables._.dribbling.magnetCentreCorrection).Round (1000f);
					// Crossing up with the horizontal velocity gives a spin axis at right angles
					// to the travel direction.
					Ball._.angularPhysics.angularVelocity += Vector3.Cross (Vector3.up, Ball._.vel.ZeroY ()) * Tunables._.dribbling.tapSpinFactor;
					AudioManager._.BallTap ();
					if (captain.isHuman) {
						Ball._.ballPlatform.TapFeedback ();
					}
					lastDribbleKick = Platform.gameTime;
				}
				previousSticky = false;
			}
			return ballDistance;
		}

		/// <summary>
		/// Possession loop for a human-team player. It claims possession and last touch, shows the
		/// aim marker, and ends after 3 seconds without a touch or when the ball is over 6 away. A
		/// pending shot makes the player close in at 1.2 times pace. Each touch runs
		/// `_TouchingBall_` nested and restarts the 3-second clock.
		/// </summary>
		private IEnumerable _InPossession_ ()
		{
			On (typeof(Messages.KnockedYou), delegate(ProcMessage m) {
				Player knocker = ((Messages.KnockedYou) m).knocker;
				KnockedResponse (knocker, false);
				return true;
			});
			// Clearing the possessor on exit keeps Master from holding a stale possessor, however
			// this proc ends.
			OnExit (delegate() {
				Master._.ClearPossessor (this);
				HideAimMarker ();
				return true;
			});

			Master._.SetPossessor (this, true, true);
			Referee._.SetLastTouch (this, false, true);

			yield return initialised;

			float startTime = Platform.gameTime;

			while (Loop()) {
				ShowAimMarker ();
				if (Master._.currentPossessor != this) {
					throw new Exception ("ERROR: possessor master is not om sync");
				}
				if (ballDistance > 6f || Platform.gameTime - startTime > 3f) break;
				// Only for the joystick player, after 0.75 s or with the ball over 2 away: facing
				// away from the ball or an idle stick can end possession, if Debugging.DAFy ()
				// also returns true.
				if (captain.joyPlayer == this && (ballDistance > 2f || Platform.gameTime - startTime > 0.75f)) {
					if (Vector3.Dot (facing, Ball._.pos - pos) < 0f || captain.input.stick [0].dir.magnitude < 0.1f) {
						if (Debugging.DAFy ()) {
							break;
						}
					}
				}

				if (captain.input.CheckShootPending ()) {
					// A shot pending with the ball 3 or more away ends the proc, because the ball
					// cannot be reached.
					if (ballDistance < 3f) {
						RunTowards (Ball._.pos, pace * 1.2f);
						if (touchingBall) {
							yield return _TouchingBall_ ();
							startTime = Platform.gameTime;
						}
					} else {
						break;
					}
				} else {
					InputMoveRun ();
					if (touchingBall) {
						yield return _TouchingBall_ (false);
						startTime = Platform.gameTime;
					}
				}

				yield return null;
			}
		}

		/// <summary>
		/// Runs to where the captain's last AI decision planned the pass to arrive, at a speed
		/// chosen to get there on time. It then chases the intercept or the ball. The first touch
		/// replaces this proc with `_InPossession_`.
		/// </summary>
		private IEnumerable _ReceivePass_ ()
		{
			// Only the decision field is reset; the pass timing and point are read from the same
			// record below.
			captain.lastAIDecision.decision = Player.Action.None;
			OnExit (delegate() {
				Master._.ClearPossessor (this);
				return true;
			});
			Master._.SetPossessor (this, true, true);

			yield return initialised;

			float aiPassStart = 0f;
			float aiPassTime = 0f;
			Vector3 aiPassPoint = Vector3.zero;

			{
				aiPassStart = captain.lastAIDecision.aiPassStart;
				aiPassTime = captain.lastAIDecision.aiPassTime;
				aiPassPoint = captain.lastAIDecision.aiPassPoint;
			}

			float startTime = Platform.gameTime;

			bool headingToTarget = true;

			while (Loop()) {
				if (Master._.currentPossessor != this) {
					throw new Exception ("ERROR: possessor master is not in sync");
				}
				if (touchingBall) {
					startTime = Platform.gameTime;
					ReplaceMyself (_InPossession_ ());
					yield break;
				}

				if (headingToTarget) {
					float gameTimePassTime = aiPassStart + aiPassTime - Platform.gameTime;
					// Once the planned arrival time has passed, the speed formula would divide by
					// zero or go negative, so heading to the point stops.
					if (gameTimePassTime <= 0f) {
						headingToTarget = false;
					} else {
						float distance = (aiPassPoint - pos).magnitude;
						// Speed is remaining distance over remaining time: 8 away with 2 s left
						// gives speed 4.
						float speed = distance / gameTimePassTime;
						float d = RunTowards (aiPassPoint, speed);
						// The value RunTowards returns is compared as a distance: within 0.5 of
						// the point, or with the ball inside 2, the player switches to chasing.
						if (ballDistance < 2f || d < 0.5f) {
							headingToTarget = false;
						}
					}
				}

				if (!headingToTarget) {
					UpdateInterceptCalculationNow ();
					// A positive interceptTime means a usable intercept point; otherwise the
					// player runs straight at the ball.
					if (interceptTime > 0) {
						RunTowards (interceptPosition);
					} else {
						RunTowards (Ball._.pos);
					}

					// startTime is reset only just before the proc exits on a touch, so this
					// 3-second limit counts from the start of the proc.
					if (Platform.gameTime - startTime > 3f) {
						LogMessage (Configuration.disableLogMessages ? "" :
							"    exit ballDistance: " + ballDistance + ", time: " + (Platform.gameTime - startTime));
						break;
					}
				}

				yield return null;
			}
		}

		/// <summary>
		/// AI version of possession. It claims the ball, computes an intercept, and starts a
		/// ChooseAction thread that runs beside this loop. When `receivePass` is set,
		/// `_ReceivePassAI_` runs first. The loop then shadows the ball and runs `_TouchingBallAI_`
		/// on each touch, and ends only when the ball is over 6 away or `Loop()` stops.
		/// </summary>
		private IEnumerable _InPossessionAI_ (bool receivePass)
		{
			On (typeof(Messages.KnockedYou), delegate(ProcMessage m) {
				Player knocker = ((Messages.KnockedYou) m).knocker;
				KnockedResponse (knocker, false);
				return true;
			});
			
			OnExit (delegate() {
				Master._.ClearPossessor (this);
				return true;
			});

			Master._.SetPossessor (this, true, true);

			// The intercept is computed before ChooseAction is added, so the new thread starts
			// with intercept data in place.
			InterceptCalculation ();

			AddThread (new ChooseAction (this));

			Referee._.SetLastTouch (this, false, true);
			
			yield return initialised;

			if (receivePass) {
				yield return _ReceivePassAI_ ();
				if (Master._.currentPossessor != this) {
					yield break;
				} // If false, then an opponent has taken over possession
			}

			Vector3 aiPassPoint = Vector3.zero;
			float startTime = Platform.gameTime;

			while (Loop()) {
				if (Master._.currentPossessor != this) {
					throw new Exception ("ERROR: possessor master is not in sync" +
					": I am " + this +
					", they are " + (Master._.currentPossessor == null ? "<null>" : Master._.currentPossessor.ToString ()));
				}
				if (touchingBall) {
					yield return _TouchingBallAI_ ();
				}

				UpdateInterceptCalculationNow ();
				if (interceptTime > 0) {
					LogMessage ("    run to intercept");
					RunTowards (interceptPosition);
				} else {
					LogMessage ("    run to ball0");
					RunTowards (Ball._.pos);
				}

				if (ballDistance > 6f) {
					LogMessage (Configuration.disableLogMessages ? "" : "    exit ballDistance: " + ballDistance + ", time: " + (Platform.gameTime - startTime));
					break;
				}

				yield return null;
			}
		}

		/// <summary>
		/// Holds the player in place for `time` seconds with `waiting` set, slowing the player and
		/// turning to face the ball if asked. A SlideTackled message sets `allowInterruption`,
		/// which the interruptable query then reports.
		/// </summary>
		public IEnumerable _PauseWait_ (float time, bool allowInterruption = false, bool faceBall = true)
		{
			waiting = true;
			bool interruptable = false;
			On (typeof(Messages.EndJoystickControl), delegate(ProcMessage m) {
				return false;
			});
			On (typeof(Messages.SlideTackled), delegate(ProcMessage m) {
				allowInterruption = true;
				return false;
			});
			OnInterruptableQuery (delegate() {
				return allowInterruption;
			});
			OnExit (delegate() {
				waiting = false;
				return true;
			});

			yield return initialised;

			float startTime = Platform.gameTime;
			while (Loop()) {
				if (Platform.gameTime - startTime > time) break;
				// Damping is per frame: after 10 frames speed is about 0.54 of what it was
				// (0.94^10).
				vel *= 0.94f;
				if (faceBall) {
					FaceBall ();
				}
				yield return null;
			}
		}

		// Gets the target that we should be chasing for
		public Vector3 ChaseTarget ()
		{
			// The intercept is refreshed first so interceptPosition is current. When the ball is
			// off the pitch its own position is used.
			UpdateInterceptCalculationNow ();

			if (Ball._.OffPitch ()) {
				return Ball._.pos;
			} else {
				return interceptPosition;
			}
		}

		// Chase the intercept ball
		public float ChaseBall ()
		{
			return ChaseBall (ChaseTarget ());
		}
		public float ChaseBall (Vector3 v)
		{
			return RunTowards (v);
		}

		// Gets knocked around, and rolls to a halt
		public IEnumerable _ChaseBallKnocked_ (float time, Player p)
		{
			bool stopChasing = false;
			On (typeof(Messages.IAmChasingBall), delegate(ProcMessage m) {
				stopChasing = true;
				return true;
			});
			OnExit (delegate() {
				busy = false;
				return true;
			});

			busy = true;
			vel = p.vel;

			float start = Platform.gameTime;
			yield return initialised;

			while (Loop()) {
				if (Platform.gameTime - start > time) break;

				Vector3 pp = p.pos.ZeroY ();
				Vector3 D = pos - pp;
				float d = D.magnitude;
				if (d < 0.75f) {
					// The push-out distance of 0.76 sits just beyond the 0.75 trigger, so the
					// player is not caught again on the next frame.
					pos = pp + D.normalized * 0.76f;
				}
			
				vel *= 0.97f;
				yield return null;
			}
			if (stopChasing) SendMessage (this, new Messages.Player_GoToBaseState ());
		}

		/// <summary>
		/// A shove of about 0.1 s against the possessor who was bumped into. It breaks off if the
		/// player touches the ball while nobody possesses it. If the player touches the ball while
		/// nearer to it than the possessor, possession is cleared and the shove ends.
		/// </summary>
		public IEnumerable _ChaseKnocker_ (Player p)
		{
			bool stopChasing = false;
			On (typeof(Messages.IAmChasingBall), delegate(ProcMessage m) {
				stopChasing = true;
				return true;
			});
			OnExit (delegate() {
				busy = false;
				return true;
			});

			busy = true;
			float start = Platform.gameTime;
			yield return initialised;
			
			while (Loop()) {
				// Stop chasing player wrestling for the ball
				if (touchingBall) {
					if (Master._.currentPossessor == null)
						break;
					Player possessor = Master._.currentPossessor;
					if (ballDistance < possessor.ballDistance) {
						Master._.ClearAnyPossessorAndNotify ();
						break;
					}
				}

				Vector3 D = pos - p.pos;
				float d = D.magnitude;
				if (d < 0.75f) {
					if (d < 0.01f) {
						// With the two players almost on top of each other D has no usable
						// direction, so facing is used to separate them.
						D = facing;
					}
					pos = p.pos + D.normalized * 0.76f;
					// Pushes off in relation to angle of ball
					Vector3 ball = Ball._.pos - pos;
					if (ball.magnitude > 0.01f) {
						Vector3 ball90 = ball.Rot90 ();
						// The push is 2 units along the direction at right angles to the ball; the
						// sign of CrossY picks the side.
						vel += ball90.normalized * 2f * Mathf.Sign (Vector3x.CrossY (D, ball));
					}
				}

				if (Platform.gameTime - start > 0.1f) break;
				yield return null;
			}
			if (stopChasing) SendMessage (this, new Messages.Player_GoToBaseState ());
		}

		/// <summary>
		/// Ranks this player against p as interceptor; a negative interceptTime means no intercept.
		/// Neither has one: nearer to the ball wins. Only p lacks one: this player wins. Both in
		/// bounds: the shorter time wins. In bounds beats out of bounds. Both out: the one nearer
		/// predictedExitBounds wins. With marginFactor 1.1, times of 2.0 against 1.9 still return
		/// true, since 2.0 &lt; 2.09.
		/// </summary>
		public bool isBetterInterceptor (Player p, float marginFactor)
		{
			if (interceptTime < 0f) {
				return p.interceptTime < 0f && ballDistance < p.ballDistance * marginFactor;
			} else if (p.interceptTime < 0f) {
				return true;
			} else {
				if (Master.WithinPitchBounds (interceptPosition)) {
					if (!Master.WithinPitchBounds (p.interceptPosition)) {
						return true;
					} else {
						return interceptTime < p.interceptTime * marginFactor;
					}
				} else {
					if (Master.WithinPitchBounds (p.interceptPosition)) {
						return false;
					} else {
						Vector3 bounds = Ball._.predictedExitBounds;
						if (Vector3.Distance (bounds, pos) < Vector3.Distance (bounds, p.pos)) {
							return true;
						}
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Main chasing proc. It registers as a chaser, may take possession and the joystick if its
		/// team touched last, then runs to the chase target each frame. Along the way AI players
		/// may slide, head or steal. A touch hands over to joystick control or AI possession. The
		/// proc also leaves when a better non-chasing teammate exists. Knocks, stop messages and
		/// StopARPA replace or end it; OnExit undoes the chase, possession, joystick and feedback
		/// state.
		/// </summary>
		public IEnumerable _ChaseBall_ ()
		{
			On (typeof(Messages.KnockedYou), delegate(ProcMessage m) {
				Player knocker = ((Messages.KnockedYou) m).knocker;
				KnockedResponse (knocker, true);
				// The running sub-proc is ended before the knocked proc replaces this one.
				TerminateSubProc (true);
				playerPlatform.AnimNormal ();
				ReplaceMyself (_ChaseBallKnocked_ (0.25f, knocker));
				return true;
			});
			OnExit (delegate() {
				amChasing = false;
				captain.RemoveChaser (this);
				if (Master._.currentPossessor == this) {
					Master._.ClearPossessor (this);
				}
				if (captain.joyPlayer == this) {
					captain.ClearJoyPlayer (false);
				}
				playerPlatform.AnimNormal ();
				playerPlatform.SetARPAFeedback (false);
				return true;
			});
			On (typeof(Messages.IAmChasingBall), delegate(ProcMessage m) {
				SendMessage (this, new Messages.Player_GoToBaseState ());
				return true;
			});
			On (typeof(Messages.StopChasingBall), delegate(ProcMessage m) {
				SendMessage (this, new Messages.Player_GoToBaseState ());
				return true;
			});

			On (typeof(Messages.StopARPA), delegate(ProcMessage m) {
				if (!captain.isHuman) {
					throw new Exception ("Must be a human team for StopARPA message ");
				}
				ReplaceMyself (_JoystickControl_ (false));
				return true;
			});

			captain.AddChaser (this); // Makes me a chaser from time to time

			yield return initialised;

			if (captain.arpaActive) {
				playerPlatform.SetARPAFeedback (true);
			}

			if (!captain.isHuman) {
				yield return _Pause_ (playerAttributes.chaseReactionTime); // Human AI takes this time to notice that it's being chased
			}

			if (Referee._.MyTeamHasLastTouch (this)) {
				if (Master._.currentPossessor == null) { // Grab ball if I've got last touch and nobody else has it yet
					Master._.SetPossessor (this, true, true);
					if (captain.joyPlayer != null) { // Take over joystick control if ARPA
						if (captain.joyPlayer != this) {
							if (captain.ARPAActive (this) && !captain.joyLocked) {
								captain.ClearJoyPlayer (true);
								captain.SetJoyPlayer (this, false);
							}
						}
					}
				}
			}

			amChasing = true;

			float startTime = Platform.gameTime;
			float waitingAirBall = 0f;

			while (Loop()) {
				if (!captain.isHuman) { // Human AI automatically slides or dives for knocked on ball
					Vector3 ballV = Ball._.pos - pos;
					Vector3 intercept = interceptPosition - pos;
					// The slide and header roll happens only when the ball is loose or held by the
					// other team.
					if (Master._.currentPossessor == null || Master._.currentPossessor.captain != captain) {
						// Slide to knock on ball - liable to do this during the possessor throwing the ball or just before it lands
						if (intercept.magnitude < 5f && Platform.rand () < 0.02f) {
							// Only sometimes, and when the ball is about to hit
							if (Vector3.Dot (intercept.normalized, vel.normalized) > 0.5f) {
								Vector3 bp = Ball._.pos;
								if (bp.y > 2f) {
									yield return _Header_ (true);
								} else if (Master._.currentPossessor == null
								           || Vector3.Distance (Ball._.pos, Master._.currentPossessor.pos) > 0.5f
								           || Platform.rand () < 0.5f) {
									// Only if opposition possessor is far enough away and on average half the time
									if (Master._.currentPossessor == null
									    || (Vector3.Dot (-ballV.normalized, (Master._.currentPossessor.pos - Ball._.pos).normalized) < 0f || Platform.rand () < 0.5f)) {
										// If opposition possessor is behind the ball, always do, or 50% of the time in-front
										yield return _Slide_ (true);
									}
								}
							}
						}
					}
				}

				// waitingAirBall holds the game time the wait began, and zero means not waiting.
				// The wait ends once the ball's last touch is later than that time.
				if (waitingAirBall != 0f) {
					if (Ball._.lastBallTouch > waitingAirBall) {
						playerPlatform.AnimNormal ();
						waitingAirBall = 0f;
					}
				}
				if (waitingAirBall == 0f) {
					// On reaching the chase target under a ball above 1 high, the player claims
					// it, stops, faces it and plays the waiting animation.
					if (ChaseBall () < 0.3f) {
						Vector3 bp = Ball._.pos;
						if (bp.y > 1.0f) {
							Master._.SetPossessor (this, true, true);
							facing = (Ball._.pos - pos).ZeroY ().normalized;
							vel = Vector3.zero;
							playerPlatform.AnimWaitAirBall ();
							waitingAirBall = Platform.gameTime;
						}
					}
				}

				if (ballDistance < 1.5f) {
					waitingAirBall = 0f;
					Vector3 bp = Ball._.pos;
					// With no possessor, `&&` binds before `||`, so the 10% roll alone decides
					// whether to steal.
					if (bp.y < 1.0f && Master._.currentPossessor != this) {
						if (Master._.currentPossessor != null && Vector3.Dot (Master._.currentPossessor.facing,
							    Master._.currentPossessor.pos - pos) > 0f || Platform.rand () < 0.1f) {
							// ^ attack from behind always, or 10% of the time when in-front
							yield return _Steal_ (false);
						}
					}
				}
			
				// Bumping the possessor runs the shove nested, then chasing goes on.
				if (CollisionResponseWithPossessor ()) {
					waitingAirBall = 0f;
					yield return _ChaseKnocker_ (Master._.currentPossessor);
				} else {
					if (touchingBall) {
						waitingAirBall = 0f;
						Referee._.SetLastTouch (this, false, true);
						if (captain.isHuman) {
							ReplaceMyself (_JoystickControl_ (false));
						} else {
							ReplaceMyself (_InPossessionAI_ (false));
						}
						LogMessage ("(exit 1)");
						yield break;
					} else if (ballDistance < 0.6f) {
						Vector3 bp = Ball._.pos;
						if (bp.y < 2.0f) {
							// A low ball passing within 0.6 at over 16 horizontal speed is
							// deflected rather than controlled, followed by a 0.25 s pause.
							if (Ball._.vel.ZeroY ().magnitude > 16f) {
								Ball._.SetVelocity (DeflectBall (Ball._.pos - pos));
								yield return _Pause_ (0.25f);
							}
						}
					}
				}

				Player best = captain.GetNonChaserByInterceptRank (0, false);
				if (best != null) {
					if (!isBetterInterceptor (best, 1.1f)) {
						// When the teammate looks better, their intercept is refreshed so the exit
						// test below uses current data.
						best.UpdateInterceptCalculationNow ();
					}

					float elapsedTime = Platform.gameTime - startTime;
					// After a 0.25 s grace period, chasing stops for a better teammate if the ball
					// is over 3 away or moving broadly the same way as this player.
					if (!isBetterInterceptor (best, 1.1f) && elapsedTime > 0.25f) {
						if (ballDistance > 3f || Vector3.Dot (Ball._.vel, vel) > 0f) {
							LogMessage ("(exit 3) " + !isBetterInterceptor (best, 1.1f) + " " + (Platform.gameTime - startTime) + " " + ballDistance + " " +
							Vector3.Dot (Ball._.vel, vel));
							break;
						}
					}
				}

				yield return null;
			}
		}

		/// <summary>
		/// Follows the point the delegate returns each frame: full pace until first arrival within
		/// 0.3, then half pace. It has no exit of its own and runs until `Loop()` ends it.
		/// </summary>
		public IEnumerable _TrackToPosition_ (Func<Vector3> f)
		{
			OnExit (delegate() {
				playerPlatform.AnimNormal ();
				return true;
			});
			yield return initialised;
			bool reached = false;
			while (Loop()) {
				Vector3 d = f ();
				// Long way to track
				if (RunTowardsAndStop (d, false, (!reached ? pace : pace * 0.5f), pace / 3, 5f, 6f) < 0.3f) {
					reached = true;
					vel = Vector3.zero;
				}
				yield return null;
			}
		}

		/// <summary>
		/// Runs at speed 5 until within 0.3, lets one more frame pass, then stops dead.
		/// </summary>
		public IEnumerable _RunToPosition_ (Vector3 d)
		{
			OnExit (delegate() {
				playerPlatform.AnimNormal ();
				return true;
			});
			yield return initialised;
			while (Loop()) {
				// Short way to run
				if (RunTowardsAndStop (d, false, 5f) < 0.3f) {
					yield return null;
					break;
				}

				yield return null;
			}
			vel = Vector3.zero;
		}

		/// <summary>
		/// Runs the plain version nested while reporting itself as not interruptible.
		/// </summary>
		public IEnumerable _URunToPosition_ (Vector3 d)
		{
			OnExit (delegate() {
				playerPlatform.AnimNormal ();
				return true;
			});
			OnInterruptableQuery (delegate() {
				return false;
			});
			yield return immediate;
			yield return _RunToPosition_ (d);
		}

		/// <summary>
		/// Same as the short run, but turns to `face` after stopping.
		/// </summary>
		public IEnumerable _RunToPosition_ (Vector3 d, Vector3 face)
		{
			yield return initialised;
			while (Loop()) {
				if (RunTowardsAndStop (d, false, 5f) < 0.3f) {
					yield return null;
					break;
				}

				yield return null;
			}
			vel = Vector3.zero;
			facing = face;
		}

		public IEnumerable _URunToPosition_ (Vector3 d, Vector3 face)
		{
			OnExit (delegate() {
				playerPlatform.AnimNormal ();
				return true;
			});
			OnInterruptableQuery (delegate() {
				return false;
			});
			yield return immediate;
			yield return _RunToPosition_ (d, face);
		}

		/// <summary>
		/// Same again, with the run speed passed in.
		/// </summary>
		public IEnumerable _RunToPosition_ (Vector3 d, Vector3 face, float speed)
		{
			yield return initialised;
			while (Loop()) {
				// Extra speed used
				if (RunTowardsAndStop (d, false, speed) < 0.3f) {
					yield return null;
					break;
				}

				yield return null;
			}
			vel = Vector3.zero;
			facing = face;
		}

		public IEnumerable _URunToPosition_ (Vector3 d, Vector3 face, float speed)
		{
			OnInterruptableQuery (delegate() {
				return false;
			});
			yield return immediate;
			yield return _RunToPosition_ (d, face, speed);
		}

		/// <summary>
		/// A speed of zero or less, such as the default -1, means the player's own pace.
		/// </summary>
		public IEnumerable _RunToBall_ (float speed = -1f)
		{
			yield return initialised;

			while (Loop()) {
				if (RunTowards (Ball._.pos, speed > 0f ? speed : pace) < 0.3f) {
					break;
				}

				yield return null;
			}
			vel = Vector3.zero;
		}

		public Vector3 GetTacticalPosition()
		{
			return captain.GetTacticalPosition (this);
		}
		
		/// <summary>
		/// Keeps the target no deeper than the deepest non-keeper opponent in the direction of
		/// play. Playing upwards with opponents at z 10, 25 and 18, the limit is 25: a target z of
		/// 30 becomes 25, and 20 is unchanged. deepest starts at 0, so if no opponent passes 0 the
		/// limit is 0. The target is left as is when Captain.away.noPlayers is set.
		/// </summary>
		private Vector3 ModifyPositionOffisdeMitigation (Vector3 target) {
			if (!Captain.away.noPlayers) {
				float deepest = 0f;
				bool towardsOpposition = captain.playUpwards;
				for (Player o = captain.other.GetNextPlayer (null); o != null; o = captain.other.GetNextPlayer (o)) {
					if (o.spot == Spots.Keeper) {
						continue;
					}
					if (towardsOpposition) {
						if (o.pos.z > deepest) {
							deepest = o.pos.z;
						}
					} else {
						if (o.pos.z < deepest) {
							deepest = o.pos.z;
						}
					}
				}
				if (towardsOpposition) {
					if (target.z > deepest) {
						target.z = deepest;
					}
				} else {
					if (target.z < deepest) {
						target.z = deepest;
					}
				}
			}
			return target;
		}

		// Runs towards position and then waits at tactical position dynamically
		// This is NOT a topproc
		public IEnumerable _RunToTacticalPosition_ ()
		{
			OnExit (delegate() {
				playerPlatform.AnimNormal ();
				return true;
			});

			yield return initialised;

			if (Master._.currentPossessor == this) {
				throw new Exception (this + " is marked as in possession, but is in _RunToTacticalPosition_");
			}
			if (busy) {
				throw new Exception (this + " is marked as busy, but is in _RunToTacticalPosition_");
			}
			if (joyLock) {
				throw new Exception (this + " is marked as joyLock, but is in _RunToTacticalPosition_");
			}
			if (joyBlock) {
				throw new Exception (this + " is marked as joyBlock, but is in _RunToTacticalPosition_");
			}
			if (captain.joyPlayer == this) {
				throw new Exception (this + " is joystick controlled, but is in _RunToTacticalPosition_");
			}

			Vector3 target = captain.GetTacticalPosition (this);
		
			bool reached = false;
			while (Loop()) {
				// With the possessor far or absent, work is spread over a 22-frame cycle by spot.
				// For spot 3 the target is refreshed on frames 14, 36 and so on, and the player
				// moves on frames 3, 25 and so on. Within 3 of the possessor it moves every frame
				// toward the last target.
				if ((Master._.currentPossessor == null) ||
					(Master._.currentPossessor.pos - pos).magnitude > 3f)
				{
					if ((Frame.frameCount + 11) % 22 == spot) {
						target = captain.GetTacticalPosition (this);
						target = ModifyPositionOffisdeMitigation (target);
					}
					if (Frame.frameCount % 22 != spot) {
						yield return null;
						continue;
					}
				}
				RunToTacticalPosition (target);
				yield return null;
			}
		}

		/// <summary>
		/// Runs to the offside-limited, avoidance-adjusted target, then stops and faces the ball
		/// within 0.3.
		/// </summary>
		public void RunToTacticalPosition (Vector3 target)
		{
			Vector3 modifiedTarget = ModifyPositionOffisdeMitigation (target);
			Vector3 avoidTarget = GetAvoidanceTargetPos(modifiedTarget);
			// Speed scales with distance to the unmodified target: 0.2 of pace at the target, 0.7
			// at 1.5 away, and full from 2.4 away.
			float ratio = Mathf.Clamp01 ((target - pos).magnitude / 3f + 0.2f);
			if (RunTowardsAndStop (avoidTarget, false, ratio * pace, ratio * pace / 3f, 5f, 6f) < 0.3f)
			{
				vel = Vector3.zero;
				FaceBall ();
			}
		}

		/// <summary>
		/// Moves a target so a player does not crowd a teammate who has the ball; other cases
		/// return the target unchanged.
		/// </summary>
		public Vector3 GetAvoidanceTargetPos(Vector3 target, float exclusionRadius = 3f)
		{
			if ((Master._.currentPossessor == null) || (Master._.currentPossessor.captain != captain))
				return target;

			float exclusionRadiusSqd = exclusionRadius * exclusionRadius;

			Vector3 T = Master._.currentPossessor.pos;
			Vector3 PT = target - pos;
			Vector3 PT2 = T - pos;
			// Not far from Ball vector
			if (Vector3.Dot (PT, PT2) < 0f)
				return target;

			// Stop runaway whilst possessor is moving towards us
			if (PT.sqrMagnitude < PT2.sqrMagnitude - exclusionRadiusSqd)
				return target;

			// With the ball moving fast, the closest point of the player's path to the possessor
			// is found. If it falls inside the radius, the target is pushed out to the circle
			// around the possessor.
			if (Ball._.vel.magnitude > 5f) {
				// Ball is in play and possessor is moving
				Vector3 B = Vector3.Project (PT2, PT);
				Vector3 v = pos + B - T;
				if (v.sqrMagnitude < exclusionRadiusSqd) { // Will get too close if non-joy player goes to formation position
					return T + v.normalized * exclusionRadius;
				}
			} else {
				// Set play - avoid possessor at start of play
				Vector3 vl = pos - T;
				if (vl.magnitude < exclusionRadius) {
					return T + vl.normalized * exclusionRadius;
				}
			}
			return target;
		}

		/// <summary>
		/// Set-play positioning: starts from the offside-limited target, then tracks it through
		/// `_TrackToPosition_`. The delegate writes the captured `target` again from
		/// GetTacticalPosition on each frame where frameCount % 20 equals spot.
		/// </summary>
		public IEnumerable _RunToTacticalPositionInSetPlay_ ()
		{
			yield return initialised;
			if (Master._.currentPossessor == this) {
				throw new Exception (this + " is marked as in possession when not");
			}
			Vector3 target = captain.GetTacticalPosition (this);
			target = ModifyPositionOffisdeMitigation (target);
			// Long way to run
			
			yield return _TrackToPosition_(delegate() {
				if (Frame.frameCount % 20 == spot) {
					target = captain.GetTacticalPosition (this);
				}
				return target;
			});
		}

		/// <summary>
		/// Idles one frame at a time, without moving, until `Loop()` stops it.
		/// </summary>
		public IEnumerable _WaitForGo_ ()
		{
			yield return initialised;
			while (Loop()) {
				yield return null;
			}
		}
	}
}
