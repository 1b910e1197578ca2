// Stand-in for the Sony NP toolkit's ranking (leaderboard) class (PS4 platform service, not
// rebuilt): no ranks are known, and every request fails with ErrorCode.ServiceUnavailable, kept
// for GetLastError. Events are never raised.
#pragma warning disable CS0067 // events never raised
namespace Sony.NP
{
    public static class Ranking
    {
        public class Rank { }

        public static event Messages.EventHandler OnCacheRegistered;
        public static event Messages.EventHandler OnGotFriendRank;
        public static event Messages.EventHandler OnGotOwnRank;
        public static event Messages.EventHandler OnGotRankList;
        public static event Messages.EventHandler OnNotBestScore;
        public static event Messages.EventHandler OnRankingError;
        public static event Messages.EventHandler OnRegisteredNewBestScore;

        static ResultCode last;

        static ErrorCode Fail() => Unavailable.Fail(ref last, "Ranking");

        public static ErrorCode RegisterCache(int boardLineCount, int writeLineCount, bool friendCache, int rangeLineCount) => Fail();
        public static ErrorCode RegisterScore(int boardID, ulong score, string comment) => Fail();
        public static ErrorCode RegisterScoreWithData(int boardID, ulong score, string comment, byte[] data) => Fail();
        public static ErrorCode RefreshOwnRank(int boardID) => Fail();
        public static ErrorCode RefreshFriendRank(int boardID) => Fail();
        public static ErrorCode RefreshRankList(int boardID, int firstIndex, int count) => Fail();
        public static bool RegisterScoreIsBusy() => false;
        public static bool RefreshOwnRankIsBusy() => false;
        public static bool RefreshFriendRankIsBusy() => false;
        public static bool RefreshRankListIsBusy() => false;

        public static Rank GetOwnRank() => new Rank();
        public static Rank[] GetFriendRanks() => new Rank[0];
        public static Rank[] GetRankList() => new Rank[0];
        public static int GetRanksCountOnServer() => 0;
        public static bool GetLastError(out ResultCode result) => Unavailable.Get(last, out result);
        public static bool ProcessMessage(Messages.PluginMessage msg) => false;
    }
}
