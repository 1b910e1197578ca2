/*
 * Runs online matchmaking as a single long-lived object that takes game requests (start up, find a
 * match, invite a friend, accept an invitation, cancel, quit) and drives them step by step through
 * the lower-level Matching module and NetplayConnection. PresentRequest sends each request as a
 * message to the proc thread, and Update runs that thread each frame through ProcExec. There the
 * current proc's On handlers accept the request into processingRequest, set status and add a
 * worker proc. Workers post Matching requests through PostRequest, which records them in
 * waitingForRequest, then wait with _WaitForCompletion_. Any failure goes through FireError or
 * FailConnection as an Error message, which fails the current request, ends the worker and starts
 * _Error_.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Matchmaking : ProcBehaviour {

  #region Singleton

  /// <summary>
  /// Set by the first Awake. Static entry points such as PresentRequest dereference it, so calling
  /// them before any instance has woken throws a NullReferenceException.
  /// </summary>
  public static Matchmaking _;

  #endregion

  #region Proc

  /// <summary>
  /// The game-side request being served. It holds at most one at a time: AcceptRequest refuses a
  /// second while this one is pending, and completing, failing or cancelling it sets this back to
  /// null.
  /// </summary>
  private static MatchmakingRequest processingRequest;
  /// <summary>
  /// The last request posted to Matching. It is only cleared in _CancelInternal_, so it still holds
  /// a finished request until then, and _CancelInternal_ uses it to decide whether to post a
  /// Matching cancel.
  /// </summary>
  private static AsyncRequestBase<Matching.ErrorCode> waitingForRequest;

  #endregion

  #region State

  /// <summary>
  /// Procs assign these as a matchmaking flow moves on. The Chaperone's Cancel handler reads
  /// Canceling to catch repeated cancels, its QuitMatch handler reads InMatch, and Busy reads
  /// Available and NotStarted.
  /// </summary>
  public enum Status {
    NotStarted,
    StartingUp,
    Available,
    FindingMatch,
    Inviting,
    AcceptingInvitation,
    PrepingMatch,
    StartingMatch,
    InMatch,
    ExitingMatch,
    Canceling,
    Error
  };

  public static Status status { get; private set; }
  /// <summary>
  /// True for every status except Available and NotStarted, so Error and Canceling also count as
  /// busy.
  /// </summary>
  public static bool Busy { get { return !(status == Status.Available || status == Status.NotStarted); } }

  /// <summary>
  /// Seed handed to MatchStarter.StartNetplay. SendPrematchInfo regenerates it and sends it to the
  /// opponent, a guest replaces it with the host's value in RetrieveOpponentInfo, and
  /// _CancelInternal_ resets it.
  /// </summary>
  public int matchSeed { get; set; }
  /// <summary>
  /// True only while an accepted invitation is being served. _Error_ reads it to choose between the
  /// invitation wording and the try-again wording for SessionUnavailable and SessionInvalid.
  /// </summary>
  public bool sessionFromInvite { get; set; }

  #endregion

  /// <summary>
  /// Sessions whose join or connection failed, so RetrieveBestSession skips them. Nothing in this
  /// class ever removes entries, and lookups go through Session.Equals.
  /// </summary>
  private List<Matching.Session> _badSessions = new List<Matching.Session>();

  #region Internals

  /// <summary>
  /// Only enqueues the request on the proc thread. Its handling, including acceptance or rejection,
  /// happens on a later ProcExec pass, so callers must watch the request object for the outcome.
  /// </summary>
  public static void PresentRequest(MatchmakingRequest req) { _.SendMessage(_.procThread, req); }
  private static void PostRequest(AsyncRequestBase<Matching.ErrorCode> request) {
    if (request == null) { throw new InvalidOperationException("Matchmaking - Invalid (null) request to present to Matching."); }

    // A Matching Cancel is exempt from the rule because it has to be posted while the request it
    // targets is still pending, as _CancelInternal_ does.
    if (waitingForRequest != null && waitingForRequest.pending && !(request is Matching.Requests.Cancel)) {
      throw new InvalidOperationException("Matchmaking - Can't post a new request while the previous one is still pending. Check your flow of execution");
    }

    waitingForRequest = request;
    Matching.PostRequest(request);
  }
  /// <summary>
  /// Only records the request as current. Callers set status and start the worker proc that will
  /// later complete, fail or cancel it.
  /// </summary>
  private static void AcceptRequest(Matchmaking.MatchmakingRequest request) {
    if (request == null) { throw new InvalidOperationException("Matchmaking - Invalid (null) request to accept."); }

    if (processingRequest != null && processingRequest.pending) {
      throw new InvalidOperationException("Matchmaking - Can't accept a new request while the current one is still pending. Check your flow of execution");
    }

    processingRequest = request;

  }
  /// <summary>
  /// Marks the request done and frees the slot so the next request can be accepted. It throws if
  /// another request is current, which catches flows that complete the wrong request.
  /// </summary>
  private static void CompleteRequest(MatchmakingRequest request) {
    if (request == null) { throw new InvalidOperationException("Matchmaking - Invalid (null) request to complete."); }
    if (request != processingRequest) { throw new InvalidOperationException("Matchmaking - Can't complete a request that is not the currently processed request. Check your flow of execution"); }

    processingRequest.Done();
    processingRequest = null;

  }
  /// <summary>
  /// Called by the Error handlers with the code carried by the message, so the requester sees the
  /// same code that _Error_ then displays.
  /// </summary>
  private static void FailRequest(MatchmakingRequest request, Matching.ErrorCode error) {
    if (request == null) { throw new InvalidOperationException("Matchmaking - Invalid (null) request to mark as failed."); }
    if (request != processingRequest) { throw new InvalidOperationException("Matchmaking - Can't fail a request that is not the currently processed request. Check your flow of execution"); }

    processingRequest.Failed(error);
    processingRequest = null;

  }
  /// <summary>
  /// Lets the Chaperone's Cancel handler clear an in-flight request first, so its following
  /// AcceptRequest of the Cancel does not throw.
  /// </summary>
  private static void CancelPendingRequest() {
    if (processingRequest != null) {
      CancelRequest(processingRequest);
    }
  }
  private static void CancelRequest(MatchmakingRequest request) {
    if (request == null) { throw new InvalidOperationException("Matchmaking - Pending request to cancel is invalid (null)"); }
    if (request != processingRequest) { throw new InvalidOperationException("Matchmaking - Can't cancel a request that is not the currently processed request. Check your flow of execution"); }
    if (!request.pending) { throw new InvalidOperationException("Matchmaking - Attempt to cancel an already completed request. Check your flow of execution."); }
    // A Cancel request must not be cancelled. _QuitMatch_ applies this the other way round: it
    // cancels the quit request and then accepts the incoming Cancel in its place.
    if (request is Requests.Cancel) { throw new InvalidOperationException("Matchmaking - Attempt to cancel a cancel request. Welcome to lala land."); }

    processingRequest.Cancel();
    processingRequest = null;

  }

  #endregion

  #region public API

  /// <summary>
  /// Used after failed joins or connections so later searches do not offer the same session again.
  /// </summary>
  public void AddBadSession(Matching.Session session) {
    _badSessions.Add(session);
  }
  public bool CheckBadSession(Matching.Session session) {
    return _badSessions.Contains(session);
  }

  #endregion

  #region FT

  #region Scene

  /// <summary>
  /// Keeps one instance that survives scene loads. Any later copy destroys its own GameObject
  /// before touching _, so static calls always reach the first instance.
  /// </summary>
  void Awake() {
    if (_ != null) {
      Destroy(this.gameObject);
      return;
    } else {
      _ = this;
      DontDestroyOnLoad(gameObject);
    }
  }

  #endregion

  #region Proc

  private void Start() {

    // _Base_ is the root proc. It only turns into a working matchmaker after a Startup request.
    AddProc(_Base_());

  }
  public void Update() {
    ProcExec();
  }

  #endregion

  #region Procs

  #region _Base_
  /// <summary>
  /// Root state before start-up. Every game request except Startup is rejected with NotStarted.
  /// Startup hands control to _StartUp_, and an Error message fails the current request and
  /// switches to _Error_.
  /// </summary>
  private IEnumerable _Base_() {
    On(typeof(Requests.FindMatch), m => { (m as Requests.FindMatch).Reject(Matching.ErrorCode.NotStarted); return true; });
    On(typeof(Requests.InviteFriend), m => { (m as Requests.InviteFriend).Reject(Matching.ErrorCode.NotStarted); return true; });
    On(typeof(Requests.AcceptInvitation), m => { (m as Requests.AcceptInvitation).Reject(Matching.ErrorCode.NotStarted); return true; });
    On(typeof(Requests.Cancel), m => { (m as Requests.Cancel).Reject(Matching.ErrorCode.NotStarted); return true; });
    On(typeof(Requests.QuitMatch), m => { (m as Requests.QuitMatch).Reject(Matching.ErrorCode.NotStarted); return true; });
    // The Startup request stays current until _StartUp_ completes it, or until an Error message
    // fails it if the Matching start-up fails.
    On(typeof(Requests.Startup), m => {
      var req = m as Requests.Startup;
      AcceptRequest(req);
      status = Status.StartingUp;
      AddProc(_StartUp_(req));

      return true;
    });
    On(typeof(Messages.Error), (m) => {
      var errorMessage = m as Messages.Error;

      if (processingRequest != null) {
        FailRequest(processingRequest, errorMessage.error);
      }

      // The running worker proc is ended before _Error_ is added, so the failed flow does not keep
      // posting Matching requests.
      TerminateSubProc();
      AddProc(_Error_(errorMessage.error));


      return true;
    });

    yield return initialised;

    Log("_Base_ running, waiting for start up");

    // Status is rewritten on every pass, which resets it to NotStarted whenever control returns
    // here.
    while (Loop(50)) {
      status = Status.NotStarted;

      yield return null;
    }
  }
  #endregion

  #region _StartUp_
  /// <summary>
  /// Starts the Matching module, shows the checking-internet message and, on success, completes the
  /// Startup request and yields to _MatchmakingChaperone_ for the rest of the session.
  /// </summary>
  private IEnumerable _StartUp_(Requests.Startup request) {
    yield return initialised;

    Log("_StartUp_ running, starting up MM");

    // MessageBox!
    MatchmakingMessages.CheckingInternet(false);

    var startup = new Matching.Requests.Startup();
    PostRequest(startup);

    yield return _WaitForCompletion_(startup);

    // FireError does not fail the request directly. The Error handler does that when the message
    // is processed, so this proc just stops.
    if (startup.hasError) {
      FireError(startup.error);
      yield break;
    }

    CompleteRequest(request);

    yield return _MatchmakingChaperone_();
  }
  #endregion

  #region _MatchmakingChaperone_
  /// <summary>
  /// Idle state after start-up. Its handlers map each game request to a status and a worker proc,
  /// and the loop keeps status at Available between requests.
  /// </summary>
  private IEnumerable _MatchmakingChaperone_() {
    // Matchmaking is already running here, so a repeated Startup request is accepted and completed
    // at once.
    On(typeof(Requests.Startup), m => {
      var req = m as Requests.Startup;

      AcceptRequest(req);
      CompleteRequest(req);

      return true;
    });
    On(typeof(Requests.FindMatch), m => {
      var req = m as Requests.FindMatch;

      AcceptRequest(req);
      status = Status.FindingMatch;

      // Clears any error left in Matching from an earlier attempt before the new search starts.
      Matching.ClearError();
      AddProc(_FindMatchInfinite_(req));
      return true;
    });
    On(typeof(Requests.InviteFriend), m => {
      var req = m as Requests.InviteFriend;

      AcceptRequest(req);
      status = Status.Inviting;

      AddProc(_InviteFriend_(req));

      return true;
    });
    On(typeof(Requests.AcceptInvitation), m => {
      var req = m as Requests.AcceptInvitation;

      AcceptRequest(req);
      status = Status.AcceptingInvitation;

      AddProc(_AcceptInvitation_(req));

      return true;
    });
    // A quit outside a match is completed without being accepted, so it never blocks
    // processingRequest.
    On(typeof(Requests.QuitMatch), m => {
      var req = m as Requests.QuitMatch;

      // If we are not in a match, the whole quitting match is not necessary..
      if (status != Status.InMatch) { req.Done(); return true; }

      // The InMatch worker is ended so that _QuitMatch_ can take over cleanup.
      AcceptRequest(req);
      TerminateSubProc();

      status = Status.ExitingMatch;
      AddProc(_QuitMatch_(req));

      return true;
    });
    // A Cancel arriving while status is already Canceling is completed at once and not queued, so
    // repeated cancels cannot stack.
    On(typeof(Requests.Cancel), m => {
      var req = m as Requests.Cancel;

      if (status == Status.Canceling) {
        // Cancel in progress, the user is impatient, let's refresh him.
        req.Done();
        return true;
      } else {
        // Cancels whatever game request is in flight before accepting this one. Otherwise
        // AcceptRequest would throw on the still-pending request.
        CancelPendingRequest();
        AcceptRequest(req);
        TerminateSubProc();

        status = Status.Canceling;
        AddProc(_Cancel_(req));

        return true;
      }
    });
    On(typeof(Messages.Error), (m) => {
      var errorMessage = m as Messages.Error;

      if (processingRequest != null) {
        FailRequest(processingRequest, errorMessage.error);
      }

      TerminateSubProc();
      AddProc(_Error_(errorMessage.error));


      return true;
    });

    yield return initialised;

    Log("_MatchmakingChaperone_ running, available, waiting for requests");

    while (Loop(50)) {
      status = Status.Available;
      yield return null;
    }

  }
  #endregion

  /// <summary>
  /// Raises ConnectionFailed through the same Error message path as FireError.
  /// </summary>
  public void FailConnection() {
    Log("ERROR - Connection failed");
    SendMessage(procThread, new Messages.Error(Matching.ErrorCode.ConnectionFailed));
  }
  /// <summary>
  /// Only posts a message. Handling happens on the proc thread, so the caller must stop its own
  /// work, which is why callers follow this with yield break or break.
  /// </summary>
  public void FireError(Matching.ErrorCode err) {
    Log("ERROR - Firing error " + err);
    SendMessage(procThread, new Messages.Error(err));
  }
  /// <summary>
  /// Waits until the request is no longer pending and at least 0.5 seconds have passed since the
  /// wait began. A request that finishes after 0.1 seconds is still held until 0.5 seconds. A null
  /// request returns at once.
  /// </summary>
  private IEnumerable _WaitForCompletion_(AsyncRequestBase<Matching.ErrorCode> request) {
    yield return initialised;

    if (request == null) { yield break; }

    double startTime = Platform.universalTime;
    double minimumDelay = 0.5;

    while (request.pending || Platform.universalTime <= startTime + minimumDelay) {
      // Wait...
      yield return null;
    }
  }
  /// <summary>
  /// Runs the shared cleanup in _CancelInternal_, hides the overlay and completes the Cancel
  /// request, after which the Chaperone loop sets status back to Available.
  /// </summary>
  private IEnumerable _Cancel_(Requests.Cancel request) {
    status = Status.Canceling;

    yield return initialised;

    Log("_CancelMatch_ start");
    // Cancel internal takes care of closing connections and cancelling Matching requests

    MatchmakingMessages.Cancelling(false);
    yield return _CancelInternal_();

    MatchmakingOverlay.Hide(false);
    CompleteRequest(request);
    Log("_CancelMatch_ done");

  }
  /// <summary>
  /// Shared teardown used by cancel, error, timeout and retry paths. It closes the netplay
  /// connection, cancels any tracked Matching request, and resets the seed and invitation flag.
  /// </summary>
  private IEnumerable _CancelInternal_() {
    yield return initialised;

    Log("_CancelInternal_ running");

    // The connection is closed before the Matching cancel is posted.
    NetplayConnection._.CloseConnection();

    // State check
    if (waitingForRequest != null) {
      Log("A request to the Matching module is pending, requesting cancel");
      // This cancel wraps the tracked request whether or not it has finished, since
      // waitingForRequest is not cleared on completion. PostRequest allows it even while that
      // request is pending.
      var cancel = new Matching.Requests.Cancel(waitingForRequest);
      PostRequest(cancel); // This is gonna be tricky. We can't accept this request until we've completed the "waitingForRequest".

      yield return _WaitForCompletion_(cancel);

      Log("Cancel request complete");

      // A failed Matching cancel is only logged, and teardown continues either way.
      if (cancel.hasError) {
        Debug.LogWarning("CancelMatching failed, this is not the place we want to be :( error is " + cancel.error);
        Log("ERROR CancelMatching failed");
      }
    }

    waitingForRequest = null;
    matchSeed = 1234;
    sessionFromInvite = false;
    Log("_CancelInternal_ done");
  }
  /// <summary>
  /// Error state. It runs the shared teardown, then shows the message for the current code on every
  /// pass until a Cancel request arrives. A later Error message replaces the code, so the shown
  /// message switches to match.
  /// </summary>
  private IEnumerable _Error_(Matching.ErrorCode errCode) {
    var error = errCode;
    var quit = false;

    status = Status.Error;

    // While in this state, further Error messages update the displayed code and do not start
    // another _Error_.
    On(typeof(Messages.Error), (m) => { error = (m as Messages.Error).error; return true; });
    // The Cancel is accepted and completed at once. Setting quit ends the display loop after one
    // more pass.
    On(typeof(Requests.Cancel), m => {
      var req = m as Requests.Cancel;

      AcceptRequest(req);
      Matching.ClearError();

      quit = true;
      CompleteRequest(req);

      return true;
    });

    yield return initialised;

    Log("_Error_ running, error is " + error);

    // Teardown runs before any message is shown, so a Matching request left from the failed flow
    // is cancelled first.
    yield return _CancelInternal_();

    while (Loop(50)) {
      switch (error) {
        case Matching.ErrorCode.NotConnected:
          MatchmakingMessages.NotConnected();
          break;
        case Matching.ErrorCode.GameOutOfDate:
        case Matching.ErrorCode.SessionOutOfDate:
          MatchmakingMessages.OutOfDate();
          break;
        case Matching.ErrorCode.NotSignedIn:
          MatchmakingMessages.NotSignedIn();
          break;
        case Matching.ErrorCode.AccountAgeRestricted:
          MatchmakingMessages.AgeRestricted();
          break;
        case Matching.ErrorCode.AccountUnelligible:
          MatchmakingMessages.AccountUpgradeNeeded();
          break;
        case Matching.ErrorCode.SessionUnavailable:
          // The same code gets different wording depending on whether the session came from an
          // invitation.
          if (sessionFromInvite) {
            MatchmakingMessages.SessionUnavailable();
          } else {
            MatchmakingMessages.CancelTryAgain();
          }
          break;
        case Matching.ErrorCode.SessionInvalid:
          if (sessionFromInvite) {
            MatchmakingMessages.SessionJoinedInvalid();
          } else {
            MatchmakingMessages.SessionJoinedInvalidTryAgain();
          }
          break;
        case Matching.ErrorCode.ConnectionFailed:
          MatchmakingMessages.CantConnectToRemote();
          break;
        case Matching.ErrorCode.FailedToJoin:
          MatchmakingMessages.FailedToJoin();
          break;
        default:
          MatchmakingMessages.UnknownErrorOccured();
          break;
      }

      if (quit) {
        break;
      }

      yield return null;
    }

  }

  #region Invitation

  /// <summary>
  /// Accepts a pending invitation through Matching and, if a session comes back, goes straight to
  /// _PrepareForMatch_. No search and no wait for players is needed, since the inviter's session
  /// already exists.
  /// </summary>
  private IEnumerable _AcceptInvitation_(Requests.AcceptInvitation request) {
    yield return initialised;

    Log("_AcceptInvitation_ running.");

    MatchmakingMessages.AcceptingInvitation();

    // Marks the match as a friend game and the session as invitation-sourced, so later errors use
    // the invitation wording.
    NetManager.playAgainstFriend = true;
    sessionFromInvite = true;

    var invitationAccepted = new Matching.Requests.AcceptInvitation();
    PostRequest(invitationAccepted);

    yield return _WaitForCompletion_(invitationAccepted);

    // A null session with no error code still goes through FireError, carrying whatever error the
    // request reports.
    if (invitationAccepted.hasError || invitationAccepted.value == null) {
      FireError(invitationAccepted.error);
      yield break;
    }

    yield return _PrepareForMatch_(request, invitationAccepted.value);
  }
  /// <summary>
  /// Creates a private session, lets the player pick someone to invite, then waits for them to join
  /// before preparing the match.
  /// </summary>
  private IEnumerable _InviteFriend_(Requests.InviteFriend request) {
    yield return initialised;

    Log("_InviteFriend_ running.");

    sessionFromInvite = false;

    NetManager.playAgainstFriend = true;

    MatchmakingMessages.PrepInvite();

    Log("Creating private session.");
    var sessionCreated = new Matching.Requests.CreatePrivateSession();

    PostRequest(sessionCreated);

    yield return _WaitForCompletion_(sessionCreated);

    if (sessionCreated.hasError || sessionCreated.value == null) {
      FireError(sessionCreated.error);
      yield break;
    }

    MatchmakingMessages.SelectPlayerToInvite();

    Log("Inviting player");
    var invitationDone = new Matching.Requests.InviteToSession();

    PostRequest(invitationDone);

    yield return _WaitForCompletion_(invitationDone);

    // An error is checked before cancellation. A cancelled invitation cancels the game request
    // without raising an error, so status is not switched to Error.
    if (invitationDone.hasError) {
      FireError(invitationDone.error);
      yield break;
    } else if (invitationDone.canceled) {
      Log("Inviting canceled");
      MatchmakingMessages.InvitationCancelled();
      CancelRequest(request);
      yield break;
    }

    MatchmakingMessages.WaitingForFriend();
    // A 30-second timeout here falls through to _PrepareForMatch_. Unless a second member has
    // joined by then, its member check raises ConnectionFailed.
    yield return _WaitingForPlayers_(request, sessionCreated.value);

    yield return _PrepareForMatch_(request, sessionCreated.value);
  }

  #endregion

  #region Matchmaking

  /// <summary>
  /// Single-attempt search. It searches once, then joins the best session or creates a public one
  /// and waits for an opponent, raising an error on any failure, before preparing the match.
  /// </summary>
  private IEnumerable _FindMatch_(Requests.FindMatch request) {
    yield return initialised;

    Log("_FindMatch_ running.");

    var finalSession = (Matching.Session)null;

    yield return _SearchForSessions_(request); // Let's suppose we've got a valid search

    finalSession = RetrieveBestSession();

    if (finalSession == null) {
      // Create new session (and pubish it).
      Log("No good session found, creating a new one.");

      MatchmakingMessages.CreatingSession();

      Log("Creating public session");
      var sessionCreated = new Matching.Requests.CreatePublicSession();

      PostRequest(sessionCreated);

      yield return _WaitForCompletion_(sessionCreated);

      if (sessionCreated.hasError) {
        FireError(sessionCreated.error);
        yield break;
      } else if (sessionCreated.value == null) {
        FireError(Matching.ErrorCode.SessionCreationFailed);
        yield break;
      }

      finalSession = sessionCreated.value;

      Log("Session created : " + finalSession.ToString() + ". Now waiting for opponent");

      MatchmakingMessages.WaitingForOpponent();


      yield return _WaitingForPlayers_(request, finalSession);

    } else {
      // Join session
      MatchmakingMessages.TryingToJoinSession();

      Log("Joining session " + finalSession);

      var sessionJoined = new Matching.Requests.JoinSession(finalSession);

      PostRequest(sessionJoined);

      yield return _WaitForCompletion_(sessionJoined);

      if (sessionJoined.hasError) {
        // Only a join that reports an error marks the session as bad. A join that returns a
        // different session raises ConnectionFailed without marking it.
        AddBadSession(finalSession);
        FireError(sessionJoined.error);
        yield break;
      } else if (sessionJoined.value == null || !finalSession.Equals(sessionJoined.value)) {
        FireError(Matching.ErrorCode.ConnectionFailed);
        yield break;
      }
    }

    yield return _PrepareForMatch_(request, finalSession);
  }

  /// <summary>
  /// Retrying search used by the FindMatch handler. After one search it keeps trying to join found
  /// sessions, or advertises its own session while searching again, until Matching reports a
  /// current session.
  /// </summary>
  private IEnumerable _FindMatchInfinite_(Requests.FindMatch request) {
    yield return initialised;

    Log("_FindMatch2_ running.");

    yield return _SearchForSessions_(request); // Let's suppose we've got a valid search

    // _JoinSession_ returns quietly after a failed join and marks the session bad, so the next
    // pass picks the next candidate from the same list or falls back to advertising.
    while (Matching.currentSession == null) {
      var bestSession = RetrieveBestSession();

      if (bestSession != null) {
        yield return _JoinSession_(bestSession);
      } else {
        Log("No good session found");
        yield return _AdvertiseAndSearch_(request);
      }
    }

    yield return _PrepareForMatch_(request, Matching.currentSession);
  }
  /// <summary>
  /// Looping search that leaves any session, searches, and either joins a found session or hosts
  /// one for a random 5 to 15 seconds before searching again. After a failure it tears down and
  /// restarts.
  /// </summary>
  private IEnumerable _FindMatchAlternateInfinite_(Requests.FindMatch request, bool loopOnFailure) {
    // Returns loopOnFailure for the six listed session and connection codes and false for any
    // other code.
    On(typeof(Messages.Error), m => {
      var error = (m as Messages.Error).error;

      Log("Received an error while finding a match => " + error);

      switch (error) {
        case Matching.ErrorCode.Unknown:
        case Matching.ErrorCode.SessionInvalid:
        case Matching.ErrorCode.SessionOutOfDate:
        case Matching.ErrorCode.SessionUnavailable:
        case Matching.ErrorCode.ConnectionFailed:
        case Matching.ErrorCode.FailedToJoin:
          return loopOnFailure;
        default: return false;
      }
    });

    yield return initialised;

    Log("_FindMatch3_ running.");

    var readyForMatch = false;
    var finalSession = (Matching.Session)null;

    while (Loop(50)) {
      Log("Starting session search");

      while (Loop(50)) {
        // Each attempt starts by leaving any current session, so a hosted session is abandoned
        // before the next search.
        yield return _LeaveSession_();

        yield return null; // To be safe

        yield return _SearchForSessions_(request); // Let's suppose we've got a valid search

        finalSession = RetrieveBestSession();

        if (finalSession == null) {
          // Create new session (and pubish it).
          Log("No good session found, creating a new one.");

          MatchmakingMessages.CreatingSession();

          Log("Creating public session");
          {
            var sessionCreated = new Matching.Requests.CreatePublicSession();

            PostRequest(sessionCreated);

            yield return _WaitForCompletion_(sessionCreated);

            if (sessionCreated.hasError || sessionCreated.value == null) {
              FireError(sessionCreated.error);
              break;
            }

            finalSession = sessionCreated.value;
          }

          MatchmakingMessages.WaitingForOpponent();


          var searchStartTime = Platform.universalTime;
          // Example: a draw of 8.2 gives up on this hosted session 8.2 seconds after creating it,
          // unless a second member joined earlier.
          var searchTimeOutAfter = UnityEngine.Random.Range(5f, 15f);
          while (Loop(50) && finalSession.membersCount < 2 && Platform.universalTime <= searchStartTime + searchTimeOutAfter) {
            yield return null;
          }

          Log("Someone joined or session search time expired, searching again");

          // With no opponent, readyForMatch stays false and the inner loop starts another attempt.
          readyForMatch = finalSession.membersCount >= 2;
        } else {
          // Join session
          MatchmakingMessages.TryingToJoinSession();

          Log("Joining session " + finalSession);

          var sessionJoined = new Matching.Requests.JoinSession(finalSession);

          PostRequest(sessionJoined);

          yield return _WaitForCompletion_(sessionJoined);

          // Any mismatch marks the session bad before the error is raised, so the restarted search
          // skips it.
          if (sessionJoined.hasError || sessionJoined.value == null || !finalSession.Equals(sessionJoined.value)) {
            AddBadSession(finalSession);
            FireError(sessionJoined.error);
            break;
          }

          Log("Session joined, preparing for match");

          readyForMatch = true;
        }


        if (readyForMatch) {
          yield return _PrepareForMatch_(request, finalSession);
          break;
        }
      }

      // Reached after a failure breaks the inner loop, and also after _PrepareForMatch_ returns,
      // since a successful match breaks out the same way.
      Log("Out of the second loop, it encountered an error. Restarting search");
      yield return _CancelInternal_();
      Matching.ClearError();

    }

  }

  /// <summary>
  /// Posts a session search and leaves the results in Matching, where RetrieveBestSession reads
  /// them through GetFoundSessionsList. On failure it raises an error but still returns to the
  /// caller.
  /// </summary>
  private IEnumerable _SearchForSessions_(Requests.FindMatch request) {

    yield return initialised;

    Log("_SearchForSessions_ running.");

    // A search always means a public match, so both friend and invitation flags are cleared.
    NetManager.playAgainstFriend = false;

    MatchmakingMessages.SearchingPlayers(false);
    sessionFromInvite = false;

    Log("Finding sessions");

    var searchComplete = new Matching.Requests.SearchForSessions();

    PostRequest(searchComplete);

    yield return _WaitForCompletion_(searchComplete);

    if (searchComplete.hasError) {
      FireError(searchComplete.error);
    }
    // And now the caller function can access the search results in Matching.GetFoundSessionsList();
  }

  /// <summary>
  /// Hosts a public session and searches every 5 seconds for another session to join. It stops when
  /// someone joins the hosted session or when a search finds a usable session, in which case it
  /// leaves its own and joins that one.
  /// </summary>
  private IEnumerable _AdvertiseAndSearch_(Requests.FindMatch request) {
    yield return initialised;

    Log("_AdvertiseAndSearch_ running.");

    MatchmakingMessages.CreatingSession();

    Log("Advertising with a new session.");

    var sessionCreated = new Matching.Requests.CreatePublicSession();

    PostRequest(sessionCreated);

    yield return _WaitForCompletion_(sessionCreated);

    if (sessionCreated.hasError || sessionCreated.value == null) {
      FireError(sessionCreated.error);
      yield break;
    }

    var advertisingSession = sessionCreated.value;

    MatchmakingMessages.WaitingForOpponent();

    var searchComplete = (Matching.Requests.SearchForSessions)null;
    // lastSearchStart starts at creation time, so the first search is posted about 5 seconds after
    // the session is advertised.
    var lastSearchStart = Platform.universalTime;
    var searchCycleDuration = 5d;
    var searchPending = false;
    var waitingForNextSearch = true;

    var foundSession = (Matching.Session)null;

    // Three phases per pass: wait for the 5-second cycle and post a search, poll the search while
    // it is pending, then evaluate the results once. The hosted session's member count is checked
    // on every pass.
    while (Loop(50)) {
      if (!searchPending) {
        if (waitingForNextSearch) {
          if (Platform.universalTime > lastSearchStart + searchCycleDuration) {
            waitingForNextSearch = false;

            searchPending = true;
            lastSearchStart = Platform.universalTime;

            Log("Finding sessions");

            searchComplete = new Matching.Requests.SearchForSessions();

            PostRequest(searchComplete);
          }
        } else if (searchComplete.hasError) {
          // A failed search is reported through the Error path and is not retried here.
          FireError(searchComplete.error);
        } else {
          // Trace: the session is created at t=0, a search is posted at t>5, polled until done,
          // and an empty result sets waitingForNextSearch, so the next search is posted just after
          // t=10.
          foundSession = RetrieveBestSession();

          if (foundSession != null) { break; }

          Log("No good session found");
          waitingForNextSearch = true; // Loop to start a new search cycle
        }
      } else {
        searchPending = searchComplete.pending;
      }

      // Someone joined the hosted session, so the caller's loop ends with it as the current
      // session.
      if (advertisingSession.membersCount >= 2) { break; }

      yield return null;
    }


    // Waits out any search still in flight before posting more requests. A null request, when the
    // loop ended before the first search, returns at once.
    yield return _WaitForCompletion_(searchComplete);

    // The hosted session is left before joining, so only one session is held at a time.
    if (foundSession != null) {
      yield return _LeaveSession_();
      yield return _JoinSession_(foundSession);
    }
  }

  /// <summary>
  /// Joins one session. A join error only marks the session bad and returns, leaving the retry to
  /// the caller. A null or different resulting session raises FailedToJoin.
  /// </summary>
  private IEnumerable _JoinSession_(Matching.Session session) {
    yield return initialised;

    Log("_JoinSession_ running.");

    MatchmakingMessages.TryingToJoinSession();

    Log("Joining session " + session);

    var sessionJoined = new Matching.Requests.JoinSession(session);

    PostRequest(sessionJoined);

    yield return _WaitForCompletion_(sessionJoined);

    if (sessionJoined.hasError) {
      AddBadSession(session);
      yield break;
    } else if (sessionJoined.value == null || !sessionJoined.value.Equals(session)) {
      FireError(Matching.ErrorCode.FailedToJoin);
      yield break;
    }
  }

  /// <summary>
  /// Waits up to 30 seconds for a second member, logging progress about once a second. On timeout
  /// it runs the shared teardown and returns normally, so the caller continues.
  /// </summary>
  private IEnumerable _WaitingForPlayers_(MatchmakingRequest request, Matching.Session session) {
    yield return initialised;

    Log("_WaitingForPlayers_ running.");

    var timedOut = false;
    var startTime = Platform.universalTime;
    var totalTime = 30d;
    var lastStep = 0d;
    var elapsed = 0d;

    while (Loop(50) && session.membersCount < 2 && !timedOut) {
      elapsed = (Platform.universalTime - startTime);
      var perc = elapsed / totalTime;

      // Example: after 12.3 seconds, perc is 0.41 and the log reads 41% (12.30/30.00 seconds). The
      // next line is logged only after more than one more second has passed.
      if ((elapsed - lastStep) > 1) {
        lastStep = elapsed;
        Log("TIMEOUT CHECK: " + (int)(perc * 100) + "% (" + elapsed.ToString("F2") + "/" + totalTime.ToString("F2") + " seconds)");
      }

      timedOut = elapsed > totalTime;

      yield return null;
    }


    // The request is neither failed nor completed here. The caller's next step decides what
    // happens.
    if (timedOut) {
      yield return _CancelInternal_();
      yield break;
    }
  }

  /// <summary>
  /// Connects the two members, locks the session, exchanges pre-match info, then waits 2 seconds
  /// before _StartMatch_. Any connection failure, lost member or 45-second timeout marks the
  /// session bad and raises ConnectionFailed.
  /// </summary>
  private IEnumerable _PrepareForMatch_(MatchmakingRequest request, Matching.Session session) {
    // Closes the netplay connection when this proc exits. This covers the early-return paths, and
    // the path into _StartMatch_ as well.
    OnExit(() => { NetplayConnection._.CloseConnection(); return true; });
    yield return initialised;

    Log("_PrepareForMatch_ running.");

    // Also catches a _WaitingForPlayers_ timeout, where no opponent ever joined.
    if (session.membersCount < 2) { FailConnection(); yield break; }

    status = Status.PrepingMatch;

    // Configure NetplayConnection as host or guest
    try {
      // The session's host takes the hosting role, and the other side connects as a guest.
      if (session.isHost) {
        NetplayConnection._.HostConnection(session);
      } else {
        NetplayConnection._.ConnectAsGuest(session);
      }
    } catch (Exception e) {
      AddBadSession(session);
      FailConnection();
      Debug.LogError("NetplayConnection triggered an exception: \n" + e.ToString());
      yield break;
    }

    yield return _LockSession_(session);

    MatchmakingMessages.ExchangingMatchInfo();

    var prematchInfoSent = false;
    var opponentInfoReceived = false;
    var delayingStart = false;
    var startDelaying = Platform.universalTime;

    // The timeout is counted from here, so time spent before the connection comes up counts toward
    // the 45 seconds.
    var start = Platform.universalTime;
    var timedOut = false;

    while (Loop(50)) {
      var ntwStatus = NetplayConnection._.status;

      // Any failed or dropped connection state ends the preparation at once, and the session is
      // not offered again.
      if (ntwStatus == NetplayConnection.ConnectionStatus.ConnectionFailed ||
        ntwStatus == NetplayConnection.ConnectionStatus.CouldNotConnect ||
        ntwStatus == NetplayConnection.ConnectionStatus.CouldNotStart ||
        ntwStatus == NetplayConnection.ConnectionStatus.Disconnected) {
        // Fail the request (clean-up and terminate and restart).
        AddBadSession(session);
        FailConnection();
        yield break;
      }

      if (session.membersCount < 2) {
        AddBadSession(session);
        FailConnection();
        yield break;
      }

      if (NetplayConnection._.connected) {

        // Not sure what a reasonable time out would be
        timedOut = Platform.universalTime > start + 45; // seconds

        // Sending happens once, and receiving is polled each frame until the opponent's message
        // arrives. An exception marks the session bad, raises ConnectionFailed and is then
        // rethrown.
        try {
          if (!prematchInfoSent) {
            prematchInfoSent = SendPrematchInfo();
          }

          if (!opponentInfoReceived) {
            opponentInfoReceived = RetrieveOpponentInfo();
          }
        } catch (Exception e) {
          AddBadSession(session);
          FailConnection();
          throw e;
        }

        // After both sides have exchanged info, the loop only waits out the 2-second delay. The
        // timeout is not applied in that phase.
        if (delayingStart) {
          // Then start
          if (Platform.universalTime > startDelaying + 2) {
            break;
          }
        } else if (prematchInfoSent && opponentInfoReceived != false) {
          // Do this once to wait for a start
          Log("Pre-match info exchanged, ready to start match in 2.0 seconds");
          // Runs once: it sets StartingMatch, refreshes the rating, records both member names and
          // blocks input until _InMatch_ re-enables it.
          MatchmakingMessages.MatchAboutToStart();
          status = Status.StartingMatch;

          // Refresh ranking
          RankManager.CheckRatingStatus();

          NetManager.myOnlineID = session.GetSelf().memberName;
          NetManager.opponentOnlineID = session.GetOpponent().memberName;
          ProjectGlobals.Input.inputIgnored = true;
          delayingStart = true;
          startDelaying = Platform.universalTime;
        } else if (timedOut) {
          AddBadSession(session);
          FailConnection();
          yield break;
        }
      }

      yield return null;
    }

    yield return _StartMatch_(request, session);

  }

  /// <summary>
  /// Hides the overlay and starts the networked game with the agreed seed. A host passes a null
  /// address, and a guest passes a fixed address string.
  /// </summary>
  private IEnumerable _StartMatch_(MatchmakingRequest request, Matching.Session session) {

    status = Status.StartingMatch;

    yield return initialised;

    Log("_StartMatch_ running.");

    // Get yourself ready to RUMBLE!
    MatchmakingOverlay.Hide(false);

    var isHost = session.isHost;

    Log("Connected to the remote player. Starting the game as the " + (isHost ? "host." : "guest."));
    Log("************* MATCH START **************");
    NetManager.Log("************* MATCH START **************");
    MatchStarter.StartNetplay(isHost, isHost ? null : "127.0.0.1", matchSeed);

    yield return _InMatch_(request);
  }

  /// <summary>
  /// Input is re-enabled before initialised, and the original game request is completed only here,
  /// so a FindMatch or invitation request stays pending until the match is running.
  /// </summary>
  private IEnumerable _InMatch_(MatchmakingRequest request) {

    ProjectGlobals.Input.inputIgnored = false;
    status = Status.InMatch;

    yield return initialised;

    Log("_InMatch_ running.");

    CompleteRequest(request);

    // Idles for the whole match. A QuitMatch or Cancel handled by the Chaperone ends it through
    // TerminateSubProc.
    while (Loop(50)) {
      yield return null;
    }
  }

  /// <summary>
  /// Leaves the Matching session and closes the connection, then completes either the quit request
  /// or a Cancel that arrived in the meantime.
  /// </summary>
  private IEnumerable _QuitMatch_(Requests.QuitMatch request) {
    Requests.Cancel cancel = null;
    On(typeof(Requests.Cancel), m => {
      Log("_QuitMatch_ canceled.");
      cancel = (m as Requests.Cancel);
      // The quit is cancelled first so that processingRequest is free and AcceptRequest takes the
      // Cancel. Cleanup still runs to the end.
      CancelRequest(request);
      AcceptRequest(cancel);

      return true;
    });

    yield return initialised;

    Log("_QuitMatch_ running.");

    // NetworkConnection cleanup
    // Matching cleanup
    if (Matching.inSession) {
      // Only left when Matching reports a session, so quitting after an earlier teardown posts
      // nothing.
      yield return _LeaveSession_();
    }

    if (NetplayConnection._.connected) {
      NetplayConnection._.CloseConnection();
    }

    if (cancel != null) {
      CompleteRequest(cancel);
      Log("_QuitMatch_ cancel complete.");
    } else {
      CompleteRequest(request);
      Log("_QuitMatch_ done.");
    }

  }

  /// <summary>
  /// Posts a leave request and waits for it. A failure raises an error through FireError.
  /// </summary>
  private IEnumerable _LeaveSession_() {
    yield return initialised;

    Log("_LeaveSession_ running.");

    var leaveSession = new Matching.Requests.LeaveSession();

    PostRequest(leaveSession);

    yield return _WaitForCompletion_(leaveSession);

    if (leaveSession.hasError) {
      FireError(leaveSession.error);
    }
  }

  /// <summary>
  /// Locks the session before pre-match info is exchanged. A lock error is raised through
  /// FireError, but this proc still logs and returns to _PrepareForMatch_.
  /// </summary>
  private IEnumerable _LockSession_(Matching.Session session) {
    yield return initialised;

    Log("_LockSession_ running.");

    var lockSession = new Matching.Requests.LockSession(session);

    PostRequest(lockSession);

    yield return _WaitForCompletion_(lockSession);

    if (lockSession.hasError) {
      FireError(lockSession.error);
    }

    Log("Session locked");
  }

  /// <summary>
  /// Picks the first found session that is neither marked bad nor the one Matching is already in,
  /// so best means first usable in list order. Example: for [A bad, B current, C], it returns C. An
  /// empty list or no usable entry returns null.
  /// </summary>
  private Matching.Session RetrieveBestSession() {
    var sessions = Matching.GetFoundSessionsList();

    Log("Found " + sessions.Length + " session(s)!");

    for (int i = 0; i < sessions.Length; i++) {
      var session = sessions[i];

      if (CheckBadSession(session)) {
        continue;
      }

      if (session.Equals(Matching.currentSession)) { continue; }

      return session;
    }

    return null;
  }


  private bool SendPrematchInfo() {
    Log("Sending prematch info.");
    // Layout: own ranking at offset 0, the netplay team as int at sizeof(int), the seed at twice
    // sizeof(int). RetrieveOpponentInfo reads the same offsets, and BitConverter uses the
    // machine's byte order on both ends.
    byte[] data = new byte[12];

    // You can send any pre-match state here.
    System.BitConverter.GetBytes(RankManager.OwnRanking).CopyTo(data, 0);
    System.BitConverter.GetBytes((int)DataManager.netplayTeam).CopyTo(data, sizeof(int));
    // The tick count is truncated to int. Both sides generate a seed, but only the host's is kept.
    matchSeed = (int)System.DateTime.Now.Ticks;
    System.BitConverter.GetBytes(matchSeed).CopyTo(data, sizeof(int) * 2);

    NetplayConnection._.Send(NetworkMessageType.PrematchInfo, data, 0, data.Length, true);

    return true;
  }

  /// <summary>
  /// Returns false until a PrematchInfo message is available, so _PrepareForMatch_ polls it each
  /// frame. On success it sets the opponent ranking, teams and, for a guest, the seed.
  /// </summary>
  private bool RetrieveOpponentInfo() {
    Log("Trying to receive prematch info.");
    byte[] data = NetplayConnection._.GetMessage(NetworkMessageType.PrematchInfo);

    if (data != null) {
      Log("Some prematch info received.");

      RankManager.OpponentRanking = System.BitConverter.ToInt32(data, 0);
      var seed = System.BitConverter.ToInt32(data, sizeof(int) * 2);
      var opponentTeam = (TeamID)System.BitConverter.ToInt32(data, sizeof(int));
      Log("Opponent team is " + opponentTeam);

      // The host is always the home team and keeps its own seed. The guest is away and takes the
      // host's seed, which replaces the one it generated in SendPrematchInfo.
      if (Matching.isHost) {
        DataManager.homeTeam = DataManager.netplayTeam;
        DataManager.awayTeam = opponentTeam;
      } else {
        matchSeed = seed;
        DataManager.homeTeam = opponentTeam;
        DataManager.awayTeam = DataManager.netplayTeam;
      }

      Log("Prematch info has been set.");
      return true;
    }

    return false;
  }

  #endregion

  #endregion

  #endregion

  #region Logging

  /// <summary>
  /// All messages go to one module log named Matchmaking.log, keyed by this type.
  /// </summary>
  public static void Log(string msg) {
    Logging.ModuleLog(
        typeof(Matchmaking),
        "Matchmaking.log",
        msg
    );
  }

  #endregion

  #region Classes

  /// <summary>
  /// Error messages are routed by type to whichever Error handler the current procs have
  /// registered.
  /// </summary>
  internal class Messages {
    internal class Error : ProcMessage {
      public Error(Matching.ErrorCode err) { error = err; }
      public Matching.ErrorCode error { get; private set; }
    }
  }

  /// <summary>
  /// Base of every game-side request. Pending, Done, Failed, Cancel and Reject come from
  /// AsyncRequestBase, and failure codes are Matching error codes.
  /// </summary>
  public abstract class MatchmakingRequest : AsyncRequestBase<Matching.ErrorCode> { }

  /// <summary>
  /// Empty request types. Handlers tell them apart only by runtime type through On.
  /// </summary>
  public class Requests {
    internal class Startup : MatchmakingRequest { }
    internal class FindMatch : MatchmakingRequest { }
    internal class InviteFriend : MatchmakingRequest { }
    internal class AcceptInvitation : MatchmakingRequest { }
    internal class Cancel : MatchmakingRequest { }
    internal class QuitMatch : MatchmakingRequest { }
  }

  #endregion
}
