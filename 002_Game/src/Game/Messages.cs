/*
 * Holds the message types derived from ProcMessage, each nested inside Messages so that code names
 * them as Messages.X. Many of these classes carry no data, and the type alone tells the receiver
 * which event happened. The rest hold the payload the receiver needs, mostly as public fields that
 * their constructors fill in. The set-play and practice families share their fields through base
 * classes, and IHaveBeenSlideTackled is built from an earlier SlideTackled message plus the point
 * of contact. Nothing here sends, queues or handles a message.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using DebugTimer = System.Diagnostics.Stopwatch;
using Random = UnityEngine.Random;

using Debug = System.Diagnostics.Debug;
using Object = UnityEngine.Object;

using Quaternion = UnityEngine.Quaternion;

using Vec3 = UnityEngine.Vector3;
using Vec2 = UnityEngine.Vector2;

namespace Game {

    /// <summary>
    /// Messages has no members of its own and only serves as the enclosing scope for the nested
    /// message classes.
    /// </summary>
    public class Messages
    {
        /// <summary>
        /// The three joystick-control messages are empty, so their type alone tells a receiver
        /// which control change is meant.
        /// </summary>
        public class BeginJoytsickControl : ProcMessage {
        }
        public class BeginJoytsickControlSetPlay : ProcMessage {
        }
        public class EndJoystickControl : ProcMessage {
        }



        /// <summary>
        /// IsMaster and IsSlave carry no data, and the type is the whole signal.
        /// </summary>
        public class IsMaster : ProcMessage { }
        public class IsSlave : ProcMessage { }

        public class ChaseBall : ProcMessage { }

        // used t inform other avaliable players
        public class IAmChasingBall : ProcMessage { }
        /// <summary>
        /// sender is whatever player the constructor is given, and nothing here checks it for null.
        /// </summary>
        public class WillYouChaseBall : ProcMessage {
            public Player sender;
            public WillYouChaseBall(Player sender) {
                this.sender = sender;
            }
        }

        public class LosePossession : ProcMessage { }

        public class ReceivePass : ProcMessage { }
        public class ReceivePassAI : ProcMessage { }
        /// <summary>
        /// The parameterless constructor leaves both kicker and receiver null, so a receiver has to
        /// handle that case; the other constructor sets both.
        /// </summary>
        internal class GameFlow_TakeKickOff : ProcMessage {
            public Player kicker;
            public Player receiver;

            public GameFlow_TakeKickOff() {
                kicker = null;
                receiver = null;
            } 

            public GameFlow_TakeKickOff(Player kicker, Player receiver) {
                this.kicker = kicker;
                this.receiver = receiver;
            } 
        }

        internal class GameFlow_DefendKickOff : ProcMessage {
        }
        internal class GameFlow_GoalScored : ProcMessage {
        }
        internal class GameFlow_LineUp : ProcMessage {
        }
        internal class GameFlow_LeavePitch : ProcMessage {
        }
        internal class GameFlow_TakeThrowIn : ProcMessage {
        }
        internal class GameFlow_SupportThrowIn : ProcMessage {
        }
        internal class GameFlow_DefendThrowIn : ProcMessage {
        }
        internal class GameFlow_TakeGoalKick : ProcMessage {
        }
        internal class GameFlow_TakeSetGoalKick : ProcMessage {
        }
        internal class GameFlow_DefendGoalKick : ProcMessage {
        }
        internal class GameFlow_GoalCelebration : ProcMessage {
        }
        internal class GameFlow_GoalLoss : ProcMessage {
        }
        /// <summary>
        /// Base for the set-play kick messages. The initialisers give FREE_KICK and the zero
        /// vector, but the only constructor overwrites both, so every instance holds the caller's
        /// values.
        /// </summary>
        internal class GameFlow_SetPlayKick : ProcMessage
        {
            public Bridge.SetPlayKicks kickType = Bridge.SetPlayKicks.FREE_KICK;
            public Vec3 kickPos = Vec3.zero; //added so we can have the kick leader face the kick, i think that is important to have

            public GameFlow_SetPlayKick(Bridge.SetPlayKicks kickType, Vec3 kickPos)
            {
                this.kickType = kickType;
                this.kickPos = kickPos;
            }

        }
        /// <summary>
        /// Adds the kicking player to the set-play data; kickType and kickPos are passed to the
        /// base constructor before kicker is assigned.
        /// </summary>
        internal class GameFlow_TakeSetPlayKick : GameFlow_SetPlayKick {
            public Player kicker;

            public GameFlow_TakeSetPlayKick(Bridge.SetPlayKicks kickType, Player kicker, Vec3 kickPos) : base(kickType, kickPos) {
                this.kicker = kicker;
            }

        }

        /// <summary>
        /// The support and defend variants add nothing to the base fields, so only their type tells
        /// them apart.
        /// </summary>
        internal class GameFlow_SupportSetPlayKick : GameFlow_SetPlayKick {
            public GameFlow_SupportSetPlayKick(Bridge.SetPlayKicks kickType, Vec3 kickPos) : base (kickType, kickPos) { } 
        }

        internal class GameFlow_DefendSetPlayKick : GameFlow_SetPlayKick {
            public GameFlow_DefendSetPlayKick(Bridge.SetPlayKicks kickType, Vec3 kickPos) : base (kickType, kickPos) { }
        }

        /// <summary>
        /// wallLineUp stores the list reference it is given, not a copy, so any later change the
        /// caller makes to that list is seen through this message.
        /// </summary>
        internal class GameFlow_LeadWall : ProcMessage
        {
            public List<Player> wallLineUp;
            public Vec3 kickPos = Vec3.zero;
            public GameFlow_LeadWall(Vec3 kickPos, List<Player> wallLineUp)
            {
                this.kickPos = kickPos;
                this.wallLineUp = wallLineUp;
            }
        }
        /// <summary>
        /// Carries the leading player and an offset vector, both stored exactly as passed with no
        /// checks or normalisation.
        /// </summary>
        internal class GameFlow_JoinWall : ProcMessage
        {
            public Player leader;
            public Vec3 offset = Vec3.zero;
            public GameFlow_JoinWall(Player leader, Vec3 offset)
            {
                this.leader = leader;
                this.offset = offset;
            }
        }
        internal class GameFlow_LeaveWall : ProcMessage { }
        internal class GameFlow_StartSetPlay : ProcMessage { }
        internal class GameFlow_Stop : ProcMessage { }
        internal class GameFlow_StopTactical : ProcMessage { }

        internal class GameFlow_TakeCorner : ProcMessage { }
        internal class GameFlow_TakeCornerKick : ProcMessage { }
        internal class GameFlow_DefendCorner : ProcMessage {
        }
        internal class GameFlow_SupportCorner : ProcMessage { }


        internal class GameFlow_ReceiveBooking : ProcMessage { }

        internal class GameFlow_TacticalPositionInSetPlay : ProcMessage { }


        /// <summary>
        /// The only constructor reassigns both fields, so the initialiser values true and zero
        /// never survive construction.
        /// </summary>
        internal class GameFlow_StartPractice : ProcMessage
        {
            public bool isTutorial = true;
            public Vec3 padPos = Vec3.zero;

            public GameFlow_StartPractice(bool isTutorial, Vec3 padPos)
            {
                // padPos is where the ball is landed when practice is started from home
                this.isTutorial = isTutorial;
                this.padPos = padPos;
            }
        }
        /// <summary>
        /// The one-argument constructor leaves faceBall false. For example, new
        /// GameFlow_TeleportToPosition(p) gives the same result as passing (p, false).
        /// </summary>
        internal class GameFlow_TeleportToPosition : ProcMessage
        {
            public Vec3 pos = Vec3.zero;
            public bool faceBall;
            public GameFlow_TeleportToPosition(Vec3 pos)
            {
                this.pos = pos;
                faceBall = false;
            }

            public GameFlow_TeleportToPosition(Vec3 pos, bool faceBall)
            {
                this.pos = pos;
                this.faceBall = faceBall;
            }
        }
        /// <summary>
        /// Carries a single flag, set through the constructor or the public field.
        /// </summary>
        internal class GameFlow_TeleportToTacPosition : ProcMessage
        {
            public bool kickoffPos;

            public GameFlow_TeleportToTacPosition(bool kickoffPos)
            {
                this.kickoffPos = kickoffPos;
            }
        }

        public class Player_GoToBaseState : ProcMessage {
        }

        public class Player_GoToBaseJoystickControl : ProcMessage {
        }

        public class KickedBall : ProcMessage {
        }

        /// <summary>
        /// KnockedYou and Keeper_HasBall each carry one player reference, set by their constructor
        /// with no null check.
        /// </summary>
        public class KnockedYou : ProcMessage {
            public Player knocker;

            public KnockedYou(Player knocker) {
                this.knocker = knocker;
            }
        }

        public class Keeper_HasBall : ProcMessage {
            public Player keeper;

            public Keeper_HasBall(Player keeper) {
                this.keeper = keeper;
            }
        }


        /// <summary>
        /// whenReady can be read anywhere but only set by these constructors. The parameterless
        /// form stores null, so code that invokes it must check for null first.
        /// </summary>
        public class Referee_Go : ProcMessage {
            public Referee_Go() {
                whenReady = null;
            }

            public Referee_Go(Action wr) {
                whenReady = wr;
            }

            public Action whenReady { get; private set; }

        }

        public class Captain_Go : ProcMessage {
        }

        public class Captain_Ready : ProcMessage {
        }

        public class Referee_MasterSaysCaptainsReady : ProcMessage {
        }

        internal class StopChasingBall : ProcMessage {
        }

        internal class ReleaseBall : ProcMessage {
        }

        internal class RestartThrowin : ProcMessage {
        }
        /// <summary>
        /// Holds the facts of a tackle, stored as given; IHaveBeenSlideTackled later copies all
        /// three from an instance of this class.
        /// </summary>
        internal class SlideTackled : ProcMessage
        {
            public Player perpetrator;

            public bool isFoul;

            //dot product
            public float cosAngle;

            public SlideTackled(Player perp, bool foul, float cosAngle)
            {
                this.perpetrator = perp;
                this.isFoul = foul;
                this.cosAngle = cosAngle;
            }
        }

        /// <summary>
        /// perpetrator, isFoul and cosAngle are copied from the SlideTackled message, victim and
        /// where come from the arguments, and penalty is computed once during construction.
        /// </summary>
        internal class IHaveBeenSlideTackled : ProcMessage
        {
            public Player victim;
            public Player perpetrator;

            public bool isFoul;

            public Vec3 where;
            public bool penalty;

            //dot product
            public float cosAngle;

            public IHaveBeenSlideTackled(Player vic, Messages.SlideTackled tackleMsg, Vec3 where)
            {
                this.victim = vic;
                this.perpetrator = tackleMsg.perpetrator;
                this.isFoul = tackleMsg.isFoul;
                this.where = where;
                this.cosAngle = tackleMsg.cosAngle;

                // Asks Master whether the contact point lies inside a penalty area, using the
                // playUpwards direction of the victim's captain. vic must be non-null because its
                // captain is read here, and penalty is not recomputed if where changes later.
                this.penalty = Master.WithinPenaltyArea(where, vic.captain.playUpwards);
            }
        }

        /// <summary>
        /// Stores the captain taking the kick and the restart position exactly as they are passed.
        /// </summary>
        internal class RestartFreekick : ProcMessage {
            public Vec3 pos;
            public Captain taking;
            public RestartFreekick(Captain taking, Vec3 pos) {
                this.pos = pos;
                this.taking = taking;

            }
        }
        internal class Volley : ProcMessage {
        }
        internal class TimeUp : ProcMessage {
        }

        // CAMERA related msgs:

        internal class Camera_FollowBall : ProcMessage { }
        internal class Camera_FollowPlayer : ProcMessage
                        {
            public Player p;

            public Camera_FollowPlayer(Player p)
            {
                this.p = p;
            }
        }
        internal class Camera_ReplayAction : ProcMessage { }
        internal class Camera_StartPractice : ProcMessage { }

        // GAMEFLOW 

        internal class GameFlow_StartMatch : ProcMessage {
        }

        internal class ForceEnd : ProcMessage {
        }


        internal class Player_Disconnected : ProcMessage {
        }

        internal class Player_GoalScorer : ProcMessage { }
        internal class Player_Celebrate : ProcMessage { }

        internal class Player_GoalLoss : ProcMessage { }

        // OTHER ENTITY MESSAGES
        // ball
        internal class BallHitYou : ProcMessage {
            /// <summary>
            /// A single shared instance, created once when the type is initialised. Senders can
            /// reuse it without allocating because the class carries no per-event data. The field
            /// is not readonly, so any code can replace it for every user.
            /// </summary>
            public static Messages.BallHitYou _ = new Messages.BallHitYou();
        }

        // player
        internal class Player_GetUp : ProcMessage { }

        internal class Freeze : ProcMessage { }

        internal class UnFreeze : ProcMessage { }
                
        /// <summary>
        /// Base for the practice messages; it holds the OnPitchOptions.Response callback. Each
        /// subclass constructor only forwards that callback, so apart from PracticeMode_Shoot the
        /// subclasses differ only by type.
        /// </summary>
        public class PracticeMessage : ProcMessage {

            public OnPitchOptions.Response infoFunc;

            public PracticeMessage(OnPitchOptions.Response infoFunc)
            {
                this.infoFunc = infoFunc;
            }
        }

        internal class Practice_PassesShort : PracticeMessage { public Practice_PassesShort(OnPitchOptions.Response infoFunc) : base(infoFunc) { } }
        internal class Practice_ChainedPasses : PracticeMessage { public Practice_ChainedPasses(OnPitchOptions.Response infoFunc) : base(infoFunc) { } }
        internal class PracticeMode_ScoreFromCentre : PracticeMessage { public PracticeMode_ScoreFromCentre(OnPitchOptions.Response infoFunc) : base(infoFunc) { } }
        internal class PracticeMode_ScoreLobFromCentre : PracticeMessage { public PracticeMode_ScoreLobFromCentre(OnPitchOptions.Response infoFunc) : base(infoFunc) { } }
        internal class PracticeMode_ScoreWithHeaderFromCross : PracticeMessage { public PracticeMode_ScoreWithHeaderFromCross(OnPitchOptions.Response infoFunc) : base(infoFunc) { } }
        internal class PracticeMode_ScoreWithSlideFromCross : PracticeMessage { public PracticeMode_ScoreWithSlideFromCross(OnPitchOptions.Response infoFunc) : base(infoFunc) { } }
        internal class PracticeMode_SetKick : PracticeMessage { public PracticeMode_SetKick(OnPitchOptions.Response infoFunc) : base(infoFunc) { } }
        internal class PracticeMode_SlowDribble : PracticeMessage { public PracticeMode_SlowDribble(OnPitchOptions.Response infoFunc) : base(infoFunc) { } }
        internal class PracticeMode_Steal : PracticeMessage { public PracticeMode_Steal(OnPitchOptions.Response infoFunc) : base(infoFunc) { } }

        internal class PracticeMode_Slide : PracticeMessage { public PracticeMode_Slide(OnPitchOptions.Response infoFunc) : base(infoFunc) { } }
        internal class PracticeMode_Header : PracticeMessage { public PracticeMode_Header(OnPitchOptions.Response infoFunc) : base(infoFunc) { } }
        internal class PracticeMode_Dribble : PracticeMessage { public PracticeMode_Dribble(OnPitchOptions.Response infoFunc) : base(infoFunc) { } }
        internal class PracticeMode_CloseBallControl : PracticeMessage { public PracticeMode_CloseBallControl(OnPitchOptions.Response infoFunc) : base(infoFunc) { } }

        /// <summary>
        /// Adds low, copied from shootLow, on top of the inherited callback.
        /// </summary>
        internal class PracticeMode_Shoot : PracticeMessage
        {
            public bool low;
            public PracticeMode_Shoot(OnPitchOptions.Response infoFunc, bool shootLow) : base(infoFunc) {
                low = shootLow;
            }

        }

        internal class PracticeMode_Swerve : PracticeMessage { public PracticeMode_Swerve(OnPitchOptions.Response infoFunc) : base(infoFunc) { } }
        internal class PracticeMode_TopSpin : PracticeMessage { public PracticeMode_TopSpin(OnPitchOptions.Response infoFunc) : base(infoFunc) { } }

        internal class StopARPA : ProcMessage
        {
        }
        /// <summary>
        /// The two TacticEditor selection messages each store an int area as passed, with no range
        /// check here.
        /// </summary>
        internal class TacticEditor_SelectArea : ProcMessage
        {
            public int area;
            public TacticEditor_SelectArea(int area)
            {
                this.area = area;
            }
        }
        public class TacticEditor_SelectPlayer : ProcMessage
        {
            public int area;
            public TacticEditor_SelectPlayer(int area)
            {
                this.area = area;
            }
        }
        public class TacticEditor_Stop : ProcMessage
        {
        }
        public class TacticEditor_MovePlayer : ProcMessage
        {
        }

        /// <summary>
        /// func is stored, not invoked, so the position it gives is whatever it returns when a
        /// receiver calls it, not its value at the time the message was sent.
        /// </summary>
        internal class Camera_Follow : ProcMessage
        {
            public Func<Vec3> func;
            public Camera_Follow(Func<Vec3> func)
            {
                this.func = func;
            }
        }

        internal class Player_OwnGoalCelebration : ProcMessage { }

    }
}
