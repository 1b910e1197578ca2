using System;
using SonyNP;

/// <summary>
/// Ranking stubs: the requests do nothing, Initialized always returns true, and both rankings
/// default to 1000.
/// </summary>
public static class RankManager {
    public static int OwnRanking = 1000;
    public static int OpponentRanking = 1000;

    public static bool Initialized {
        get {
            return true;
        }
    }

    public static void EnsureInitialized() {}

    public static bool stopSearch = false;

    public static void GetAvatarsForFriends() {}

    public static void GetAvatarsForGlobal() {}

    public static void RequestFriendsRanks() {}

    public static void RequestTopRanks() {}

    public static void CheckRatingStatus() {}

    public static void RequestOwnRank() {}

    public static void SaveLocalData() {}

    public static void UpdateRanking(int ownScore, int opponentScore) {}

    public static int GetOwnRankingOrDefault() {
        return OwnRanking;
    }

    public static int GetOpponentRankingOrDefault() {
        return OpponentRanking;
    }

    public static Action<RankModel[]> GlobalRankUpdated;
    public static Action<RankModel[]> FriendsRankUpdated;

    /// <summary>
    /// Kept only as a shared value; nothing here reads it.
    /// </summary>
    public static int netplayStatus = 0;

    /// <summary>
    /// The netplayStatus values by name: an opponent found (the match is on, 1), and the local
    /// player quitting it (3, which the end-of-match ranking update scores as a 3-0 result).
    /// </summary>
    public static class NetplayStatus {
        public const int OPPONENT_FOUND = 1;
        public const int QUIT_GAME = 3;
    }
}
