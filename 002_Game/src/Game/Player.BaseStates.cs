using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Bridge;

namespace Game
{
	public partial class Player : Entity
	{
		/// <summary>What the computer decided the player on the ball does next.</summary>
		public enum Action
		{
			None,
			Strafe,
			Dribble,
			Pass,
			Clear,
			Shoot
		}

		/*****************************************/
		/*            Base behaviour             */
		/*****************************************/

		/// <summary>
		/// Outfield default proc. It holds the handlers that hand the player over to set plays and
		/// open-play roles; when nothing else runs the player is under the joystick, goes after a ball
		/// it possesses, or keeps its tactical position.
		/// </summary>
		public IEnumerable _Base_()
		{
			BaseHandlers();

			yield return initialised;

			while (Loop())
			{
				ClearStaleFlags();

				if (captain.joyPlayer == this)
				{
					yield return _JoystickControl_();
				}
				else if (Master._.currentPossessor == this && !captain.isHuman)
				{
					yield return _InPossessionAI_(false);
				}
				else
				{
					// Only the joystick player holds the ball for a human side.
					Master._.ClearPossessor(this);
					yield return _RunToTacticalPosition_();
				}

				yield return null;
			}
		}

		/// <summary>
		/// Keeper default proc: the same handlers as outfield players, and in open play the keeper
		/// guards the goal, chases balls in its own half, dives, catches and distributes
		/// (_KeeperChaseBall_ and what it runs).
		/// </summary>
		public IEnumerable _KeeperBase_()
		{
			BaseHandlers();

			yield return initialised;

			while (Loop())
			{
				ClearStaleFlags();
				yield return _KeeperChaseBall_();
				yield return null;
			}
		}

		/// <summary>
		/// Flags owned by procs are reset by their exit handlers; back in the base nothing owns them,
		/// so a flag still set is stale (and _RunToTacticalPosition_ refuses to run with it).
		/// </summary>
		bool startSetPlayPending;

		void ClearStaleFlags()
		{
			busy = false;
			joyBlock = false;
			if (captain.joyPlayer != this)
				joyLock = false;
		}

		/// <summary>
		/// Ends whatever runs above the base and starts proc in its place. Possession goes with the
		/// old procs; a set play that needs it claims it again.
		/// </summary>
		bool SwitchTo(IEnumerable proc)
		{
			TerminateSubProc();
			Master._.ClearPossessor(this);
			AddProc(proc);
			return true;
		}

		/// <summary>
		/// The messages captains and the referee send to players, registered by both base procs.
		/// </summary>
		void BaseHandlers()
		{
			// Open play.
			On(typeof(Messages.Player_GoToBaseState), m => { TerminateSubProc(); return true; });

			On(typeof(Messages.ChaseBall), m => SwitchTo(_ChaseBall_()));

			// The keeper still finishing a catch when the referee starts its kick out: kept for
			// _KeeperHasBall_.
			On(typeof(Messages.GameFlow_StartSetPlay), m => { startSetPlayPending = true; return true; });

			On(typeof(Messages.ReceivePass), m =>
			{
				// The passer has already made this player the possessor, so it is kept.
				TerminateSubProc();
				if (isKeeper)
				{
					// A team-mate played it back to the keeper.
					backPassFlag = true;
					AddProc(_KeeperReceivePass_());
				}
				else if (captain.isHuman)
				{
					AddProc(_JoystickControl_(true));
				}
				else
				{
					AddProc(_InPossessionAI_(true));
				}
				return true;
			});

			On(typeof(Messages.LosePossession), m =>
			{
				// Whatever was being done with the ball is over. The joystick player stays under
				// the joystick.
				bool joy = captain.joyPlayer == this;
				TerminateSubProc();
				if (joy)
					AddProc(_JoystickControl_());
				return true;
			});

			On(typeof(Messages.BeginJoytsickControl), m =>
			{
				// Taking the joystick in its own set-up sends this message back; that changes nothing.
				string top = CurrentStateName();
				if (top != "_JoystickControl_" && top != "_JoystickControlSetPlay_" && captain.joyPlayer == this)
				{
					TerminateSubProc();
					AddProc(_JoystickControl_());
				}
				return true;
			});

			On(typeof(Messages.Volley), m =>
			{
				if (captain.joyPlayer == this && !busy)
					AddProc(_Volley_());
				return true;
			});

			On(typeof(Messages.SlideTackled), m =>
			{
				// Brought down: the referee judges the tackle and the player falls.
				SendMessage(Referee._, new Messages.IHaveBeenSlideTackled(this, (Messages.SlideTackled)m, pos));
				TerminateSubProc();
				AddProc(_TackleFall_(m));
				return true;
			});

			// Stoppages.
			On(typeof(Messages.GameFlow_Stop), m => SwitchTo(_Stopped_()));
			On(typeof(Messages.GameFlow_StopTactical), m => SwitchTo(_RunToTacticalPositionInSetPlay_()));
			On(typeof(Messages.Freeze), m => { AddProc(_Freeze_()); return true; });
			On(typeof(Messages.GameFlow_ReceiveBooking), m => { AddProc(_ReceiveBooking_()); return true; });
			On(typeof(Messages.GameFlow_LineUp), m => SwitchTo(_LineUp_()));
			On(typeof(Messages.GameFlow_LeavePitch), m => SwitchTo(_LeavePitch_()));

			On(typeof(Messages.GameFlow_TeleportToTacPosition), m =>
			{
				Vector3 p = ((Messages.GameFlow_TeleportToTacPosition)m).kickoffPos ? captain.GetTacticalPosition_KickOff(this) : captain.GetTacticalPosition(this);
				return SwitchTo(_TeleportTo_(p, true));
			});
			On(typeof(Messages.GameFlow_TeleportToPosition), m =>
			{
				Messages.GameFlow_TeleportToPosition t = (Messages.GameFlow_TeleportToPosition)m;
				return SwitchTo(_TeleportTo_(t.pos, t.faceBall));
			});

			// Set plays.
			On(typeof(Messages.GameFlow_TakeKickOff), m =>
			{
				Messages.GameFlow_TakeKickOff k = (Messages.GameFlow_TakeKickOff)m;
				if (k.kicker == this)
					return SwitchTo(_TakeKickOffOnGo_(k.receiver));
				if (k.receiver == this)
					return SwitchTo(_WaitToReceiveKickOff_(k.kicker));
				return SwitchTo(_RunToKickOffPosition_());
			});
			On(typeof(Messages.GameFlow_DefendKickOff), m => SwitchTo(_RunToKickOffPosition_()));

			On(typeof(Messages.GameFlow_TakeGoalKick), m => SwitchTo(_TakeGoalKick_()));
			On(typeof(Messages.GameFlow_DefendGoalKick), m => SwitchTo(_DefendGoalKick_()));
			On(typeof(Messages.GameFlow_TakeSetGoalKick), m =>
			{
				// The keeper goes to where the referee will put the ball: 8.5 m to the side it went
				// out, 5.2 m out from the goal line.
				Vector3 kickPos = new Vector3(Referee._.setPlayBallPosition.x < 0.0f ? -8.5f : 8.5f, 0.0f, captain.goalPosition.z - Mathf.Sign(captain.goalPosition.z) * 5.2f);
				return SwitchTo(_TakeSetPlayKick_(SetPlayKicks.GoalKick, kickPos));
			});

			On(typeof(Messages.GameFlow_TakeSetPlayKick), m =>
			{
				Messages.GameFlow_TakeSetPlayKick k = (Messages.GameFlow_TakeSetPlayKick)m;
				return SwitchTo(_TakeSetPlayKick_(k.kickType, k.kickPos));
			});
			On(typeof(Messages.GameFlow_SupportSetPlayKick), m =>
			{
				Messages.GameFlow_SupportSetPlayKick k = (Messages.GameFlow_SupportSetPlayKick)m;
				return SwitchTo(_SupportSetPlayKick_(k.kickType, k.kickPos));
			});
			On(typeof(Messages.GameFlow_DefendSetPlayKick), m =>
			{
				Messages.GameFlow_DefendSetPlayKick k = (Messages.GameFlow_DefendSetPlayKick)m;
				return SwitchTo(isKeeper ? _KeeperDefendSetPlayKick_(k.kickType, k.kickPos) : _DefendSetPlayKick_(k.kickType, k.kickPos));
			});
			On(typeof(Messages.GameFlow_LeadWall), m =>
			{
				Messages.GameFlow_LeadWall w = (Messages.GameFlow_LeadWall)m;
				return SwitchTo(_LeadWall_(w.kickPos, w.wallLineUp));
			});
			On(typeof(Messages.GameFlow_JoinWall), m =>
			{
				Messages.GameFlow_JoinWall w = (Messages.GameFlow_JoinWall)m;
				return SwitchTo(_JoinWall_(w.leader, w.offset));
			});

			On(typeof(Messages.GameFlow_TakeThrowIn), m => SwitchTo(_TakeThrowIn_()));
			On(typeof(Messages.GameFlow_SupportThrowIn), m => SwitchTo(_SupportThrowIn_()));
			On(typeof(Messages.GameFlow_DefendThrowIn), m => SwitchTo(_DefendThrowIn_()));
			On(typeof(Messages.GameFlow_TacticalPositionInSetPlay), m => SwitchTo(_RunToTacticalPositionInSetPlay_()));

			On(typeof(Messages.GameFlow_TakeCorner), m => SwitchTo(_TakeCorner_()));
			On(typeof(Messages.GameFlow_SupportCorner), m => SwitchTo(_SupportCorner_()));
			On(typeof(Messages.GameFlow_DefendCorner), m => SwitchTo(_DefendCorner_()));

			// Goals.
			On(typeof(Messages.Player_GoalScorer), m => SwitchTo(_GoalScorerCelebration_()));
			On(typeof(Messages.Player_Celebrate), m => SwitchTo(_GoalCelebration_()));
			On(typeof(Messages.Player_GoalLoss), m => SwitchTo(_Celebration_GoalLoss_()));
			On(typeof(Messages.Player_OwnGoalCelebration), m => SwitchTo(_OwnGoalCelebration_()));

			// Tactic editor.
			On(typeof(Messages.TacticEditor_SelectArea), m => SwitchTo(_TacticEditor_(((Messages.TacticEditor_SelectArea)m).area)));
		}

		/*****************************************/
		/*          Stoppages and flow           */
		/*****************************************/

		/// <summary>
		/// Slows to a halt over time seconds (at once for 0), then stands.
		/// </summary>
		IEnumerable _Stop_(float time)
		{
			yield return immediate;

			Vector3 startVel = vel;
			float start = gameTime;
			while (Loop() && gameTime - start < time)
			{
				vel = startVel * (1.0f - (gameTime - start) / time);
				yield return null;
			}
			vel = Vector3.zero;
		}

		/// <summary>
		/// Play was whistled dead: the player pulls up and watches the ball until sent back to base.
		/// </summary>
		IEnumerable _Stopped_()
		{
			OnExit(() => {
				playerPlatform.AnimNormal();
				return true;
			});

			yield return initialised;

			playerPlatform.AnimNormal();
			yield return _Stop_(0.5f);

			while (Loop())
			{
				FaceBall();
				yield return null;
			}
		}

		/// <summary>
		/// Holds the player still on top of whatever it was doing (the action replay) until UnFreeze.
		/// </summary>
		IEnumerable _Freeze_()
		{
			On(typeof(Messages.UnFreeze), m => {
				TerminateMyself();
				return true;
			});
			On(typeof(Messages.Freeze), m => true);

			yield return initialised;

			while (Loop())
			{
				vel = Vector3.zero;
				yield return null;
			}
		}

		IEnumerable _TeleportTo_(Vector3 p, bool faceBall)
		{
			yield return immediate;

			pos = p.ZeroY();
			vel = Vector3.zero;
			if (faceBall)
				FaceBall();

			yield return _WaitForGo_();
		}

		/// <summary>
		/// Before kick-off both sides line up along the halfway line, 2 m into their own half, the
		/// keeper nearest the touchline the players come on from, facing the camera.
		/// </summary>
		IEnumerable _LineUp_()
		{
			yield return initialised;

			Vector3 target = new Vector3(Tunables.pitchWidth * 0.3f - spot * 2.0f, 0.0f, Mathf.Sign(captain.goalPosition.z) * 2.0f);
			yield return _RunToPosition_(target, -Vector3x.Z);

			yield return _WaitForGo_();
		}

		/// <summary>
		/// At the end of a half the players walk off over the touchline they came on from.
		/// </summary>
		IEnumerable _LeavePitch_()
		{
			OnExit(() => {
				constrainToPitch = true;
				return true;
			});

			// Lets the player leave the pitch. OnExit turns the constraint back on.
			constrainToPitch = false;

			yield return initialised;

			yield return _RunToPosition_(new Vector3(Tunables.pitchWidth + 6.0f, 0.0f, Mathf.Sign(captain.goalPosition.z) * (2.0f + spot)));

			yield return _WaitForGo_();
		}

		/// <summary>
		/// The referee shows the card (the referee has already counted the caution). A player with
		/// more than two half-cautions is sent off: it walks off over the nearest touchline and is
		/// taken out of play, which the referee waits for.
		/// </summary>
		IEnumerable _ReceiveBooking_()
		{
			OnInterruptableQuery(() => {
				return false;
			});
			OnExit(() => {
				playerPlatform.AnimNormal();
				return true;
			});

			yield return initialised;

			yield return _Celebration_Cautioned_();

			if (cautions > 2)
			{
				// Busy keeps the captains from choosing the player for anything on the way off.
				busy = true;
				if (captain.joyPlayer == this)
					captain.ClearJoyPlayer();
				Master._.ClearPossessor(this);
				captain.RemoveChaser(this);
				captain.interceptTimes.Remove(this);
				constrainToPitch = false;

				yield return _RunToPosition_(new Vector3(Mathf.Sign(pos.x) * (Tunables.pitchWidth + 4.0f), 0.0f, pos.z));

				inPlay = false;
				yield return _DoNothing_();
			}
		}

		/// <summary>
		/// Tactic editor: the outfield players stand on their places for the selected area; the
		/// player the captain selects takes the joystick and is walked to its new place.
		/// </summary>
		IEnumerable _TacticEditor_(int area)
		{
			bool move = false;

			On(typeof(Messages.TacticEditor_SelectArea), m => {
				area = ((Messages.TacticEditor_SelectArea)m).area;
				move = false;
				return true;
			});
			On(typeof(Messages.TacticEditor_SelectPlayer), m => {
				if (captain.joyPlayer != this)
				{
					captain.ClearJoyPlayer();
					captain.SetJoyPlayer(this, false);
				}
				return true;
			});
			On(typeof(Messages.TacticEditor_MovePlayer), m => {
				move = true;
				return true;
			});
			On(typeof(Messages.TacticEditor_Stop), m => {
				TerminateMyself();
				return true;
			});
			OnExit(() => {
				if (captain.joyPlayer == this)
					captain.ClearJoyPlayer(false);
				playerPlatform.AnimNormal();
				return true;
			});

			yield return initialised;

			while (Loop())
			{
				if (move && captain.joyPlayer == this)
				{
					InputMoveRun();
				}
				else if (RunTowardsAndStop(captain.GetTacticalPositionRaw(this, area)) < 0.1f)
				{
					vel = Vector3.zero;
					FaceBall();
				}
				yield return null;
			}
		}

		/*****************************************/
		/*              On the ball              */
		/*****************************************/

		/// <summary>
		/// Computer player settling the ball before a kick: brakes hard and holds the ball half a
		/// metre ahead, in the direction it was turned to face for the kick.
		/// </summary>
		IEnumerable _TrapAI_(float time)
		{
			OnExit(() => {
				playerPlatform.AnimNormal();
				return true;
			});

			yield return immediate;

			playerPlatform.AnimStrafeWithBall();
			float start = gameTime;
			while (Loop() && gameTime - start < time)
			{
				vel *= 0.8f;
				if (ballDistance < Tunables.farTouch + 0.5f)
					Magnet(Ball._, 4.0f, 0.6f, 0.5f, Ball._.radius);
				yield return null;
			}
		}

		/// <summary>
		/// Computer player with no decision yet: shields the ball, easing off and turning towards the
		/// goal it attacks while ChooseAction searches.
		/// </summary>
		IEnumerable _TrapAI2_(float time)
		{
			OnExit(() => {
				playerPlatform.AnimNormal();
				return true;
			});

			yield return immediate;

			playerPlatform.AnimStrafeWithBall();
			float start = gameTime;
			while (Loop() && gameTime - start < time)
			{
				Vector3 toGoal = (captain.targetGoalPosition - pos).ZeroY();
				if (toGoal.magnitude > 0.01f && facing.magnitude > 0.01f)
					facing = Vector3.RotateTowards(facing, toGoal.normalized, 0.1f, 1.0f).ZeroY().normalized;
				vel *= 0.9f;
				if (ballDistance < Tunables.farTouch + 0.5f)
					Magnet(Ball._, 4.0f, 0.6f, 0.5f, Ball._.radius);
				yield return null;
			}
		}

		/// <summary>
		/// Bumped off the ball: the possessor is off balance for time seconds, kept clear of the
		/// knocker and slowing, while the ball runs free.
		/// </summary>
		IEnumerable _PossessorKnocked_(float time, Player knocker)
		{
			OnExit(() => {
				busy = false;
				return true;
			});

			busy = true;
			KnockedResponse(knocker, false);

			yield return initialised;

			float start = gameTime;
			while (Loop() && gameTime - start < time)
			{
				Vector3 D = (pos - knocker.pos).ZeroY();
				if (D.magnitude < 0.75f)
					pos = knocker.pos.ZeroY() + (D.magnitude < 0.01f ? -facing : D.normalized) * 0.76f;
				vel *= 0.95f;
				yield return null;
			}
		}

		/// <summary>
		/// A collision from knocker: the two are pushed apart to arm's length and this player is
		/// jolted away, losing some of its speed; a chaser, off balance, loses more than a player on
		/// the ball.
		/// </summary>
		void KnockedResponse(Player knocker, bool chasing)
		{
			Vector3 D = (pos - knocker.pos).ZeroY();
			float d = D.magnitude;
			Vector3 away = d < 0.01f ? -facing.ZeroY().normalized : D / d;
			if (d < 0.76f)
				pos = knocker.pos.ZeroY() + away * 0.76f;
			vel = vel * (chasing ? 0.5f : 0.8f) + away;
		}

		/// <summary>
		/// Joystick player touching the ball. A tap with the stick pushed kicks the ball that way: a
		/// pass to a team-mate found there, else a drive; with shoot (the tap came before the ball was
		/// reached) it is always a drive. A tap with the stick centred chips the ball on, holding the
		/// button traps it, and otherwise the player dribbles. Ends when the ball is no longer at the
		/// feet or has been kicked.
		/// </summary>
		IEnumerable _TouchingBall_(bool shoot = true)
		{
			OnExit(() => {
				playerPlatform.AnimNormal();
				return true;
			});

			yield return immediate;

			bool previousSticky = false;
			Referee._.SetLastTouch(this, false, true);

			while (Loop() && touchingBall)
			{
				Vector3 dir;
				float chip;
				if (captain.input.CheckShoot(out dir, true))
				{
					KickBall(dir, shoot);
				}
				else if ((chip = captain.input.CheckKickFromTrap()) >= 0.0f)
				{
					// The tap's length (0 to 1 of the tap window) sets how far and high.
					Referee._.SetLastTouch(this, false, true);
					playerPlatform.AnimKick();
					ShootKick(dirFace, 10.0f + 6.0f * chip, 4.0f + 6.0f * chip);
					lastTrapFlick = gameTime;
					Master._.ClearPossessor(this);
				}
				else
				{
					if (captain.input.CheckTrap())
					{
						InputMoveTrap();
						Magnet(Ball._, 4.0f, 0.6f, 0.5f, Ball._.radius);
						playerPlatform.AnimStrafeWithBall();
					}
					else
					{
						InputMoveRun();
						playerPlatform.AnimNormal();
						DribbleBallKick(ref previousSticky);
					}
					yield return null;
					continue;
				}

				// Kicked: a moment to follow through before the ball is given up, so the next touch
				// does not catch it again.
				yield return _PauseWait_(0.25f, true, true);
				SendMessage(this, new Messages.LosePossession());
				yield break;
			}
		}

		/// <summary>
		/// The joystick player's kick in dir: to a team-mate in that direction when passing is
		/// allowed, else a low drive.
		/// </summary>
		void KickBall(Vector3 dir, bool shoot)
		{
			dir = dir.ZeroY().normalized;
			if (dir.magnitude > 0.01f)
				facing = dir;
			else
				dir = facing;

			Referee._.SetLastTouch(this, false, true);
			playerPlatform.AnimKick();

			Vector3 target;
			Player receiver;
			if (!shoot && PassKick(out target, out receiver, dir))
			{
				// The receiver is told where and when the ball arrives; the pass travels at the
				// kick-off pass speed.
				float t = Mathf.Max((target - Ball._.pos).ZeroY().magnitude / angularVelocitySlowsownFactor, 0.3f);
				Ball._.ShootBall(target, t, Vector3.zero);
				captain.lastAIDecision.aiPassPoint = target;
				captain.lastAIDecision.aiPassTime = t;
				captain.lastAIDecision.aiPassStart = gameTime;
				captain.lastAIDecision.aiPassReceiver = receiver;
				captain.lastAIDecision.aiOwner = this;
				Master._.ClearPossessor(this);
				Master._.SetPossessor(receiver, false, true);
				SendMessage(receiver, new Messages.ReceivePass());
			}
			else
			{
				ShootKick(dir, 26.0f, 3.0f);
				Master._.ClearPossessor(this);
			}
		}

		/*****************************************/
		/*                Keeper                 */
		/*****************************************/

		/// <summary>
		/// The keeper holds the ball until the captain passes on the referee's go (a goal kick is
		/// being set up), then kicks it long and tells the referee. While holding it the keeper
		/// cannot be tackled. If the referee ignored the catch because another set play was on, the
		/// catch is reported again once that is over; if someone else moves the ball, the keeper no
		/// longer has it.
		/// </summary>
		IEnumerable _KeeperHasBall_()
		{
			bool go = startSetPlayPending && Referee._.setPlayInAction;
			startSetPlayPending = false;

			On(typeof(Messages.GameFlow_StartSetPlay), m => {
				go = true;
				return true;
			});
			On(typeof(Messages.LosePossession), m => true);
			On(typeof(Messages.SlideTackled), m => true);
			OnExit(() => {
				Ball._.ReleaseBallFromHold(this, Ball._.pos);
				Master._.ClearPossessor(this);
				playerPlatform.AnimNormal();
				return true;
			});

			yield return initialised;

			playerPlatform.AnimNormal();
			pos = pos.ZeroY();
			vel = Vector3.zero;
			lastKeeperPossessionGain = gameTime;

			// A ball still at the feet after the catch animation is gathered up.
			if (!Ball._.IsBallHeldByMe(this) && ballDistance < 1.5f && Ball._.pos.y < 2.5f)
				Ball._.BallHeld(3, this, pos + facing * 0.3f);

			float unclaimed = gameTime;
			while (Loop() && !go)
			{
				if (!Ball._.IsBallHeldByMe(this))
					yield break;

				if (Master._.currentPossessor != this)
					Master._.SetPossessor(this, true, true);

				FacePosition(captain.targetGoalPosition);
				Ball._.BallHeld(3, this, pos + facing * 0.3f);

				if (Referee._.setPlayInAction)
				{
					unclaimed = gameTime;
				}
				else if (gameTime - unclaimed > 1.0f)
				{
					SendMessage(Referee._, new Messages.Keeper_HasBall(this));
					unclaimed = gameTime;
				}

				yield return null;
			}

			GoalKick();
			Master._.ClearPossessor(this);
			SendMessage(Referee._, new Messages.Referee_Go());

			yield return _PauseWait_(0.5f);
		}

		/// <summary>
		/// After a dive that did not hold the ball: the animation plays out without catching, then the
		/// keeper is back on its feet.
		/// </summary>
		IEnumerable _KeeperMissedBall_(OneShotAnim_Thread animThread)
		{
			OnExit(() => {
				playerPlatform.AnimNormal();
				pos = pos.ZeroY();
				return true;
			});

			yield return immediate;

			animThread.DoNotCatchBall();
			yield return animThread._WaitTillComplete_();
		}

		/// <summary>
		/// Keeper facing a free kick or penalty: takes up position (on the goal line for a penalty, a
		/// couple of metres out towards the ball otherwise) without letting the kick be whistled
		/// before it gets there, and guards the goal in open play from the set play's start.
		/// </summary>
		IEnumerable _KeeperDefendSetPlayKick_(SetPlayKicks kickType, Vector3 kickPos)
		{
			bool go = false;

			On(typeof(Messages.GameFlow_StartSetPlay), m => {
				go = true;
				return true;
			});

			yield return initialised;

			bool penalty = kickType == SetPlayKicks.PenaltyKick || kickType == SetPlayKicks.PenaltyShootout;
			Vector3 toBall = (kickPos - captain.goalPosition).ZeroY().normalized;
			Vector3 target = captain.goalPosition + toBall * (penalty ? 0.5f : 2.0f);

			yield return _URunToPosition_(target, toBall);

			while (Loop() && !go)
			{
				FacePosition(kickPos);
				playerPlatform.AnimKeeperGuard();
				yield return null;
			}

			yield return _KeeperChaseBall_();
		}

		/// <summary>
		/// Kicks the ball long towards a random outfield team-mate, at least as far as the halfway
		/// line, or the centre spot if there is nobody. A ball in the keeper's hands is let go first.
		/// </summary>
		void GoalKick()
		{
			Player friend = captain.GetRandomPlayer(true, true);
			float up = Mathf.Sign(captain.targetGoalPosition.z);

			Vector3 target = friend != null && friend.inPlay ? friend.pos : Vector3.zero;
			if (target.z * up < 0.0f)
				target.z = 0.0f;
			target.x = Mathf.Clamp(target.x + Platform.randPlusMinus(4.0f), -Tunables.pitchWidth + 2.0f, Tunables.pitchWidth - 2.0f);
			target.z += up * Platform.rand() * 8.0f;
			target.y = 0.0f;

			Vector3 D = (target - pos).ZeroY();
			if (D.magnitude > 0.01f)
				facing = D.normalized;

			playerPlatform.AnimGoalKick();
			Ball._.ReleaseBallFromHold(this, Ball._.pos);
			Referee._.SetLastTouch(this, true, true);

			// About 20 m/s over the ground; the solver lofts it to land on the target.
			Ball._.ShootBall(target, Mathf.Max(D.magnitude / 20.0f, 0.5f), Vector3.zero);
		}

		/// <summary>
		/// The back-pass state: a team-mate's pass to the keeper sets it; the referee clears it when
		/// the ball has been played on.
		/// </summary>
		public void ClearFromBackPass()
		{
			backPassFlag = false;
		}

		/// <summary>
		/// Waits until the current one-shot animation has played to its end, then returns to the
		/// normal animation.
		/// </summary>
		IEnumerable _WaitForAnimation_()
		{
			OnExit(() => {
				playerPlatform.AnimNormal();
				return true;
			});

			yield return immediate;

			while (Loop() && playerPlatform.isAnimOneShot && playerPlatform.currentAnimTime < playerPlatform.currentAnimLength)
				yield return null;
		}

		/*****************************************/
		/*               Set plays               */
		/*****************************************/

		/// <summary>
		/// The thrower goes to the ball on the touchline, standing just outside the pitch and facing
		/// straight into it; the throw cannot start before it gets there.
		/// </summary>
		IEnumerable _TakeThrowIn_Prep_()
		{
			OnInterruptableQuery(() => {
				return false;
			});

			yield return initialised;

			Vector3 ballPos = Referee._.setPlayBallPosition;
			float side = Mathf.Sign(ballPos.x);

			yield return _URunToPosition_(new Vector3(side * (Tunables.pitchWidth + 0.5f), 0.0f, ballPos.z));

			facing = new Vector3(-side, 0.0f, 0.0f);
		}

		IEnumerable _WaitTillBallHeld_()
		{
			yield return immediate;

			while (Loop() && !Ball._.IsBallHeldByMe(this))
				yield return null;
		}

		IEnumerable _WaitTillBallReleased_()
		{
			yield return immediate;

			while (Loop() && Ball._.IsBallHeldByMe(this))
				yield return null;
		}

		/// <summary>
		/// Joystick set-play taker: aims with the stick (the player turns to it; how far it is pushed
		/// sets the power), kicks on a tap, then tells the referee and hands the joystick back.
		/// A penalty is driven low, anything else lofted.
		/// </summary>
		IEnumerable _JoystickControlSetPlayTaker_(SetPlayKicks kickType)
		{
			OnExit(() => {
				joyLock = false;
				if (captain.joyPlayer == this)
					captain.ClearJoyPlayer();
				playerPlatform.AnimNormal();
				return true;
			});

			if (captain.joyPlayer != this)
			{
				captain.ClearJoyPlayer(true);
				captain.SetJoyPlayer(this, false);
			}
			joyLock = true;

			yield return initialised;

			Vector3 aim = facing;
			float power = 0.5f;
			while (Loop())
			{
				Vector3 stick = captain.input.stick[0].dir.ZeroY();
				if (stick.magnitude > 0.2f)
				{
					aim = stick.normalized;
					power = Mathf.Clamp01(stick.magnitude);
				}
				facing = Vector3.Slerp(facing, aim, 0.1f).ZeroY().normalized;

				if (captain.input.CheckSetPlayExecute())
					break;

				yield return null;
			}

			Vector3 kickDir = facing;
			yield return _RunToBall_();
			facing = kickDir;

			bool penalty = kickType == SetPlayKicks.PenaltyKick || kickType == SetPlayKicks.PenaltyShootout;
			Referee._.SetLastTouch(this);
			playerPlatform.AnimKick();
			ShootKick(kickDir, Mathf.Lerp(14.0f, 28.0f, power), penalty ? 2.0f : Mathf.Lerp(4.0f, 10.0f, power));

			Master._.ClearPossessor(this);
			SendMessage(Referee._, new Messages.Referee_Go());

			yield return _PauseWait_(0.5f);
		}

		/// <summary>
		/// Outfield player of the side taking a goal kick: to its goal-kick place; the kick waits for
		/// everyone to get there.
		/// </summary>
		IEnumerable _TakeGoalKick_()
		{
			yield return immediate;

			yield return _RunToGoalKickPosition_();
		}

		/// <summary>
		/// Player of the side facing a goal kick: to its goal-kick place, without holding up the kick.
		/// </summary>
		IEnumerable _DefendGoalKick_()
		{
			yield return immediate;

			yield return _RunToGoalKickPositionInterruptable_();
		}

		IEnumerable _SupportCorner_()
		{
			yield return immediate;

			yield return _RunToCornerPosition_(true);
		}

		IEnumerable _DefendCorner_()
		{
			yield return immediate;

			yield return _RunToCornerPosition_(false);
		}

		/// <summary>
		/// Tracks the place the tactic gives for a corner (TCL/TCR when taking, DCL/DCR when
		/// defending). Tactics are laid out for a side playing upwards and flipping mirrors x, so the
		/// corner's side is judged in that frame.
		/// </summary>
		IEnumerable _RunToCornerPosition_(bool taking)
		{
			yield return initialised;

			bool left = Referee._.setPlayBallPosition.x * (captain.playUpwards ? 1.0f : -1.0f) < 0.0f;
			int area = taking ? (left ? 17 : 19) : (left ? 16 : 18);

			yield return _TrackToPosition_(() => captain.GetTacticalPositionRaw(this, area));
		}

		/// <summary>
		/// Throw-in limits are worked out for the touchline at negative x; this mirrors an angle
		/// (degrees from +x in the XZ plane) for the other touchline.
		/// </summary>
		float FlipSignedAngleAboutY(float angle)
		{
			return angle >= 0.0f ? 180.0f - angle : -180.0f - angle;
		}

		/// <summary>
		/// Wall players block the ball with their bodies: once the ball comes near, a watcher follows
		/// it and bounces a ball that reaches the body below head height off it.
		/// </summary>
		void BallDeflectHandler()
		{
			On(typeof(Messages.BallHitYou), m => {
				AddThread(new ProcThread(_BlockBall_()));
				return true;
			});
		}

		IEnumerable _BlockBall_()
		{
			yield return initialised;

			while (ballDistance < 2.0f && Ball._.pos.y < 3.0f)
			{
				if (ballDistance < 0.5f && Ball._.pos.y < 2.0f && gameTime - lastBallDelfection > 0.25f)
				{
					lastBallDelfection = gameTime;
					Ball._.SetVelocity(DeflectBall(Ball._.pos - pos));
					yield break;
				}
				yield return null;
			}
		}

		/*****************************************/
		/*               Helpers                 */
		/*****************************************/

		float gameTime { get { return Platform.gameTime; } }

		/// <summary>
		/// Notes what the player is doing in the platform's debug log (the last few lines are kept).
		/// </summary>
		void LogMessage(string s)
		{
			if (!string.IsNullOrEmpty(s))
				playerPlatform.LogDebugMessage(s);
		}

		/// <summary>
		/// The ball bouncing off the body, as off the keeper's hands.
		/// </summary>
		Vector3 DeflectBall(Vector3 p)
		{
			return DeflectBall(p, 1.4f);
		}

		void Magnet(Ball ball, float strength, float damp, float dist, float targy)
		{
			Magnet(ball, strength, damp, dist, targy, Tunables._.dribbling.magnetPlayerSpeedFactor);
		}

		public float RunTowardsAndStop(Vector3 target)
		{
			return RunTowardsAndStop(target, false, 5.0f);
		}

		/*****************************************/
		/*         One-shot animation            */
		/*****************************************/

		/// <summary>
		/// Plays a one-shot animation of the animation database on the player, moving the player by
		/// its root motion. With catchBall the player may hold the ball: a ball already in its hands
		/// is carried along the animation's ball motion; at the contact cpIndex the callback (or, with
		/// none, the ball being within reach of the contact point) decides whether the ball is met
		/// there, and a met ball is caught. With throwBall the ball is picked up at the animation's
		/// catch contact, the animation is held there until the game lets it go, and the ball is
		/// released at the animation's release time.
		/// </summary>
		public partial class OneShotAnim_Thread : ProcThread
		{
			int anim;
			bool throwBall;
			Func<Vector3, bool> contactCallback;
			bool completed;
			bool ballReleased;
			bool animHeld;

			public OneShotAnim_Thread(Player player, int anim) : this(player, anim, true)
			{
			}

			public OneShotAnim_Thread(Player player, int anim, bool catchBall) : this(player, anim, catchBall, false)
			{
			}

			public OneShotAnim_Thread(Player player, int anim, bool catchBall, bool throwBall) : this(player, anim, catchBall, throwBall, -1, null)
			{
			}

			public OneShotAnim_Thread(Player player, int anim, bool catchBall, bool throwBall, int cpIndex, Func<Vector3, bool> contactCallback)
			{
				this.player = player;
				this.anim = anim;
				this.catchBall = catchBall;
				this.throwBall = throwBall;
				this.cpIndex = cpIndex;
				this.contactCallback = contactCallback;

				AddProc(_OneShotAnim_());
			}

			public bool isCompleted { get { return completed; } }

			public void DoNotCatchBall()
			{
				catchBall = false;
			}

			/// <summary>
			/// Run by the player's own thread to wait for the animation.
			/// </summary>
			public IEnumerable _WaitTillComplete_()
			{
				yield return immediate;

				while (!completed)
					yield return null;
			}

			/// <summary>
			/// The contact the ball is met at: the one asked for, or for a throw the animation's first
			/// catch contact (one without the intercept flag 4).
			/// </summary>
			AnimDB.ContactInfo FindContact()
			{
				List<AnimDB.ContactInfo> contacts = UAnimData.mDB.contacts;
				if (cpIndex >= 0 && cpIndex < contacts.Count)
					return contacts[cpIndex];

				AnimDB.ContactInfo first = null;
				if (throwBall)
				{
					for (int i = 0; i < contacts.Count; i++)
					{
						AnimDB.ContactInfo c = contacts[i];
						if (c.animIdx == anim && (c.flags & 4) == 0 && (first == null || c.time < first.time))
							first = c;
					}
				}
				return first;
			}

			/// <summary>
			/// A point of the animation's calibration space (origin where the player started, facing
			/// +z) in the world.
			/// </summary>
			Vector3 ToWorld(Vector3 startPos, Vector3 local)
			{
				Vector3 f = player.facing.ZeroY();
				if (f.magnitude < 0.01f)
					f = Vector3x.Z;
				return startPos + (Vector3)(Quat.LookAt(f, Vector3x.Y) * local);
			}

			/// <summary>
			/// A held ball stays inside the keeper's own penalty area.
			/// </summary>
			Vector3 ConstrainBall(Vector3 b)
			{
				if (constrainBallToPenaltyArea)
				{
					float l = Tunables.pitchLength - Tunables.penaltyAreaLength;
					b.x = Mathf.Clamp(b.x, -Tunables.penaltyAreaHalfWidth, Tunables.penaltyAreaHalfWidth);
					b.z = player.captain.goalPosition.z > 0.0f ? Mathf.Clamp(b.z, l, Tunables.pitchLength) : Mathf.Clamp(b.z, -Tunables.pitchLength, -l);
				}
				return b;
			}

			IEnumerable _OneShotAnim_()
			{
				OnExit(() => {
					// Cut short with the ball still in hand for a throw: it is let go where it is.
					if (throwBall && ballHeld && !ballReleased && Ball._.IsBallHeldByMe(player))
						Ball._.ReleaseBallFromHold(player, Ball._.pos);
					if (animHeld)
						player.playerPlatform.HoldOneShotAnim(false);
					completed = true;
					return true;
				});

				AnimDB.AnimInfo info = UAnimData.mDB != null && anim >= 0 && anim < UAnimData.mDB.anims.Count ? UAnimData.mDB.anims[anim] : null;
				AnimDB.ContactInfo contact = UAnimData.mDB != null ? FindContact() : null;
				Vector3 startPos = player.pos;

				float contactTime = contact != null ? contact.time : 0.0f;
				float clipLength = info != null ? info.clipLength : 0.0f;
				// Released at the time the data marks after the catch, or else at the end.
				float releaseTime = info != null && info.ballReleaseTime > contactTime ? info.ballReleaseTime : clipLength;
				int holdType = contact != null && (contact.flags & 3) != 0 ? contact.flags & 3 : 3;
				bool contactDone = contact == null && !throwBall;

				player.vel = Vector3.zero;
				if (info != null)
					player.playerPlatform.PlayOneShotCPAnim(anim);

				yield return initialised;

				float time = 0.0f;
				while (Loop())
				{
					if (!player.playerPlatform.isAnimHeld)
						time += Platform.fixedDeltaTime;
					int frame = (int)(time / Platform.fixedDeltaTime);

					// Root motion moves the player over the ground; the body's height is the
					// animation's own.
					if (info != null && info.rootMotion.Length > 0)
					{
						Vector3 root = info.rootMotion[Mathf.Clamp(frame, 0, info.rootMotion.Length - 1)] - info.rootMotion[0];
						player.pos = (ToWorld(startPos, root) - startPos).ZeroY() + startPos.ZeroY();
					}

					Vector3 hand = info != null && info.ballMotion.Length > 0
						? ToWorld(startPos, info.ballMotion[Mathf.Clamp(frame, 0, info.ballMotion.Length - 1)])
						: player.pos + player.facing * 0.3f;

					if (!contactDone && time >= contactTime)
					{
						contactDone = true;
						if (throwBall && cpIndex < 0)
						{
							// Picks up the set-play ball and holds the throw there.
							if (catchBall)
							{
								ballHeld = true;
								Ball._.BallHeld(holdType, player, hand);
								player.playerPlatform.HoldOneShotAnim(true);
								animHeld = true;
							}
						}
						else if (contact != null)
						{
							Vector3 p = ToWorld(startPos, contact.position);
							bool met = contactCallback != null ? contactCallback(p) : (Ball._.pos - p).magnitude < 1.0f;
							if (met && catchBall)
							{
								ballHeld = true;
								Ball._.BallHeld(holdType, player, ConstrainBall(p));
							}
						}
					}

					if (catchBall && !ballReleased && Ball._.IsBallHeldByMe(player))
					{
						if (throwBall && ballHeld && !player.playerPlatform.isAnimHeld && time >= releaseTime)
						{
							Ball._.ReleaseBallFromHold(player, hand);
							ballReleased = true;
						}
						else
						{
							Ball._.BallHeld(holdType, player, ConstrainBall(hand));
						}
					}

					if (time >= clipLength && !player.playerPlatform.isAnimHeld && (!throwBall || !ballHeld || ballReleased))
						break;

					yield return null;
				}
				completed = true;
			}
		}
	}
}
