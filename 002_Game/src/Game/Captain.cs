/*
 * Runs one team's side of a football match as a message-driven process. Initialise builds the
 * Player objects, links the static home and away captains and starts _Base_. Whenever a game-flow
 * message arrives, _Base_'s handlers end the running sub-routine and start the matching set-play,
 * stop, goal or editor routine. Those routines send players messages, wait for them to be
 * interruptible or ready, and usually wait for Captain_Go before sending everyone back to base
 * state. StepUpdate reads tactic and friendly-request input for human teams and then advances the
 * routines through ProcExec. In normal play a Joysticker (human) or ChaserSelector (AI) picks
 * chasers from interceptTimes, which UpdatePlayerIntercept keeps ordered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Game {
    public class Captain : ProcThread {

        /// <summary>
        /// Set by Initialise from its awayflag argument. side, tactic, TactPosPoint and the HUD
        /// calls compare against or read these statics, so both must be set before play runs.
        /// </summary>
        public static Captain home; // friendly team
        public static Captain away; // enemy team

        /// <summary>
        /// Chosen by identity with the static home captain, so any captain that isn't home gets the
        /// away tactic.
        /// </summary>
        public Tactic tactic { get { return this == home ? TacticsManager.home : TacticsManager.away; } }
        public SideTeamData data { get; private set; }
        public TeamID teamID { get { return data.ID; } }

        //--------------------------------------
        // debugging stuff
        public override string ToString()
        {
            return "Captain " + side;
        }
        //--------------------------------------

        // squad members currently in direct pursuit of ball
        public List<Player> chasers = new List<Player>();

        /// <summary>
        /// True only while a player holds the joystick and that player's joyLock is set;
        /// SetJoyPlayer always clears joyLock, and _TakeThrowin_ sets it again afterwards.
        /// </summary>
        public bool joyLocked { get { return joyPlayer != null && joyPlayer.joyLock; } } 

        public Input input;
        public Player[] team;
        public CaptainPlatform captainPlatform;

        // WARNING these 2 "other" captains are only valid for 2-player games!!!
        public Captain other;

        /// <summary>
        /// Each player is inserted by UpdatePlayerIntercept before the first entry whose
        /// isBetterInterceptor(p, 1f) returns true. GetPlayerByInterceptRank and
        /// GetNonChaserByInterceptRank read rank 0 from the last element and count back from there.
        /// </summary>
        public List<Player> interceptTimes; // all players, with fastest first

        public bool waitingForReferee;

        /// <summary>
        /// Assigned team[0] in Initialise, so the first platform in captainPlatform.team is treated
        /// as the keeper; the keeper-message helpers and the outfield-only helpers rely on this.
        /// </summary>
        public Player keeper;
        /// <summary>
        /// Backing store for joyPlayer, written only by SetJoyPlayer and the two ClearJoyPlayer
        /// overloads, so that the human-team checks and the control messages go with every change.
        /// </summary>
        private Player ____joyPlayer;

        /// <summary>
        /// The team's own goal on the centre line x = 0: z is -Tunables.pitchLength when
        /// playUpwards is true and +Tunables.pitchLength otherwise. targetGoalPosition mirrors it.
        /// _DefendSetPlayKick_ measures free-kick distance to this point and _ErectWall_ lines the
        /// wall up along it.
        /// </summary>
        public Vector3 goalPosition
        {
            get
            {
                Vector3 pos = Vector3.zero;
                pos.z = (playUpwards ? -Tunables.pitchLength : Tunables.pitchLength);
                return pos;
            }
        }

        public Vector3 targetGoalPosition
        {
            get
            {
                Vector3 pos = Vector3.zero;
                pos.z = (playUpwards ? Tunables.pitchLength : -Tunables.pitchLength);
                return pos;
            }
        }

        public bool isHuman;

        /// <summary>
        /// Sets the sign of both goal positions and is passed negated to every Tactic lookup, so
        /// the two directions of play get mirrored tactical positions.
        /// </summary>
        public bool playUpwards;

        /// <summary>
        /// When set before Initialise, every player outside the keeper spot is marked out of play.
        /// _StartPractice_ and _DefendSetPlayKick_ then take their keeper-only paths.
        /// </summary>
        public bool noPlayers;
        /// <summary>
        /// Raised by StepUpdate once the offer-friendly input has been held for more than 3
        /// seconds.
        /// </summary>
        public bool requestFriendlyStatus;

        public int controller;
        /// <summary>
        /// When set, the base KickedBall handler still ends the current sub-routine but doesn't
        /// start _ReceiveJoyPass_.
        /// </summary>
        public bool noARPA;

        public Player airBallReceiver;

        public bool passiveKeeper;

        public float exclusionDistance;

        /// <summary>
        /// Releases the joystick only if who is the current joy player; any other value leaves
        /// control unchanged. When notify is true, the released player is sent EndJoystickControl.
        /// </summary>
        public void ClearJoyPlayer(Player who, bool notify = true)
        {
            // An AI team holding a joystick player is treated as an invalid state and throws.
            if(!isHuman && joyPlayer != null)
            {
                throw new SystemException("Should be no need to clear the joy player if team is not human");
            }

            Player player = ____joyPlayer;

            if(player != who)
            {
                return;
            }

            ____joyPlayer = null;

            if(player != null)
            {
                if(notify)
                {
                    SendMessage(player, new Messages.EndJoystickControl());
                }
            }
        }

        /// <summary>
        /// Releases whichever player holds the joystick, if any. Callers use it before
        /// SetJoyPlayer, which refuses to run while a joy player is set.
        /// </summary>
        public void ClearJoyPlayer(bool notify = true, bool keepFrameCaches = false)
        {
            if(!isHuman && joyPlayer != null)
            {
                throw new SystemException("Should be no need to clear the joy player if team is not human");
            }


            // The player is captured before the field is cleared so that EndJoystickControl can
            // still be addressed to them.
            Player player = ____joyPlayer;

            ____joyPlayer = null;

            if(player != null)
            {
                if(notify)
                {
                    SendMessage(player, new Messages.EndJoystickControl());
                }
            }

        }

        /// <summary>
        /// Requires the joystick to be free, so callers run ClearJoyPlayer first, as _TakeThrowin_
        /// and SelectOrChangeChaser do. The new player's joyLock is reset to false here, which is
        /// why _TakeThrowin_ sets joyLock only after this call.
        /// </summary>
        public void SetJoyPlayer(Player who, bool notify = true)
        {
            if(!isHuman && joyPlayer != null)
            {
                throw new SystemException("How can there be a joysticked player when the team is not human?");
            }

            if(____joyPlayer != null)
            {
                throw new Exception("Clear joystick before trying to set it");
            }

            ____joyPlayer = who;
            who.joyLock = false;

            if(notify)
            {
                SendMessage(____joyPlayer, new Messages.BeginJoytsickControl());
            }
        }

        public Player joyPlayer {  get { return ____joyPlayer; } }

        public int lastAIDecisionFrame;
        public AIDecisionData lastAIDecision;

        public AIDecisionData finalAIDecision;

        public Vector3 tacticalPositionOffset;

        private Player.Action ____aiAction;

        public Joysticker joysticker; // child proc
        public bool arpaActive;

        public Vector3 currentAiPassPoint;
        public float lastAIDecisionTime;

        /// <summary>
        /// Keeps chasers free of duplicates: a player already present is left as is, so repeated
        /// calls change nothing.
        /// </summary>
        public void AddChaser(Player p)
        {
            int idx = chasers.FindIndex(x => x == p);
            if(idx >= 0)
            {
                return;
            }

            chasers.Add(p);
        }

        /// <summary>
        /// A null player throws, while a player who isn't chasing is ignored. Only the first
        /// matching entry is removed; AddChaser never stores the same player twice.
        /// </summary>
        public void RemoveChaser(Player p)
        {
            if(p == null)
            {
                throw new Exception("player is null");
            }

            int idx = chasers.FindIndex(x => x == p);
            if(idx < 0)
            {
                return;
            }

            chasers.RemoveAt(idx);
        }

        /// <summary>
        /// List.Find returns null for a reference type when nothing matches, so a non-null result
        /// means p is in chasers.
        /// </summary>
        public bool IsChaser(Player p)
        {
            return chasers.Find(x => x == p) != null;
        }

        public Bridge.Side side { get { return (this == home) ? Bridge.Side.HOME : Bridge.Side.AWAY; } }

        public bool passInProgress { get; internal set; }

        /// <summary>
        /// Uses the rank-0 player from GetPlayerByInterceptRank and falls back to 0f when no
        /// eligible player is found.
        /// </summary>
        public float bestInterceptTime
        {
            get
            {
                return(GetPlayerByInterceptRank(0) != null) ? GetPlayerByInterceptRank(0).interceptTime : 0f;
            }
        }

        public bool takingKickOff { get; private set; }
        public bool takingGoalKick { get; private set; }

        /// <summary>
        /// Starts at index Count - 1 - rank and walks toward the front until it finds a player who
        /// is interruptible, not busy and, when joyAlso is set, not joyBlocked. With five entries
        /// and rank 1 the search begins at index 3; if entries 3 and 2 are busy it returns entry 1.
        /// It returns null when the list is missing, rank is past the list, or no entry qualifies.
        /// </summary>
        public Player GetPlayerByInterceptRank(int rank, bool joyAlso = false)
        {
            if(interceptTimes == null)
            {
                return null;
            }

            int i = interceptTimes.Count - 1 - rank;
            if(i < 0)
            {
                return null;
            }

            while(!interceptTimes[i].interruptible || interceptTimes[i].busy || (joyAlso && interceptTimes[i].joyBlock))
            {
                i--;
                if(i < 0)
                {
                    return null;
                }
            }

            return interceptTimes[i];
        }

        /// <summary>
        /// Uses the same backward search as GetPlayerByInterceptRank. It also skips players already
        /// chasing, the current joy player and, on human teams, anyone whose intercept data is
        /// older than the last ball touch.
        /// </summary>
        public Player GetNonChaserByInterceptRank(int rank, bool onlyIfFullyUpdated = false)
        {

            if(interceptTimes == null)
            {
                return null;
            }

            // When onlyIfFullyUpdated and Debugging.DAFy() are both true, a single in-play entry
            // computed before the latest ball touch makes the whole query return null. Callers get
            // no candidate until every entry is current.
            if(onlyIfFullyUpdated && Debugging.DAFy())
            {
                for(int i = 0; i < interceptTimes.Count; i++)
                {
                    if(interceptTimes[i].inPlay)
                    {
                        if(interceptTimes[i].lastInterceptTime < Ball.instance.lastBallTouch)
                        {
                            return null;
                        }
                    }
                }
            }

            int n = interceptTimes.Count - 1 - rank;
            if(n < 0)
            {
                return null;
            }

            while(!interceptTimes[n].interruptible 
                    || interceptTimes[n].busy 
                    || interceptTimes[n].amChasing 

                    || this.joyPlayer == interceptTimes[n] 

                    || (interceptTimes[n].lastInterceptTime < Ball.instance.lastBallTouch && isHuman) // force move if we sent a joystick player to intercept it
                    )
            {
                n--;

                if(n < 0)
                {
                    return null;
                }
            }

            return interceptTimes[n];
        }

        /// <summary>
        /// Must run once per team before StepUpdate. Whichever captain initialises second links
        /// both other fields, so the order of home and away doesn't matter. Each PlayerPlatform in
        /// captainPlatform.team is paired by index with data.players, so the roster needs at least
        /// as many entries as there are platforms.
        /// </summary>
        public void Initialise(CaptainPlatform plat, bool awayflag)
        {
            if(awayflag)
            {
                away = this;
                if(home != null)
                {
                    home.other = this;
                    away.other = home;
                }
                data = DataManager.awayTeamData;
            }
            else
            {
                home = this;
                if(away != null)
                {
                    away.other = this;
                    home.other = away;
                }
                data = DataManager.homeTeamData;
            }
            captainPlatform = plat;

            // Starts empty; entries arrive only through UpdatePlayerIntercept.
            interceptTimes = new List<Player>(20);

            takingKickOff = false;
            takingGoalKick = false;

            PlayerData[] rosterData = data.players;
            List<Player> teamList = new List<Player>();

            for(int i = 0; i < captainPlatform.team.Length; ++i)
            {
                PlayerPlatform playerPlat = captainPlatform.team[i];
                // The new Player is also stored back on its PlayerPlatform as gamePlayer.
                Player p = playerPlat.gamePlayer = new Player(playerPlat, this, rosterData[i]);

                if(noPlayers)
                {
                    if(p.spot != Spots.Keeper) // goalkeeper
                    {
                        p.inPlay = false;
                    }
                }

                teamList.Add(p);
            }

            team = teamList.ToArray();
            keeper = team[0];

            // Starts the base routine, which registers every game-flow handler and then waits for
            // the referee's go.
            AddProc(_Base_());
        }

        /// <summary>
        /// Walks spots upward from p.spot + 1 (or from 0 when p is null), using the spot as an
        /// index into team, and returns the first in-play player. It returns null once
        /// Tunables.MaxTeamSize is reached. If spot 3 is out of play, calling it on the spot-2
        /// player returns spot 4. The loops in this class use it as an iterator, starting from
        /// GetNextPlayer(null) and stopping at null.
        /// </summary>
        public Player GetNextPlayer(Player p)
        {
            int spot;
            if(p == null)
            {
                spot = -1;
            }
            else
            {
                spot = p.spot;
            }

            while(true)
            {
                spot++;

                if(spot >= Tunables.MaxTeamSize)
                {
                    return null;
                }

                p = GetPlayer(spot);

                if(p == null || !p.inPlay)
                {
                    continue;
                }

                return p;
            }
        }

        /// <summary>
        /// Clears and refills the caller's list instead of allocating, which is why the class keeps
        /// the _PL_ buffers. A buffer's contents are replaced the next time it is passed in, so a
        /// result must not be held across another call with the same buffer.
        /// </summary>
        public List<Player> TeamPlayers(List<Player> listFill)
        {
            listFill.Clear();

            for(Player p = GetNextPlayer(null); p != null; p = GetNextPlayer(p))
            {
                if(p.inPlay)
                {
                    listFill.Add(p);
                }
            }

            return listFill;
        }

        /// <summary>
        /// Copies the in-play players of 'from' that aren't in 'except', keeping their order.
        /// listFill must be a different list from 'from', because it is cleared first.
        /// </summary>
        public List<Player> TeamPlayers_Except(List<Player> listFill, List<Player> from, List<Player> except)
        {
            listFill.Clear();

            for(int i = 0; i < from.Count; i++)
            {
                Player p = from[i];
                if(except.IndexOf(p) >= 0)
                {
                    continue;
                }

                if(p.inPlay)
                {
                    listFill.Add(p);
                }
            }

            return listFill;
        }

        /// <summary>
        /// Allocating variant of TeamPlayers for callers that need a list of their own.
        /// </summary>
        public List<Player> TeamPlayersSlow()
        {
            List<Player> listFill = new List<Player>();

            for(Player p = GetNextPlayer(null); p != null; p = GetNextPlayer(p))
            {
                if(p.inPlay)
                {
                    listFill.Add(p);
                }
            }

            return listFill;
        }

        /// <summary>
        /// Returns null for an index at or past team.Length or for an empty slot.
        /// </summary>
        public Player GetPlayer(int i)
        {
            if(i >= team.Length || team[i] == null)
            {
                return null;
            }
            return team[i];
        }

        /// <summary>
        /// With ignoreKeeper the draw starts at index 1, skipping team[0]. With inPlayOnly it
        /// redraws up to 1000 times until it finds an in-play player; if that limit runs out, it
        /// returns the last draw whether in play or not.
        /// </summary>
        public Player GetRandomPlayer(bool ignoreKeeper = false, bool inPlayOnly = false)
        {
            const int maxAttempts = 1000;

            Player p = null;
            int attempts = maxAttempts;
            do
            {
                p = team[Platform.randInt(ignoreKeeper ? 1 : 0, team.Length)];
                attempts--;
            }
            while(inPlayOnly && !p.inPlay && attempts > 0);

            return p;           // success
        }

        /// <summary>
        /// Sends at once to every in-play player, without waiting for them to become interruptible
        /// as the _SendPlayersMessage_ routines do.
        /// </summary>
        private void SendPlayersMessage(ProcMessage m)
        {
            for(Player p = GetNextPlayer(null); p != null; p = GetNextPlayer(p))
            {
                SendMessage(p, m);
            }
        }

        private void SendPlayersMessageExceptOne(ProcMessage m, Player except)
        {
            for(Player p = GetNextPlayer(null); p != null; p = GetNextPlayer(p))
            {
                if(p != except)
                {
                    SendMessage(p, m);
                }
            }
        }

        /// <summary>
        /// Holds the calling routine until Captain_Go arrives: the handler ends this routine, and
        /// until then it idles frame by frame. The base, kick-off and practice routines use it
        /// after the team is placed.
        /// </summary>
        private IEnumerable _WaitForReferee_()
        {
            On(typeof(Messages.Captain_Go), m =>
            {
                TerminateMyself();
                return true;
            });

            waitingForReferee = true;

            yield return initialised;

            while(Loop())
            {
                yield return null;
            }
        }

        /// <summary>
        /// Targets the current in-play players, gathered into the shared _PL_SendPlayersMessage_
        /// buffer.
        /// </summary>
        private IEnumerable _SendPlayersMessage_(ProcMessage m )
        {
            return _SendPlayersMessage_(m, TeamPlayers(_PL_SendPlayersMessage_));
        }

        // optimal version when going through many players
        private IEnumerable _SendPlayersMessage_(ProcMessage m, List<Player> players)
        {
            yield return initialised;

            int sent = 0;

            if(!players.Any())
            {
                // no players??
                yield break;
            }

            while(Loop())
            {
                for(int i = 0; i < players.Count; i++)
                {
                    Player p = players[i];

                    if((p != null) && p.interruptible)
                    {
                        SendMessage(p, m);
                        sent++;

                        if(sent == players.Count)
                        {
                            // everyone's sent, quit
                            yield return null;
                            yield break;
                        }

                        players[i] = null; // don't need it again
                    }
                }

                yield return null;
            }
        }

        /// <summary>
        /// Builds the in-play list and removes each exception, then delivers with the frame-spread
        /// sender. List.Remove drops only the first match and ignores absent players.
        /// </summary>
        private IEnumerable _SendPlayersMessageExceptSome_(ProcMessage m, List<Player> exceptions)
        {
            yield return initialised;

            List<Player> l = TeamPlayers(_PL_SendPlayersMessageExceptSome_);

            for(int i = 0; i < exceptions.Count; i++)
            {
                l.Remove(exceptions[i]);
            }

            yield return _SendPlayersMessage_(m, l);
        }

        /// <summary>
        /// Reuses a one-element exception list held in a field rather than allocating one.
        /// </summary>
        private IEnumerable _SendPlayersMessageExceptOne_(ProcMessage m, Player exception)
        {
            yield return initialised;

            _PL_SendPlayersMessageExceptOne_.Clear();
            _PL_SendPlayersMessageExceptOne_.Add(exception);

            yield return _SendPlayersMessageExceptSome_(m, _PL_SendPlayersMessageExceptOne_);
        }

        /// <summary>
        /// The outfield players are everyone except keeper, so this depends on keeper having been
        /// set by Initialise.
        /// </summary>
        private IEnumerable _SendOutfieldPlayersMessage_(ProcMessage m)
        {
            yield return initialised;

            yield return _SendPlayersMessageExceptOne_(m, keeper);
        }

        /// <summary>
        /// Because this is an iterator, the null check runs only when the routine is first stepped,
        /// not when it is created. It waits frame by frame until p is interruptible, sends once,
        /// then yields one more frame so p can react before the caller continues.
        /// </summary>
        private IEnumerable _SendPlayerMessage_(Player p, ProcMessage m)
        {
            if(p == null)
            {
                throw new Exception("p is null");
            }

            yield return initialised;

            while(!p.interruptible)
            {
                yield return null;
            }

            SendMessage(p, m);
            yield return null;
        }

        private IEnumerable _SendKeeperMessage_(ProcMessage m)
        {
            yield return initialised;

            yield return _SendPlayerMessage_(keeper, m);
        }

        /// <summary>
        /// Immediate counterpart of _SendKeeperMessage_, which doesn't wait for the keeper to be
        /// interruptible.
        /// </summary>
        private void SendKeeperMessage(ProcMessage m)
        {
            SendMessage(keeper, m);
        }

        /// <summary>
        /// Reusable buffers named after the routines that fill them, so TeamPlayers and the Find
        /// helpers can work without allocating. Some are shared: _StartPractice_ and _TakeKickOff_
        /// both use _PL_TakeThrowin_ and _PL_TakeKickOff_ as well.
        /// </summary>
        public List<Player> _PL_SendPlayersMessage_ = new List<Player>();
        public List<Player> _PL_SendPlayersMessageExceptSome_ = new List<Player>();
        public List<Player> _PL_SendPlayersMessageExceptOne_ = new List<Player>();
        private List<Player> _PL_WaitForPlayersReady_ = new List<Player>();
        public List<Player> _PL_WaitForOutfieldPlayersReady_ = new List<Player>();
        private List<Player> _PL_TakeKickOff_ = new List<Player>();
        private List<Player> _PL_TakeThrowin_ = new List<Player>();
        private List<Player> _PL_TakeThrowin_takers = new List<Player>();
        private List<Player> _PL_TakeThrowin_others = new List<Player>();
        private List<Player> _PL_DefendThrowIn_ = new List<Player>();
        private List<Player> _PL_DefendThrowIn_defenders = new List<Player>();
        private List<Player> _PL_DefendThrowIn_others = new List<Player>();
        private List<Player> _PL_FindPlayerWithTPClosestToPoint = new List<Player>();
        private List<Player> _PL_FindPlayerClosestToPoint = new List<Player>();

        // for whistles in normal play, don't prevent changing kits
        private bool _canChangeKit = true;

        /// <summary>
        /// Finishes once every in-play player captured at the start has been seen interruptible
        /// and, with checkForBusy, also not busy. Each counted entry is set to null so it is
        /// counted once, and a busy player is rechecked on later frames. Unlike the senders, it
        /// ends without an extra frame.
        /// </summary>
        private IEnumerable _WaitForPlayersReady_(bool checkForBusy = false)
        {
            yield return initialised;

            List<Player> l = TeamPlayers(_PL_WaitForPlayersReady_);
            int readyCount = 0;

            while(Loop())
            {
                for(int i = 0; i < l.Count; i++)
                {
                    Player p = l[i];
                    if((p != null) && p.interruptible)
                    {
                        if(checkForBusy)
                        {
                            if(p.busy)
                            {
                                continue; // not quite done???
                            }
                        }

                        readyCount++;

                        if(readyCount == l.Count)
                        {
                            // everyone's ready, quit
                            yield break;
                        }

                        l[i] = null; // don't need it again
                    }
                }

                yield return null;
            }
        }

        // needs to happen even whe PAUSED, so process is IMMEDIATE
        private IEnumerable _WaitForOutfieldPlayersReady_(bool checkForBusy = false)
        {
            yield return immediate;

            List<Player> l = TeamPlayers(_PL_WaitForOutfieldPlayersReady_);
            int readyCount = 0;

            while(Loop())
            {
                for(int i = 0; i < l.Count; i++)
                {
                    Player p = l[i];

                    if(i == 0)
                    {
                        // keeper assumed to be ready
                        readyCount++;

                        if(readyCount == l.Count)
                        {
                            // everyone's ready, quit
                            yield break;
                        }

                        continue;
                    }

                    if((p != null) && p.interruptible)
                    {
                        if(checkForBusy)
                        {
                            if(p.busy)
                            {
                                continue; // not quite done???
                            }
                        }

                        readyCount++;

                        if(readyCount == l.Count)
                        {
                            // everyone's ready, quit
                            yield break;
                        }

                        l[i] = null; // don't need it again
                    }
                }

                yield return null;
            }
        }

        /// <summary>
        /// Places the team for practice. A keeper-only team teleports just the keeper. Otherwise
        /// the outfield player whose tactical position is nearest the pad, or the centre spot, is
        /// teleported to that point plus a fixed offset, and the rest go to their tactical
        /// positions. It then reports ready, waits for Captain_Go, refreshes the intercepts and
        /// returns everyone to base state.
        /// </summary>
        private IEnumerable _StartPractice_(bool usePad, Vector3 padPos)
        {
            yield return initialised;

            if(noPlayers)
            {
                // goalkeeper only teams (must be human team though)
                yield return _SendKeeperMessage_(new Messages.GameFlow_TeleportToTacPosition(usePad ? false : true));
            }
            else
            {
                Vector3 offset = new Vector3(-1f, 0f, -2f); // HACK for now

                List<Player> teamList = TeamPlayers(_PL_TakeThrowin_);

                if(usePad)
                {
                    // FindPlayersWithTPClosestToPoint never picks a player in the keeper spot, so
                    // this needs at least one in-play outfield player for takers[0] to exist.
                    List<Player> takers = FindPlayersWithTPClosestToPoint(_PL_TakeKickOff_, teamList, 1, padPos, GetTacticalPosition);
                    yield return _SendPlayerMessage_(takers[0], new Messages.GameFlow_TeleportToPosition(padPos + offset, true));

                    yield return _SendPlayersMessageExceptOne_(new Messages.GameFlow_TeleportToTacPosition(false), takers[0]);

                }
                else
                {
                    List<Player> takers = FindPlayersWithTPClosestToPoint(_PL_TakeKickOff_, teamList, 1, Vector3.zero, GetTacticalPosition);
                    yield return _SendPlayerMessage_(takers[0], new Messages.GameFlow_TeleportToPosition(offset, true));

                    yield return _SendPlayersMessageExceptOne_(new Messages.GameFlow_TeleportToTacPosition(false), takers[0]);
                }

            }

            yield return _WaitForPlayersReady_();

            SendMessage(Referee.instance, new Messages.Captain_Ready());

            yield return _WaitForReferee_();

            UpdateAllPlayerIntercepts();
            yield return _SendPlayersMessage_(new Messages.Player_GoToBaseState());
        }

        /// <summary>
        /// The order matters. takingKickOff is set first so that GetTacticalPosition_KickOff picks
        /// the two takers from the kicking layout. Every player then gets GameFlow_TakeKickOff
        /// naming them, and only after the referee's go does the first taker get StartSetPlay. At
        /// least two in-play outfield players are needed, because takers[1] is read directly.
        /// </summary>
        private IEnumerable _TakeKickOff_()
        {
            // A KickedBall arriving while this routine runs is handled here with no action.
            On(typeof(Messages.KickedBall), m => {
                return true;
            });

            yield return immediate;

            takingKickOff = true; // before anything else to quickly reflect in tac positions

            List<Player> teamList = TeamPlayers(_PL_TakeThrowin_);
            List<Player> takers = FindPlayersWithTPClosestToPoint(_PL_TakeKickOff_, teamList, 2, Vector3.zero, GetTacticalPosition_KickOff);

            yield return _SendPlayersMessage_(new Messages.GameFlow_TakeKickOff(takers[0], takers[1]));

            yield return _WaitForPlayersReady_();

            SendMessage(Referee.instance, new Messages.Captain_Ready());

            yield return _WaitForReferee_();

            InitBeforeKickOff(); // second call in the sequence

            yield return null; // let ball update in its own thread and get into the correct state

            SendMessage(takers[0], new Messages.GameFlow_StartSetPlay());

            // wait for ball to actually get touched
            float time = Platform.gameTime;
            // Polls until the referee records a touch later than the moment just after
            // StartSetPlay was sent, that is, until the kick actually happens.
            while(Referee.instance.lastTouchTime <= time)
            {
                yield return null;
            }
                
            yield return null; // allow a frame for teams to set their alarm levels

            // Both takers are in the exception list, so only the rest of the team is reset to base
            // state here.
            yield return _SendPlayersMessageExceptSome_(new Messages.Player_GoToBaseState(), takers);
        }

        /// <summary>
        /// The defending side of the kick-off. It clears takingKickOff, sends
        /// GameFlow_DefendKickOff, and reports ready. Once a new touch time shows the kick has
        /// happened, it returns every player to base state.
        /// </summary>
        private IEnumerable _DefendKickOff_()
        {
            yield return immediate;

            takingKickOff = false; // before anything else to quickly reflect in tac positions

            yield return _SendPlayersMessage_(new Messages.GameFlow_DefendKickOff());

            yield return _WaitForPlayersReady_();

            SendMessage(Referee.instance, new Messages.Captain_Ready());

            yield return _WaitForReferee_();

            yield return null; // just in case

            InitBeforeKickOff();

            yield return null; // let ball update in its own thread and get into the correct state
            
            // wait for ball to actually get touched
            float time = Platform.gameTime;
            while(Referee.instance.lastTouchTime <= time)
            {
                yield return null;
            }
                
            yield return _SendPlayersMessage_(new Messages.Player_GoToBaseState());
        }

        /// <summary>
        /// Answers interruptible queries with false while it runs, sends GameFlow_TakeGoalKick to
        /// the outfield players only, then waits for the whole team to be ready.
        /// </summary>
        private IEnumerable _TakeGoalKick_Prep_()
        {
            OnInterruptableQuery(() =>
            {
                return false;
            });

            yield return immediate;

            yield return _SendOutfieldPlayersMessage_(new Messages.GameFlow_TakeGoalKick());

            yield return _WaitForPlayersReady_();
        }

        /// <summary>
        /// After the preparation it waits for two messages in turn. On GameFlow_StartSetPlay the
        /// keeper is told to start, and on Captain_Go everyone except team[0] returns to base
        /// state.
        /// </summary>
        private IEnumerable _TakeGoalKick_()
        {
            On(typeof(Messages.KickedBall), m =>
            {
                return true;
            });

            yield return immediate;

            takingGoalKick = true; // before anything else to quickly reflect in tac positions

            yield return _TakeGoalKick_Prep_();

            yield return _WaitForMessage_(typeof(Messages.GameFlow_StartSetPlay));

            yield return _SendKeeperMessage_(new Messages.GameFlow_StartSetPlay());

            yield return _WaitForMessage_(typeof(Messages.Captain_Go));

            yield return _SendPlayersMessageExceptOne_(new Messages.Player_GoToBaseState(), team[0]);
        }

        /// <summary>
        /// Like the goal-kick preparation, but the keeper first gets GameFlow_TakeSetGoalKick
        /// before the outfield players are told to take positions.
        /// </summary>
        private IEnumerable _TakeSetGoalKick_Prep_()
        {
            On(typeof(Messages.KickedBall), m =>
            {
                return true;
            });

            OnInterruptableQuery(() =>
            {
                return false;
            });

            yield return immediate;

            yield return _SendKeeperMessage_(new Messages.GameFlow_TakeSetGoalKick());

            yield return _SendOutfieldPlayersMessage_(new Messages.GameFlow_TakeGoalKick());

            yield return _WaitForPlayersReady_();
        }

        private IEnumerable _TakeSetGoalKick_()
        {
            On(typeof(Messages.KickedBall), m =>
            {
                return true;
            });

            yield return immediate;

            yield return _TakeSetGoalKick_Prep_();

            yield return _WaitForMessage_(typeof(Messages.GameFlow_StartSetPlay));

            // Sent straight away instead of through _SendKeeperMessage_, so the keeper isn't
            // waited on.
            SendKeeperMessage(new Messages.GameFlow_StartSetPlay());

            yield return _WaitForMessage_(typeof(Messages.Captain_Go));

            // Unlike _TakeGoalKick_, the keeper is included in the base-state reset.
            yield return _SendPlayersMessage_(new Messages.Player_GoToBaseState());
        }

        private IEnumerable _DefendGoalKick_Prep_()
        {
            OnInterruptableQuery(() =>
            {
                return false;
            });

            yield return immediate;

            yield return _SendPlayersMessage_(new Messages.GameFlow_DefendGoalKick());
        }

        /// <summary>
        /// Clears takingGoalKick and sends GameFlow_DefendGoalKick to the whole team. It waits for
        /// Captain_Go without a ready report or ready wait, then resets everyone to base state.
        /// </summary>
        private IEnumerable _DefendGoalKick_()
        {
            yield return immediate;

            takingGoalKick = false; // before anything else to quickly reflect in tac positions

            yield return _DefendGoalKick_Prep_();

            yield return _WaitForMessage_(typeof(Messages.Captain_Go));

            yield return _SendPlayersMessage_(new Messages.Player_GoToBaseState());
        }

        private IEnumerable _DefendCorner_Prep_()
        {
            OnInterruptableQuery(() =>
            {
                return false;
            });

            yield return immediate;

            yield return _SendPlayersMessage_(new Messages.GameFlow_DefendCorner());

            yield return _WaitForPlayersReady_();
        }

        /// <summary>
        /// Stops every player, sends GameFlow_DefendCorner and waits for Captain_Go, without
        /// waiting for the players to be ready in between.
        /// </summary>
        private IEnumerable _DefendCorner_()
        {
            yield return immediate;

            yield return _SendPlayersMessage_(new Messages.GameFlow_Stop());

            yield return _SendPlayersMessage_(new Messages.GameFlow_DefendCorner());

            yield return _WaitForMessage_(typeof(Messages.Captain_Go));

            yield return _SendPlayersMessage_(new Messages.Player_GoToBaseState());
        }

        /// <summary>
        /// Every player is stopped before roles are handed out; the taker then gets TakeCorner and
        /// everyone else SupportCorner.
        /// </summary>
        private IEnumerable _TakeCorner_Prep_(Player taker)
        {
            OnInterruptableQuery(() =>
            {
                return false;
            });

            yield return immediate;

            yield return _SendPlayersMessage_(new Messages.GameFlow_Stop());

            yield return _SendPlayerMessage_(taker, new Messages.GameFlow_TakeCorner());

            yield return _SendPlayersMessageExceptOne_(new Messages.GameFlow_SupportCorner(), taker);

            yield return _WaitForPlayersReady_();
        }

        private IEnumerable _TakeCorner_()
        {
            On(typeof(Messages.KickedBall), m =>
            {
                return true;
            });

            Player taker = null;

            yield return immediate;

            // The taker is the outfield player whose current tactical position is nearest the
            // set-play ball position.
            taker = FindPlayerWithTPClosestToPoint(Referee.instance.setPlayBallPosition);

            yield return _TakeCorner_Prep_(taker);

            yield return _WaitForMessage_(typeof(Messages.GameFlow_StartSetPlay));

            SendMessage(taker, new Messages.GameFlow_StartSetPlay());

            yield return _WaitForMessage_(typeof(Messages.Captain_Go));

            yield return _SendPlayersMessageExceptOne_(new Messages.Player_GoToBaseState(), taker);
        }

        private IEnumerable _TakeThrowin_Prep_(Player taker)
        {
            OnInterruptableQuery(() =>
            {
                return false;
            });

            yield return immediate;

            if(taker == null)
            {
                throw new SystemException("taker is null");
            }

            yield return _SendPlayerMessage_(taker, new Messages.GameFlow_TakeThrowIn());

            yield return _WaitForPlayersReady_(true);
        }

        /// <summary>
        /// Picks the three outfield players whose tactical positions are nearest the throw-in spot:
        /// the first throws, the other two support, and everyone else holds a set-play tactical
        /// position. The camera follows the thrower, and the OnExit hook returns it to the ball
        /// however the routine ends. The routine reports non-interruptible until the thrower is
        /// ready and, for human teams, has taken the joystick.
        /// </summary>
        private IEnumerable _TakeThrowin_()
        {
            bool interruptable = false;

            OnInterruptableQuery(() =>
            {
                return interruptable;
            });

            OnExit(() =>
            {
                SendMessage(Camera.instance, new Messages.Camera_FollowBall());
                return true;
            });

            yield return immediate;

            List<Player> list = TeamPlayers(_PL_TakeThrowin_);
            // This also removes the three takers from list, so list afterwards holds only the
            // remaining players.
            List<Player> takers = FindPlayersWithTPClosestToPoint(_PL_TakeThrowin_takers, list, 3, Referee.instance.setPlayBallPosition);

            List<Player> others = TeamPlayers_Except(_PL_TakeThrowin_others, list, takers);

            yield return _SendPlayersMessage_(new Messages.GameFlow_TacticalPositionInSetPlay(), others);
            // Skip(1).ToList() builds a fresh list, so the nulling done by _SendPlayersMessage_
            // doesn't touch takers, whose first entry is still needed below.
            yield return _SendPlayersMessage_(new Messages.GameFlow_SupportThrowIn(), takers.Skip(1).ToList());

            SendMessage(Camera.instance, new Messages.Camera_FollowPlayer(takers[0]));

            yield return _TakeThrowin_Prep_(takers[0]);

            if(isHuman)
            {
                // The joystick is cleared first because SetJoyPlayer refuses to run while another
                // player holds it. joyLock is set after SetJoyPlayer, because that call resets it.
                ClearJoyPlayer();
                SetJoyPlayer(takers[0], false);
                takers[0].joyLock = true;
            }

            interruptable = true;

            yield return _WaitForMessage_(typeof(Messages.GameFlow_StartSetPlay));

            SendMessage(takers[0], new Messages.GameFlow_StartSetPlay());

            yield return _WaitForMessage_(typeof(Messages.Captain_Go));

            yield return _SendPlayersMessageExceptOne_(new Messages.Player_GoToBaseState(), takers[0]);
        }

        /// <summary>
        /// Sends the line-up order and then idles, so the team stays here until another game-flow
        /// message replaces this routine; _LeavePitch_ works the same way.
        /// </summary>
        private IEnumerable _LineUp_()
        {
            yield return immediate;

            yield return _SendPlayersMessage_(new Messages.GameFlow_LineUp());

            yield return _DoNothing_();
        }

        private IEnumerable _LeavePitch_()
        {
            yield return immediate;

            yield return _SendPlayersMessage_(new Messages.GameFlow_LeavePitch());

            yield return _DoNothing_();
        }


        /// <summary>
        /// Halts the team and, once all players are ready, becomes interruptible and idles. A
        /// further GameFlow_Stop is taken here with no action, and Captain_Go replaces this routine
        /// with _Go_.
        /// </summary>
        private IEnumerable _Stop_()
        {
            On(typeof(Messages.Captain_Go), m =>
            {
                ReplaceMyself(_Go_());
                return true;
            });

            On(typeof(Messages.GameFlow_Stop), m =>
            {
                return true;
            });

            bool interruptible = false;

            OnInterruptableQuery(() =>
            {
                return interruptible;
            });

            yield return immediate;

            yield return _SendPlayersMessage_(new Messages.GameFlow_Stop());

            yield return _WaitForPlayersReady_();

            interruptible = true;

            yield return _DoNothing_();
        }

        /// <summary>
        /// Same as _Stop_, but it sends GameFlow_StopTactical and waits one extra frame before the
        /// ready check.
        /// </summary>
        private IEnumerable _StopTactical_()
        {
            On(typeof(Messages.Captain_Go), m =>
            {
                ReplaceMyself(_Go_());
                return true;
            });

            On(typeof(Messages.GameFlow_Stop), m =>
            {
                return true;
            });

            bool interruptible = false;

            OnInterruptableQuery(() =>
            {
                return interruptible;
            });

            yield return immediate;

            yield return _SendPlayersMessage_(new Messages.GameFlow_StopTactical());

            yield return null; // let players get the message (no waiting on them, since could be in mid-dive, etc)

            yield return _WaitForPlayersReady_();

            interruptible = true;

            yield return _DoNothing_();
        }

        /// <summary>
        /// Returns the whole team to base state, answering interruptible queries with false while
        /// it does so.
        /// </summary>
        private IEnumerable _Go_()
        {
            OnInterruptableQuery(() =>
            {
                return false;
            });

            yield return immediate;

            yield return _SendPlayersMessage_(new Messages.Player_GoToBaseState());
        }

        /// <summary>
        /// The two outfield players whose tactical positions are nearest the throw-in defend it,
        /// and the rest take set-play tactical positions. After Captain_Go everyone returns to base
        /// state.
        /// </summary>
        private IEnumerable _DefendThrowIn_()
        {
            yield return immediate;

            if(isHuman)
            {
                // start a 'shadow' input routine to detect when the player wants to do a kick
                AddThread(new Joysticker(this)); // it's ok to do this if it's AI, joyLocked is ignored
            }

            List<Player> list = TeamPlayers(_PL_DefendThrowIn_);
            List<Player> defenders = FindPlayersWithTPClosestToPoint(_PL_DefendThrowIn_defenders, list, 2, Referee.instance.setPlayBallPosition);

            List<Player> others = TeamPlayers_Except(_PL_DefendThrowIn_others, list, defenders);

            yield return _SendPlayersMessage_(new Messages.GameFlow_TacticalPositionInSetPlay(), others);
            yield return _SendPlayersMessage_(new Messages.GameFlow_DefendThrowIn(), defenders);

            yield return _WaitForMessage_(typeof(Messages.Captain_Go));

            yield return  _SendPlayersMessage_(new Messages.Player_GoToBaseState());
        }

        /// <summary>
        /// Stops everyone and gives the kicker TakeSetPlayKick. The rest get SupportSetPlayKick
        /// with the same kick type and position, and the routine then waits for the whole team to
        /// be ready.
        /// </summary>
        private IEnumerable _TakeSetPlayKick_Prep_(Bridge.SetPlayKicks kickType, Player kicker, Vector3 kickPos)
        {
            OnInterruptableQuery(() =>
            {
                return false;
            });

            yield return immediate;

            yield return _SendPlayersMessage_(new Messages.GameFlow_Stop());

            yield return _SendPlayerMessage_(kicker, new Messages.GameFlow_TakeSetPlayKick(kickType, kicker, kickPos));

            yield return _SendPlayersMessageExceptOne_(new Messages.GameFlow_SupportSetPlayKick(kickType, kickPos), kicker);

            yield return _WaitForPlayersReady_();
        }

        /// <summary>
        /// After Captain_Go, every kick type except KICK_OFF resets the non-kickers to base state
        /// and, for a human team, moves straight into _ReceiveJoyPass_. The kick-off case idles
        /// instead.
        /// </summary>
        private IEnumerable _TakeSetPlayKick_(Bridge.SetPlayKicks kickType, Player kicker, Vector3 kickPos)
        {
            On(typeof(Messages.KickedBall), m =>
            {
                return true;
            });

            yield return immediate;

            yield return _TakeSetPlayKick_Prep_(kickType, kicker, kickPos);

            yield return _WaitForMessage_(typeof(Messages.GameFlow_StartSetPlay));

            base.SendMessage(kicker, new Messages.GameFlow_StartSetPlay());

            yield return _WaitForMessage_(typeof(Messages.Captain_Go));

            if(kickType != Bridge.SetPlayKicks.KICK_OFF) // this one is handled in the _TakeKickoff_() routine
            {
                yield return _SendPlayersMessageExceptOne_(new Messages.Player_GoToBaseState(), kicker);

                if(isHuman)
                {
                    yield return _ReceiveJoyPass_();
                }

            }
            else
            {
                yield return _DoNothing_();
            }
        }

        /// <summary>
        /// Stops the team. For a free kick close to its own goal (and only when outfield players
        /// exist), it builds a wall first and gives the defend order just to the players outside
        /// it; otherwise the whole team defends. It becomes interruptible once everyone is ready,
        /// and only the keeper gets StartSetPlay. After Captain_Go, a kick-off sends only the
        /// keeper back to base state.
        /// </summary>
        private IEnumerable _DefendSetPlayKick_(Bridge.SetPlayKicks kickType, Vector3 kickPos)
        {
            bool interruptable = false;

            OnInterruptableQuery(() =>
            {
                return interruptable;
            });

            yield return immediate;

            yield return _SendPlayersMessage_(new Messages.GameFlow_Stop());

            if(!noPlayers
                && kickType == Bridge.SetPlayKicks.FREE_KICK
                && Vector3.Distance(kickPos, goalPosition) < 36.576f) // 40 yards from goal
            {
                yield return _ErectWall_(kickPos);
                // wall is the field filled by _ErectWall_, so those players keep their wall
                // orders.
                yield return _SendPlayersMessageExceptSome_(new Messages.GameFlow_DefendSetPlayKick(kickType, kickPos), wall);
            }
            else
            {
                yield return _SendPlayersMessage_(new Messages.GameFlow_DefendSetPlayKick(kickType, kickPos));
            }

            yield return _WaitForPlayersReady_();

            interruptable = true;

            yield return _WaitForMessage_(typeof(Messages.GameFlow_StartSetPlay));

            SendMessage(keeper, new Messages.GameFlow_StartSetPlay());

            yield return _WaitForMessage_(typeof(Messages.Captain_Go));

            if(kickType != Bridge.SetPlayKicks.KICK_OFF)
            {
                yield return _SendPlayersMessage_(new Messages.Player_GoToBaseState());
            }
            else
            {
                yield return _SendPlayerMessage_(keeper, new Messages.Player_GoToBaseState());
            }
        }

        /// <summary>
        /// Refreshes the intercept ordering for every in-play outfield player so the ranks are
        /// current when play restarts.
        /// </summary>
        private void InitBeforeKickOff()
        {
            UpdateAllPlayerIntercepts();
        }

        /// <summary>
        /// Repositions one player in interceptTimes. It removes p, then inserts it before the first
        /// entry whose isBetterInterceptor(p, 1f) returns true, or appends it if none does. With
        /// [A, B, C] where only B answers true, the result is [A, p, B, C]. Null, out-of-play and
        /// keeper-spot players are left where they are, so the keeper is never added.
        /// </summary>
        public void UpdatePlayerIntercept(Player p)
        {
            if((p != null) && p.inPlay)
            {
                if(p.spot == Spots.Keeper)
                {
                    // just skip the keeper for now
                    return;
                }

                interceptTimes.Remove(p);

                bool found = false;
                int i = 0;
                for(int search = 0; search < interceptTimes.Count; search++)
                {
                    Player other = interceptTimes[search];

                    if(other.isBetterInterceptor(p, 1f))
                    {
                        interceptTimes.Insert(i, p);
                        found = true;
                        break;
                    }

                    i++;
                }

                if(!found)
                {
                    interceptTimes.Add(p);
                }
            }
        }

        /// <summary>
        /// Updates each in-play player in spot order, so each later insertion sees the earlier
        /// ones.
        /// </summary>
        private void UpdateAllPlayerIntercepts()
        {
            for(Player update = GetNextPlayer(null); update != null; update = GetNextPlayer(update))
            {
                UpdatePlayerIntercept(update);
            }
        }

        /// <summary>
        /// While paused it returns before ProcExec, so no routine advances. For human teams it
        /// handles tactic cycling, the held friendly request and the HUD feedback before ProcExec
        /// steps the routines.
        /// </summary>
        public void StepUpdate()
        {
            if(Pause.pause)
            {
                return;
            }

            if(isHuman)
            {
                if(input.CheckChangeToNextTactic())
                {
                    // Tactic changes are at least 0.5 s apart while a button is held. Because
                    // lastTacticChange is zeroed as soon as neither button is pressed, a fresh
                    // press acts at once. A change at 10.0 s with the button still held gives the
                    // next change after 10.5 s.
                    if(Platform.gameTime - lastTacticChange > 0.5f)
                    {
                        selectedTactic = TacticsManager.GetNextTactic(tactic);
                        // lastTacticChange2 keeps the change time for the HUD feedback even after
                        // lastTacticChange is zeroed on release.
                        lastTacticChange2 = lastTacticChange = Platform.gameTime;

                        TacticsManager.SelectTactic(selectedTactic, this == Captain.home);
                    }
                }
                else if(input.CheckChangeToPreviousTactic())
                {
                    if(Platform.gameTime - lastTacticChange > 0.5f)
                    {
                        selectedTactic = TacticsManager.GetPreviousTactic(tactic);
                        lastTacticChange2 = lastTacticChange = Platform.gameTime;

                        TacticsManager.SelectTactic(selectedTactic, this == Captain.home);
                    }
                }
                else
                {
                    lastTacticChange = 0;
                }

                // The friendly request needs the input held continuously for over 3 s. The first
                // held frame records the start time, and any release resets it to 0.
                if(input.CheckOfferFriendly())
                {
                    if(requestFriendlyTime == 0f)
                    {
                        requestFriendlyTime = Platform.gameTime;
                    }
                    else
                    {
                        if(Platform.gameTime - requestFriendlyTime > 3f)
                        {
                            requestFriendlyStatus = true;
                        }
                    }
                }
                else
                {
                    requestFriendlyTime = 0f;
                }


                // For one second after a tactic change the HUD gets (timeSinceSelect * 10) % 2, a
                // value that cycles from 0 to 2 five times; at 0.35 s it is 1.5. After that it
                // gets 0 and lastTacticChange2 is cleared.
                float timeSinceSelect = (Platform.gameTime - lastTacticChange2);
                if(timeSinceSelect < 1f && lastTacticChange2 > 0f)
                {
                    if(GameHUD.instance != null)
                    {
                        GameHUD.instance.TacticSelectionFeedback(((timeSinceSelect * 10f) % 2f), this == Captain.home);
                    }
                }
                else
                {
                    if(GameHUD.instance != null)
                    {
                        GameHUD.instance.TacticSelectionFeedback(0f, this == Captain.home);
                    }
                    lastTacticChange2 = 0f;
                }
            }

            // Layout changes apply to the controller index held in controller, and only for human
            // teams.
            if(isHuman && input.CheckChangeControllerLayout(out UInput.ControllerLayout layout))
            {
                UInput.instance.SetControllerLayout(controller, layout);
            }


            ProcExec();
        }

        private float tacticsSelectionState;
        private Tactic selectedTactic = null;
        private float lastTacticChange = 0;
        private float lastTacticChange2 = 0;
        private float requestFriendlyTime = 0;

        /// <summary>
        /// Interactive tactic editing. The ball is placed on the marker for the current area, and
        /// the stick moves a cursor that snaps to whichever is closer, the nearest marker under the
        /// TacticEditor object or the nearest outfield player. Pressing the button on a player
        /// starts a move phase with a ghost at the stored position. The next press stores the
        /// player's position as the raw tactical position for the current ball position, and
        /// TacticEditor_Stop ends the editor.
        /// </summary>
        private IEnumerable _TacticEditor_(int area)
        {
            // On stop, the camera returns to the ball, the stop message is forwarded to everyone
            // except team[0], and the target cursor is cleared before the routine ends.
            On(typeof(Messages.TacticEditor_Stop), m =>
            {
                SendMessage(Camera.instance, new Messages.Camera_FollowBall());
                SendPlayersMessageExceptOne(m, team[0]);

                Global.instance.ClearTargetCursor();
                TerminateMyself();
                return true;
            });

            yield return initialised;

            Vector3 cursor = Ball.instance.pos;

            while(Loop())
            {
                yield return _SendOutfieldPlayersMessage_(new Messages.TacticEditor_SelectArea(area));
                // The camera follows a lambda that captures the local cursor variable, so later
                // cursor moves are seen without sending a new message.
                SendMessage(Camera.instance, new Messages.Camera_Follow(() => { return cursor; }));

                string aname = TacticEditorMode_SelectArea.GetAreaName(area);

                Vector3 ballPos = Vector3.zero;
                foreach(Transform t in GameObject.Find("TacticEditor").transform)
                {
                    if(t.name == aname)
                    {
                        ballPos = Global.instance.MapWorldToGameSpace(t.position);
                        break;
                    }
                }

                Ball.instance.ForceBallPositionOnGround(ballPos);
                Player player = null;

                while(Loop())
                {
                    // The cursor moves 30 units per second for each unit of stick direction,
                    // scaled by the fixed time step.
                    cursor += input.stick[0].dir * Platform.fixedDeltaTime * 30f;
                    player = FindPlayerClosestToPoint(cursor, true);

                    float dist = 9999999f;
                    string name = String.Empty;


                    GameObject selectObject = null;
                    foreach(Transform t in GameObject.Find("TacticEditor").transform)
                    {
                        Vector3 p = Global.instance.MapWorldToGameSpace(t.position);

                        float d = Vector3.Distance(p, cursor);
                        if(d < dist)
                        {
                            dist = d;
                            ballPos = p;
                            name = t.name;
                            selectObject = t.gameObject;
                        }
                    }

                    // Marker mode applies when the nearest marker is closer to the cursor than the
                    // nearest player; entering it releases any joystick player.
                    if(dist < Vector3.Distance(player.pos, cursor))
                    {
                        Global.instance.SetTargetCursor(ballPos);

                        if(joyPlayer != null)
                        {
                            ClearJoyPlayer(); // release control back to player when selecting pitch tab on tac editor
                        }

                        // Save asks the referee to stop the editor and then writes the tactic to
                        // file; Revert only sends the stop.
                        if(name == "Save")
                        {
                            if(input.buttons[0].CheckPressed())
                            {
                                SendMessage(Referee.instance, new Messages.TacticEditor_Stop());
                                tactic.WriteToFile();
                            }
                        }
                        else if(name == "Revert")
                        {
                            if(input.buttons[0].CheckPressed())
                            {
                                SendMessage(Referee.instance, new Messages.TacticEditor_Stop());
                            }
                        }
                        else if(name == "I1")
                        {
                            if(input.buttons[0].CheckPressed())
                            {
                                selectObject.GetComponent<OnPitchOptions>().Select();
                            }
                        }
                        else
                        {
                            if(input.buttons[0].CheckPressed())
                            {
                                // Any other marker name is parsed as an area, which the referee is
                                // asked to select, and the ball moves onto that marker.
                                SendMessage(Referee.instance, new Messages.TacticEditor_SelectArea(TacticEditorMode_SelectArea.ParseAreaName(name)));
                                Ball.instance.ForceBallPositionOnGround(ballPos);
                            }
                        }

                    }
                    else
                    {
                        if((player != null) && (joyPlayer != player)) // prevent pestering player capture
                        {
                            Global.instance.SetTargetCursor(GetTacticalPositionRaw(player, area));
                            yield return _SendPlayerMessage_(player, new Messages.TacticEditor_SelectPlayer(area));
                        }

                        if(input.buttons[0].CheckPressed())
                        {
                            break;
                        }
                    }

                    yield return null;
                }

                ((UPlayer)player.playerPlatform).SetGhostPlayer(GetTacticalPositionRaw(player, area));
                // The ghost set just above marks the area's stored position. MovePlayer then hands
                // the player over to movement until the next button press.
                yield return _SendPlayerMessage_(player, new Messages.TacticEditor_MovePlayer());

                while(Loop())
                {
                    if(input.buttons[0].CheckPressed())
                    {
                        break;
                    }

                    yield return null;
                }

                ((UPlayer)player.playerPlatform).ClearGhostPlayer();

                // Stored against Ball.instance.pos, which was last placed on the area's marker.
                // The cursor then jumps to the player so selection resumes from there.
                SetTacticalPositionRaw(player, player.pos);

                cursor = player.pos;
            }
        }

        /// <summary>
        /// If the last deliberate toucher is on this team, the routine waits until that player is
        /// interruptible, sends them Player_GoalScorer and has the rest celebrate; otherwise the
        /// whole team celebrates. Referee.instance.lastDeliberateTouch must be set, since its
        /// captain is read directly.
        /// </summary>
        private IEnumerable _GoalCelebration_()
        {
            yield return initialised;

            if(Referee.instance.lastDeliberateTouch.captain == this)
            {
                yield return _WaitUntilInteruptable_(Referee.instance.lastDeliberateTouch);
                SendMessage(Referee.instance.lastDeliberateTouch, new Messages.Player_GoalScorer());
                yield return _SendPlayersMessageExceptOne_(new Messages.Player_Celebrate(), Referee.instance.lastDeliberateTouch);
            }
            else
            {
                yield return _SendPlayersMessage_(new Messages.Player_Celebrate());
            }

            yield return _DoNothing_(); // to update everyone BEFORE ending this coroutine
        }

        /// <summary>
        /// Both branches send Player_GoalLoss to the whole team. When the last deliberate toucher
        /// is on this team, the routine first waits for that player to be interruptible.
        /// </summary>
        private IEnumerable _GoalLoss_()
        {
            yield return initialised;

            if(Referee.instance.lastDeliberateTouch.captain == this)
            {
                yield return _WaitUntilInteruptable_(Referee.instance.lastDeliberateTouch);
                yield return _SendPlayersMessage_(new Messages.Player_GoalLoss());
            }
            else
            {
                yield return _SendPlayersMessage_(new Messages.Player_GoalLoss());
            }

            yield return _DoNothing_(); // to update everyone BEFORE ending this coroutine
        }

        /// <summary>
        /// Assigns at most one new chaser per call, and only when chasers is empty. The pick is the
        /// top-ranked player from GetNonChaserByInterceptRank. With assignJoy that player also
        /// takes the joystick, after any previous holder is cleared.
        /// </summary>
        private void SelectOrChangeChaser(bool assignJoy=false, bool onlyIfFullyUpdated=false)
        {
            // if the human player has lost possession OR is busy and the possessor cannot be accessed
            if(
                ((Master.instance.currentPossessor == null) || (Master.instance.currentPossessor.captain != this))
                || (Master.instance.currentPossessor.joyBlock && Debugging.DAFy())
            )
            {
                if(chasers.Count < 1)
                {
                    Player possiblePlayer = GetNonChaserByInterceptRank(0, onlyIfFullyUpdated);

                    if(possiblePlayer != null)
                    {
                        if(assignJoy)
                        {
                            if(joyPlayer != possiblePlayer)
                            {
                                ClearJoyPlayer();
                                SetJoyPlayer(possiblePlayer, false);
                            }
                        }

                        SendMessage(possiblePlayer, new Messages.ChaseBall());
                    }
                }
            }
        }

        /// <summary>
        /// Chaser management for AI teams, started from _Normal_. Each frame it refreshes one
        /// outfield player's intercept in rotation and, unless chasing is suppressed, calls
        /// SelectOrChangeChaser. Chasing is suppressed during set plays, while the ball is outside
        /// the pitch, while the joy player is busy, or when the ball is predicted to leave near the
        /// goal at the end matching playUpwards within 1 s. In that last case idle chasers are also
        /// told to stop.
        /// </summary>
        private class ChaserSelector : ProcThread
        {
            Captain captain;

            public ChaserSelector(Captain captain)
            {
                this.captain = captain;

                AddProc(_ChaserSelector_());
            }

            private IEnumerable _ChaserSelector_()
            {
                yield return initialised;

                // Starts at 1 so index 0 is never updated here. With an 11-player team, indices 1
                // to 10 are each refreshed once every 10 frames.
                int lastInterceptUpdate = 1;

                // The debug flag on the platform parks the selector in _DoNothing_ before the
                // loop, so it never selects chasers.
                if(((UCaptain)captain.captainPlatform).debugDoNotChaseBall)
                {
                    yield return _DoNothing_(); // freeze selection
                }

                bool nochase = false;

                while(Loop())
                {
                    nochase = false;

                    if((Referee.instance.setPlayInAction) || (!Master.WithinPitchBounds(Ball.instance.pos, 0f)))
                    {
                        nochase = true;
                    }

                    if((captain.joyPlayer != null) && captain.joyPlayer.busy)
                    {
                        nochase = true;
                    }

                    if(Ball.instance.predictedExitBoundsTime > Platform.gameTime && Ball.instance.predictedExitBoundsTime - Platform.gameTime < 1f
                     && Mathf.Abs(Ball.instance.predictedExitBounds.x) < Tunables.goalHalfWidth + 2f
                    && (Ball.instance.predictedExitBounds.z > 0f) == captain.playUpwards)           // 2 meters machine error
                    {
                        // Iterating a copy keeps the loop valid if handling StopChasingBall
                        // changes chasers while messages go out; busy chasers are left alone.
                        List<Player> chasersCopy = new List<Player>(captain.chasers);

                        foreach(Player cchaser in chasersCopy)
                        {
                            if(cchaser.busy == false)
                            {
                                SendMessage(cchaser, new Messages.StopChasingBall());
                            }
                        }
                        nochase = true;
                    }

                    Player update = captain.GetPlayer(lastInterceptUpdate);
                    captain.UpdatePlayerIntercept(update);
                    if(++lastInterceptUpdate >= captain.team.Length)
                    {
                        lastInterceptUpdate = 1;
                    }

                    if(!nochase)
                    {
                        captain.SelectOrChangeChaser();
                    }

                    yield return null;
                }
            }
        }

        /// <summary>
        /// True when the last touch came from p's team but not from p himself and p is one of this
        /// captain's chasers; false when nobody has touched the ball.
        /// </summary>
        public bool ARPAActive(Player p)
        {
            if((Referee.instance.lastTouch != null)
                && (Referee.instance.lastTouch.captain == p.captain) 	// redundant?
                && (Referee.instance.lastTouch != p)
                && IsChaser(p))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Keeps arpaActive true while it runs, and OnExit clears it. Each frame it recomputes and
        /// re-ranks one outfield intercept in rotation. While the joy player isn't busy, it lets
        /// SelectOrChangeChaser move both the chase and the joystick. A new touch, horizontal ball
        /// speed above 29, or a stick push over 0.5 after the first half second breaks the loop and
        /// hands joystick control to the first chaser.
        /// </summary>
        private IEnumerable _ReceiveJoyPass_()
        {
            OnExit(() => {
                arpaActive = false;
                return true;
            });

            // Captain_Go is taken here with no action while this routine runs.
            On(typeof(Messages.Captain_Go), m =>
            {
                return true;
            });

            yield return initialised;

            int lastInterceptUpdate = 1;
            float lastTouchTime = Referee.instance.lastTouchTime;
            float startTime = Platform.gameTime;

            arpaActive = true;

            while(Loop())
            {
                // A ball predicted to leave within 2 s, within goalHalfWidth + 3 of the centre at
                // the end matching playUpwards, ends the routine through yield break, which skips
                // the joystick handover below.
                if(Ball.instance.predictedExitBoundsTime > Platform.gameTime && Ball.instance.predictedExitBoundsTime - Platform.gameTime < 2f
                 && Mathf.Abs(Ball.instance.predictedExitBounds.x) < Tunables.goalHalfWidth + 3f
                 && (Ball.instance.predictedExitBounds.z > 0f) == playUpwards)
                {
                    // ball is going out of bounds, don't use ARPA
                    if(chasers.Count > 0)
                    {
                        SendMessage(chasers[0], new Messages.StopARPA());
                    }

                    yield break;
                }


                Player update = GetPlayer(lastInterceptUpdate);
                // GetPlayer must return a player for every index from 1 to team.Length - 1, since
                // update is used without a null check.
                update.InterceptCalculation();
                UpdatePlayerIntercept(update);
                if(++lastInterceptUpdate >= team.Length)
                {
                    lastInterceptUpdate = 1;
                }

                if((Referee.instance.lastTouchTime > lastTouchTime) || (Ball.instance.vel.ZeroY().magnitude > 29.0f))
                {
                    break; // assume that someone took control of the ball
                }

                if(joyPlayer == null || !joyPlayer.busy)
                {
                    // onlyIfFullyUpdated is true here, so while Debugging.DAFy() holds, no chaser
                    // is chosen until every in-play intercept postdates the last touch.
                    SelectOrChangeChaser(true, true);
                }

                if(Platform.gameTime - startTime > 0.5f && input.stick[0].dir.magnitude > 0.5f)
                {
                    break;
                }

                if(input.CheckVolley() &&
                    (joyPlayer != null) && (joyPlayer.interruptible))
                {
                    SendMessage(joyPlayer, new Messages.Volley());
                }

                yield return null;
            }

            if(chasers.Count > 0)
            {
                SendMessage(chasers[0], new Messages.BeginJoytsickControl());
            }
        }

        /// <summary>
        /// Human teams get a Joysticker thread for input and AI teams a ChaserSelector, then the
        /// routine idles.
        /// </summary>
        private IEnumerable _Normal_()
        {
            yield return initialised;

            if(isHuman)
            {
                // start a 'shadow' input routine to detect when the player wants to do an ARPA-less kick
                AddThread(new Joysticker(this));
            }
            else
            {
                AddThread(new ChaserSelector(this));
            }

            yield return _DoNothing_();
        }

        /// <summary>
        /// Freeze goes to the players as soon as the routine is first stepped, before the
        /// initialised point. UnFreeze is forwarded to them and ends this routine. Its base handler
        /// adds it without TerminateSubProc, unlike the other game-flow handlers.
        /// </summary>
        private IEnumerable _Freeze_()
        {
            On(typeof(Messages.UnFreeze), m =>
            {
                SendPlayersMessage(new Messages.UnFreeze());
                TerminateMyself();
                return true;
            });

            SendPlayersMessage(new Messages.Freeze());

            yield return initialised;

            yield return _DoNothing_();
        }

        /// <summary>
        /// Root routine. Each handler below except Freeze ends the running sub-routine and starts
        /// the one that matches the message, so those game-flow routines replace one another. After
        /// registering, it waits for the referee's first go and then stays in normal play.
        /// </summary>
        private IEnumerable _Base_()
        {
            On(typeof(Messages.TacticEditor_SelectArea), m =>
            {
                TerminateSubProc();
                AddProc(_TacticEditor_( ((Messages.TacticEditor_SelectArea)m).area ));
                return true;
            });

            On(typeof(Messages.Freeze), m =>
            {
                AddProc(_Freeze_());
                return true;
            });

            On(typeof(Messages.GameFlow_GoalLoss), m =>
            {
                TerminateSubProc();
                AddProc(_GoalLoss_());
                return true;
            });

            On(typeof(Messages.GameFlow_GoalCelebration), m =>
            {
                TerminateSubProc();
                AddProc(_GoalCelebration_());
                return true;
            });

            On(typeof(Messages.GameFlow_DefendGoalKick), m =>
            {
                TerminateSubProc();
                AddProc(_DefendGoalKick_());
                return true;
            });

            On(typeof(Messages.GameFlow_DefendCorner), m =>
            {
                TerminateSubProc();
                AddProc(_DefendCorner_());
                return true;
            });

            On(typeof(Messages.GameFlow_TakeCornerKick), m =>
            {
                TerminateSubProc();
                AddProc(_TakeCorner_());
                return true;
            });

            On(typeof(Messages.GameFlow_TakeGoalKick), m =>
            {
                TerminateSubProc();
                AddProc(_TakeGoalKick_());
                return true;
            });

            On(typeof(Messages.GameFlow_TakeSetGoalKick), m =>
            {
                TerminateSubProc();
                AddProc(_TakeSetGoalKick_());
                return true;
            });

            On(typeof(Messages.GameFlow_TakeKickOff), m =>
            {
                TerminateSubProc();
                AddProc(_TakeKickOff_());
                return true;
            });

            On(typeof(Messages.GameFlow_DefendKickOff), m =>
            {
                TerminateSubProc();
                AddProc(_DefendKickOff_());
                return true;
            });

            On(typeof(Messages.GameFlow_TakeThrowIn), m =>
            {
                TerminateSubProc();
                AddProc(_TakeThrowin_());
                return true;
            });

            On(typeof(Messages.GameFlow_DefendThrowIn), m =>
            {
                TerminateSubProc();
                AddProc(_DefendThrowIn_());
                return true;
            });

            On(typeof(Messages.GameFlow_LineUp), m =>
            {
                TerminateSubProc();
                AddProc(_LineUp_());
                return true;
            });

            On(typeof(Messages.GameFlow_LeavePitch), m =>
            {
                TerminateSubProc();
                AddProc(_LeavePitch_());
                return true;
            });

            // A kick in open play ends the current routine. With noARPA set, no receive routine is
            // started in its place.
            On(typeof(Messages.KickedBall), m =>
            {
                TerminateSubProc();
                if(!noARPA)
                {
                    AddProc(_ReceiveJoyPass_());
                }

                return true;
            });

            On(typeof(Messages.GameFlow_Stop), m =>
            {
                TerminateSubProc();
                AddProc(_Stop_());
                return true;
            });

            On(typeof(Messages.GameFlow_StopTactical), m =>
            {
                TerminateSubProc();
                AddProc(_StopTactical_()); 
                return true;
            });

            On(typeof(Messages.GameFlow_TakeSetPlayKick), m =>
            {
                TerminateSubProc();
                // The handler is registered for this exact message type, so the as-cast yields the
                // message and its fields can be read directly.
                Messages.GameFlow_TakeSetPlayKick mm = m as Messages.GameFlow_TakeSetPlayKick;
                AddProc(_TakeSetPlayKick_(mm.kickType, mm.kicker, mm.kickPos));
                return true;
            });

            On(typeof(Messages.GameFlow_DefendSetPlayKick), m =>
            {
                TerminateSubProc();
                Messages.GameFlow_DefendSetPlayKick mm = m as Messages.GameFlow_DefendSetPlayKick;
                AddProc(_DefendSetPlayKick_(mm.kickType, mm.kickPos));
                return true;
            });

            On(typeof(Messages.GameFlow_StartPractice), m =>
            {
                TerminateSubProc();
                Messages.GameFlow_StartPractice mm = m as Messages.GameFlow_StartPractice;
                AddProc(_StartPractice_(mm.isTutorial, mm.padPos));
                return true;
            });

            yield return initialised;

            yield return _WaitForReferee_();

            yield return _Normal_();


            while(Loop())
            {
                // normal play
                yield return _Normal_();
            }
        }

        /// <summary>
        /// Reference point for tactical positions. It takes the intercept position of whichever
        /// team's top-ranked interceptor has the smaller non-negative intercept time, or ball
        /// position plus tacticalPositionOffset when neither has one. The comparison is strict, so
        /// ties go to the away player; home 1.2 s against away 0.8 s also picks away. Both static
        /// captains must be initialised.
        /// </summary>
        private Vector3 TactPosPoint()
        {
            Player fastestHere = home.GetPlayerByInterceptRank(0);
            Player fastestThere = away.GetPlayerByInterceptRank(0);

            Player potentialInterceptor = null;

            if(fastestHere != null && fastestHere.interceptTime >= 0)
            {
                if(fastestThere != null && fastestThere.interceptTime >= 0)
                {
                    potentialInterceptor = (fastestHere.interceptTime < fastestThere.interceptTime) ? fastestHere : fastestThere;
                }
                else
                {
                    potentialInterceptor = fastestHere;
                }
            }
            else
            {
                if(fastestThere != null && fastestThere.interceptTime >= 0)
                {
                    potentialInterceptor = fastestThere;
                }
            }

            if(potentialInterceptor == null)
            {
                return Ball.instance.pos + this.tacticalPositionOffset;
            }

            return potentialInterceptor.interceptPosition;
        }

        public Vector3 GetTacticalPosition(Player player)
        {
            // Every tactic lookup passes !playUpwards as its last flag, so the tactic can mirror
            // positions for the direction of play.
            return tactic.GetTacticalPosition(TactPosPoint(), player.spot, !playUpwards);
        }

        /// <summary>
        /// Raw position for the current ball position, without TactPosPoint's interceptor logic.
        /// </summary>
        public Vector3 GetTacticalPositionRaw(Player player)
        {
            return tactic.GetTacticalPositionRaw(Ball.instance.pos, player.spot, !playUpwards);

        }

        /// <summary>
        /// Looks up by area index instead of ball position; the tactic editor uses it for ghosts
        /// and target cursors.
        /// </summary>
        public Vector3 GetTacticalPositionRaw(Player player, int index)
        {
            return tactic.GetTacticalPositionRaw(index, player.spot, !playUpwards);
        }

        /// <summary>
        /// Writes pos as this player's raw position for the current ball position; the editor calls
        /// it after the ball was placed on the area being edited.
        /// </summary>
        public void SetTacticalPositionRaw(Player player, Vector3 pos)
        {
            tactic.SetTacticalPositionRaw(Ball.instance.pos, player.spot, !playUpwards, pos);
        }

        public Vector3 GetTacticalPosition_GoalKick(Player player)
        {
            return tactic.GetTacticalPosition_GoalKick(player.spot, takingGoalKick, !playUpwards);
        }

        public Vector3 GetTacticalPosition_KickOff(Player player)
        {
            return tactic.GetTacticalPosition_KickOff(player.spot, takingKickOff, !playUpwards);
        }

        public Player FindPlayerWithTPClosestToPoint(Vector3 point, TacticalPosRetriever getTacPos = null)
        {
            return FindPlayerWithTPClosestToPoint(TeamPlayers(_PL_FindPlayerWithTPClosestToPoint), point, getTacPos);
        }

        /// <summary>
        /// Ranks by tactical position, not actual position, and getTacPos defaults to
        /// GetTacticalPosition. Players in the keeper spot are always skipped, and the first of
        /// equally near players wins because the comparison is strict. Returns null when the list
        /// has no outfield player.
        /// </summary>
        public Player FindPlayerWithTPClosestToPoint(List<Player> list, Vector3 point, TacticalPosRetriever getTacPos = null)
        {
            if(getTacPos == null)
            {
                getTacPos = GetTacticalPosition;
            }

            float closest = 9999999f;
            Player closestPlayer = null;
            foreach(Player pl in list)
            {
                if(pl.spot == Spots.Keeper)
                {
                    continue;
                }

                Vector3 tacPos = getTacPos(pl);

                float d = Vector3.Distance(point, tacPos);

                if(d < closest)
                {
                    closest = d;
                    closestPlayer = pl;
                }
            }
            return closestPlayer;
        }

        /// <summary>
        /// Picks num players by repeated nearest searches, removing each pick from list so it can't
        /// be chosen twice; the input list is changed by this. If fewer outfield players remain,
        /// listout is shorter than num.
        /// </summary>
        public List<Player> FindPlayersWithTPClosestToPoint(List<Player> listout, List<Player> list, int num, Vector3 point, TacticalPosRetriever getTacPos = null)
        {
            listout.Clear();

            for(int i = 0; i < num; i++)
            {
                Player p = FindPlayerWithTPClosestToPoint(list, point, getTacPos);
                if(p == null)
                {
                    break;
                }

                list.Remove(p);
                listout.Add(p);
            }

            return listout;
        }

        /// <summary>
        /// Ranks by actual position (pl.pos) over the in-play team; by default the keeper field is
        /// the player excluded.
        /// </summary>
        public Player FindPlayerClosestToPoint(Vector3 point, bool ignoreGoalKeeper = true)
        {
            return FindPlayerClosestToPoint(TeamPlayers(_PL_FindPlayerClosestToPoint), point, ignoreGoalKeeper ? keeper : null);
        }

        public Player FindPlayerClosestToPoint(Vector3 point, Player ignorePlayer = null)
        {
            return FindPlayerClosestToPoint(TeamPlayers(_PL_FindPlayerClosestToPoint), point, ignorePlayer);
        }

        /// <summary>
        /// Skips only ignorePlayer and returns null for an empty list; strict comparison keeps the
        /// earlier of equally near players.
        /// </summary>
        public Player FindPlayerClosestToPoint(List<Player> list, Vector3 point, Player ignorePlayer = null)
        {
            float closest = 9999999f;
            Player closestPlayer = null;
            foreach(Player pl in list)
            {
                if(pl == ignorePlayer)
                {
                    continue;
                }

                float d = Vector3.Distance(point, pl.pos);

                if(d < closest)
                {
                    closest = d;
                    closestPlayer = pl;
                }
            }
            return closestPlayer;
        }

        /// <summary>
        /// Shared signature of GetTacticalPosition and its variants, so the nearest-player search
        /// can rank by any of them.
        /// </summary>
        public delegate Vector3 TacticalPosRetriever(Player player);

        /// <summary>
        /// Record of one AI decision, held in lastAIDecision and finalAIDecision.
        /// </summary>
        public struct AIDecisionData
        {
            public Vector3 aiPassPoint;
            public float aiPassTime;
            public float aiPassStart;
            public Player aiPassReceiver;
            public Player aiOwner;
            public float aiDecisionTime;
            public int aiDecisionFrame;
            public float aiDribbleSpeed;
            public Player.Action decision;
        }

        /// <summary>
        /// Players chosen by the latest _ErectWall_; _DefendSetPlayKick_ leaves them out of the
        /// general defend order.
        /// </summary>
        private List<Player> wall = new List<Player>();

        /// <summary>
        /// Chooses up to five in-play players not already in a wall, starting at team[1] and
        /// following GetNextPlayer. The first becomes leader and the rest line up sideways from it,
        /// then the routine pauses 2 s. At least one player must qualify, since wall[0] is read
        /// directly.
        /// </summary>
        public IEnumerable _ErectWall_(Vector3 kickPos)
        {
            OnInterruptableQuery(() =>
            {
                return false;
            });

            yield return initialised;

            wall.Clear();

            int defaultWallSize = 5;

            for(Player wp = team[1]; wp != null; wp = GetNextPlayer(wp))
            {
                if(!wp.inWall && wp.inPlay)
                {
                    wall.Add(wp);

                    if(wall.Count == defaultWallSize)
                    {
                        break;
                    }
                }
            }

            Player wallLeader = wall[0];

            yield return _SendPlayerMessage_(wallLeader, new Messages.GameFlow_LeadWall(kickPos, wall));

            if(wall.Count > 1)
            {
                Vector3 kickerVec = kickPos - goalPosition;
                Vector3 crossZero = Vector3.Cross(kickerVec.normalized, Vector3.up);

                float wallStep = 1f;

                Vector3 unitOffset = crossZero.normalized * wallStep;
                // The wall's reference point lies Tunables.wallDistanceFromKicker from the kick,
                // toward the goal.
                Vector3 wallPos = kickPos + (goalPosition - kickPos).normalized * Tunables.wallDistanceFromKicker;

                // If that point is within 5 units of z = Tunables.pitchLength and the offset's z
                // sign matches wallPos.z's sign, or the same holds for x against
                // Tunables.pitchWidth, the offset is reversed so the wall extends the other way.
                if((Mathf.Abs(wallPos.z - Tunables.pitchLength) < 5f &&
                    Mathf.Sign(unitOffset.z) == Mathf.Sign(wallPos.z)) ||
                    (Mathf.Abs(wallPos.x - Tunables.pitchWidth) < 5f &&
                    Mathf.Sign(unitOffset.x) == Mathf.Sign(wallPos.x)))
                {
                    unitOffset *= -1f;
                }

                for(int i = 1; i < wall.Count; i++)
                {
                    yield return _SendPlayerMessage_(wall[i], new Messages.GameFlow_JoinWall(wallLeader, unitOffset * i));
                }
            }

            // The 2 s pause holds the caller, _DefendSetPlayKick_, before it sends the remaining
            // defend orders.
            yield return _Pause_(2f);
        }
    }
}
