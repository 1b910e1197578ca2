/*
 * Per-player AI routines for a ball game: small recorders that stamp a decision into the captain's
 * lastAIDecision, predicates for shooting and pitch edges, and coroutine procedures that carry out
 * shots, clearances, passes, pass reception, close dribbling and goalkeeper actions. Each
 * procedure is an IEnumerable that yields ProcThread.initialised before its body and then yields
 * once per frame. _TouchingBallAI_ reads the captain's lastAIDecision, copies it into
 * finalAIDecision and hands over to _AIPass_, _AIClear_ or _AIShoot_, which set busy while they
 * run and clear it on exit. _AIPass_ rewrites finalAIDecision.aiPassPoint, stamps aiPassStart and
 * makes the receiver possessor before messaging it, and _ReceivePassAI_ reads those same fields.
 * Master's possessor and the Referee's last touch are updated around every kick.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using System;
using Vectrosity;

using static Game.Messages;
using System.Diagnostics;

namespace Game {
    /// <summary>
    /// Player logic.
    /// </summary>
    public partial class Player : Entity {
        /// <summary>
        /// Stamps Clear with owner, game time and frame; _TouchingBallAI_ drops a decision owned by
        /// another player or older than 2 seconds.
        /// </summary>
        void ClearDecision() {
            captain.lastAIDecision.decision = Action.Clear;
            captain.lastAIDecision.aiOwner = this;
            captain.lastAIDecision.aiDecisionTime = Platform.gameTime;
            captain.lastAIDecision.aiDecisionFrame = Frame.frameCount;
        }
        /// <summary>
        /// Same stamping as ClearDecision, but for Shoot.
        /// </summary>
        void ShootDecision() {
            captain.lastAIDecision.decision = Action.Shoot;
            captain.lastAIDecision.aiOwner = this;
            captain.lastAIDecision.aiDecisionTime = Platform.gameTime;
            captain.lastAIDecision.aiDecisionFrame = Frame.frameCount;
        }
        /// <summary>
        /// Re-issues a full-pace dribble decision every frame with no search.
        /// </summary>
        private IEnumerable _ChooseAction_DribbleCalibration_() {
            yield return ProcThread.initialised;
            while(Loop()) {
                DribbleDecision(pace);
                yield return null;
            }
        }

        /// <summary>
        /// Tries an intercept search at full pace first, then at 0.75 pace with the last argument
        /// raised from 7 to 31, dribbling at whichever pace succeeded.
        /// </summary>
        private IEnumerable _ChooseAction_DribbleTest_() {
            yield return ProcThread.initialised;
            while(Loop()) {
                Vector3 target = captain.targetGoalPosition;
                AIActionLogic.currentPlayerDebug = this;
                yield return AIActionLogic._InterceptTimeSearch_(this, pace, 0.1f, 0, 7);
                // A non-negative found marks a successful search.
                if(AIActionLogic.dribbleSearchState.found >= 0) {
                    DribbleDecision(pace);
                    yield return null;
                    continue;
                }
                yield return AIActionLogic._InterceptTimeSearch_(this, pace * 0.75f, 0.1f, 0, 31);
                if(AIActionLogic.dribbleSearchState.found >= 0) {
                    DribbleDecision(pace * 0.75f);
                    yield return null;
                }
                NoDecision();
                yield return null;
                continue;
            }
        }
        /// <summary>
        /// Within 12 units of the target goal this is always true. Farther out, a random check runs
        /// at most once per 0.25 s of game time and is only true on that frame. Example: at 20
        /// units dist becomes 8, so besides the first draw being under 0.5, the second draw raised
        /// to the 4th power times 30 must exceed 8, i.e. the draw must be above about 0.72. Beyond
        /// 42 units (dist 30 after the subtraction) it is never true.
        /// </summary>
        bool ShouldIShoot() {
            float dist = (pos - captain.targetGoalPosition).magnitude;
            if(dist < 12) {
                return true;
            }
            dist -= 12;
            if(Platform.gameTime - lastShootCheck > 0.25f) {
                lastShootCheck = Platform.gameTime;
                if(dist < 30f && Platform.rand() < 0.5f && Mathf.Pow(Platform.rand(), 4) * 30 > dist) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// A fixed 20-unit radius, with no randomness or rate limit, unlike ShouldIShoot.
        /// </summary>
        bool ShouldIShootInsteadOfClear() {
            float dist = (pos - captain.targetGoalPosition).magnitude;
            if(dist < 20f) {
                return true;
            }
            return false;
        }
        /// <summary>
        /// With the Conditional attribute, calls and their argument evaluation are dropped unless
        /// DEBUG_FACILITIES is defined.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG_FACILITIES")]
        public void LogDebugMessage(string s) {
            playerPlatform.LogDebugMessage(s);
        }
        /// <summary>
        /// The margin is passed straight to Master.WithinPitchBounds, which decides its sign
        /// convention.
        /// </summary>
        public bool IsOutsidePitch(float margin = 0) {
            return !Master.WithinPitchBounds(pos, margin);
        }
        public bool IsGoingOutsidePitch(float margin = 0.2f) {
            return IsGoingOutsidePitch(vel, margin);
        }
        /// <summary>
        /// A player already outside counts as going out. Otherwise each axis measures the gap to
        /// the boundary on the player's own side: pitchWidth*sign(x) - x. Example with pitchWidth
        /// 30 and x 29.9: the gap is 0.1, under the 0.2 default, so positive velocity.x counts as
        /// heading out. Mathf.Sign returns 1 for zero, so a zero velocity component counts as
        /// moving toward the positive side.
        /// </summary>
        public bool IsGoingOutsidePitch(Vector3 velocity, float margin = 0.2f) {
            if(IsOutsidePitch()) {
                return true;
            }
            float dist = Tunables.pitchWidth * Mathf.Sign(pos.x) - pos.x;
            if(Mathf.Abs(dist) < margin) {
                if(Mathf.Sign(velocity.x) == Mathf.Sign(dist)) {
                    return true;
                }
            }
            dist = Tunables.pitchLength * Mathf.Sign(pos.z) - pos.z;
            if(Mathf.Abs(dist) < margin) {
                if(Mathf.Sign(velocity.z) == Mathf.Sign(dist)) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Aims either at the centre of the goal or past the keeper's projected position toward a
        /// post. It then adds height, aim and swerve randomness, turns, traps for 0.2 s and kicks.
        /// busy stays true until the procedure exits. miss forces a height of 5, and noPause skips
        /// the 0.25 s wait after the kick.
        /// </summary>
        private IEnumerable _AIShoot_(bool sendMessage=true, bool miss=false, bool noPause=false) {
            OnExit(delegate {
                busy = false;
                return true;
            });
            busy = true;
            yield return ProcThread.initialised;
            // team[0] is treated as the opposing goalkeeper.
            Player goalkeeper = captain.other.team[0];
            // The keeper counts as behind when its |z| is smaller than the shooter's, or when it
            // is at positive z while the other side plays upwards; then the shot goes at the goal
            // centre.
            bool goalieBehind = Mathf.Abs(goalkeeper.pos.z) < Mathf.Abs(pos.z) || (goalkeeper.pos.z > 0 && captain.other.playUpwards);
            Vector3 centre = captain.targetGoalPosition;
            Vector3 target;
            Vector3 D;
            if(!goalieBehind) {
                // The keeper is projected 0.5 s ahead, flattened onto the goal line and clamped
                // between the posts; the two bounds are the posts pulled 0.1 inward.
                Vector3 keeperProjection = captain.other.team[0].pos + captain.other.team[0].vel * 0.5f;
                Vector3 goalBoundsA = centre + Vector3x.X * (-Tunables.goalHalfWidth + 0.1f);
                Vector3 goalBoundsB = centre + Vector3x.X * (Tunables.goalHalfWidth- 0.1f);
                keeperProjection.z = captain.targetGoalPosition.z;
                keeperProjection.x = Mathf.Clamp(keeperProjection.x, -Tunables.goalHalfWidth, Tunables.goalHalfWidth);
                bool leftSide = Vector3x.CrossY(keeperProjection - pos, goalBoundsA - pos) < 0;
                bool rightSide = Vector3x.CrossY(keeperProjection - pos, goalBoundsB - pos) > 0;
                // The CrossY sign says which side of the shooter-to-keeper line the goal centre
                // lies on. The direction is then slerped from the keeper toward the post on that
                // side, with 0 aiming at the keeper and 1 at the post.
                bool betweenKeeperAndCentre = Vector3x.CrossY(keeperProjection - pos, centre - pos) > 0;
                if(betweenKeeperAndCentre) {
                    D = Vector3.Slerp(keeperProjection - pos, goalBoundsB - pos, (Platform.RandNorm(3) + 1) / 2).Round(1000);
                } else {
                    D = Vector3.Slerp(keeperProjection - pos, goalBoundsA - pos, (Platform.RandNorm(3) + 1) / 2).Round(1000);
                }
                // Parallel lines give NaN, and a crossing wider than the pitch is replaced by the
                // touchline point on the goal line on the side D points to.
                target = Intersects.LineLineIntersect(pos, D, captain.targetGoalPosition, Vector3x.X);
                if(double.IsNaN(target.x) || Mathf.Abs(target.x) > Tunables.pitchWidth) {
                    target = new Vector3(Mathf.Sign(D.x) * Tunables.pitchWidth, 0, captain.targetGoalPosition.z);
                }
            } else {
                target = centre;
            }
            // Height is centred on a third of the goal height.
            target.y = Platform.randPlusMinus(Tunables.goalHeight /3) + Tunables.goalHeight/3;
            if(miss) {
                target.y = 5;
            }
            D = target - pos;
            // The yaw error is RandNorm of the XZ error attribute times 45 degrees. The pitch
            // error is applied about the horizontal perpendicular P of the already-yawed
            // direction. The two swerve parts, vertical and sideways, are each RandNorm(6) times
            // 300, and are combined into W for ShootBall.
            float deviation = Platform.RandNorm(playerAttributes.shootingDirectionalErrorXZ) * 45;
            float deviationy = Platform.RandNorm(playerAttributes.shootingDirectionalErrorY) * angularVelocitySlowsownFactor;
            float swerve = Platform.RandNorm(6) * 300;
            float swervey = Platform.RandNorm(6) * 300;
            // WP is taken from the undeviated direction, so the sideways swerve axis ignores the
            // aim error.
            Vector3 WP = (Vector3.Cross(D, Vector3.up)).normalized;
            Vector3 W = Vector3.up * swervey + WP * swerve;
            D = Quaternion.Euler(0, deviation, 0) * D;
            Vector3 P = (Vector3.Cross(D, Vector3.up)).normalized;
            D = Quaternion.AngleAxis(deviationy, P) * D;
            target = pos + D;
            float dist = D.magnitude;
            Vector3 perp = D.Rot90().normalized;
            // facing is only changed for a direction longer than 0.01, which avoids normalizing a
            // near-zero vector.
            if(dist > 0.01f) {
                facing = D.ZeroY().normalized;
            }
            yield return _TrapAI_(0.2f);
            playerPlatform.AnimGoalKick();
            Referee.@_.SetLastTouch(this, true, true);
            // The second argument scales with distance: a 52-unit shot passes 2, a 13-unit shot
            // 0.5.
            Ball.@_.ShootBall(target, dist / 26, W);
            // Possession is cleared right after the kick; LosePossession is only sent after the
            // optional pause.
            Master.@_.ClearPossessor(this);
            if(!noPause) {
                yield return _PauseWait_(0.25f, true, true);
            }
            if(sendMessage) {
                SendMessage(this, new Messages.LosePossession());
            }
        }
        /// <summary>
        /// Picks a point near the target goal, up to 25 units either side in x, offset 13 units in
        /// z (negative when the captain plays upwards) plus up to 5 more. It clamps the kick to 60
        /// units, then sends the ball to the midpoint of that vector at a height that grows with
        /// distance from the goal.
        /// </summary>
        void ClearKick() {
            Vector3 target = captain.targetGoalPosition + new Vector3(Platform.randPlusMinus(25f), 0, (captain.playUpwards ? -1 : 1) * 13 + Platform.randPlusMinus(5f));
            Vector3 D = pos - captain.targetGoalPosition;
            if(D.magnitude < 25f) {
                target.x *= 0.2f;
                target.y = 2;
            }
            float gap = (target - pos).magnitude;
            if(gap < 30) {
                // When the target is under 30 units away, it is mirrored across x = 0 to kick
                // toward the other side.
                target.x *= -1;
            }
            Vector3 v = Vector3.ClampMagnitude(target - pos, 60);
            target = pos + v;
            float dist = v.magnitude;
            Vector3 perp = v.Rot90().normalized;
            if(dist > 0.01f) {
                facing = v.ZeroY().normalized;
            }
            playerPlatform.AnimKick();
            target = (target - pos) / 2 + pos;
            // Height = clamp01((d-15)/35)^2 * 4 + 1 plus up to 3 either way. Example: d = 50 gives
            // 1*4+1 = 5, and d at or below 15 gives 1, before the random part.
            target.y = Mathf.Clamp01((Vector3.Distance(pos, captain.targetGoalPosition) - 15) / 35f) * Mathf.Clamp01((Vector3.Distance(pos, captain.targetGoalPosition) - 15) / 35f) * 4 + 1 + Platform.randPlusMinus(3);
            float t = (target - pos).magnitude / 25f;
            // The flight time is distance over 25. The third argument mixes up to 80 along the
            // kick's perpendicular with up to 40 upward.
            Ball.@_.ShootBall(target, t, perp * Platform.randPlusMinus(80) + Vector3.up * Platform.randPlusMinus(40));
        }
        /// <summary>
        /// Same sequence as _AIShoot_, with ClearKick as the kick: trap for 0.2 s, last touch,
        /// kick, clear possession, wait 0.5 s, then optionally send LosePossession. OnExit restores
        /// the normal animation and busy.
        /// </summary>
        private IEnumerable _AIClear_(bool sendMessage=true) {
            OnExit(delegate {
                playerPlatform.AnimNormal();
                busy = false;
                return true;
            });
            busy = true;
            yield return ProcThread.initialised;
            yield return _TrapAI_(0.2f);
            Referee.@_.SetLastTouch(this, true, true);
            ClearKick();
            Master.@_.ClearPossessor(this);
            yield return _PauseWait_(0.5f, true, true);
            if(sendMessage) {
                SendMessage(this, new Messages.LosePossession());
            }
        }
        private IEnumerable _AIPass_() {
            OnExit(delegate {
                playerPlatform.AnimNormal();
                busy = false;
                return true;
            });
            busy = true;
            yield return ProcThread.initialised;
            // FacePosition uses the intended point, before any error is applied.
            Vector3 target = captain.finalAIDecision.aiPassPoint;
            Vector3 D = target - Ball.@_.pos;
            FacePosition(target);
            // The direction error is RandNorm of the attribute times 45 degrees about the
            // vertical. The length changes by RandNorm times 30 percent, so a strength error of
            // 0.5 RandNorm makes the pass 15 percent longer.
            D = Quaternion.AngleAxis(Platform.RandNorm(playerAttributes.passingDirectionalError) * 45, Vector3.up) * D;
            float len = D.magnitude * (1 + (Platform.RandNorm(playerAttributes.passingStrengthError) * 0.3f));
            D = D.normalized * len;
            // The receiver reads aiPassPoint, so it is overwritten with the point the ball will
            // really be sent to.
            captain.finalAIDecision.aiPassPoint = Ball.@_.pos + D;
            // The wind-up before the kick is (RandNorm(3)+1) times passingTime.
            float t = (Platform.RandNorm(3) + 1) * playerAttributes.passingTime;
            yield return _TrapAI_(t);
            playerPlatform.AnimKick();
            Vector3 pp = Ball.@_.pos + D;
            // aiPassTime is unchanged, so a lengthened pass travels faster to arrive in the same
            // time.
            Ball.@_.ShootBall(pp, captain.finalAIDecision.aiPassTime, Vector3.zero);
            captain.finalAIDecision.aiPassStart = Platform.gameTime;
            Master.@_.ClearPossessor(this);
            // The receiver is made possessor before the ball arrives, and before the message,
            // because _ReceivePassAI_ throws if Master's possessor is not itself.
            Master.@_.SetPossessor(captain.finalAIDecision.aiPassReceiver, false, true);
            SendMessage(captain.finalAIDecision.aiPassReceiver, new ReceivePass());
            yield return _Pause_(0.2f);
            SendMessage(this, new Messages.LosePossession());
        }
        /// <summary>
        /// Sets passInProgress for as long as the procedure runs. It first runs to the pass point
        /// at the speed needed to arrive on time, then falls back to chasing the intercept or the
        /// ball. It ends on touching the ball, or 3 s after the chase phase has begun.
        /// </summary>
        private IEnumerable _ReceivePassAI_() {
            OnExit(delegate {
                captain.passInProgress = false;
                return true;
            });
            yield return ProcThread.initialised;
            captain.passInProgress = true;
            float aiPassStart = 0;
            float aiPassTime = 0;
            Vector3 aiPassPoint = Vector3.zero;
            // The pass fields are copied once, so later changes to finalAIDecision do not move
            // this run.
            aiPassStart = captain.finalAIDecision.aiPassStart;
            aiPassTime = captain.finalAIDecision.aiPassTime;
            aiPassPoint = captain.finalAIDecision.aiPassPoint;
            // pass in progress - ball intersects player or ball is close and decelerating
            float startTime = Platform.gameTime;
            bool headingToTarget = true;
            while(Loop()) {
                if(Master.@_.currentPossessor != this) {
                    throw new Exception("ERROR: possessor master is not in sync: " + captain.side + " " + spot);
                }
                if(touchingBall) {
                    Referee.@_.SetLastTouch(this, false, true);
                    startTime = Platform.gameTime;
                    yield break;
                }
                if(headingToTarget) {
                    float remainingTime = (aiPassStart + aiPassTime) - Platform.gameTime;
                    if(remainingTime <= 0) {
                        LogMessage("    headingToTarget now false - did not get to point in time");
                        headingToTarget = false;
                    } else {
                        // The required speed is the remaining distance over the remaining time: 6
                        // units with 0.5 s left asks for 12 units/s.
                        float speed = (aiPassPoint - pos).magnitude / remainingTime;
                        float d = RunTowards(aiPassPoint, speed);
                        // The target run ends early once within 0.5 units, provided an intercept
                        // exists.
                        if(interceptTime > 0 && d < 0.5f) {
                            LogMessage("    headingToTarget now false");
                            headingToTarget = false;
                        }
                    }
                }
                if(!headingToTarget) {
                    UpdateInterceptCalculationNow();
                    if(interceptTime > 0) {
                        LogMessage("    run to intercept");
                        RunTowards(interceptPosition);
                    } else {
                        LogMessage("    run to ball0");
                        RunTowards(Ball.@_.pos);
                    }
                    if(Platform.gameTime - startTime > 3f) {
                        // The message string is only built when logging is enabled.
                        LogMessage(Configuration.disableLogMessages ? string.Empty : "    exit ballDistance: "  + ballDistance + ", time: " + (Platform.gameTime - startTime));
                        break;
                    }
                }
                yield return null;
            }
        }
        /// <summary>
        /// Runs while the player is touching the ball. At most every 0.25 s of game time it reads
        /// the captain's latest decision: dribble and strafe only set the stick direction and speed
        /// and keep going, while pass, clear and shoot hand over to a kick procedure and end.
        /// Between decisions it steers toward the stick and keeps the ball close. A KnockedYou
        /// message aborts the current sub-procedure and starts _PossessorKnocked_.
        /// </summary>
        private IEnumerable _TouchingBallAI_() {
            On(typeof(Messages.KnockedYou), delegate(ProcMessage m) {
                var message = (Messages.KnockedYou)m;
                Player knocker = message.knocker;
                TerminateSubProc(true);
                AddProc(_PossessorKnocked_(0.5f, knocker));
                return true;
            });
            OnExit(delegate {
                currentMaxSpeed = pace * 1;
                return true;
            });
            Referee.@_.SetLastTouch(this, false, true);
            yield return ProcThread.initialised;
            bool previousSticky = false;
            Referee.@_.SetLastTouch(this, false, true);
            float touchStartTime = Platform.gameTime;
            while(Loop()) {
                bool strafe = false;
                // The procedure ends once the ball is farTouch + 0.5 away or at least farTouchY
                // high.
                if(ballDistance >= Tunables.farTouch + 0.5f || Ball.@_.pos.y >= Tunables.farTouchY) {
                    yield break;
                }
                if(Master.@_.currentPossessor != this) {
                    throw new Exception("ERROR: possessor master is not in sync");
                }
                // The gate uses the captain's lastAIDecisionTime, which each handled branch
                // restamps, so a kept decision is re-read every 0.25 s.
                if((Platform.gameTime - captain.lastAIDecisionTime).Round(1000) > 0.25f) {
                    // A decision with a different non-null owner is dropped; one older than 2 s is
                    // treated as None without being overwritten.
                    if(captain.lastAIDecision.aiOwner != this && captain.lastAIDecision.aiOwner != null) {
                        captain.lastAIDecision.decision = Action.None;
                    }
                    Action a = captain.lastAIDecision.decision;
                    if (Platform.gameTime - captain.lastAIDecision.aiDecisionTime > 2){
                        a = Action.None;
                    }
                    switch (a) {
                    case Action.Strafe:
                        // Both movement branches steer toward aiPassPoint at aiDribbleSpeed.
                        // Strafe keeps facing and rotates the velocity instead; Dribble sets
                        // previousSticky for DribbleBallKick.
                        aiStick = (captain.lastAIDecision.aiPassPoint - pos).normalized;
                        aiSpeed = captain.lastAIDecision.aiDribbleSpeed;
                        captain.lastAIDecisionTime = Platform.gameTime;
                        captain.lastAIDecisionFrame = Frame.frameCount;
                        captain.lastAIDecision.decision = a;
                        captain.finalAIDecision = captain.lastAIDecision;
                        strafe = true;
                        break;
                    case Action.Dribble:
                        aiStick = (captain.lastAIDecision.aiPassPoint - pos).normalized;
                        aiSpeed = captain.lastAIDecision.aiDribbleSpeed;
                        captain.lastAIDecisionTime = Platform.gameTime;
                        captain.lastAIDecisionFrame = Frame.frameCount;
                        captain.lastAIDecision.decision = a;
                        captain.finalAIDecision = captain.lastAIDecision;
                        previousSticky = true;
                        break;
                    case Action.None:
                        // With no usable decision, the player traps for 0.25 s and gives up this
                        // touch.
                        yield return _TrapAI2_(0.25f);
                        yield break;
                    case Action.Pass:
                        // The pass only happens if the receiver is interruptible; otherwise the
                        // touch ends without a kick.
                        if(captain.lastAIDecision.aiPassReceiver.interruptible) {
                            captain.lastAIDecision.decision = Action.None;
                            captain.lastAIDecisionTime = Platform.gameTime;
                            // Copying into finalAIDecision before the hand-off matters because
                            // _AIPass_ reads aiPassPoint, aiPassTime and aiPassReceiver from
                            // there.
                            captain.lastAIDecisionFrame = Frame.frameCount;
                            captain.lastAIDecision.decision = a;
                            captain.finalAIDecision = captain.lastAIDecision;
                            yield return _AIPass_();
                        }
                        yield break;
                    case Action.Clear:
                        captain.lastAIDecision.decision = Action.None;
                        captain.lastAIDecisionTime = Platform.gameTime;
                        captain.lastAIDecisionFrame = Frame.frameCount;
                        captain.lastAIDecision.decision = a;
                        captain.finalAIDecision = captain.lastAIDecision;
                        yield return _AIClear_(true);
                        yield break;
                    case Action.Shoot:
                        captain.lastAIDecision.decision = Action.None;
                        captain.lastAIDecisionTime = Platform.gameTime;
                        captain.lastAIDecisionFrame = Frame.frameCount;
                        captain.lastAIDecision.decision = a;
                        captain.finalAIDecision = captain.lastAIDecision;
                        yield return _AIShoot_();
                        yield break;
                    default:
                        throw new Exception("Unhandled AI decision");
                    }
                }
                if(ballDistance > Tunables.@_.dribbling.disengageDistance) {
                    break;
                }
                // The target velocity is fixed here, and the inner loop compares against it.
                Vector3 velocity = aiStick * aiSpeed;
                // Each frame the facing turns by at most 0.2 radians toward the stick, and the
                // loop stops once within 5 degrees. In strafe mode the velocity direction is
                // turned instead. The loop also stops when velocity is within 0.1 of the target,
                // or when the ball is no longer touching.
                while (Loop()) {
                    if (!touchingBall) {
                        yield break;
                    }
                    if(!strafe) {
                        if (aiStick.magnitude > 0.01f) {
                            facing = Vector3.RotateTowards(facing, aiStick, 0.2f, 1f).normalized;
                        }
                        if (Vector3.Angle(facing, aiStick) < 5) {
                            InputMoveRunAI(aiSpeed, facing, false);
                            break;
                        } else {
                            InputMoveRunAI(aiSpeed, facing, false);
                        }
                    } else {
                        Vector3 D = vel.normalized;
                        if (aiStick.magnitude > 0.01f) {
                            D = Vector3.RotateTowards(D, aiStick, 0.2f, 1f).normalized;
                        }
                        InputMoveRunAI(aiSpeed, D, true);
                    }
                    if ((velocity - vel).magnitude < 0.1f) {
                        break;
                    }
                    DribbleBallKick(ref previousSticky, 1, 1);
                    yield return null;
                }
                if(ballDistance > Tunables.@_.dribbling.disengageDistance) {
                    break;
                }
                // After steering, one more DribbleBallKick with 0 as its second argument; the
                // touch ends if its returned distance passes disengageDistance.
                float dist = DribbleBallKick(ref previousSticky, 0, 1);
                if(dist > Tunables.@_.dribbling.disengageDistance) {
                    break;
                }
                yield return null;
            }
            currentMaxSpeed = pace * 1;
        }
        /// <summary>
        /// Under 6 the result is a flat 0.2. Otherwise x is clamped to 6..15 and mapped linearly
        /// (0.992 at 6, 1.235 at 15), then multiplied by 1 + height/3. Example: x = 10 and height
        /// 1.5 give 1.1 * 1.5 = 1.65.
        /// </summary>
        public float TimeToNextTouch(float x, float ballHeight) {
            if(x < 6) {
                return 0.2f;
            }
            x = Mathf.Clamp(x, 6, 15);
            float timeScale = 0.027f * x + 0.83f;
            float f = 1 + ballHeight / 3;
            return timeScale * f;
        }
        /// <summary>
        /// Loops forever. When the ball is on the keeper's side it delegates to _KeeperChaseBall2_;
        /// otherwise it returns to the captain's tactical position, stops and faces the ball. The
        /// Player_GoToBaseState handler only returns true.
        /// </summary>
        public IEnumerable _KeeperChaseBall_() {
            On(typeof(Messages.Player_GoToBaseState), delegate(ProcMessage m) {
                return true;
            });
            OnExit(delegate {
                playerPlatform.AnimNormal();
                return true;
            });
            yield return ProcThread.initialised;
            while(true) {
                bool ballSideOfGoal = false;
                // With playUpwards the ball's side is z < 0; without it the side is z >= 0.
                ballSideOfGoal = Ball.@_.pos.z < 0 ^ !captain.playUpwards;
                if(ballSideOfGoal) {
                    yield return _KeeperChaseBall2_();
                } else {
                    Vector3 D = captain.GetTacticalPosition(this);
                    float dist = RunTowardsAndStop(D, false, 5);
                    if(dist < 0.1f) {
                        vel = Vector3.zero;
                        FaceBall();
                    }
                }
                yield return null;
            }
        }
        /// <summary>
        /// Picks the dive animation whose contact point lands closest to where the ball crosses the
        /// keeper's lateral line, then plays it. The procedure answers the interruptible query with
        /// false.
        /// </summary>
        public IEnumerable _KeeperPanicDive_() {
            OnInterruptableQuery(delegate {
                return false;
            });
            yield return ProcThread.initialised;
            float dist = 999999;
            int best = -1;
            // perp is taken from the facing before it may be snapped below, so the crossing uses
            // the old facing.
            Vector3 perp = Vector3.Cross(facing, Vector3.up);
            Vector3 target = Intersects.LineLineIntersect(Ball.@_.pos, Ball.@_.vel, pos, perp);
            // Within 3 units of the goal the other side attacks, facing snaps to straight up or
            // down the pitch.
            if(Mathf.Abs(captain.other.targetGoalPosition.z - pos.z) < 3) {
                if(captain.playUpwards) {
                    facing = Vector3.forward;
                } else {
                    facing = -Vector3.forward;
                }
            }
            // A ball at rest or moving parallel to the lateral line gives no crossing (NaN or
            // infinite parts), so the ball itself is the target then.
            if(!float.IsFinite(target.sqrMagnitude) || Vector3.Dot(target - Ball.@_.pos, Ball.@_.vel) < 0) {
                target = Ball.@_.pos;
            }
            // Each contact position is rotated into the keeper's facing and offset by pos. best
            // starts at -1, so orderedContacts needs at least one entry.
            for(int i = 0; i < UAnimData.orderedContacts.Length; i++) {
                int idx = UAnimData.orderedContacts[i];
                var contactWorldPos = (UAnimData.mDB.contacts[idx].position).QuatAppliedTo(Quat.LookAt(facing.ToVec3(), Vec3.up)) + this.pos.ToVec3();
                float contactDistance = Vector3.Distance(ExtensionMethods.ToVector3(contactWorldPos), target);
                if(contactDistance < dist) {
                    dist = contactDistance;
                    best = idx;
                }
            }
            var animThread = new OneShotAnim_Thread(this, UAnimData.mDB.contacts[best].animIdx);
            AddThread(animThread);
            while(Loop()) {
                if(animThread.isCompleted) {
                    break;
                }
                // During the dive, a ball below 2 high and within 0.75 is deflected once with
                // strength 1.4; the second loop just waits for the animation to finish.
                if(Ball.@_.pos.y < 2 && ballDistance < 0.75f) {
                    Ball.@_.SetVelocity(DeflectBall(Ball.@_.pos - pos, 1.4f));
                    break;
                }
                yield return null;
            }
            while(Loop()) {
                if(animThread.isCompleted) {
                    break;
                }
                yield return null;
            }
            //If we dont do this then we will still be in Animation node.
            playerPlatform.AnimNormal();

        }


        /// <summary>
        /// True when the other side has a joystick player within 2 units of the ball and the ball
        /// is below 2 high.
        /// </summary>
        bool ballCloseToYHumanControlledPlayer {
            get {
                return captain.other.joyPlayer != null && captain.other.joyPlayer.ballDistance < 2 && Ball.@_.pos.y < 2;
            }
        }
        /// <summary>
        /// True when an opponent within 10 units reaches the ball first and would meet it between
        /// heights 1.5 and 3. With decision PanicDive, the check only counts if that opponent also gets
        /// there before the stored solution and at least 5 units away from it.
        /// </summary>
        bool HeaderDangerCheck() {
            // ballTimeNow defaults to this player's interceptTime; if the search thread holds a
            // best solution, that solution's time replaces it.
            bool found = false;
            UAnimData.Solution bestSolution = UAnimData.SearchThread.@_.bestSolution;
            float ballTimeNow = interceptTime;
            if(bestSolution != null) {
                ballTimeNow = UAnimData.SearchThread.@_.bestSolution.ballTimeNow;
            }
            // Chasers start at team[1], skipping the keeper slot used elsewhere as team[0], and
            // continue until GetNextPlayer returns null.
            Player chaser = captain.other.team[1];
            while(chaser != null) {
                // A negative ballTimeNow lets every chaser qualify on time.
                if(ballTimeNow < 0 || chaser.interceptTimeXZ < ballTimeNow) {
                    if(chaser.ballDistance < 10f) {
                        var dangerBallPosition = Ball.@_.FuturePosition(chaser.interceptTimeXZ);
                        // Debugging.DAFy() bypasses the upper height limit of 3.
                        if(dangerBallPosition.y < 3 || Debugging.DAFy()) {
                            if(dangerBallPosition.y > 1.5f) {
                                if(decision == (int) Decision.PanicDive) {
                                    if(solCopy.ballTimeNow > chaser.interceptTimeXZ) {
                                        if((solCopy.ballPos - chaser.interceptPositionXZ).magnitude > 5) {
                                            found = true;
                                        }
                                    }
                                } else {
                                    found = true;
                                }
                                // The first chaser whose ball height passes 1.5 ends the search
                                // even when the PanicDive tests fail, leaving found false.
                                break;
                            }
                        }
                    }
                }
                chaser = captain.other.GetNextPlayer(chaser);
            }
            return found;
        }
    }
}
