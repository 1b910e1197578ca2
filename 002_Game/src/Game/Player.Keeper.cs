using System.Collections.Generic;
using System.Collections;
using System.Linq;

using UnityEngine;
using SonyNP;

#pragma warning disable CS0108

namespace Game
{
	public partial class Player : Entity {

		/// <summary>
		/// Keeper coroutine: each frame it decides between holding a cover position, chasing the
		/// ball or possessor, and moving into a searched dive solution, then dives. It ends when
		/// the ball reaches the other half, after a catch or after a dive.
		/// </summary>
		public IEnumerable _KeeperChaseBall2_()
		{
			// Strafe speed used by the animation search, scaled by pace. The penalty factor
			// replaces the normal one while a penalty is in progress.
			float solutionStrafeSpeed = (pace * (Referee._.penaltyInProgress ? playerAttributes.keeperPenaltyStrafeSolutionSpeedFactor :
																			   playerAttributes.keeperStrafeSolutionSpeedFactor));

			animSearch = UAnimData._.StartSearch(this, solutionStrafeSpeed);
			animSearch.input = captain.input;
			// The search started above must be stopped on exit, whatever way the coroutine ends,
			// and the animation returned to normal.
			OnExit(delegate() { UAnimData._.StopSearch(animSearch); playerPlatform.AnimNormal(); return true; } );
			// Losing possession is swallowed here so it does not break off the keeper routine.
			On(typeof(Messages.LosePossession), delegate(ProcMessage m) { return true; });
			yield return initialised;

			while (Loop()) {
			// Target of goto restart: throws away any stored solution and decision when the ball
			// has been touched again or the solution became invalid.
			restart:
				solCopy = null;
				animSearch.bestSolution = null;

				float enteringGoal = 0f;
				float enterTime = 9.999999e+6f;
				decision = (int) Decision.Regular;
				firstCoverTarget = true;

			// Target of goto reevaluate: keeps solCopy and the decision, so an improved solution
			// taken while waiting is judged again.
			reevaluate:
				while (Loop()) {
					UpdateInterceptCalculationNow();

					// Stop once the ball is in the other half.
					if ((Ball._.pos.z > 0f) == captain.playUpwards)
						yield break;

					if (captain.passiveKeeper) {
						var p = captain.other.targetGoalPosition;
                        p.z += 0.5f * Mathf.Sign(p.z);
						p.x -= 8;
						yield return _RunToPosition_(p);

						while (Loop()) {
							if (!captain.passiveKeeper)
								break;
							FaceBall();
							yield return null;
						}
					}

					// A new touch since the last decision makes the old dive plan stale, so it is
					// dropped. A PanicDive decision and penalties keep the plan.
					if (Ball._.lastBallTouch > saveDecisionTime && decision != (int) Decision.PanicDive && !Referee._.penaltyInProgress)
					{
						solCopy = null;
						animSearch.bestSolution = null;
						
						enteringGoal = -1; // make it negative so its not calculated again
						decision = (int) Decision.Regular;
					}

					int noEntryTime = 9999999;

					// Both are reset each frame to the sentinel 9999999. Comparisons such as
					// enteringGoal < 1f only hold once a real entry time has been found.
					enterTime = enteringGoal = noEntryTime;

					float margin = 2.0f;
					Vector3 outPoint = Vector3.zero;
					Vector3 goalPoint = captain.goalPosition;
					bool headingTowardsGoal = false;
					// A predicted exit of bounds still in the future takes priority over the
					// goal-line intersection computed below.
					if ( Ball._.predictedExitBoundsTime > Platform.gameTime ) {
						outPoint = Ball._.predictedExitBounds;
						enterTime = Ball._.predictedExitBoundsTime - Platform.gameTime;
					}
					else {
						// Calculate the intersection of the running ball path and the end goal line
						if (   Ball._.vel.magnitude > 3.0f && Ball._.isInPlay
							// The ball is heading towards the goal line
							&& ((goalPoint.z < 0.0f && Ball._.vel.z < 0) || (goalPoint.z > 0.0f && Ball._.vel.z > 0)) ) {
							// The exception from the line intersection, for example with parallel
							// lines, is ignored; outPoint stays zero and the ball is not treated
							// as heading at goal.
							try {
								outPoint = Intersects.LineLineIntersect(Ball._.pos.ZeroY(), Ball._.vel.ZeroY(), goalPoint, Vector3x.X);
								if ( Mathf.Abs(outPoint.x) < Tunables.goalHalfWidth + 1.0f )
									headingTowardsGoal = true;
							}
							catch {}
						}
					}

					// Handle cases where the ball only just crossed the goal line or comes in at extreme angles.
					if (enterTime == noEntryTime && Ball._.isInPlay
						&& Mathf.Abs (Ball._.pos.z) > Tunables.pitchLength - 5f			// Ball was heading towards our goal
						&& (Ball._.pos.ZeroY() - goalPoint).magnitude < 5f				// in the last 5 metres.
						&& Ball._.vel.z > 0 == !captain.playUpwards
						) {
						outPoint = Ball._.pos;
                        outPoint.z = goalPoint.z; // They may have crossed the goal line, so use the last position.
						// A tiny entry time so the later checks treat this as an immediate threat.
						enterTime = enteringGoal = 0.1f;
					}

					// enteringGoal is only set when the exit point lies within the goal mouth plus
					// the 2 m margin, and on our own end of the pitch.
					if ( enterTime != noEntryTime && Mathf.Abs(outPoint.x) < Tunables.goalHalfWidth + margin && Mathf.Abs(outPoint.y) < Tunables.goalHeight + margin
						&& (outPoint.z > 0f) == !captain.playUpwards
                    )
						enteringGoal = enterTime;

					// The touch check at the top of the loop, the dive wait loop and _KeeperDive_
					// all compare against this timestamp.
					saveDecisionTime = Platform.gameTime;

					Vector3 goal = captain.other.targetGoalPosition - Ball._.pos;
					goal = goal.ZeroY();
					float ballDistanceToGoal = goal.magnitude;
					var ballCloseToPossessor = Master._.currentPossessor != null && Master._.currentPossessor.ballDistance < 3.0f;
					var headerDanger = HeaderDangerCheck();
					// Direct catch when the ball is within 0.7 m and below 2.3 m. It bypasses the
					// dive logic entirely.
					if ((Master.WithinPenaltyArea(Ball._.pos, !captain.playUpwards) || !Debugging.DAFy() )
						&& !ProjectGlobals.Debug.disableKeeperGrab && ballDistance < 0.7f && Ball._.pos.y < 2.3f) {	// Only catch balls within reach of the keeper's hands.
						if (!Debugging.DAFn())
							Referee._.SetLastTouch(this, false, true);

						if (enteringGoal < .5f)
							AudioManager._.CrowdMiss();

						// Success chance falls with the square of ball speed, and low balls count
						// as 1.5x faster. Example: with factor 0.5, lerp is 20; a 25 m/s ball at
						// height 0.5 m counts as 37.5, so success needs rand < 400/1406, about
						// 28%.
						float bspeed = Ball._.vel.magnitude;
						if (Ball._.pos.y < 1f) 
							bspeed *= 1.5f;
						float lerp = Mathf.Lerp(10f, 30f, playerAttributes.catchBallSpeedProbabilityFactor);
						bool success = Platform.rand() * bspeed * bspeed < lerp * lerp;
						yield return _KeeperCatch_(success);

						yield break;
					}

					// Don't let the keeper change his mind once he has decided to dive.
					if (decision != (int) Decision.RegularInterrupt && animSearch.bestSolution != null && animSearch.bestSolution.valid && animSearch.bestSolution.upToDate) {
						if (headerDanger && enteringGoal > .5f)
							decision = (int) Decision.Regular;
						else if (animSearch.bestSolution.score >= 1000f) {
							if (enteringGoal < .25f && animSearch.bestSolution != null)
								decision = (int) Decision.PanicDive;
							else decision = (int) Decision.Regular;
						}
						else if (animSearch.bestSolution.score >= 100f) {
							if (enteringGoal < .8f)
							{
								decision = (int) Decision.RegularInterrupt;
								// The stored copy is only replaced when the new gap exceeds it by
								// more than 0.25, which keeps the target from jittering frame to
								// frame.
								if (solCopy == null || animSearch.bestSolution.gap - solCopy.gap > 0.25f)
								{
									solCopy = new UAnimData.Solution();
									solCopy.CopyFrom(animSearch.bestSolution);
									animSearch.bestSolution.DebugChosen();
								}
							}
						}
						else if (enteringGoal != noEntryTime) {
							// Special case for when a human controlled player is close to the ball.
							if ( ballCloseToYHumanControlledPlayer )
								decision = (int) Decision.Regular;
							else if ((animSearch.bestSolution.ballTimeNow - enteringGoal).Round() > 0) { // We are beaten in time if we here
								if ( enteringGoal < .25f ) {
									solCopy = new UAnimData.Solution();
									solCopy.CopyFrom(animSearch.bestSolution);
									animSearch.bestSolution.DebugChosen();
									decision = (int) Decision.RegularInterrupt; // Panic-dive even though it may be too late
								}
								else decision = (int) Decision.Regular;
							}
							else if (Master._.currentPossessor != null && Master._.currentPossessor.ballDistance < 2f)
								decision = (int) Decision.Regular;
							else { // Save solution, we have time and we have no one close to the ball
								solCopy = new UAnimData.Solution();
								solCopy.CopyFrom(animSearch.bestSolution);
								animSearch.bestSolution.DebugChosen();
								decision = (int) Decision.RegularInterrupt;
							}
						}
						else {
							bool crossing = (animSearch.bestSolution.ballPos - captain.other.targetGoalPosition).ZeroY().magnitude < 8f;
							if (Referee._.lastTouch.captain == captain || crossing || headingTowardsGoal ) {
								if ((animSearch.bestSolution.ballTimeNow - enteringGoal).Round() > 0) { // Our solution makes us beaten in time!
									if (enterTime < .25f || crossing) {
										solCopy = new UAnimData.Solution();
										solCopy.CopyFrom(animSearch.bestSolution);
										animSearch.bestSolution.DebugChosen();
										decision = (int) Decision.RegularInterrupt; // Panic-dive even though it may be too late but something must be done
									}
									else decision = (int) Decision.Regular;
								}	
								else {
									if (ballCloseToPossessor && Ball._.vel.magnitude <= 22f)
										decision = (int) Decision.Regular;
									else { // Save solution
										solCopy = new UAnimData.Solution();
										solCopy.CopyFrom(animSearch.bestSolution);
										animSearch.bestSolution.DebugChosen();
										decision = (int) Decision.RegularInterrupt;
									}
								}	
							}
							else // Forget it, protect your own goal
								decision = (int) Decision.Regular;
						}
					}

					// Until the reaction time after the last touch has passed, the keeper only
					// guards. This delay is skipped when someone is touching the ball or our side
					// has it.
					float reactionTime = Referee._.penaltyInProgress ? playerAttributes.keeperPenaltyReactionTime : playerAttributes.keeperReactionTime;

					if (!(Master._.currentPossessor != null && Master._.currentPossessor.touchingBall
						|| Master._.currentPossessor != null && Master._.currentPossessor.captain == captain
						|| Platform.gameTime - Referee._.lastTouchTime >= reactionTime  )) {

						debugKeeperState = "Reaction time";
						playerPlatform.AnimKeeperGuard();
						
						// Don't delay the decision until the reaction time has passed if the ball is too close - panic dive
						if (enteringGoal < reactionTime) {
							debugKeeperState = "_KeeperPanicDive_ (1)";
							yield return _KeeperPanicDive_();
						}
						else {
							vel = Vector3.zero;
							FaceBall();
							playerPlatform.AnimKeeperGuard();
							// Marks that the reaction period was entered. When it ends, the stored
							// dive solution is handed back to the search.
							reactionTimeState = true;
						}
					}
					else {
						bool moveToSolution = false;
						// Runs once per frame, except that a RegularInterrupt downgraded to
						// Regular loops again through the positioning logic.
						while (true) {
							if (reactionTimeState) {
								// The reaction period is over, now try to save it.
								reactionTimeState = false;
								if (decision == (int) Decision.RegularInterrupt )
								{
									animSearch.UpdateSolution(solCopy);
								}
							}
							debugKeeperState = "positioning";
							FaceBall();
							switch ( decision )
							{
								case (int) Decision.Regular:
									var gtarget = captain.goalPosition;
									// The cover point lies 20% of the way from goal to ball,
									// capped at 16 m. Example: a ball 30 m out puts the point 6 m
									// off the line.
									var target = gtarget + Vector3.ClampMagnitude( (Ball._.pos - gtarget) * 0.2f, 16f );

									// The cover target only updates at random with the given
									// probability, to imitate a keeper who is slow to reposition.
									if( firstCoverTarget || (Platform.rand() < playerAttributes.keeperCoverPositionUpdateProbabilityFactor) ) {
										coverTarget = target;
										firstCoverTarget = false;
									}

									Player closestToGoal = null;
									float dist = 999999f;
									int numEnemiesClose = 0;
									for (Player e = captain.other.GetNextPlayer(null); e != null; e = captain.other.GetNextPlayer(e)) {
										float distToGoal = (e.pos - captain.other.targetGoalPosition).magnitude;
										if (distToGoal < 12f)
											numEnemiesClose++;
										if (distToGoal < dist) {
											dist = distToGoal;
											closestToGoal = e;		// The attacker closest to our goal.
										}
									}

									bool ballTouchingPossessor = Master._.currentPossessor != null && Master._.currentPossessor.touchingBall;
									bool areWeCloseToPossessor_1v1 = Master._.currentPossessor != null && Vector3.Distance(pos, Master._.currentPossessor.pos) < 11f;
									bool areWeCloseToPossessor = Master._.currentPossessor != null && Vector3.Distance(pos, Master._.currentPossessor.pos) < 7f;
									bool possessorInPA = Master._.currentPossessor != null && Master.WithinPenaltyArea(Master._.currentPossessor.pos, !captain.playUpwards);
									bool interceptInPA = interceptTime >= 0f && Master.WithinPenaltyArea(interceptPositionXZ, !captain.playUpwards);
									// The threshold falls from 10.9728 m for central balls to
									// 7.3152 m for balls out wide, by x² over distance².
									bool ballCloseToGoal = ballDistanceToGoal < Mathf.Lerp(10.9728f, 7.3152f,
										(Ball._.pos.x * Ball._.pos.x) / (ballDistanceToGoal * ballDistanceToGoal));	
									bool closestIsPossessor = (closestToGoal == Master._.currentPossessor);
									bool canIntercept = interceptTime >= 0f;
									bool canEnemyIntercept = captain.other.bestInterceptTime >= 0f;
									bool canInterceptFirst = canIntercept && (!canEnemyIntercept || interceptTime < captain.other.bestInterceptTime);
									bool interceptBeyondClosest = canIntercept && closestToGoal != null && (Mathf.Abs(interceptPosition.z) < Mathf.Abs(closestToGoal.pos.z));
									bool targetBeyondClosest = closestToGoal != null && Mathf.Abs(coverTarget.z) < Mathf.Abs(closestToGoal.pos.z);
									bool multiThreat = numEnemiesClose > 0 && !closestIsPossessor;

									bool weAreInPossession = Master._.currentPossessor != null && Master._.currentPossessor.captain == captain && Master._.currentPossessor.ballDistance < 2f;

									if (weAreInPossession) {
										if (areWeCloseToPossessor_1v1 && possessorInPA != false || ballCloseToGoal) {
											goto ChaseDownBall;
										} 
										else goto CoverPosition;
									}
									else if (ballTouchingPossessor) {
										if (possessorInPA) {
											if (multiThreat) {
												if (areWeCloseToPossessor) 
													goto ChaseDownBall;
												else if (ballCloseToGoal) 
													goto ChaseDownPossessor;
											}
											else {
												if (areWeCloseToPossessor_1v1)
													goto ChaseDownBall;
												else if (ballCloseToGoal)
													goto ChaseDownBall;
											}
										}
										goto CoverPosition;
									}
									else if (interceptInPA) {
										if (ballCloseToGoal && !headerDanger) {
											// Skip all other cases - We must catch!
											goto ChaseDownBall;
										}
										else if (canInterceptFirst && !headerDanger)
											goto ChaseDownBall;
										else if (multiThreat) {
											if (closestIsPossessor) goto ChaseDownBall; 
											else goto CoverPosition;
										}
										else if (closestIsPossessor) {
											if (ballCloseToPossessor)
												if (ballDistanceToGoal < 20f)
													goto ChaseDownPossessor;
												else goto CoverPosition;
											else goto CoverPosition;
										}
										else if (interceptBeyondClosest) {
											if (ballCloseToGoal)
												goto ChaseDownBall;
											else goto CoverPosition;
										}
										else if (canInterceptFirst && !headerDanger)	// When there is a header threat, wait for the closest enemy to head it, then try to save it.
											goto ChaseDownBall;
										else if (ballCloseToPossessor)
											if (ballCloseToGoal)
												goto ChaseDownPossessor;
											else goto CoverPosition;
										else goto CoverPosition;
									}

									// With the ball entering within 1 s, he intercepts if it is
									// still farther from goal than he is and more than 0.1 s out;
									// otherwise he panic dives and ends this frame's decision.
									if (enteringGoal < 1f) { // Prevent the keeper from panic diving when the ball is not going into the goal soon or is further away than the keeper - intercept it instead.
										if ((enteringGoal >= 0.1f) && ballDistanceToGoal >= Vector3.Distance(captain.other.targetGoalPosition, pos)) {
											goto ChaseDownBall;
										}
										else {
											debugKeeperState = "_KeeperPanicDive_(2)";
											yield return _KeeperPanicDive_();
											break;
										}
									}
									goto CoverPosition;

								ChaseDownBall:
									debugKeeperState = "chaseDownBall";
									if (Referee._.penaltyInProgress) {
										// Speed up the keeper upon receiving the penalty kick.
										KeeperChaseDownBall(playerAttributes.keeperPenaltyStrafeSolutionSpeedFactor, false);
									} else {
										KeeperChaseDownBall(0, false);
									}
									break;

								ChaseDownPossessor:
									debugKeeperState = "chaseDownPossessor";
									KeeperChaseDownBall(pace, true); // Chase the ball down
									break;

								CoverPosition:
									debugKeeperState = "coverPosition";
									// The cover point is never placed further from goal than the
									// attacker closest to goal.
									if( targetBeyondClosest ) {
										if( coverTarget.z > 0 ) {
											coverTarget.z = Mathf.Max(coverTarget.z, closestToGoal.pos.z);
										} else {
											coverTarget.z = Mathf.Min(coverTarget.z, closestToGoal.pos.z);
										}
									}


									// Stays 1 m inside the pitch ends.
									coverTarget.z = Mathf.Clamp(coverTarget.z, -Tunables.pitchLength + 1, Tunables.pitchLength - 1);

									if (Referee._.penaltyInProgress) {
										// Speed up the keeper upon receiving the penalty kick.
										if(RunTowardsAndStop(coverTarget, true, playerAttributes.keeperPenaltyStrafeSolutionSpeedFactor, playerAttributes.keeperPenaltyStrafeSolutionSpeedFactor, 3f, 4f) < 0.1f) {
											vel = Vector3.zero;
											FaceBall();
											if (ballDistance < 10f) {
												playerPlatform.AnimKeeperGuard();
											}
											else
												playerPlatform.AnimNormal();
										}
									} else if (RunTowardsAndStop(coverTarget, ballDistance < 10f && (coverTarget - pos).magnitude < 3f, 5f) < 0.1f)
									{
										vel = Vector3.zero;
										FaceBall();
									}
									break;

								case (int) Decision.PanicDive: // Panic dive to last action

									// This can happen if a solution was taken with completely unreachable results
									// but the keeper is going to be beaten in time.
									solCopy = new UAnimData.Solution();
									solCopy.CopyFrom(animSearch.bestSolution);
									
									// Dive to last action for the ball.
									animSearch.bestSolution.DebugChosen();
									decision = (int) Decision.RegularInterrupt;
									goto case (int) Decision.RegularInterrupt;

								case (int) Decision.RegularInterrupt: // Dive because we think we can save it

									// Check whether it's still worth trying to dive to save the ball
									if ( (solCopy.ballTimeNow > captain.other.bestInterceptTime && enteringGoal > 1.0f) ||
										(headerDanger && enteringGoal > .5f) || !solCopy.valid )
									{
										decision = (int) Decision.Regular; // No dive just reposition
										continue;
									}

									moveToSolution = true;
									break;
							}
							break;
						}

						if (moveToSolution) {
							// if we're still going to attempt to save it, check the best solution

							if ( animSearch.bestSolution != null && solCopy.score > animSearch.bestSolution.score*1.1f ) {
								solCopy.CopyFrom(animSearch.bestSolution);
							}

							debugKeeperState = "move to solution";

							{
								float dist = RunTowardsImmediate(solCopy.target, solutionStrafeSpeed * 1.1f, pos + solCopy.facing);

								ProjectGlobals.Debug.keeperMoveToSolutionFrame = Frame.frameCount;
								ProjectGlobals.Debug.keeperMoveToSolutionDistance = dist;

								// Within the solver's XZ tolerance he stops and leaves the inner
								// loop, entering the wait-for-dive phase below.
								if (dist < playerAttributes.animSolverXZTolerance) {
									vel = Vector3.zero;
									playerPlatform.UpdateVisualPosition();
									facing = solCopy.facing;
									break;
								}

								// The ball is about to enter before the solution's contact time,
								// so he dives from where he is.
								if (enteringGoal < solCopy.ballTimeNow && enteringGoal < 0.5f && !ballCloseToYHumanControlledPlayer) {
									vel = Vector3.zero;
									// Diving to catch
									if (solCopy.score >= 1000f) {
									debugKeeperState = "_KeeperPanicDive_ (4)";
										yield return _KeeperPanicDive_();
									}
									else {
									debugKeeperState = "_KeeperDive_ (4)";
										yield return _KeeperDive_();
									}
									yield break;
								}
							} // scoping
						}
					}

					yield return null;

					// The solver is fed the current best each frame so it can keep refining it.
					if(animSearch.bestSolution != null && animSearch.bestSolution.valid) {
						UAnimData.SearchThread.@_.UpdateSolution(animSearch.bestSolution);
					}
				}

				// The keeper has run to cover the distance for a dive and now waits for the dive to actually take place.
				playerPlatform.AnimKeeperGuard();
				while (Loop()) {
					// The wait ends once the time to the solution's contact frame becomes
					// negative, meaning the dive must start now.
					if( solCopy.ballTimeNow - UAnimData.mDB.contacts[solCopy.contactIndex].time < 0f )
						break;
					else if ( Ball._.lastBallTouch > saveDecisionTime || !solCopy.valid)
						goto restart;

					// Take a better solution if one was found
					if (animSearch.bestSolution != null && solCopy.score > animSearch.bestSolution.score*1.1f) {
						solCopy.CopyFrom(animSearch.bestSolution);
						decision = (int) Decision.RegularInterrupt;
						goto reevaluate;
					}

					if( HeaderDangerCheck() ||
						(ballCloseToYHumanControlledPlayer && (Ball._.pos.y < 1.5f))
						|| (solCopy.ballTimeNow > captain.other.bestInterceptTime * 1.1f && enterTime > .5f))// OR - if an opponent can take the ball 10% faster than us - don't bother trying
						 {
						// Plans are only abandoned while at least 0.5 s remains; closer than that
						// he commits.
						if (enterTime >= 0.5f)
							goto restart;
					}

					debugKeeperState = "playSolution - wait";
					RunTowardsImmediate(solCopy.target, solutionStrafeSpeed, pos + solCopy.facing);
					yield return null;
				}

				// scoping
				{
					facing = solCopy.facing;

					vel = Vector3.zero;
				}

				// Unreachable solutions are only panic-dived when the keeper has no intercept, or
				// his intercept point is outside the pitch.
				if (solCopy.score >= 1000f) {
					if ( interceptTime < 0 || !Master.WithinPitchBounds(interceptPosition) ) {
						debugKeeperState = "_KeeperPanicDive_ (5)";
						yield return _KeeperPanicDive_();

					}
				}
				else {
					debugKeeperState = "_KeeperDive_ (5)";
					yield return _KeeperDive_();
				}
				break;
			} // Loop.
		}

		IEnumerable _KeeperCatch_(bool success)
		{
			// The catch cannot be interrupted.
			base.OnInterruptableQuery(delegate() { return false; });

			yield return immediate;

			vel = Vector3.zero;

			if (success) {
				Player.OneShotAnim_Thread animThread;

				if (Ball._.pos.y < 1f) {
					animThread = new Player.OneShotAnim_Thread(this, (int) Animations.StaticAnims.CATCH_LOW);
					animThread.constrainBallToPenaltyArea = true;

					AddThread(animThread);
					Ball._.BallHeld(3, this, playerPlatform.GetBallHeldCalibratedOffset() + pos );	// Attach the ball to the keeper's hands.
					Vector3 hit = (pos + facing * 0.5f).ZeroY() + Vector3x.Y * Ball._.radius;

					Ball._.Stop(hit);
				}
				else {
					animThread = new Player.OneShotAnim_Thread(this, (int) Animations.StaticAnims.CATCH);
					animThread.constrainBallToPenaltyArea = true;

					AddThread(animThread);
					Ball._.BallHeld(3, this, playerPlatform.GetBallHeldCalibratedOffset() + pos );	// Attach the ball to the keeper's hands.
				}

				Master._.SetPossessor(this, true, true);
				SendMessage(Referee._, new Messages.Keeper_HasBall(this));
				yield return animThread._WaitTillComplete_();
			}	
			else {
				Player.OneShotAnim_Thread animThread = null;

				if (Ball._.pos.y < 1f) {
						if (Debugging.DAFn() ) {
							animThread = new Player.OneShotAnim_Thread(this, (int) Animations.StaticAnims.CATCH_LOW, false);
							AddThread(animThread);
						}
						else 	playerPlatform.PlayOneShotCPAnim((int) Animations.StaticAnims.CATCH_LOW);
					}
				else {
						if (Debugging.DAFn() ) {
							animThread = new Player.OneShotAnim_Thread(this, (int) Animations.StaticAnims.CATCH, false);
							AddThread(animThread);
						}
						else 	playerPlatform.PlayOneShotCPAnim((int) Animations.StaticAnims.CATCH);
				}

				if (Debugging.DAFn())
					Referee._.SetLastTouch(this, false, false);		// The keeper touched the ball.
				Ball._.SetVelocity(DeflectBall(Ball._.pos - pos, 1.4f));

				if (Debugging.DAFn())
					yield return animThread._WaitTillComplete_();
				else yield return _WaitForAnimation_();
			}

			// Only a successful catch moves on to holding the ball; after a parry the routine
			// simply ends.
			if (success)
				ReplaceMyself(_KeeperHasBall_());		// ReplaceMyself internally adds a yield return null;
		}


		IEnumerable _KeeperDiveInterrupted_(Player.OneShotAnim_Thread animThread)
		{
			// Cannot interrupt
			animThread.DoNotCatchBall();
			yield return immediate;
			yield return animThread._WaitTillComplete_();
			yield break;
		}
		
		private Vector3 DeflectBall (Vector3 p, float cor)
		{
			Referee._.SetLastTouch(this, false, false);
			// Lift is random in [-0.25, 0.25], tilting the deflection normal up or down.
			float lift = Platform.rand() * 0.5f - 0.25f; // Just to introduce some randomness in there

			Vector3 deflection = (p.ZeroY ().normalized + Vector3x.Y * lift).normalized;
			float vcomp = Vector3.Dot (Ball._.vel, deflection);

			// The ball is only reflected when moving into the surface (negative component). A cor
			// of 1.4 removes 140% of the inward velocity, so the ball bounces back at 0.4 of its
			// inward speed.
			if (vcomp < 0) {
				Vector3 impact = vcomp * deflection;
				return Ball._.vel - cor * impact;
			}
			else
				return Ball._.vel;
		}

		private Vector3 DeflectBall2 (Vector3 p, float cor)
		{
			Referee._.SetLastTouch(this, false, false);
			// Unlike DeflectBall this reflects whatever the sign of the component, with no lift.
			Vector3 deflection = p.normalized;
			float vcomp = Vector3.Dot (Ball._.vel, deflection);
			Vector3 impact = vcomp * deflection;
			return Ball._.vel - cor * impact;
		}

		IEnumerable _KeeperDive_() {
			
			Player.OneShotAnim_Thread animThread = null;
			bool interruptable = false;
			OnInterruptableQuery(delegate() { return interruptable; });
			OnExit(delegate() { Master._.ClearPossessor(this); return true; });
			// On a game stop the dive is handed to a routine that finishes the animation without
			// catching.
			On(typeof(Messages.GameFlow_Stop), delegate(ProcMessage m) { interruptable = true; TerminateSubProc(true); AddProc(_KeeperDiveInterrupted_(animThread)); return true; });
			yield return immediate;

			bool missed = false;

			// Intercept contacts are not caught.
			bool catchBall = (solCopy.flags & 4) == 0;
			bool catchPoint = false;
			Vector3 touchedAt = Vector3.zero;

			// Apparently this is the callback for the frame where the keeper should attempt to catch the ball in the animation.
			AudioManager._.CrowdMiss();
			animThread = new Player.OneShotAnim_Thread (this, solCopy.animIndex, missed ? false : catchBall, false, solCopy.contactIndex,
				delegate(Vector3 p) {

				Vector3 diff = Ball._.pos - p;
				
				// A catch outside our own penalty area is a miss.
				if(!Master.WithinPenaltyArea(Ball._.pos, !captain.playUpwards)) {
					missed = true;
					return false;
				}
				
				catchPoint = true;
				
				float distXZMin = playerAttributes.keeperDiveCatchMinDistXZ;
				float distXZMax = playerAttributes.keeperDiveCatchMaxDistXZ;
				float distYMin = playerAttributes.keeperDiveCatchMinDistY;
				float distYMax = playerAttributes.keeperDiveCatchMaxDistY;
				bool equalXZ = distXZMin == distXZMax;
				bool equalY = distYMin == distYMax;
				// in any event, we need to make sure they aren't equal
				if (equalXZ) distXZMax = distXZMin+1.0f;
				if (equalY) distYMax = distYMin+1.0f;

				float maxCatch;	
						      // Both values run from 0 to 1 across the band: below 0 is inside
						      // catch reach, above 1 is out of reach.
						      maxCatch = (diff.ZeroY().magnitude - distXZMin) / (distXZMax - distXZMin);
				float maxCatchY = (diff.y      .Magnitude() - distYMin ) / (distYMax - distYMin );
				
				if(maxCatch < 0 && maxCatchY < 0) {
					// Caught the ball
					if (Debugging.DAFy ()) {
						if( Vector3.Dot(facing, Ball._.pos - p) < 0 ) {
							touchedAt = Ball._.prevPos;
						}
						else {
							touchedAt = Ball._.pos;
						}
					}

					Referee._.SetLastTouch(this, false, false);
					return true;
				}
				
				if(maxCatch > 1 || maxCatchY > 1 || equalXZ || equalY) {
					missed = true;
					return false;
				}
				
				// No definite answer, we have to deflect it.
				maxCatch = Mathf.Clamp01(maxCatch);
				maxCatchY = Mathf.Clamp01(maxCatchY);
				// v is the normalised distance inside the band, from 0 to 1. The deflection cor is
				// 1.5·(1−v), so near misses are parried harder.
				float v = Mathf.Sqrt(maxCatch*maxCatch + maxCatchY*maxCatchY) / Mathf.Sqrt(2.0f);
				const float throwVelocity = 1.5f;

				float y = throwVelocity*(1.0f - v);

				if (y >= 0) {
					Ball._.SetVelocity(DeflectBall(diff, y));
					Ball._.SetAngularVelocity (Platform.Random (-1f, 1f, -1f, 1f, -1f, 1f) * 50f);
					Referee._.SetLastTouch(this, false, false);
				}   
				
				missed = true;		
				// Wait for the animation to finish and then terminate	
				return false;	// Returning true here made keepers unable to touch the ball
			});
			animThread.constrainBallToPenaltyArea = true;
			

			AddThread(animThread);

			bool didWeTouchBall=false;
			while (Loop()) {
				if(touchingBall) {
					didWeTouchBall = true;
					touchedAt = Ball._.pos;
				}
				
				// Another touch after the save decision leaves the dive unable to catch.
				if(Ball._.lastBallTouch > saveDecisionTime) {
					animThread.DoNotCatchBall();
					yield return _KeeperMissedBall_(animThread);
					yield break;
				}
				
				if (catchPoint) break;
				yield return null;
			} // Loop.


			if (!missed) {
				if (catchBall) {
					Master._.SetPossessor(this, true, true);	// Sets up the possessor detection in FixedUpdate.
					SendMessage (Referee._, new Messages.Keeper_HasBall(this));
					yield return animThread._WaitTillComplete_(); // land exactly before adding next thread
					
					playerPlatform.AnimNormal();

					// Make sure the keeper lands on the ground.
					pos = pos.ZeroY();
					
					interruptable = true;
					yield return _KeeperHasBall_();
				} else {
					// We still try to deflect it -- this is so the AI keeper looks more natural because he may hit it with his feet!
					Ball._.SetVelocity(DeflectBall(touchedAt - (pos + Vector3x.Y) + facing * 0.25f, 1.4f));
					if(!Captain.away.noPlayers)		// No crowd sound effect when the away team does not exist.
					  AudioManager._.CrowdMiss();		// Crowd sound effect
					yield return _KeeperMissedBall_(animThread);
				}
			} else {		// The keeper did not catch the ball -- deflect it if he touched it.
				if(didWeTouchBall)
					Ball._.SetVelocity(DeflectBall(touchedAt - (pos + Vector3x.Y), 1.4f));					
				yield return _KeeperMissedBall_(animThread);
			}
		}
		
		public IEnumerable _KeeperReceivePass_()
		{
			OnExit(delegate() { Master._.ClearPossessor(this); return true; });
			AddThread(new ChooseAction(this));
			
			yield return initialised;
			
			Master._.SetPossessor(this, true, true);
			yield return _KeeperChaseBall_();
			// After the chase sub-routine returns, the chase starts again.
			ReplaceMyself(_KeeperChaseBall_());
		}
		
		
		
	}
}
