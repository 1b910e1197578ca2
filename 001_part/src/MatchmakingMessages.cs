/*
 * Holds three shared, mutable message slots (primary, secondary and short) that any caller can
 * read through static getters. Each static method is named for a matchmaking state: it logs that
 * name through Matchmaking.Log and then overwrites the key strings of the primary and/or secondary
 * slot. A slot keeps its last key until a later call replaces it, so what is displayed depends on
 * the order of calls. No method here writes shortInfo or any color.
 */
using UnityEngine;

// this class has primary and secondary messages, they can be pulled and displayed anywhere
public static class MatchmakingMessages {
    /// <summary>
    /// The getters always return the same Info instance. A caller that changes key or color on it
    /// changes what every other reader sees, but with no setter the instance itself cannot be
    /// replaced.
    /// </summary>
    public static MatchmakingMessages.Info primaryInfo { get { return _primaryInfo; }}
    public static MatchmakingMessages.Info secondaryInfo { get { return _secondaryInfo; }}
    public static MatchmakingMessages.Info shortInfo { get { return _shortInfo; }}
    
    /// <summary>
    /// Created once for the whole static class with an empty key and white color; these are the
    /// values shown before any message method runs.
    /// </summary>
    private static Info _primaryInfo = new Info();
    private static Info _secondaryInfo = new Info();
    private static Info _shortInfo = new Info();

    /// <summary>
    /// A mutable pair of a key string and a display color, handed out by reference.
    /// </summary>
    public class Info {
        public string key = string.Empty;
        public Color color = Color.white;
    }

    /// <summary>
    /// Every message method logs with the "[MM MSG]" prefix before writing keys, so the log records
    /// the sequence of message changes.
    /// </summary>
    public static void AccountUpgradeNeeded() {
        Matchmaking.Log("[MM MSG] AccountUpgradeNeeded");
        primaryInfo.key = "PSPlusNeeded";
        secondaryInfo.key = "PSPlusNeededForMultiplayer";
    }

    /// <summary>
    /// The flag chooses the secondary key: true gives "PleaseWait", while false sets it to empty
    /// and clears any secondary text left by an earlier call. Cancelling and SearchingPlayers
    /// follow the same pattern.
    /// </summary>
    public static void CheckingInternet(bool showWaitMsg = false) {
        Matchmaking.Log("[MM MSG] CheckingInternet");
        primaryInfo.key = "CheckingInternet";
        secondaryInfo.key = showWaitMsg ? "PleaseWait" : string.Empty;
    }

    public static void ErrorConnectingOpponent() {
        Matchmaking.Log("[MM MSG] ErrorConnectingOpponent");
        primaryInfo.key = "ErrorOccurred";
        secondaryInfo.key = "ErrorConnectingOpponent";
    }
    public static void Cancelling(bool showWaitMsg = false) {
        Matchmaking.Log("[MM MSG] Cancelling");
        primaryInfo.key = "Cancelling";
        secondaryInfo.key = showWaitMsg ? "PleaseWait" : string.Empty;
    }
    
    public static void PrepInvite() {
        Matchmaking.Log("[MM MSG] PrepInvite");
        primaryInfo.key = "PrepInvite";
        secondaryInfo.key = "StartingUpConnection";
    }
    public static void SearchingPlayers(bool showWaitMsg = false) {
        Matchmaking.Log("[MM MSG] SearchingPlayers");
        primaryInfo.key = "SearchingPlayers";
        secondaryInfo.key = showWaitMsg ? "PleaseWait" : string.Empty;
    }
    public static void AcceptingInvitation() {
        Matchmaking.Log("[MM MSG] AcceptingInvitation");
        primaryInfo.key = "AcceptingInvitation";
        secondaryInfo.key = "GettingMatchInfo";
    }

    public static void SessionUnavailable() {
        Matchmaking.Log("[MM MSG] SessionUnavailable");
        primaryInfo.key = "CantConnectOpponent";
        secondaryInfo.key = "SessionUnavailable";
    }
    public static void NotConnected() {
        Matchmaking.Log("[MM MSG] NotConnected");
        primaryInfo.key = "NotConnected";
        secondaryInfo.key = "PleaseCheckInternet";
    }
    public static void OutOfDate() {
        Matchmaking.Log("[MM MSG] OutOfDate");
        primaryInfo.key = "OutOfDate";
        secondaryInfo.key = "UpdateNeeded";
    }
    public static void NotSignedIn() {
        Matchmaking.Log("[MM MSG] NotSignedIn");
        primaryInfo.key = "NotSignedInPSN";
        secondaryInfo.key = "ConnectAndSignInPSN";
    }
    public static void AgeRestricted() {
        Matchmaking.Log("[MM MSG] AgeRestricted");
        primaryInfo.key = "Disconnected";
        secondaryInfo.key = "PSNAgeRestriction";
    }
    public static void CancelTryAgain() {
        Matchmaking.Log("[MM MSG] CancelTryAgain");
        primaryInfo.key = "ErrorOccurred";
        secondaryInfo.key = "CancelTryAgain";
    }

    public static void SessionJoinedInvalid() {
        Matchmaking.Log("[MM MSG] SessionJoinedInvalid");
        primaryInfo.key = "InvalidSession";
        secondaryInfo.key = "SessionJoinedInvalid";
    }
    public static void SessionJoinedInvalidTryAgain() {
        Matchmaking.Log("[MM MSG] SessionJoinedInvalidTryAgain");
        primaryInfo.key = "InvalidSession";
        secondaryInfo.key = "SessionJoinedInvalidTryAgain";
    }

    /// <summary>
    /// Only the secondary key is written, so the primary key from the previous call stays. For
    /// example, after AcceptingInvitation the primary still reads "AcceptingInvitation" while the
    /// secondary becomes "TryingToJoinSession".
    /// </summary>
    public static void TryingToJoinSession() {
        Matchmaking.Log("[MM MSG] TryingToJoinSession");
        secondaryInfo.key = "TryingToJoinSession";
    }
    /// <summary>
    /// Like TryingToJoinSession, this leaves the primary key as the previous call set it.
    /// </summary>
    public static void CreatingSession() {
        Matchmaking.Log("[MM MSG] CreatingSession");
        secondaryInfo.key = "CreatingSession";
    }

    public static void CantConnectToRemote() {
        Matchmaking.Log("[MM MSG] CantConnectToRemote");
        primaryInfo.key = "CantConnectOpponent";
        secondaryInfo.key = "CantConnectToRemote";
    }
    public static void SelectPlayerToInvite() {
        Matchmaking.Log("[MM MSG] SelectPlayerToInvite");
        primaryInfo.key = "PrepInvitation";
        secondaryInfo.key = "SelectPlayerToInvite";
    }
    public static void NoOpponentFound() {
        Matchmaking.Log("[MM MSG] NoOpponentFound");
        primaryInfo.key = "NoOpponentFound";
        secondaryInfo.key = "GoBackSearchAgain";
    }
    public static void WaitingForFriend() {
        Matchmaking.Log("[MM MSG] WaitingForFriend");
        primaryInfo.key = "WaitingForFriend";
        secondaryInfo.key = "WaitingForFriendToJoin";
    }
    public static void WaitingForOpponent() {
        Matchmaking.Log("[MM MSG] WaitingForOpponent");
        primaryInfo.key = "WaitingForOpponent";
        secondaryInfo.key = "WaitingForOpponentToJoin";
    }
    public static void InvitationCancelled() {
        Matchmaking.Log("[MM MSG] InvitationCancelled");
        primaryInfo.key = "InvitationCancelled";
        secondaryInfo.key = "NoInvitationSent";
    }
    /// <summary>
    /// Also secondary-only, so it pairs with whatever primary key an earlier state left.
    /// </summary>
    public static void ExchangingMatchInfo() {
        Matchmaking.Log("[MM MSG] ExchangingMatchInfo");
        secondaryInfo.key = "ExchangingMatchInfo";
    }
    /// <summary>
    /// Writes the same key pair as ErrorConnectingOpponent, so a display cannot tell the two apart;
    /// only the log line differs.
    /// </summary>
    public static void UnknownErrorOccured() {
        Matchmaking.Log("[MM MSG] UnknownErrorOccured");
        primaryInfo.key = "ErrorOccurred";
        secondaryInfo.key = "ErrorConnectingOpponent";
    }
    /// <summary>
    /// Unlike CancelTryAgain and the other error methods, this puts "ErrorOccurred" in the
    /// secondary slot, under a "CantConnectOpponent" primary.
    /// </summary>
    public static void FailedToJoin()
    {
        Matchmaking.Log("[MM MSG] FailedToJoin");
        primaryInfo.key = "CantConnectOpponent";
        secondaryInfo.key = "ErrorOccurred";
    }
    /// <summary>
    /// Sets both keys, replacing any partial state left by the secondary-only methods above.
    /// </summary>
    public static void MatchAboutToStart() {
        Matchmaking.Log("[MM MSG] MatchAboutToStart");
        primaryInfo.key = "SuccessConnect";
        secondaryInfo.key = "MatchWillBegin";
    }
}
