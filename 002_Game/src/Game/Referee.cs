/*
 * Runs a football match as a referee process. The constructor registers a static instance and
 * starts _Base_. _Base_'s message handlers and per-frame loop watch the ball, the pending foul and
 * the clock, and hand control to nested scripts for kick-offs, throw-ins, corners, goal kicks,
 * free kicks, penalties, goals, half time, extra time, shootouts and the end of the match. Update
 * must be called each frame: it checks for netplay interruption and kick practice, then calls
 * ProcExec to advance the scripts. Other code reports touches, shots, woodwork hits and fouls
 * through the public and internal methods, which feed lastTouch, the pending foul and the trophy
 * flags read at goals and at full time. setPlayInAction is the shared gate: while it is true the
 * loop skips its out-of-bounds and foul checks, and the base handlers ignore keeper catches and
 * tackles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.Assertions;
using System;

namespace Game
{
  /// <summary>
  /// Builds on ProcThread, whose On, OnExit, AddProc, ReplaceMyself and Terminate calls the scripts
  /// below use to register message handlers and swap running scripts. Each script is an iterator
  /// that yields null to wait a frame and yields nested scripts to run them in turn.
  /// </summary>
  public class Referee : ProcThread
  {
    /// <summary>
    /// Picked by _Base_ from attributes when it starts. Its seePercentage, foulPoints, leniency and
    /// yellow values drive DoesRefSeeFoul and DecideBooking, and its name is shown in commentary.
    /// </summary>
    public RefereeAttributes currentReferee;
    /// <summary>
    /// Assigned in the constructor, so static callers reach the most recently constructed Referee;
    /// instance is a read-only alias for it.
    /// </summary>
    public static Referee _;
    public static Referee instance { get { return _; } }

    /// <summary>
    /// Referee table, indexed by Platform.randInt(attributes.Length) in _Base_. DecideBooking
    /// treats a yellow value of exactly 200 as a straight-red rule, so entries with that value send
    /// a carded player off while his team has more than seven players in play.
    /// </summary>
    public RefereeAttributes[] attributes = new RefereeAttributes[] {
      new RefereeAttributes("ALAN K WREN", 15.0f, 6.0f, 4.0f, 80.0f),
      new RefereeAttributes("BRUNO FALCETTI", 20.0f, 200.0f, 20.0f, 85.0f),
      new RefereeAttributes("CARL DUNMORE", 5.0f, 3.0f, 0.0f, 30.0f),
      new RefereeAttributes("EDGAR PIKE", 4.0f, 200.0f, 0.0f, 80.0f),
      new RefereeAttributes("FELIX ORMOND", 5.0f, 1.0f, 1.0f, 70.0f),
      new RefereeAttributes("GRANT LOWRY", 10.0f, 200.0f, 10.0f, 25.0f),
      new RefereeAttributes("HUGO VASKE", 10.0f, 5.0f, 2.0f, 70.0f),
      new RefereeAttributes("IVOR TEMPLE", 20.0f, 2.0f, 2.0f, 40.0f),
      new RefereeAttributes("KEITH ROWAN", 15.0f, 4.0f, 4.0f, 60.0f),
      new RefereeAttributes("LIAM ASHCROFT", 10.0f, 3.0f, 2.0f, 80.0f),
      new RefereeAttributes("NORRIS QUILL", 30.0f, 10.0f, 5.0f, 100.0f),
      new RefereeAttributes("OSCAR BRINDLE", 17.0f, 2.0f, 1.0f, 75.0f),
      new RefereeAttributes("PERCY HALLAM", 20.0f, 20.0f, 7.0f, 60.0f),
      new RefereeAttributes("RALPH MERCER", 1.0f, 0.0f, 0.0f, 75.0f),
      new RefereeAttributes("SAMUEL T VOSS", 2.0f, 0.0f, 0.0f, 100.0f),
      new RefereeAttributes("TREVOR LOCK", 25.0f, 7.0f, 7.0f, 90.0f),
      new RefereeAttributes("URI BECKETT", 16.0f, 1.0f, 1.0f, 100.0f),
      new RefereeAttributes("VICTOR NASH", 1.0f, 0.0f, 0.0f, 40.0f),
      new RefereeAttributes("WALTER FENNIMORE", 20.0f, 6.0f, 6.0f, 30.0f),
      new RefereeAttributes("XAVIER COLT", 16.0f, 15.0f, 2.0f, 50.0f),
      new RefereeAttributes("YANNICK PRATT", 25.0f, 6.0f, 1.0f, 75.0f),
      new RefereeAttributes("ZANE HOLLIS", 20.0f, 10.0f, 5.0f, 90.0f),
      new RefereeAttributes("BERNARD KEMP", 5.0f, 5.0f, 1.0f, 100.0f),
      new RefereeAttributes("THE IRONBOOT", 20.0f, 10.0f, 5.0f, 90.0f)
    };

    /// <summary>
    /// Receives card displays, unmarking and the ball-practice warning, and supplies the normal and
    /// extra-time durations at construction.
    /// </summary>
    RefereePlatform refereePlatform;

    /// <summary>
    /// Tracks the current half and phase (second half, extra time, penalties, ended); the
    /// end-of-half logic in _Base_ branches on it.
    /// </summary>
    MatchStatus matchStatus = new MatchStatus();
    /// <summary>
    /// Set by StartSetKickPractice. Update then turns the possessor releasing button 0, or the ball
    /// leaving the pitch with a 2.0 margin, into a free kick for that side, and clears the flag.
    /// </summary>
    public bool setKickPractice;

    public int headerCount;
    public int slideCount;
    /// <summary>
    /// Incremented by every SetLastTouch call that gets past the set-play guard.
    /// </summary>
    public int touchCount;
    /// <summary>
    /// Most recent toucher, whether the touch was deliberate or not. Throw-ins and goal-line
    /// restarts choose the awarded side from this player's captain, so they need it set before the
    /// ball goes out.
    /// </summary>
    Player __lastTouch;
    /// <summary>
    /// Changes only when SetLastTouch is called with deliberate true. _GoalScored_ uses its captain
    /// to pick who celebrates and which player the camera follows.
    /// </summary>
    Player __lastDeliberateTouch;
    /// <summary>
    /// Game time of the last accepted touch; the debug kick-off path waits for it to advance.
    /// </summary>
    float __lastTouchTime;
    /// <summary>
    /// Side credited with the latest goal, written by the goal branch of _Base_ before _GoalScored_
    /// runs.
    /// </summary>
    Bridge.Side __lastGoalSide;

    public Player lastDeliberateTouch { get { return __lastDeliberateTouch; } }
    public Player lastTouch { get { return __lastTouch; } }
    public Bridge.Side lastGoalSide { get { return __lastGoalSide; } }
    public float lastTouchTime { get { return __lastTouchTime; } }

    /// <summary>
    /// Set true when a goal is counted and false again at each kick-off.
    /// </summary>
    public bool celebrations;

    /// <summary>
    /// Where the last stoppage put the ball, with y zeroed on out-of-play exits. Throw-ins place
    /// the ball exactly here. Corners, goal kicks and DetermineKickPos read only the signs of its x
    /// and z to choose a corner or an end.
    /// </summary>
    public Vector3 setPlayBallPosition;
    /// <summary>
    /// True while a penalty is under way. _SetPlayKick_ saves it and restores it around
    /// non-shootout kicks, and the shootout clears it on exit.
    /// </summary>
    public bool penaltyInProgress;

    public float setPlayStartTime;

    /// <summary>
    /// Fouls charged to each team. SetPlayOnFoul adds one to the side that is not the victim, and
    /// the counts feed the FrailThruSin and TwoZeroMorningFalling checks.
    /// </summary>
    int homeFouls;
    int awayFouls;

    /// <summary>
    /// Card deferred while play continues on advantage, shown by _CompleteAnyBookings_ at the next
    /// stoppage.
    /// </summary>
    struct Booking
    {
      public Player player;
      public int severity;
    }

    /// <summary>
    /// First-in, first-out queue: _Foul_ appends when it plays on, and _CompleteAnyBookings_ takes
    /// entries from the front.
    /// </summary>
    List<Booking> bookings = new List<Booking>();

    /// <summary>
    /// Resets scores and shootout counters, takes both durations from the platform and starts
    /// _Base_ as the root script. The static _ is set first, so code that reaches this referee
    /// through Referee._ finds this instance.
    /// </summary>
    public Referee(RefereePlatform platform)
    {
      _ = this;

      scoreHome = 0;
      penaltiesHome = 0;
      penaltiesAttemptsHome = 0;
      scoreAway = 0;
      penaltiesAway = 0;
      penaltiesAttemptsAway = 0;
      setKickPractice = false;

      refereePlatform = platform;
      m_normalDuration = platform.defaultDuration;
      m_extraDuration = platform.extraTimeDuration;
      endOfHalf = false;
      forceEnd = false;

      AddProc(_Base_());
    }

    public void StartSetKickPractice()
    {
      setKickPractice = true;
    }

    /// <summary>
    /// Compares captains rather than players, so any teammate of the last toucher counts. Before
    /// any touch the result is false.
    /// </summary>
    public bool MyTeamHasLastTouch(Player p)
    {
      return lastTouch != null && lastTouch.captain == p.captain;
    }

    public bool MyTeamHasLastTouch(Captain c)
    {
      return lastTouch != null && lastTouch.captain == c;
    }

    /// <summary>
    /// Set when _PenaltyShootOut_ begins.
    /// </summary>
    public bool penaltyShootout { get; private set; }

    public int scoreHome;
    public int scoreAway;

    /// <summary>
    /// Shootout goals and attempts per side. _PenaltyShootOutCheck_ increments them, and _EndMatch_
    /// passes the goals to the cup only when both attempt counts are above zero.
    /// </summary>
    public int penaltiesHome;
    public int penaltiesAttemptsHome;
    public int penaltiesAway;
    public int penaltiesAttemptsAway;

    /// <summary>
    /// Marking the second half as in progress before forcing the clock sends the time-up that
    /// follows down the end-of-second-half branch in _Base_. That branch leads to full time, or to
    /// extra time for a level cup tie at a late enough phase.
    /// </summary>
    public void ForceMatchEnd()
    {
      matchStatus.playingSecondHalf = true;
      Clock.ForceTime(5);
    }

    /// <summary>
    /// Clock lengths handed to Clock.Set for normal time and for extra time.
    /// </summary>
    int m_normalDuration;
    int m_extraDuration;
    /// <summary>
    /// Raised by the TimeUp message and at the end of a shootout. While it is set, throw-in and
    /// free-kick restarts become ForceEnd. _Base_ acts on it only once HalfFullyOver, forceEnd or
    /// penalties allow it and both captains are interruptible.
    /// </summary>
    bool endOfHalf;
    /// <summary>
    /// Set by ForceEnd; lets a raised endOfHalf finish the half without waiting for HalfFullyOver.
    /// </summary>
    bool forceEnd;

    /// <summary>
    /// Set when the kick-off or practice starts play. Before that, InterruptMatch records no cup
    /// result and EndOfMatchRankingUpdate returns at once.
    /// </summary>
    bool matchStarted = false;

    bool activeNetplay;
    bool previousActiveNetplay;

    /// <summary>
    /// The Conditional attribute removes every call to this method unless UNITY_PS4 is defined. The
    /// old value is kept in previousActiveNetplay so a change can be detected.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_PS4")]
    void CheckForActiveNetplay()
    {
      previousActiveNetplay = activeNetplay;

      activeNetplay = !Network.netPlayInterrupted && NetManager.MatchInActiveNetplay() && !netplayOnHold;
    }

    /// <summary>
    /// Ball position recorded by InformOfShot. The godfather and sensei trophy checks need the ball
    /// to end more than 10 units away from it.
    /// </summary>
    Vector3 shotStartPosition;
    /// <summary>
    /// Stamped by InformOfShot, by a released corner and by a taken set-play kick. The goal-time
    /// trophy windows measure from the latest of these stamps.
    /// </summary>
    float freeKickTime;
    float cornerTime;

    /// <summary>
    /// Per-attempt trophy flags. Each is raised by one event and lowered by another, and
    /// TrophyCheckGoalScoredByLocalPlayer reads them only when a local netplay player scores.
    /// </summary>
    bool helpUsBendyOneValid;
    bool yougotemcorneredValid;
    bool iamyourgodfatherValid;
    bool thereIsNoTryValid;

    /// <summary>
    /// Header and slide touches by the shooting team since the last InformOfShot; two or more
    /// qualify for SenseiNotSensi.
    /// </summary>
    int senseiNotSensiCount;

    /// <summary>
    /// Taker of the latest set-play kick. A touch by this player or by a keeper leaves
    /// helpUsBendyOneValid raised.
    /// </summary>
    Player kickTaker;
    /// <summary>
    /// Last toucher when InformOfShot ran, null before any shot. The header and slide counters
    /// count only touches by this player's team.
    /// </summary>
    Player shotTaker;

    /// <summary>
    /// The set-play scripts that raise this flag also lower it in OnExit handlers.
    /// </summary>
    public bool setPlayInAction { get; private set; }
    /// <summary>
    /// True while a reported foul awaits a decision, and also during free kicks and penalties.
    /// _SetPlayKick_ clears it on exit.
    /// </summary>
    public bool playingFoul { get; private set; }

    /// <summary>
    /// The foul being judged. ClearFoul lowers only playingFoul, so this reference stays readable
    /// after a foul is cleared.
    /// </summary>
    internal Messages.IHaveBeenSlideTackled activeFoul;
    public float foulTime;

    public void InformOfWoodworkCollision()
    {
      thereIsNoTryValid = true;
    }

    /// <summary>
    /// Ends the bend and godfather trophy chances when the swerve at the end of aftertouch is too
    /// weak: total magnitude under 170 clears the bend flag, and a y component above -150 clears
    /// the godfather flag.
    /// </summary>
    public void InformOfAftertouchEnd()
    {
      if (helpUsBendyOneValid && Ball._.swerve.magnitude < 170.0f)
      {
        helpUsBendyOneValid = false;
      }

      if (iamyourgodfatherValid && Ball._.swerve.y > -150.0f)
      {
        iamyourgodfatherValid = false;
      }
    }

    /// <summary>
    /// Starts a new trophy attempt: it clears the woodwork flag, arms the godfather flag and
    /// records time, position and shooter. shotTaker is copied from lastTouch, so the shooter's
    /// touch must already be registered.
    /// </summary>
    public void InformOfShot()
    {
      thereIsNoTryValid = false;
      iamyourgodfatherValid = true;
      freeKickTime = Platform.gameTime;
      shotStartPosition = Ball._.pos;
      shotTaker = lastTouch;
      senseiNotSensiCount = 0;
    }

    /// <summary>
    /// Counts toward SenseiNotSensi only when the header comes from the team that took the last
    /// shot. lastTouch must already hold the heading player.
    /// </summary>
    public void InformOfHeaderBallTouch()
    {
      if (shotTaker != null && shotTaker.captain == lastTouch.captain)
      {
        ++senseiNotSensiCount;
      }
    }

    /// <summary>
    /// Same rule as for headers, applied to slide touches.
    /// </summary>
    public void InformOfSlideBallTouch()
    {
      if (shotTaker != null && shotTaker.captain == lastTouch.captain)
      {
        ++senseiNotSensiCount;
      }
    }

    bool CaptainsReady()
    {
      return Captain.home.waitingForReferee && Captain.away.waitingForReferee;
    }

    bool netplayOnHold;

    #region Thinking Scripts

    /// <summary>
    /// Idles on _DoNothing_ until a second Captain_Ready arrives and ends the sub-script, or until
    /// Referee_MasterSaysCaptainsReady ends this whole script at once.
    /// </summary>
    IEnumerable _WaitForCaptains_()
    {
      int count = 0;
      On(typeof(Messages.Referee_MasterSaysCaptainsReady), (m) => { TerminateMyself(); return true; });
      On(typeof(Messages.Captain_Ready), (m) =>
        {
          ++count;
          if (count > 1)
          {
            TerminateSubProc();
          }
          return true;
        }
      );

      yield return initialised;
      yield return _DoNothing_();
    }

    void MessageCaptains(ProcMessage m)
    {
      SendMessage(Captain.home, m);
      SendMessage(Captain.away, m);
    }

    /// <summary>
    /// The first message goes to home and the second to away; callers swap the arguments when away
    /// is the taking side.
    /// </summary>
    void MessageCaptains(ProcMessage home, ProcMessage away)
    {
      SendMessage(Captain.home, home);
      SendMessage(Captain.away, away);
    }

    /// <summary>
    /// Gives the kick-off to whichever captain plays upwards, waits for both captains, then
    /// whistles, resumes netplay capture and starts the match. The clock starts only after the
    /// captains have been sent Captain_Go.
    /// </summary>
    IEnumerable _KickOff_()
    {
      yield return initialised;

      celebrations = false;

      Captain taker = Captain.home.playUpwards ? Captain.home : Captain.away;

      SendMessage(taker, new Messages.GameFlow_TakeKickOff());
      SendMessage(taker.other, new Messages.GameFlow_DefendKickOff());

      SendMessage(Camera._, new Messages.Camera_FollowBall());

      yield return _WaitForCaptains_();
      {
        AudioManager._.FadeOutMusic(2.0f);

        netplayOnHold = false; // turn on netplay event capture

        // Runs a generation-0 collection at the moment play starts.
        GC.Collect(0);
        AudioManager._.RefereeWhistleStartMatch();

        setPlayInAction = false;
        matchStarted = true;
        NetManager.StartMatch();

        yield return _Pause_(0.5f);
        // Under Debugging.DAFy() the taker is released first. The defending captain is released
        // only once a touch newer than this timestamp is recorded.
        float kickOffTouchTime = lastTouchTime;
        if (Debugging.DAFy())
        {
          SendMessage(taker, new Messages.Captain_Go());
          while (Loop())
          {
            if (lastTouchTime > kickOffTouchTime)
              break;
            yield return null;
          }
          SendMessage(taker.other, new Messages.Captain_Go());
        }
        else
        {
          MessageCaptains(new Messages.Captain_Go());
        }

        Clock.Start();
      }
    }

    /// <summary>
    /// Shows one card for p. It is red when p.cautions is above 2: DecideBooking adds 2 for a
    /// yellow and 3 for a straight red, so a second yellow brings the count to 4. Anything else is
    /// shown as a yellow. A red waits until the player is out of play; a yellow holds for 2
    /// seconds. The camera follows the player and returns to the ball at the end.
    /// </summary>
    public IEnumerable _BookPlayer_(Player p)
    {
      yield return initialised;

      // feed this info to the team I think so they know who to mark
      SetLastTouch(p, true, true);

      AudioManager._.RefereeWhistleLong();

      // The booking message is sent only once the player reports interruptible.
      yield return _WaitUntilInteruptable_(p);

      SendMessage(p, new Messages.GameFlow_ReceiveBooking());

      yield return _Pause_(0.5f);

      SendMessage(Camera._, new Messages.Camera_FollowPlayer(p));

      if (p.cautions > 2)
      {
        refereePlatform.ShowRedCard(p);
        string redCardComment = "Red Card: " + p.data.fullName;
        if (LocalizationManager._ != null)
        {
          redCardComment = LocalizationManager._.GetLocalizedFormatedText("RedCard", p.data.fullName);
        }
        Game.GameHUD._.SetCommentaryMessage(redCardComment, 3.0f);
        AudioManager._.CrowdRedCard();
        while (Loop())
        {
          if (!p.inPlay) break;
          yield return null;
        }
      }
      else
      {
        refereePlatform.ShowYellowCard(p);
        string yellowCardComment = "Yellow Card: " + p.data.fullName;
        if (LocalizationManager._ != null)
        {
          yellowCardComment = LocalizationManager._.GetLocalizedFormatedText("YellowCard", p.data.fullName);
        }
        Game.GameHUD._.SetCommentaryMessage(yellowCardComment, 3.0f);

        yield return _Pause_(2.0f);
      }

      SendMessage(Camera._, new Messages.Camera_FollowBall());
    }

    /// <summary>
    /// Runs after the throw-in taker sends Referee_Go. If the ball is not in play within 2 seconds
    /// of game time, the throw-in is whistled and restarted through the RestartThrowin handler;
    /// otherwise both captains are released.
    /// </summary>
    IEnumerable _ThrowIn_WaitForBallInPlay_()
    {
      yield return immediate;
      yield return _WaitForBallInPlay_(2.0f);
      if (!Ball._.isInPlay)
      {
        AudioManager._.RefereeWhistleLong();
        SendMessage(this, new Messages.RestartThrowin());
      }
      else
        MessageCaptains(new Messages.Captain_Go());
    }

    /// <summary>
    /// Sends a plain or tactical stop to both captains and returns only once each is interruptible,
    /// home first.
    /// </summary>
    IEnumerable _StopPlay_(bool tactical = false)
    {
      yield return immediate;

      if (tactical)
        MessageCaptains(new Messages.GameFlow_StopTactical());
      else
        MessageCaptains(new Messages.GameFlow_Stop());

      yield return _WaitUntilInteruptable_(Captain.home);
      yield return _WaitUntilInteruptable_(Captain.away);
    }

    /// <summary>
    /// Second stage of _StopPlayUntilGo_: waits for both captains, releases them, then runs the
    /// callback carried by the Referee_Go message, if any.
    /// </summary>
    IEnumerable _StopPlayUntilGo2_(System.Action whenReady = null)
    {
      yield return immediate;

      yield return _WaitUntilInteruptable_(Captain.home);
      yield return _WaitUntilInteruptable_(Captain.away);

      MessageCaptains(new Messages.Captain_Go());

      if (whenReady != null)
        whenReady();
    }

    /// <summary>
    /// Holds play after a stop message until Referee_Go arrives. The handler then ends the current
    /// sub-script and replaces this script with _StopPlayUntilGo2_, passing on whenReady.
    /// </summary>
    IEnumerable _StopPlayUntilGo_(bool tactical = false)
    {
      On(typeof(Messages.Referee_Go), (m) => { TerminateSubProc(); ReplaceMyself(_StopPlayUntilGo2_(((Messages.Referee_Go)m).whenReady)); return true; });

      yield return immediate;

      yield return _StopPlay_(tactical);
      yield return _DoNothing_();
    }

    /// <summary>
    /// Started when a player disconnects. It ends the match status, halts the clock, stops both
    /// teams, applies the ranking update for the current netplay status and shows the disconnection
    /// screen, then idles.
    /// </summary>
    IEnumerable _HoldMatch_()
    {
      yield return immediate;

      matchStatus.EndMatch();
      Clock.Halt();

      MessageCaptains(new Messages.GameFlow_Stop());

      string reasonKey = string.Empty;

      EndOfMatchRankingUpdate();

      GameHUD._.ShowDisconnectionScreen(reasonKey);

      yield return _DoNothing_();
    }

    /// <summary>
    /// Stops play and shows queued cards. The throw-in goes to the team that did not touch last, or
    /// to the last-touching team when the other has no players. Both sides get a 2.0 exclusion
    /// distance, and the ball is grounded at setPlayBallPosition. Referee_Go from the taker
    /// switches to _ThrowIn_WaitForBallInPlay_. If 5 seconds pass without it, the throw-in is
    /// whistled and restarted.
    /// </summary>
    IEnumerable _ThrowIn_()
    {
      // Slide tackles during a throw-in are not judged as fouls; the perpetrator is only unmarked,
      // and the handler reports the message handled.
      On(typeof(Messages.IHaveBeenSlideTackled), (m) =>
      {
        Player perpetrator = (m as Messages.IHaveBeenSlideTackled).perpetrator;
        refereePlatform.UnMarkPlayer(perpetrator);
        return true;
      });

      On(typeof(Messages.Referee_Go), (m)=> { TerminateSubProc(); ReplaceMyself(_ThrowIn_WaitForBallInPlay_()); return true; });

      OnExit(delegate
      {
        setPlayInAction = false;
        return false; // should not cancel the exit cos it brings us back here. the default case
      });

      yield return initialised;

      AudioManager._.RefereeWhistleShort();

      yield return _StopPlay_();

      yield return _CompleteAnyBookings_();

      setPlayInAction = true;

      // lastTouch must be set here: it is the touch that sent the ball over the sideline.
      Captain takercap = lastTouch.captain.other;
      if (takercap.noPlayers)
        takercap = lastTouch.captain;
      takercap.exclusionDistance = 2.0f;
      takercap.other.exclusionDistance = 2.0f;

      yield return _Pause_(0.9f);
      SendMessage(takercap, new Messages.GameFlow_TakeThrowIn());
      SendMessage(takercap.other, new Messages.GameFlow_DefendThrowIn());
      Ball._.ForceBallPositionOnGround(setPlayBallPosition);

      yield return _Pause_(0.1f);
      // Waits for the receiving team first, then the team that touched last, before the taker is
      // told to start.
      yield return _WaitUntilInteruptable_(lastTouch.captain.other);
      yield return _WaitUntilInteruptable_(lastTouch.captain);

      SendMessage(takercap, new Messages.GameFlow_StartSetPlay());

      yield return _Pause_(5.0f);
      AudioManager._.RefereeWhistleLong();
      SendMessage(this, new Messages.RestartThrowin());
      yield return _DoNothing_();
    }

    /// <summary>
    /// Freezes both teams, halts the clock and hides the scanner while the recorder replays, then
    /// restores all three when the replay's completion callback fires. The script counts as
    /// interruptible only after a Player_Disconnected message.
    /// </summary>
    IEnumerable _ActionReplay_()
    {
      bool interruptible = false;

      On(typeof(Messages.Player_Disconnected), (m) => { interruptible = true; return false; /* allow default processing */ });
      OnInterruptableQuery( () => { return interruptible; } );

      yield return initialised;

      SendMessage(Camera._, new Messages.Camera_ReplayAction());
      MessageCaptains(new Messages.Freeze());

      Clock.Halt();
      Scanner.Show(false);

      bool done = false;

      UGameRecorder._.StartReplay(
        delegate
        {
          done = true;
        }
      );

      while (Loop())
      {
        if (done) break;
        yield return null;
      }

      Scanner.Show(true);
      Clock.Continue();

      MessageCaptains(new Messages.UnFreeze());
      SendMessage(Camera._, new Messages.Camera_FollowBall());
    }

    /// <summary>
    /// Shows queued cards one at a time from the front, 0.5 seconds apart. An entry whose player is
    /// no longer in play is dropped without a card.
    /// </summary>
    IEnumerable _CompleteAnyBookings_()
    {
      yield return initialised;

      while (bookings.Count > 0)
      {
        yield return _Pause_(0.5f);

        Booking b = bookings[0];
        bookings.RemoveAt(0);

        if (b.player.inPlay)
        {
          yield return _BookPlayer_(b.player);
        }

        yield return null;
      }
    }

    /// <summary>
    /// Swallows keeper catches so no goal kick starts. It celebrates, or stops play, then plays a
    /// replay when there is an opponent. It then sets up the kick-off for kickOffTaker, waits for
    /// both captains, shows queued cards and releases play after a whistle.
    /// </summary>
    IEnumerable _GoalScored_(Captain kickOffTaker)
    {
      On(typeof(Messages.Keeper_HasBall), (m) => { return true; } );

      setPlayInAction = true;

      yield return initialised;

      float timeToWait = 1.0f;

      // The stop-play branch is taken only when away has no players and Debugging.DAFn() is true;
      // every other case celebrates.
      if (!Captain.away.noPlayers || !Debugging.DAFn())
      {
        // If the last deliberate toucher's team is the one credited with the goal, that team
        // celebrates. Otherwise it was an own goal and the other team celebrates. Example: home is
        // credited and an away defender touched last, so home celebrates and away takes the loss.
        if (lastDeliberateTouch.captain.side == lastGoalSide)
        {
          SendMessage(lastDeliberateTouch.captain, new Messages.GameFlow_GoalCelebration());
          SendMessage(lastDeliberateTouch.captain.other, new Messages.GameFlow_GoalLoss());
        }
        else
        {
          SendMessage(lastDeliberateTouch.captain.other, new Messages.GameFlow_GoalCelebration());
          SendMessage(lastDeliberateTouch.captain, new Messages.GameFlow_GoalLoss());
        }

        yield return _Pause_(1.0f);
        SendMessage(Camera._, new Messages.Camera_FollowPlayer(lastDeliberateTouch) );
      }
      else
      {
        yield return _StopPlay_();
      }

      yield return _Pause_(2.0f);

      if (!Captain.away.noPlayers)
        yield return _ActionReplay_();

      SendMessage(Camera._, new Messages.Camera_FollowPlayer(lastDeliberateTouch) );

      yield return _Pause_(timeToWait);

      // Centre spot, half a unit above the ground, ready for the kick-off.
      Ball._.Stop(Vector3.zero + Vector3x.Y * 0.5f);

      SendMessage(kickOffTaker, new Messages.GameFlow_TakeKickOff());
      SendMessage(kickOffTaker.other, new Messages.GameFlow_DefendKickOff());

      yield return _WaitForCaptains_();
      yield return _CompleteAnyBookings_();

      SendMessage(Camera._, new Messages.Camera_FollowBall());

      yield return _Pause_(1.0f);

      AudioManager._.RefereeWhistle();
      setPlayInAction = false;

      yield return _Pause_(0.5f);

      MessageCaptains(new Messages.Captain_Go());
    }

    /// <summary>
    /// Returns as soon as the ball is in play or once timeout seconds of game time have passed,
    /// whichever comes first; the caller checks Ball._.isInPlay to tell which.
    /// </summary>
    IEnumerable _WaitForBallInPlay_(float timeout)
    {
      yield return initialised;
      float time = Platform.gameTime;
      while (Loop())
      {
        if (Ball._.isInPlay)
          break;
        if (Platform.gameTime - time > timeout)
          break;
        yield return null;
      }
    }

    IEnumerable _WaitForNoPossessor_()
    {
      yield return initialised;

      while (Loop())
      {
        if (Master._.currentPossessor == null)
          break;
        yield return null;
      }
    }

    /// <summary>
    /// Releases both captains once no player possesses the ball.
    /// </summary>
    IEnumerable _WaitTillGoalKickTaken_()
    {
      yield return initialised;

      yield return _WaitForNoPossessor_();

      MessageCaptains(new Messages.Captain_Go());
    }

    /// <summary>
    /// Sets up a corner for cap and places the ball 0.5 inside the corner whose signs match
    /// setPlayBallPosition. Play is released after the taker sends Referee_Go. Example:
    /// setPlayBallPosition (-3, 0, 40) gives x = -pitchWidth + 0.5 and z = pitchLength - 0.5.
    /// </summary>
    IEnumerable _CornerKick_(Captain cap)
    {
      OnExit
      (
        delegate
        {
          setPlayInAction = false;
          return true;
        }
      );

      yield return initialised;

      setPlayInAction = true;

      if (cap == Captain.home)
      {
        MessageCaptains(new Messages.GameFlow_TakeCornerKick(), new Messages.GameFlow_DefendCorner());
      }
      else
      {
        MessageCaptains(new Messages.GameFlow_DefendCorner(), new Messages.GameFlow_TakeCornerKick());
      }

      AudioManager._.RefereeWhistleShort();
      yield return _CompleteAnyBookings_();

      yield return _Pause_(2.0f);

      float x = setPlayBallPosition.x < 0.0f ? -Tunables.pitchWidth + 0.5f : Tunables.pitchWidth - 0.5f;
      float z = setPlayBallPosition.z < 0.0f ? -Tunables.pitchLength + 0.5f : Tunables.pitchLength - 0.5f;
      Vector3 placeBall = new Vector3(x, 0.6f, z);
      Ball._.Stop(placeBall);

      // Arms the corner trophy only when the local netplay side takes the corner. Its 4-second
      // window starts here, while the kick is still being set up.
      if (Configuration.netPlay && Configuration.homeIsLocal == (cap == Captain.home))
      {
        yougotemcorneredValid = true;
        cornerTime = Platform.gameTime;
      }

      yield return _Pause_(1.0f);

      yield return _WaitUntilInteruptable_(cap);

      SendMessage(cap, new Messages.GameFlow_StartSetPlay());

      yield return _WaitForMessage_(typeof(Messages.Referee_Go));

      freeKickTime = Platform.gameTime;
      MessageCaptains(new Messages.Captain_Go());
    }

    /// <summary>
    /// Restart from the goal area for cap. The ball sits 8.5 to the side matching the sign of
    /// setPlayBallPosition.x and 5.2 inside the goal line at -pitchLength, mirrored to the other
    /// end when cap does not play upwards. Example: cap plays downwards and x = 2, so the ball goes
    /// to (8.5, 0.3, pitchLength - 5.2).
    /// </summary>
    IEnumerable _SetGoalKick_(Captain cap)
    {
      OnExit
      (
        delegate
        {
          setPlayInAction = false;
          return true;
        }
      );

      yield return initialised;

      setPlayInAction = true;

      if (cap == Captain.home)
      {
        MessageCaptains(new Messages.GameFlow_TakeSetGoalKick(), new Messages.GameFlow_DefendGoalKick());
      }
      else
      {
        MessageCaptains(new Messages.GameFlow_DefendGoalKick(), new Messages.GameFlow_TakeSetGoalKick());
      }

      AudioManager._.RefereeWhistleShort();
      yield return _CompleteAnyBookings_();
      yield return _Pause_(2.0f);

      yield return _WaitUntilInteruptable_(cap);

      float x = setPlayBallPosition.x < 0.0f ? -8.5f : 8.5f;
      Vector3 placeBall = new Vector3(x, 0.3f, -Tunables.pitchLength + 5.2f);

      if (!cap.playUpwards)
      {
        placeBall.z = placeBall.z * -1;
      }

      Ball._.Stop(placeBall);

      SendMessage(cap, new Messages.GameFlow_StartSetPlay());
      yield return _WaitForMessage_(typeof(Messages.Referee_Go));

      MessageCaptains(new Messages.Captain_Go());
    }

    /// <summary>
    /// Shows the referee's name for 2 seconds. When localisation is available, the prefix text
    /// comes from the RefereeName key.
    /// </summary>
    void CommentaryShowReferee()
    {
      string refereeText = "Referee: " + currentReferee.name;
      if (LocalizationManager._ != null)
      {
        refereeText = LocalizationManager._.GetLocalizedText("RefereeName");
      }
      if (Game.GameHUD._ != null)
      {
        Game.GameHUD._.SetCommentaryMessage(refereeText + " " + currentReferee.name, 2.0f);
      }
    }

    /// <summary>
    /// Lines the teams up with music and crowd for about 8.5 seconds, shows the scanner, then hands
    /// over to _PenaltyShootOut_ or _KickOff_ through ReplaceMyself.
    /// </summary>
    IEnumerable _LineUp_(bool shootout = false)
    {
      yield return immediate;

      SendMessage(Camera._, new Messages.GameFlow_StartMatch());

      CommentaryShowReferee();

      MessageCaptains(new Messages.GameFlow_LineUp());

      AudioManager._.FadeOutMusic(4.0f);

      yield return _Pause_(0.5f);

      AudioManager._.StartMatchMusic();
      AudioManager._.FadeInCrowd();

      yield return _Pause_(8.0f);

      Scanner.Show(true);

      if (shootout)
        ReplaceMyself(_PenaltyShootOut_());
      else
        ReplaceMyself(_KickOff_());
    }

    /// <summary>
    /// Start used when away has no players. Tutorial exercises other than ball practice put the
    /// ball on the exercise pad; otherwise it goes to the centre, in both cases raised by the ball
    /// radius. Once both captains are ready, play starts and the clock runs.
    /// </summary>
    IEnumerable _StartPractice_()
    {
      yield return immediate;

      Vector3 ballPos = Vector3.zero;
      if (Configuration.isTutorialExercise && Configuration.exerciseID != Tutorial.Exercise.ee_ball_practice)
      {
        ballPos = OnPitchOptions._.GetExercisePadPosition(Configuration.exerciseID);
      }

      MessageCaptains(new Messages.GameFlow_StartPractice(Configuration.isTutorialExercise, ballPos));
      SendMessage(Camera._, new Messages.Camera_StartPractice());
      AudioManager._.FadeOutMusic(4.0f);

      ballPos.y += Ball._.radius;
      Ball._.Stop(ballPos);
      Scanner.Show(true);
      yield return _WaitForCaptains_();
      {
        yield return _Pause_(1.0f);
        SendMessage(Camera._, new Messages.Camera_FollowBall());
        AudioManager._.RefereeWhistleStartMatch();
        setPlayInAction = false;
        matchStarted = true;

        yield return _Pause_(0.5f);
        MessageCaptains(new Messages.Captain_Go());
        Clock.Start();
      }
    }

    /// <summary>
    /// A pending foul is dropped and its victim told to get up, so no foul carries across the
    /// break. Teams and camera then leave the pitch, and full-time or half-time music follows after
    /// 2 seconds, with 8 more seconds before returning.
    /// </summary>
    IEnumerable _LeavePitch_(bool matchEnd)
    {
      yield return immediate;

      if (playingFoul)
      {
        SendMessage(activeFoul.victim, new Messages.Player_GetUp());
        ClearFoul();
      }

      Scanner.Show(false);

      MessageCaptains(new Messages.GameFlow_LeavePitch());

      SendMessage(Camera._, new Messages.GameFlow_LeavePitch());

      AudioManager._.FadeOutCrowd(false);

      yield return _Pause_(2.0f);

      if (matchEnd)
      {
        AudioManager._.FullTimeMatchMusic();
      }
      else
      {
        AudioManager._.HalfTimeMatchMusic();
      }

      yield return _Pause_(8.0f);
    }

    /// <summary>
    /// Runs when a keeper gets the ball outside a set play, and judges any pending foul first. If
    /// the keeper's team was fouled, play on that ends in a forced red (result 2) stops here. If
    /// the other team was fouled, the goal kick goes ahead only when the referee missed the foul
    /// (result 1). Otherwise the keeper's team restarts once both teams are interruptible and the
    /// taker sends Referee_Go.
    /// </summary>
    IEnumerable _GoalKick_(Player keeper)
    {
      OnExit
      (
        delegate
        {
          setPlayInAction = false;
          return true;
        }
      );

      yield return immediate;

      if (playingFoul)
      {
        // keeper's team took the foul
        if (activeFoul.victim.captain == keeper.captain)
        {
          bool cancelledPlayOn = false;

          yield return _Foul_(true, (int v) => { if (v == 2) cancelledPlayOn = true; });
        
          if (cancelledPlayOn)
            yield break; // play stopped already, not goal kicks were taken
        }
        else // foul was taken by the other team
        {
          bool blindEye = false;

          yield return _Foul_(false, (int v) => { if (v == 1) blindEye = true; });
        
          if (!blindEye)
            yield break; // play stopped already, not goal kicks were taken
        }
      }

      setPlayInAction = true;

      if (keeper.captain == Captain.home)
      {
        MessageCaptains(new Messages.GameFlow_TakeGoalKick(), new Messages.GameFlow_DefendGoalKick());
      }
      else
      {
        MessageCaptains(new Messages.GameFlow_DefendGoalKick(), new Messages.GameFlow_TakeGoalKick());
      }

      yield return _WaitUntilInteruptable_(keeper.captain);
      yield return _WaitUntilInteruptable_(keeper.captain.other);
      yield return _Pause_(1.0f);

      SendMessage(keeper.captain, new Messages.GameFlow_StartSetPlay());
      yield return _WaitForMessage_(typeof(Messages.Referee_Go));

      setPlayInAction = false;

      yield return _Pause_(1.0f);

      MessageCaptains(new Messages.Captain_Go());
    }

    /// <summary>
    /// Takes a free kick, penalty or shootout kick for kicker at kickPos. For non-shootout kicks
    /// the clock counts stoppage from start to exit and penaltyInProgress is restored on exit;
    /// shootout kicks skip both. The ball goes to kickPos at height 0.3 once taker, defenders and
    /// the defending keeper are interruptible. The whistle arms the bend trophy, and Captain_Go
    /// follows the first Referee_Go.
    /// </summary>
    IEnumerable _SetPlayKick_(Bridge.SetPlayKicks kickType, Player kicker, Vector3 kickPos)
    {
      bool penaltyInProgressSave = penaltyInProgress;

      setPlayInAction = true;

      bool kickTaken = false;
      bool shootout = kickType == Bridge.SetPlayKicks.Shootout;

      On(typeof(Messages.Referee_Go), (m) => { kickTaken = true; return true; });
      OnExit(delegate
      {
        if (!shootout)
        {
          Clock.StoppageEnd();

          setPlayInAction = false;
          penaltyInProgress = penaltyInProgressSave;
        }
        playingFoul = false;

        return true;
      });

      if (!shootout)
      {
        Clock.StoppageBegin();

        if (kickType == Bridge.SetPlayKicks.Penalty)
        {
          penaltyInProgress = true;
        }
      }

      yield return immediate;

      // Free kicks and penalties keep playingFoul raised for the whole kick, which also stretches
      // the pause before the whistle to 2 seconds; OnExit lowers it.
      playingFoul = kickType == Bridge.SetPlayKicks.Penalty || kickType == Bridge.SetPlayKicks.Freekick;

      if (shootout)
      {
        kickPos.y = 0.3f;
        Ball._.Stop(kickPos);

        SendMessage(Camera._, new Messages.Camera_FollowBall());
      }

      if (kicker.captain == Captain.home)
      {
        MessageCaptains(new Messages.GameFlow_TakeSetPlayKick(kickType, kicker, kickPos), new Messages.GameFlow_DefendSetPlayKick(kickType, kickPos));
      }
      else
      {
        MessageCaptains(new Messages.GameFlow_DefendSetPlayKick(kickType, kickPos), new Messages.GameFlow_TakeSetPlayKick(kickType, kicker, kickPos));
      }

      yield return _Pause_(1.5f);

      yield return _WaitUntilInteruptable_(kicker.captain);
      yield return _WaitUntilInteruptable_(kicker.captain.other);
      yield return _WaitUntilInteruptable_(kicker.captain.other.keeper);

      kickPos.y = 0.3f;
      Ball._.Stop(kickPos);

      SendMessage(Camera._, new Messages.Camera_FollowBall());

      yield return _Pause_(playingFoul ? 2f : 1f);

      AudioManager._.RefereeWhistle();
      helpUsBendyOneValid = true;
      kickTaker = kicker;
      yield return _Pause_(0.5f);

      MessageCaptains(new Messages.GameFlow_StartSetPlay());

      while (Loop())
      {
        if (kickTaken)
        {
          freeKickTime = Platform.gameTime;
          MessageCaptains(new Messages.Captain_Go());
          break;
        }
        yield return null;
      }
    }

    /// <summary>
    /// Chooses the restart after the ball crosses a goal line outside the goal. The end is read
    /// from the sign of setPlayBallPosition.z together with Captain.home.playUpwards. The team
    /// defending that end gets a goal kick if the attackers touched last; the attackers get a
    /// corner if the defenders did. Example: z &gt; 0 and home plays upwards, so away defends that
    /// end; a last touch by away gives home a corner.
    /// </summary>
    IEnumerable _OverGoalLine_()
    {
      On(typeof(Messages.Keeper_HasBall), (m) => { return true; } );

      yield return initialised;

      bool lastTouchHome = lastTouch.captain.side == Bridge.Side.Home;

      // With no away players there are no corners; the goal kick goes to whichever side defends
      // that end.
      if (Captain.away.noPlayers)
      {
        if (setPlayBallPosition.z > 0)
        {
          if (Captain.home.playUpwards)
          {
            yield return _SetGoalKick_(Captain.away);
          }
          else
          {
            yield return _SetGoalKick_(Captain.home);
          }
        }
        else
        {
          if (Captain.home.playUpwards)
          {
            yield return _SetGoalKick_(Captain.home);
          }
          else
          {
            yield return _SetGoalKick_(Captain.away);
          }
        }
      } 
      else
      {
        if (setPlayBallPosition.z > 0)
        {
          if (Captain.home.playUpwards)
          {
            if (lastTouchHome)
            {
              yield return _SetGoalKick_(Captain.away);
            }
            else
            {
              yield return _CornerKick_(Captain.home);
            }
          }
          else
          {
            if (lastTouchHome)
            {
              yield return _CornerKick_(Captain.away);
            }
            else
            {
              yield return _SetGoalKick_(Captain.home);
            }
          }
        }
        else
        {
          if (Captain.home.playUpwards)
          {
            if (lastTouchHome)
            {
              yield return _CornerKick_(Captain.away);
            }
            else
            {
              yield return _SetGoalKick_(Captain.home);
            }
          }
          else
          {
            if (lastTouchHome)
            {
              yield return _SetGoalKick_(Captain.away);
            }
            else
            {
              yield return _CornerKick_(Captain.home);
            }
          }
        }
      }
    }

    /// <summary>
    /// Alternates kicks from a coin-toss start. Outfield players kick in a deterministically
    /// shuffled order, which is reshuffled whenever a team's queue is empty. After each kick the
    /// team due next is set to play upwards, towards the mark at +penaltyMarkDepth. When the loop
    /// ends, the ball is stopped and endOfHalf lets _Base_ finish the match.
    /// </summary>
    IEnumerable _PenaltyShootOut_(bool infinite = false)
    {
      OnExit
      (
        delegate
        {
          setPlayInAction = false;
          penaltyInProgress = false;
          return false;
        }
      );

      penaltyShootout = true;
      penaltiesHome = 0;
      penaltiesAttemptsHome = 0;
      penaltiesAway = 0;
      penaltiesAttemptsAway = 0;

      bool homeStarts = Platform.coinToss();
      Captain.home.playUpwards = homeStarts;
      Captain.away.playUpwards = !homeStarts;

      setPlayInAction = true;
      penaltyInProgress = true;

      Vector3 kickPos = Vector3.zero;
      kickPos.z = Tunables.penaltyMarkDepth;
      kickPos.y = 0.5f;
      setPlayBallPosition = kickPos;

      yield return initialised;

      SendMessage(Camera._, new Messages.Camera_FollowBall());
      AudioManager._.FadeOutMusic(2.0f);

      var homeKickers = new List<Player>();
      Captain.home.TeamPlayers(homeKickers);
      homeKickers.Remove(Captain.home.keeper);

      var awayKickers = new List<Player>();
      Captain.away.TeamPlayers(awayKickers);
      awayKickers.Remove(Captain.away.keeper);

      Dictionary<Captain, Queue<Player>> listing = new Dictionary<Captain, Queue<Player>>();
      listing.Add(Captain.home, null);
      listing.Add(Captain.away, null);

      Action repopulateKickers = delegate
      {
        homeKickers = Randomizer.DeterministicShuffle<Player>(homeKickers).ToList();
        awayKickers = Randomizer.DeterministicShuffle<Player>(awayKickers).ToList();

        listing[Captain.home] = new Queue<Player>(homeKickers);
        listing[Captain.away] = new Queue<Player>(awayKickers);
      };

      Captain next = homeStarts ? Captain.home : Captain.away;
      if (next.noPlayers)
        next = next.other;

      Player kicker = null;

      bool weHaveAWinner = false;

      do
      {
        if (listing[next] == null || listing[next].Count <= 0)
          repopulateKickers();

        kicker = listing[next].Dequeue();
        yield return _SetPlayKick_(Bridge.SetPlayKicks.Shootout, kicker, setPlayBallPosition);

        yield return _PenaltyShootOutCheck_(kicker, next.other.keeper, 3.0f);

        next = next.other;

        if (next.noPlayers)
          next = next.other;

        next.playUpwards = true;
        next.other.playUpwards = false;

        // While either side has fewer than five attempts, a side wins when the other cannot catch
        // it even by scoring all its remaining kicks. Example: home 3 from 3 and away 0 from 3;
        // away's best is 0 + 2 = 2 < 3, so home wins. After that it is sudden death, decided when
        // attempts are level and scores differ. With infinite set there is never a winner.
        if (infinite)
        {
          weHaveAWinner = false;
        }
        else if (penaltiesAttemptsHome < 5 || penaltiesAttemptsAway < 5) 
        {
          weHaveAWinner = penaltiesHome + (5 - penaltiesAttemptsHome) < penaltiesAway || 
                          penaltiesAway + (5 - penaltiesAttemptsAway) < penaltiesHome;
        }
        else
        {
          weHaveAWinner = (penaltiesAttemptsHome == penaltiesAttemptsAway) && !(penaltiesHome == penaltiesAway);
        }
      } while (Loop() && !weHaveAWinner);

      Ball._.Stop(setPlayBallPosition);
      MessageCaptains(new Messages.GameFlow_Stop());
      
      yield return null;
      endOfHalf = true;
    }
    
    /// <summary>
    /// Watches one kick for up to timeout seconds. A ball leaving the pitch inside the goal scores
    /// for the kicker's side; a keeper catch, any other exit or the timeout ends the watch with no
    /// goal. An attempt is counted in every case, and the script then waits for kicker and keeper
    /// to be interruptible.
    /// </summary>
    IEnumerable _PenaltyShootOutCheck_(Player kicker, Player keeper, float timeout)
    {
      bool ballIntercepted = false;
      On(typeof(Messages.Keeper_HasBall), (a) => { ballIntercepted = true; return true; });

      yield return initialised;

      float start = Platform.gameTime;

      while (Loop() && !ballIntercepted)
      {
        Ball.BallState ballState = Ball._.GetBallState();
        if (!Master.WithinPitchBounds(Ball._.pos))
        {
          if (Master.InGoal(Ball._.pos))
          {
            if (kicker.captain == Captain.home)
            {
              penaltiesHome++;
            }
            else
            {
              penaltiesAway++;
            }
          }

          Vector3 pv = Ball._.SolveForOutOfBounds(ballState, Platform.fixedDeltaTime);
          Ball._.ballPlatform.OutOfPlayFeedback(pv, Master.BeyondSideLines(Ball._.pos));

          break;
        }

        if (Platform.gameTime - start >= timeout)
          break;

        yield return null;
      }

      if (kicker.captain == Captain.home)
      {
        penaltiesAttemptsHome++;
      }
      else
      {
        penaltiesAttemptsAway++;
      }

      yield return _Pause_(0.5f);

      yield return _WaitUntilInteruptable_(kicker);
      yield return _WaitUntilInteruptable_(keeper);
    }

    /// <summary>
    /// Stops both teams, clears the possessor and drops the ball at targetPos with y set to 1.5
    /// ball radii. The touch credited to lastToucher is unforced, so it is ignored while a set play
    /// is in action.
    /// </summary>
    IEnumerable _TeleportBall_(Vector3 targetPos, Player lastToucher)
    {
      yield return initialised;

      MessageCaptains(new Messages.GameFlow_Stop());

      yield return _WaitUntilInteruptable_(Captain.home);
      yield return _WaitUntilInteruptable_(Captain.away);

      Master._.ClearPossessor(Master._.currentPossessor);
      SetLastTouch(lastToucher, false, false);
      targetPos.y = Ball._.radius * 1.5f;
      Ball._.Stop(targetPos);
    }

    /// <summary>
    /// Drops the ball 2 units above the centre, lowers endOfHalf, shows the HUD and marks a first
    /// half (normal or extra time) as begun. Keeper catches are swallowed meanwhile.
    /// </summary>
    IEnumerable _StartFirstHalf_(bool extraTime = false)
    {
      On(typeof(Messages.Keeper_HasBall), (m) => { return true; } );

      yield return initialised;

      Ball._.Stop(new Vector3(0.0f, 2.0f, 0.0f));

      endOfHalf = false;

      if (Game.GameHUD._ != null)
      {
        Game.GameHUD._.ShowHUD(true);
      }
      
      matchStatus.FirstHalf(extraTime);
    }

    /// <summary>
    /// Runs the half-time screens, resets ball and HUD, swaps both teams' directions and clears
    /// their joy players before marking the second half begun. _Base_ adds _LineUp_ afterwards.
    /// </summary>
    IEnumerable _StartSecondHalf_(bool extraTime = false)
    {
      On(typeof(Messages.Keeper_HasBall), (m) => { return true; } );

      yield return initialised;

      matchStatus.HalfTime(extraTime);

      Clock.Stop();

      if (extraTime)
      {
        yield return _ExtraTimeHalfTime_();
      }
      else
      {
        yield return _HalfTime_();
      }

      int resyncFrame = 0;

      if (resyncFrame == 0)
      {
        yield return _Pause_(2.0f);
      }

      // Tackle marks are wiped at the break only in the Clean display mode.
      if (Game.TackleMarks._.mode == Game.TackleMarks.DisplayMode.Clean)
      {
        Game.TackleMarks._.Clear();
      }

      if (resyncFrame > 0)
      {
        while (Loop())
        {
          if (Frame.frameCount == resyncFrame)
          {
            break;
          }

          yield return null;
        }
      }

      SendMessage(Camera._, new Messages.GameFlow_StartMatch());

      Ball._.Stop( new Vector3(0.0f, 2.0f, 0.0f) );

      endOfHalf = false;
      Game.GameHUD._.ShowHUD(true);
      Captain.home.playUpwards = !Captain.home.playUpwards;
      Captain.away.playUpwards = !Captain.away.playUpwards;

      Captain.home.ClearJoyPlayer();
      Captain.away.ClearJoyPlayer();

      matchStatus.SecondHalf(extraTime);
    }

    /// <summary>
    /// Suspends netplay event capture, whistles, leaves the pitch and waits for the half-time
    /// screen's callback before fading the music. Capture resumes at the next kick-off.
    /// </summary>
    IEnumerable _HalfTime_()
    {
      yield return initialised;

      netplayOnHold = true; // turn off netplay event capture

      AudioManager._.RefereeWhistleHalfTime();
      AudioManager._.FadeOutCrowd(false);

      yield return _LeavePitch_(false);

      bool endScreenDone = false;

      Game.GameHUD._.ShowMatchFlowScreen(true, EndTimeScreen.MessageScreenTypes.halfTime, delegate
      {
        endScreenDone = true;
      });

      while (Loop())
      {
        if (endScreenDone) break;
        yield return null;
      }
      
      AudioManager._.FadeOutMusic(2.0f);
    }

    /// <summary>
    /// Idles until the tutorial screen's callback reports it is done.
    /// </summary>
    IEnumerable _TutorialStart_()
    {
      yield return initialised;

      bool endScreenDone = false;

      Game.GameHUD._.ShowEndTimeScreen(true, EndTimeScreen.MessageScreenTypes.tutorial, delegate
      {
        endScreenDone = true;
      });

      while (Loop())
      {
        if (endScreenDone) break;
        yield return null;
      }
    }

    IEnumerable _FullTime_()
    {
      yield return initialised;

      netplayOnHold = true; // turn off netplay event capture

      AudioManager._.RefereeWhistleFullTime();

      if (Configuration.netPlay)
      {
        // no longer participating in matches
        // both players get a Net Match loss if they disconnect at FT...
        // ...both players keep match result if disconnection happens after FT

        RankManager.netplayStatus = 2;
        // With the status just set to 2, EndOfMatchRankingUpdate ranks on the real score unless
        // both captains asked for a friendly, and then resets the status to 0.
        RankManager.SaveLocalData();
        EndOfMatchRankingUpdate();
      }

      yield return _LeavePitch_(true);

      bool endScreenDone = false;

      Game.GameHUD._.ShowMatchFlowScreen(true, EndTimeScreen.MessageScreenTypes.fullTime, delegate
      {
        endScreenDone = true;
      });

      while (Loop())
      {
        if (endScreenDone) break;
        yield return null;
      }

      AudioManager._.FadeOutMusic(2.0f);
    }

    /// <summary>
    /// Shows the extra-time screen, swaps both teams' directions, clears joy players, sets the
    /// clock to the extra-time length, then runs the first half of extra time and its line-up in
    /// turn.
    /// </summary>
    IEnumerable _ExtraTimeStart_()
    {
      yield return initialised;

      AudioManager._.RefereeWhistleFullTime();

      yield return _LeavePitch_(false);

      bool endScreenDone = false;

      Game.GameHUD._.ShowMatchFlowScreen(true, EndTimeScreen.MessageScreenTypes.extraTimeStart, delegate
      {
        endScreenDone = true;
      });

      while (Loop())
      {
        if (endScreenDone) break;
        yield return null;
      }

      AudioManager._.FadeOutMusic(2.0f);

      yield return _Pause_(2.0f);

      Captain.home.playUpwards = !Captain.home.playUpwards;
      Captain.away.playUpwards = !Captain.away.playUpwards;

      Captain.home.ClearJoyPlayer();
      Captain.away.ClearJoyPlayer();

      Clock.Set(m_extraDuration, false);
      yield return _StartFirstHalf_(true);
      yield return _LineUp_();
    }

    /// <summary>
    /// Extra-time half time: same sequence as _HalfTime_, without suspending netplay capture.
    /// </summary>
    IEnumerable _ExtraTimeHalfTime_()
    {
      yield return initialised;

      AudioManager._.RefereeWhistleHalfTime();

      yield return _LeavePitch_(false);

      bool endScreenDone = false;

      Game.GameHUD._.ShowMatchFlowScreen(true, EndTimeScreen.MessageScreenTypes.extraTimeHalfTime, delegate
      {
        endScreenDone = true;
      });

      while (Loop())
      {
        if (endScreenDone) break;
        yield return null;
      }

      AudioManager._.FadeOutMusic(2.0f);
    }

    /// <summary>
    /// Reports the cup result, then ends the match and netplay, runs full time and quits. Shootout
    /// goals are included only when both sides have taken at least one kick; otherwise both are
    /// passed as -1.
    /// </summary>
    IEnumerable _EndMatch_()
    {
      yield return initialised;

      if (Configuration.isCupMatch && CupManager._.cup != null)
      {
        if (penaltiesAttemptsHome>0 && penaltiesAttemptsAway>0)
        {
          CupManager._.cup.PlayedMatch(Configuration.cupFixtureID, scoreHome, scoreAway, penaltiesHome, penaltiesAway);
        }
        else
        {
          CupManager._.cup.PlayedMatch(Configuration.cupFixtureID, scoreHome, scoreAway, -1, -1);
        }
      }

      matchStatus.EndMatch();
      NetManager.FinishMatch();
      
      yield return _FullTime_();

      Global._.Quit();
    }

    /// <summary>
    /// Shows the shootout screen and resets ball, HUD and joy players before marking shootouts
    /// started. _Base_ then adds _LineUp_(true) to begin the kicks.
    /// </summary>
    IEnumerable _StartPenaltyShootout_()
    {
      yield return initialised;

      AudioManager._.RefereeWhistleFullTime();

      yield return _LeavePitch_(false);

      bool endScreenDone = false;

      Game.GameHUD._.ShowMatchFlowScreen(true, EndTimeScreen.MessageScreenTypes.shootOut, delegate
      {
        endScreenDone = true;
      });

      while (Loop())
      {
        if (endScreenDone) break;
        yield return null;
      }
      
      AudioManager._.FadeOutMusic(2.0f);

      yield return _Pause_(2.0f);

      SendMessage(Camera._, new Messages.GameFlow_StartMatch());

      Ball._.Stop(new Vector3(0.0f, 2.0f, 0.0f));

      endOfHalf = false;
      Game.GameHUD._.ShowHUD(true);
      Captain.home.ClearJoyPlayer();
      Captain.away.ClearJoyPlayer();

      matchStatus.StartShootouts();
    }

    /// <summary>
    /// Leaving a started, unfinished cup match against the computer records a 4-goal defeat for the
    /// human on controller 0: 0-4 when that human is home, 4-0 when away. If neither human check
    /// matches, the current score is recorded. When both sides are human nothing is recorded.
    /// Netplay is finished before quitting.
    /// </summary>
    public void InterruptMatch()
    {
      if (matchStarted && !matchStatus.matchEnded && Configuration.isCupMatch)
      {
        if (!Captain.home.isHuman || !Captain.away.isHuman)
        {
          if (Captain.home.isHuman && Captain.home.controller == 0)
          {
            scoreHome = 0;
            scoreAway = 4;
          }
          else if (Captain.away.isHuman && Captain.away.controller == 0)
          {
            scoreHome = 4;
            scoreAway = 0;
          }

          if (CupManager._.cup != null)
          {
            CupManager._.cup.PlayedMatch(Configuration.cupFixtureID, scoreHome, scoreAway, -1, -1);
          }
        }
      }

      if (Configuration.netPlay)
      {
        NetManager.FinishMatch();
      }

      Global._.Quit();
    }

    /// <summary>
    /// The foul is seen when rand × 100 is below seePercentage minus delta. delta is cosAngle
    /// clamped to [-1, 0] times 50, so a negative cosAngle raises the threshold by up to 50 and a
    /// positive one leaves it unchanged. Example: seePercentage 70 and cosAngle -0.4 give delta -20
    /// and a threshold of 90; a roll of 0.85 gives 85 &lt; 90, so the foul is seen.
    /// </summary>
    bool DoesRefSeeFoul()
    {
      float cos = activeFoul.cosAngle;
      float refAction = Platform.rand();
      float delta = Mathf.Clamp(cos, -1.0f, 0.0f) * 50.0f;
      if ((refAction * 100.0f) >= currentReferee.seePercentage - delta)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Returns 0 for no card, 2 for a yellow or 3 for a red. The perpetrator's foulPoints always
    /// grow by the referee's foulPoints plus 1. A card is considered only when rand × leniency is
    /// below the points the player had before this foul, so with a non-negative roll a first foul
    /// from zero points is never carded. Example: 6 points before, leniency 10, roll 0.4 gives 4
    /// &lt; 6, so a card is considered.
    /// </summary>
    int DecideBooking()
    {
      int cardDecision = 0;

      float before = activeFoul.perpetrator.foulPoints;
      activeFoul.perpetrator.foulPoints += (currentReferee.foulPoints + 1.0f);

      float fouldecider = Platform.rand() * currentReferee.leniency;

      if (fouldecider < before)
      {
        // Counts the perpetrator's team still in play by walking GetNextPlayer from null until it
        // returns null.
        int fieldCount = 0;
        Captain c = activeFoul.perpetrator.captain;
        Player p = c.GetNextPlayer(null);
        while (p != null)
        {
          if (p.inPlay)
          {
            ++fieldCount;
          }

          p = c.GetNextPlayer(p);
        }

        // A referee whose yellow value is exactly 200 sends the player off outright while his team
        // has more than 7 in play. Otherwise a yellow adds 2 cautions and the referee's yellow to
        // foulPoints, and more than 2 cautions makes it red: 0 to 2 is a yellow, 2 to 4 is a red.
        // A player already on 2 or more cautions gets no card while 7 or fewer of his team are in
        // play.
        if (currentReferee.yellow == 200.0f && fieldCount > 7)
        {
          cardDecision = 3;
          activeFoul.perpetrator.cautions += 3;
        }
        else if (activeFoul.perpetrator.cautions < 2 || fieldCount > 7)
        {
          activeFoul.perpetrator.foulPoints += currentReferee.yellow;
          activeFoul.perpetrator.cautions += 2;

          if (activeFoul.perpetrator.cautions > 2)
          {
            cardDecision = 3;
          }
          else
          {
            cardDecision = 2;
          }
        }
      }

      return cardDecision;
    }

    /// <summary>
    /// Judges the active foul and reports through result: 1 when unseen (the victim gets up and
    /// play continues), 2 when playOn was asked for but a red forced a stoppage, and 0 otherwise. A
    /// seen foul with play on shows the advantage message and queues any card. A stopped foul shows
    /// queued cards and the victim, then books the perpetrator and restarts play.
    /// </summary>
    IEnumerable _Foul_(bool playOn, System.Action<int> result = null)
    {
      setPlayInAction = true;
      yield return initialised;

      OnExit(
        delegate
        {
          setPlayInAction = false;
          ClearFoul();
          return false;
        }
      );

      bool seen = DoesRefSeeFoul();

      if (!seen)
      {
        SendMessage(activeFoul.victim, new Messages.Player_GetUp());
        ClearFoul();
        if (result != null)
          result(1); // blind eye result
        yield break;
      }

      int decision = DecideBooking();
      bool forcedRed = false;

      // A red card always stops play, even when play-on was asked for.
      if (decision > 2)
      {
        if (playOn)
        {
          forcedRed = true;
        }
        playOn = false;
      }

      if (playOn)
      {
        SendMessage(activeFoul.victim, new Messages.Player_GetUp());
        PlayOnMessage();

        ClearFoul();

        if (decision > 1)
        {
          bookings.Add(new Booking() { player = activeFoul.perpetrator, severity = decision });
        }
      }
      else
      {
        AudioManager._.RefereeWhistleLong();
        yield return _CompleteAnyBookings_();
        // ClearFoul lowers only playingFoul; activeFoul still holds this foul, and the steps below
        // keep reading it.
        ClearFoul();

        SendMessage(Camera._, new Messages.Camera_FollowPlayer(activeFoul.victim));

        yield return _Pause_(0.75f);

        SendMessage(activeFoul.victim, new Messages.Player_GetUp());

        GameHUD._.SetCommentaryMessage(activeFoul.victim.data.fullName, 2.0f);

        yield return _StopPlay_();
        yield return _Pause_(0.25f);

        if (decision > 1)
        {
          yield return _BookPlayer_(activeFoul.perpetrator);
        }

        Ball._.ForceBallPositionOnGround(activeFoul.where);

        // The foul spot is tested with the victim's direction inverted. If it passes, the victim's
        // team restarts with _SetGoalKick_; otherwise SetPlayOnFoul picks a free kick or a
        // penalty.
        if (Master.WithinPenaltyArea( activeFoul.where, ! activeFoul.victim.captain.playUpwards) )
        {
          setPlayBallPosition = activeFoul.where;

          SendMessage(Camera._, new Messages.Camera_FollowBall());

          yield return _SetGoalKick_(activeFoul.victim.captain);
        }
        else
        {
          SetPlayOnFoul(activeFoul.victim, activeFoul.where);
        }
      }

      if (result != null)
        result(forcedRed ? 2 : 0);
    }

    /// <summary>
    /// A new foul during a pending one replaces it, and the earlier victim gets up, unless the
    /// pending foul is a penalty and the new one is not. The replacement keeps the original
    /// foulTime, so the 2-second decision window runs from the first foul.
    /// </summary>
    void FoulEvent(Messages.IHaveBeenSlideTackled newFoul)
    {
      if (playingFoul)
      {
        if (!activeFoul.penalty || newFoul.penalty)
        {
          SendMessage(activeFoul.victim, new Messages.Player_GetUp());
          activeFoul = newFoul;
        }
      }
      else
      {
        playingFoul = true;
        activeFoul = newFoul;
        foulTime = Platform.gameTime;
      }
    }

    void ClearFoul()
    {
      playingFoul = false;
    }

    /// <summary>
    /// Shown when the referee plays advantage; with localisation the text comes from the
    /// PlayOnAdvantage format.
    /// </summary>
    void PlayOnMessage()
    {
      string refereeText = "Play On! (" + currentReferee.name + ")";
      if (LocalizationManager._ != null)
      {
        refereeText = LocalizationManager._.GetLocalizedFormatedText("PlayOnAdvantage", currentReferee.name);
      }
      GameHUD._.SetCommentaryMessage(refereeText, 2.0f);
    }

    #endregion

    #region Top-level Ref behaviour

    /// <summary>
    /// Registers the handlers that drive stoppages and restarts for the whole match, then sets the
    /// clock and runs the opening scripts before entering the per-frame loop.
    /// </summary>
    IEnumerable _Base_()
    {
      On(typeof(Messages.TacticEditor_SelectArea), delegate(ProcMessage m)
      {
        TerminateSubProc();

        Messages.TacticEditor_SelectArea sa = m as Messages.TacticEditor_SelectArea;

        AddProc(_TacticEditor_(sa.area));

        return true;
      } );

      // A plain or tactical stop ends the current sub-script and holds play until Referee_Go.
      On(typeof(Messages.GameFlow_Stop), delegate
        {
          TerminateSubProc();
          AddProc(_StopPlayUntilGo_());
          return true;
        }
      );

      On(typeof(Messages.GameFlow_StopTactical), delegate
        {
          TerminateSubProc();
          AddProc(_StopPlayUntilGo_(true));
          return true;
        }
      );
      
      // A keeper gaining the ball in open play becomes a goal kick; during set plays the message
      // is ignored.
      On(typeof(Messages.Keeper_HasBall), delegate(ProcMessage m)
      {
        if (setPlayInAction)
        {
          return true;
        }

        TerminateSubProc();
        AddProc(_GoalKick_((m as Messages.Keeper_HasBall).keeper));
        return true;
      });

      // Time-up only raises endOfHalf; the loop decides when to act on it.
      On(typeof(Messages.TimeUp), delegate
        {
          endOfHalf = true;
          return true;
        }
      );

      On(typeof(Messages.ForceEnd), delegate
      {
        TerminateSubProc();
        forceEnd = true;
        return true;
      });

      // Tackles during set plays are ignored. Outside them, only those flagged as fouls draw a boo
      // and become the pending foul.
      On(typeof(Messages.IHaveBeenSlideTackled), delegate(ProcMessage m)
      {
        if (setPlayInAction)
        {
          return true;
        }

        Messages.IHaveBeenSlideTackled foul = m as Messages.IHaveBeenSlideTackled;
        if (foul.isFoul)
        {
          AudioManager._.CrowdBoo();
          FoulEvent(foul);
        }

        return true;
      });

      // Restart messages arriving after time-up force the end of the half instead of restarting
      // play.
      On(typeof(Messages.RestartThrowin), delegate
      {
        TerminateSubProc();

        if (endOfHalf)
        {
          SendMessage(this, new Messages.ForceEnd());
        }
        else
        {
          AddProc(_ThrowIn_());
        }

        return true;
      });

      On(typeof(Messages.RestartFreekick), delegate(ProcMessage m)
      {
        TerminateSubProc();

        if (endOfHalf)
        {
          SendMessage(this, new Messages.ForceEnd());
        }
        else
        {
          Messages.RestartFreekick rfk = m as Messages.RestartFreekick;
          SetPlayOnFoul(rfk.taking, rfk.pos);
        }

        return true;
      });

      On(typeof(GameEvent_TeleportBall), delegate(ProcMessage m)
      {
        TerminateSubProc();

        GameEvent_TeleportBall teleportMessage = m as GameEvent_TeleportBall;

        Player lastToucher = null;
        
        // The credited last toucher is a random player from the side named in the message.
        if (teleportMessage.lastTouchSide == Bridge.Side.Home)
        {
          lastToucher = Captain.home.GetRandomPlayer(true, false);
        } 
        else 
        {
          lastToucher = Captain.away.GetRandomPlayer(true, false);
        }

        AddProc(_TeleportBall_(teleportMessage.targetPos, lastToucher));

        return true;
      });

      // With endMatch set, the forced time ends the second half, as in ForceMatchEnd.
      On(typeof(GameEvent_ForceClock), delegate(ProcMessage m)
      {
        TerminateSubProc();

        GameEvent_ForceClock setClockMessage = m as GameEvent_ForceClock;
        if (setClockMessage.endMatch)
        {
          matchStatus.playingSecondHalf = true;
        }

        Clock.ForceTime(setClockMessage.clockTimeSec);

        return true;
      });

      // Adds the message's delta to one side's score without any other goal handling.
      On(typeof(GameEvent_ChangeScore), delegate(ProcMessage m)
      {
        TerminateSubProc();

        GameEvent_ChangeScore scoreMessage = m as GameEvent_ChangeScore;

        if (scoreMessage.home)
        {
          scoreHome += scoreMessage.delta;
        }
        else
        {
          scoreAway += scoreMessage.delta;
        }

        return true;
      });

      On(typeof(Messages.Player_Disconnected), (m) => { TerminateSubProc(); AddProc(_HoldMatch_()); return true; });

      // endOfMatch, the stoppage-time winner flag and the half-time score persist across loop
      // iterations for the end-of-match trophy checks.
      bool endOfMatch = false;

      bool winningGoalInStoppageTime = false;
      int halfScoreHome = 0;
      int halfScoreAway = 0;
      homeFouls = 0;
      awayFouls = 0;

      matchStarted = false; // just in case...

      Scanner.Show(false);

      yield return initialised;

      currentReferee = attributes[Platform.randInt(attributes.Length)];

      if (!Captain.away.noPlayers)
      {
        yield return _Pause_(0.2f);
      }

      // -2 is used when away has no players; otherwise the clock gets the normal or extra-time
      // length.
      int time = -2;
      if (!Captain.away.noPlayers)
      {
        time = !matchStatus.playingExtraTime ? m_normalDuration : m_extraDuration;
      }

      Clock.Set(time, false);

      yield return _StartFirstHalf_();

      if (Configuration.penaltyShootOut)
      {
        matchStatus.StartShootouts();
      }

      if (Captain.away.noPlayers)
      {
        yield return _StartPractice_();
      }
      else
      {
        yield return _LineUp_(Configuration.penaltyShootOut);
      }

      if (Configuration.netPlay)
      {
        netplayOnHold = false; // turn on netplay event capture

        RankManager.netplayStatus = RankManager.NetplayStatus.OPPONENT_FOUND;
        RankManager.SaveLocalData();
      }
      
      while (Loop())
      {
        // When both captains request a friendly while an opponent is found, the status is reset to
        // 0.
        if ( Configuration.netPlay && RankManager.netplayStatus == RankManager.NetplayStatus.OPPONENT_FOUND && Captain.home.requestFriendlyStatus && Captain.away.requestFriendlyStatus)
        {
          RankManager.netplayStatus = 0;
          RankManager.SaveLocalData();
        }

        Ball.BallState ballState = Ball._.GetBallState();

        if (!setPlayInAction)
        {
          // Pending-foul timeline. After 2 seconds the referee decides: a free kick if nobody has
          // the ball or the fouling team has it; otherwise advantage, with the message only if
          // seen, and the victim gets up. Within 2 seconds, the ball going to anyone off the
          // victim's team stops play at once, and team[0] of the victim's side gaining it on a
          // non-penalty foul gets a play-on judgement.
          if (playingFoul)
          {
            if (Platform.gameTime - foulTime > 2.0f)
            {
              if (Master._.currentPossessor == null)
              {
                // ref chooses
                yield return _Foul_(false);
                // After each judgement the rest of this frame's checks is skipped, so the next
                // iteration sees the state the foul left.
                yield return null;
                continue;
              }
              
              if (Master._.currentPossessor.captain == activeFoul.perpetrator.captain)
              {
                // finish analysis with free kick to victim
                yield return _Foul_(false);
                yield return null;
                continue;
              }

              if (DoesRefSeeFoul())
              {
                PlayOnMessage();
              }

              SendMessage(activeFoul.victim, new Messages.Player_GetUp());

              ClearFoul();
              yield return null;
              continue;
            }
            else if (Master._.currentPossessor != null && Master._.currentPossessor.captain != activeFoul.victim.captain)
            {
              yield return _Foul_(false);
              yield return null;
              continue;
            }

            if (!activeFoul.penalty)
            {
              if (Master._.currentPossessor == activeFoul.victim.captain.team[0])
              {
                // early analysis with play to the keeper may suspend play on
                yield return _Foul_(true);
                yield return null;
                continue;
              }
            }
          }

          // Ball over a sideline. A pending foul is judged instead of a throw-in. Otherwise the
          // throw-in spot is the solved exit point with y zeroed and z kept at least 1 unit inside
          // each goal line.
          if (Master.BeyondSideLines(ballState.p, 0.0f))
          {
            if (playingFoul)
            {
              yield return _Foul_(false);
              yield return null;
              continue;
            }

            Vector3 pv = Ball._.SolveForOutOfBounds( ballState, Platform.fixedDeltaTime );
            Ball._.ballPlatform.OutOfPlayFeedback(pv, true);

            pv.z = Mathf.Clamp(pv.z, -Tunables.pitchLength + 1.0f, Tunables.pitchLength - 1.0f);

            setPlayBallPosition = pv.ZeroY();
            
            yield return _ThrowIn_();
          }
          else if (Master.InGoal(Ball._.pos))
          {
            // A goal by the side that was not fouled is judged as a foul first. If the referee
            // missed it, the foul is cleared and the goal is counted on the next frame; if seen,
            // play restarts from the foul.
            if (playingFoul && activeFoul.victim.captain.side != DetermineWhichSideScored(Ball._.pos))
            {
              yield return _Foul_(false);
              yield return null;
              continue;
            }

            if (playingFoul)
            {
              SendMessage(activeFoul.victim, new Messages.Player_GetUp());
              ClearFoul();
            }

            // The conceding side kicks off; when away has no players, home always does.
            Captain kickOffTaker = null;

            bool scorerIsLocalNetplayer = false;

            if (!Captain.away.noPlayers)
            {
              AudioManager._.CrowdCheer();
            }

            if (DetermineWhichSideScored(Ball._.pos) == Bridge.Side.Home)
            {
              __lastGoalSide = Bridge.Side.Home;
              ++scoreHome;
              kickOffTaker = Captain.away;
              celebrations = true;
            }
            else
            {
              __lastGoalSide = Bridge.Side.Away;
              ++scoreAway;
              kickOffTaker = Captain.home;
              celebrations = true;
            }

            scorerIsLocalNetplayer = Configuration.netPlay
                                    && Configuration.homeIsLocal == (__lastGoalSide == Bridge.Side.Home)
                                    && lastDeliberateTouch.captain.side == __lastGoalSide;

            // Set when a second-half goal in stoppage time (clock below 0) gives the scorer a
            // one-goal lead. Example: at 1-1 home scores to make it 2-1; the difference is 1 and
            // home is ahead, so the flag is set. A later stoppage-time equaliser clears it.
            if (!winningGoalInStoppageTime)
            {
              if (matchStatus.playingSecondHalf && (Clock.time < 0.0f) && Math.Abs(scoreAway - scoreHome) == 1 && DetermineWhichSideScored(Ball._.pos) == Bridge.Side.Home == scoreHome > scoreAway)
              {
                winningGoalInStoppageTime = true;
              }
            }
            else
            {
              if (matchStatus.playingSecondHalf && (Clock.time < 0.0f) && scoreAway == scoreHome)
              {
                winningGoalInStoppageTime = false;
              }
            }
            
            TrophyCheckGoalScoredByLocalPlayer(scorerIsLocalNetplayer);

            if (Captain.away.noPlayers)
            {
              kickOffTaker = Captain.home;
            }
            
            Vector3 pv = Ball._.SolveForOutOfBounds(ballState, Platform.fixedDeltaTime);
            Ball._.ballPlatform.OutOfPlayFeedback(pv, false);
            
            yield return _GoalScored_(kickOffTaker);
          }
          else if (Master.BeyondGoalLines(Ball._.pos))
          {
            if (playingFoul)
            {
              // again, ref chooses
              yield return _Foul_(false);
              yield return null;
              continue;
            }

            // missed crowd reaction stubbed just for along the line really close
            if (!Captain.away.noPlayers)
            {
              // The miss reaction plays only when the ball goes out below 8 units high, within 8
              // of the centre in x, at a speed above 10.
              if (Ball._.pos.y < 8.0f)
              {
                if (Mathf.Abs(Ball._.pos.x) < 8.0f)
                {
                  if (Ball._.vel.magnitude > 10.0f)
                  {
                    AudioManager._.CrowdMiss();
                  }
                }
              }
            }

            Vector3 pv = Ball._.SolveForOutOfBounds(ballState, Platform.fixedDeltaTime);
            Ball._.ballPlatform.OutOfPlayFeedback(pv, false);

            setPlayBallPosition = pv.ZeroY();

            yield return _OverGoalLine_();
          }
        }

        // Ending the match closes set plays, runs the end-of-match trophy checks, then runs
        // _EndMatch_, which quits.
        if (endOfMatch)
        {
          setPlayInAction = true;

          // Example: half time 1-0, full time 1-2. A goal had been scored, the final score is not
          // level, and the lead moved from home to away, so leadChanged is true. A level half-time
          // score always gives false.
          bool leadChanged = halfScoreHome != halfScoreAway;               // some goal was scored
          leadChanged = (leadChanged && scoreHome != scoreAway);    // but the score is not level at FT
          leadChanged = (leadChanged && (scoreHome > scoreAway) ^ (halfScoreHome > halfScoreAway)); // but the lead changed

          TrophyCheckEndOfMatch(leadChanged, winningGoalInStoppageTime);

          yield return _EndMatch_();
          yield return null;
          continue;
        }

        if (endOfHalf)
        {
          // The half is acted on only when it is fully over, forced or in a shootout, and both
          // captains can be interrupted; otherwise the check repeats next frame.
          bool isOver = HalfFullyOver() || forceEnd || matchStatus.playingPenalties;
          bool canInterrupt = Captain.home.interruptible && Captain.away.interruptible;

          if (isOver)
          {
            if (canInterrupt)
            {
              setPlayInAction = true;

              if (!matchStatus.playingExtraTime && !matchStatus.playingPenalties)
              {
                // not Extra Time or Penalty Shootout
                if (!matchStatus.playingSecondHalf && !Captain.away.noPlayers)
                {
                  halfScoreHome = scoreHome;
                  halfScoreAway = scoreAway;
                  yield return _StartSecondHalf_();
                  // The line-up is added as its own script while this loop keeps running; its
                  // kick-off lowers setPlayInAction again.
                  AddProc(_LineUp_());  // triggers follow on
                }
                else
                {
                  // second half is over
                  bool needExtraTime = false;

                  // check for a draw in a cup KO round when ET needed to break it...
                  if (scoreHome == scoreAway && Configuration.isCupMatch && CupManager._.cup != null)
                  {
                    Fixture f = CupManager._.cup.FindFixtureByID(Configuration.cupFixtureID);
                    if (f != null)
                    {
                      // Extra time follows a level score only in cup fixtures at phase
                      // ThirdPlayOff or later; any other level match ends.
                      needExtraTime = f.phase >= FixturePhase.ThirdPlayOff;
                    }
                  }
                  if (needExtraTime)
                  {
                    // start extra time
                    yield return _ExtraTimeStart_();
                  }
                  else
                  {
                    // regular end of match
                    endOfMatch = true;
                  }
                }
              }
              else if (matchStatus.playingExtraTime)
              {
                if (!matchStatus.playingSecondHalf)
                {
                  yield return _StartSecondHalf_(true);
                  AddProc(_LineUp_()); // triggers follow on
                }
                else
                {
                  // second half of extra time is over
                  bool needShootout = false;
                  // check for a draw in a cup KO round when ET needed to break it...
                  if (scoreHome == scoreAway && Configuration.isCupMatch && CupManager._.cup != null)
                  {
                    Fixture f = CupManager._.cup.FindFixtureByID(Configuration.cupFixtureID);
                    if (f != null)
                    {
                      // The same phase rule decides whether a level score after extra time goes to
                      // a shootout.
                      needShootout = f.phase >= FixturePhase.ThirdPlayOff;
                    }
                  }

                  if (needShootout)
                  {
                    // start shootout
                    yield return _StartPenaltyShootout_();
                    AddProc(_LineUp_(true)); // trigger shootout
                  }
                  else
                  {
                    // regular end of match
                    endOfMatch = true;
                  }
                }
              }
              else
              {
                // A finished shootout ends the match here.
                endOfMatch = true;
              }
            }
          }
        }

        yield return null;
      }
    }

    public void Update()
    {
      // A netplay interruption before the match ends flushes the network buffers and raises
      // Player_Disconnected, which ends the current script and holds the match.
      if (Configuration.netPlay && Network.netPlayInterrupted && !matchStatus.matchEnded)
      {
        Network.DumpBuffers();

        SendMessage(this, new Messages.Player_Disconnected());
      }

      if (Master._.currentPossessor != null && setKickPractice)
      {
        if ( Master._.currentPossessor == null || Master._.currentPossessor.captain.input == null )
        {
          setKickPractice = false;
        }
        else if (!Master._.currentPossessor.captain.input.buttons[0].CheckDown() || !Master.WithinPitchBounds(Ball._.pos, 2.0f))
        {
          SetPlayOnFoul(Master._.currentPossessor.captain, Ball._.pos);
          setKickPractice = false;
        }
      }

      // The scripts advance only here, after the netplay and kick-practice checks.
      ProcExec();
    }

    /// <summary>
    /// Unforced touches are ignored during set plays. Any non-keeper touch clears the godfather
    /// flag, and a non-keeper touch by anyone other than the set-play taker also clears the bend
    /// flag. The opposing keeper's back-pass state is cleared on every touch, and both keepers'
    /// when two different non-keepers touch in a row.
    /// </summary>
    internal void SetLastTouch(Player player, bool force = true, bool deliberate = true)
    {
      if (setPlayInAction && !force)
        return;

      if (deliberate)
      {
        __lastDeliberateTouch = player;
      }

      if (player.spot != Spots.Keeper && player != kickTaker)
      {
        helpUsBendyOneValid = false;
      }

      if (player.spot != Spots.Keeper)
      {
        iamyourgodfatherValid = false;

        if (__lastTouch != null && __lastTouch != player && __lastTouch.spot != Spots.Keeper)
        {
          // touched by non-keeper on member of team and last touch was by non-keeper on member of team
          Captain.home.keeper.ClearFromBackPass();
          Captain.away.keeper.ClearFromBackPass();
        }
      }
      player.captain.other.keeper.ClearFromBackPass();

      __lastTouch = player;
      __lastTouchTime = Platform.gameTime;

      ++touchCount;
    }

    /// <summary>
    /// Home is credited for a ball in the z &gt; 0 half when home plays upwards, or in the z &lt;=
    /// 0 half when it plays downwards. Example: home plays downwards and the ball is at z = -52, so
    /// home scored.
    /// </summary>
    public Bridge.Side DetermineWhichSideScored( Vector3 ballPos )
    {
      bool ballPosInZoneUp = ballPos.z > 0.0f;
      bool homeScored = ( Captain.home.playUpwards && ballPosInZoneUp ) || ( !Captain.home.playUpwards && !ballPosInZoneUp );

      if (homeScored)
      {
        return Bridge.Side.Home;
      }

      return Bridge.Side.Away;
    }

    /// <summary>
    /// Gives the set play to the taker's player nearest the foul spot.
    /// </summary>
    public void SetPlayOnFoul(Captain taker, Vector3 foulPos)
    {
      SetPlayOnFoul(taker.FindPlayerWithTPClosestToPoint(foulPos, null) , foulPos);
    }
    
    /// <summary>
    /// A spot inside the penalty area for the victim's direction gives a penalty; anywhere else
    /// gives a free kick. The foul is charged to the team opposite the victim, and in netplay the
    /// local side earns FrailThruSin once it has committed 10. The kick script is added alongside
    /// the running ones.
    /// </summary>
    public void SetPlayOnFoul(Player victim, Vector3 foulPos)
    {
      _.setPlayBallPosition = foulPos;

      Bridge.SetPlayKicks kickType = Bridge.SetPlayKicks.Freekick;

      bool victimPlayingUpwards = victim.captain.playUpwards;
      if (Master.WithinPenaltyArea(foulPos, victimPlayingUpwards))
      {
        kickType = Bridge.SetPlayKicks.Penalty;
      }
      else
      {
        kickType = Bridge.SetPlayKicks.Freekick;
      }

      if (victim.captain != Captain.home)
      {
        ++homeFouls;
      }
      else 
      {
        ++awayFouls;
      }

      if (Configuration.netPlay)
      {
        if (Configuration.homeIsLocal && homeFouls >= 10 || !Configuration.homeIsLocal && awayFouls >= 10)
        {
          TrophyManager.AwardTrophy(KORTrophy.FrailThruSin);
        }
      }

      Vector3 kickPos = DetermineKickPos(kickType, victim, foulPos);

      AddProc(_SetPlayKick_(kickType, victim, kickPos));
    }

    /// <summary>
    /// Corners and goal kicks take their corner or side from the signs of setPlayBallPosition, and
    /// free kicks use the foul spot. A penalty goes on the mark at +penaltyMarkDepth for a kicker
    /// playing upwards and at the negative mark otherwise. Every type except a free kick gets y =
    /// 0, and any other type returns the origin.
    /// </summary>
    public Vector3 DetermineKickPos(Bridge.SetPlayKicks kickType, Player kicker, Vector3 foulPos)
    {
      Vector3 kickPos = Vector3.zero;
      
      switch (kickType)
      {
      case Bridge.SetPlayKicks.CornerKick:
        kickPos.x = setPlayBallPosition.x < 0.0f ? -Tunables.pitchWidth + 0.5f : Tunables.pitchWidth - 0.5f;
        kickPos.z = setPlayBallPosition.z < 0.0f ? -Tunables.pitchLength + 0.5f : Tunables.pitchLength - 0.5f;
        break;
      case Bridge.SetPlayKicks.Freekick:
        kickPos = foulPos;
        break;
      case Bridge.SetPlayKicks.GoalKick:
        kickPos.x = setPlayBallPosition.x < 0.0f ? -8.5f : 8.5f;
        kickPos.z = !kicker.captain.playUpwards ? Tunables.pitchLength - 5.2f : -Tunables.pitchLength + 5.2f;
        break;
      case Bridge.SetPlayKicks.Penalty:
        kickPos.z = !kicker.captain.playUpwards ? -Tunables.penaltyMarkDepth : Tunables.penaltyMarkDepth;
        break;
      }

      return kickPos;
    }

    public void BallPracticeWarning()
    {
      refereePlatform.BallPracticeWarning();
    }
    #endregion

    #region Helper functions

    /// <summary>
    /// Example: time up with the ball at z = 0.7 × pitchLength keeps the half open until the ball
    /// comes back inside half the pitch length or the clock has been stopped for 15.
    /// </summary>
    public bool HalfFullyOver()
    {
      // wait until play stops at end of match when down back to the end of the pitch after a dramatic ball situation 
      // or sudden death goal in extra time sends the ball back to den field area

      return (Clock.timeUp && ( Mathf.Abs(Ball._.pos.z) < Tunables.pitchLength * 0.5f || Clock.HasStoppedFor(15)));
    }

    /// <summary>
    /// Skips ranking before play starts, outside netplay, or when both captains asked for a
    /// friendly. Statuses -1, 1, 2 and 5 rank on the real score. Statuses 3 and 4 rank the local
    /// side as winning by its score plus 3 against 0, and 6 by its score plus 6; for example,
    /// status 3 with 1 local goal ranks as 4-0. Any other status throws before the reset to 0.
    /// </summary>
    public void EndOfMatchRankingUpdate()
    {
      if (!matchStarted || !Configuration.netPlay)
      {
        // solo tutorial & exercise or practice match etc
        return;
      }

      if (!Captain.home.requestFriendlyStatus || !Captain.away.requestFriendlyStatus)
      {
        switch (RankManager.netplayStatus)
        {
        case -1:
        case 1:
        case 2:
        case 5:
          {
            int enemyScore = Configuration.homeIsLocal ? scoreAway : scoreHome;
            int localScore = Configuration.homeIsLocal ? scoreHome : scoreAway;

            RankManager.UpdateRanking(enemyScore, localScore);
          }
          break;

        case 3:
        case 4:
          {
            int enemyScore = 0;
            int localScore = (Configuration.homeIsLocal ? scoreHome : scoreAway) + 3;

            RankManager.UpdateRanking(enemyScore, localScore);
          }
          break;

        case 6:
          {
            int enemyScore = 0;
            int localScore = (Configuration.homeIsLocal ? scoreHome : scoreAway) + 6;

            RankManager.UpdateRanking(enemyScore, localScore);
          }
          break;

        default:
          throw new Exception("Invalid netplay match status " + RankManager.netplayStatus);
        }
      }
      RankManager.netplayStatus = 0;
    }

    #endregion

    #region Scanner notification of trophy related events

    /// <summary>
    /// Trophy windows: bend within 2 seconds of the latest shot or set-play stamp; corner within 4
    /// seconds of the corner; godfather within 3 seconds and more than 10 units from the shot
    /// start; woodwork within 3 seconds; and two or more team headers or slides within 5 seconds
    /// and more than 10 units from the shot start.
    /// </summary>
    public void TrophyCheckGoalScoredByLocalPlayer(bool scorerIsLocalPlayer)
    {
      if (!scorerIsLocalPlayer)
      {
        return;
      }

      if (helpUsBendyOneValid && Platform.gameTime - freeKickTime < 2.0f)
      {
        TrophyManager.AwardTrophy(KORTrophy.HelpUsBendyOne);
      }

      if (yougotemcorneredValid && Platform.gameTime - cornerTime < 4.0f)
      {
        TrophyManager.AwardTrophy(KORTrophy.YouGotEmCornered);
      }

      if (iamyourgodfatherValid && Platform.gameTime - freeKickTime < 3.0f)
      {
        Vector3 travel = shotStartPosition - Ball._.pos;
        if (travel.magnitude > 10.0f)
        {
          TrophyManager.AwardTrophy(KORTrophy.IAmYourGodfather);
        }
      }

      if (thereIsNoTryValid && Platform.gameTime - freeKickTime < 3.0f)
      {
        TrophyManager.AwardTrophy(KORTrophy.YouMustThinkAgain);
      }
      
      if (senseiNotSensiCount >= 2 && Platform.gameTime - freeKickTime < 5.0f)
      {
        if ((shotStartPosition - Ball._.pos).magnitude > 10.0f)
        {
          TrophyManager.AwardTrophy(KORTrophy.SenseiNotSensi);
        }
      }
    }

    /// <summary>
    /// Netplay only. Awards depend on a local result taken from comparing homeIsLocal with home
    /// being ahead, plus the lead changing, playing a friend, the local side committing no fouls,
    /// and a stoppage-time winner.
    /// </summary>
    public void TrophyCheckEndOfMatch(bool leadChanged, bool winningGoalInStoppageTime)
    {
      if (!Configuration.netPlay)
      {
        return;
      }

      if (scoreHome != scoreAway && Configuration.homeIsLocal == scoreHome > scoreAway)
      {
        TrophyManager.AwardTrophy(KORTrophy.WeAreTheChampions);
      }

      if (leadChanged && Configuration.homeIsLocal == scoreHome > scoreAway)
      {
        TrophyManager.AwardTrophy(KORTrophy.TurningOnTheStyle);
      }
      
      if (NetManager.playAgainstFriend)
      {
        TrophyManager.AwardTrophy(KORTrophy.RoomServiceIShellBePlaying);

        if (scoreHome != scoreAway && Configuration.homeIsLocal == scoreHome > scoreAway)
        {
          TrophyManager.AwardTrophy(KORTrophy.SpankingTrump);
        }
      }

      if (Configuration.homeIsLocal == scoreHome > scoreAway)
      {
        if (Configuration.homeIsLocal && homeFouls == 0 || !Configuration.homeIsLocal && awayFouls == 0)
        {
          TrophyManager.AwardTrophy(KORTrophy.TwoZeroMorningFalling);
        }
      }

      if (winningGoalInStoppageTime && Configuration.homeIsLocal == scoreHome > scoreAway)
      {
        TrophyManager.AwardTrophy(KORTrophy.IKickConcrete);
      }
    }

    #endregion

    /// <summary>
    /// Passes the selected area to the home captain and idles until TacticEditor_Stop, which is
    /// forwarded to the home captain before the script ends.
    /// </summary>
    IEnumerable _TacticEditor_(int area)
    {
      On(typeof(Messages.TacticEditor_Stop), (m) =>
        {
          SendMessage(Captain.home, m); // send Stop to the captain for tidy up
          TerminateMyself();
          return true;
        }
      );

      yield return initialised;

      SendMessage(Captain.home, new Messages.TacticEditor_SelectArea(area));

      yield return _DoNothing_();
    }
  }
}
