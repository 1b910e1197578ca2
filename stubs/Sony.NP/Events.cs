// Stand-in for the Sony NP toolkit's services the game only listens to (PS4 platform service, not
// rebuilt): their events are declared and never raised; Friends and Trophies report no last error,
// as nothing is ever asked of them.
#pragma warning disable CS0067 // events never raised
namespace Sony.NP
{
    public static class Friends
    {
        public static event Messages.EventHandler OnFriendsListError;
        public static event Messages.EventHandler OnFriendsListUpdated;
        public static event Messages.EventHandler OnFriendsPresenceUpdated;
        public static event Messages.EventHandler OnGotFriendsList;

        /// <summary>
        /// Gives the stub's default, not a recorded result, so it returns false with a null
        /// className and ErrorCode.Success even after a call fails. The toolkit's GetLastError
        /// reports that class's last failure.
        /// </summary>
        public static bool GetLastError(out ResultCode result) => Unavailable.Get(default(ResultCode), out result);
    }

    public static class Trophies
    {
        public static event Messages.EventHandler OnAlreadyAwardedTrophy;
        public static event Messages.EventHandler OnAwardedTrophy;
        public static event Messages.EventHandler OnAwardTrophyFailed;
        public static event Messages.EventHandler OnGotGameInfo;
        public static event Messages.EventHandler OnGotGroupInfo;
        public static event Messages.EventHandler OnGotProgress;
        public static event Messages.EventHandler OnGotTrophyInfo;
        public static event Messages.EventHandler OnPackageRegistered;
        public static event Messages.EventHandler OnRegisterPackageFailed;
        public static event Messages.EventHandler OnTrophyError;
        public static event Messages.EventHandler OnUnlockedPlatinum;

        public static bool GetLastError(out ResultCode result) => Unavailable.Get(default(ResultCode), out result);
    }

    public static class Commerce
    {
        public static event Messages.EventHandler OnCheckoutFinished;
        public static event Messages.EventHandler OnCheckoutStarted;
        public static event Messages.EventHandler OnConsumedEntitlement;
        public static event Messages.EventHandler OnDownloadListFinished;
        public static event Messages.EventHandler OnDownloadListStarted;
        public static event Messages.EventHandler OnError;
        public static event Messages.EventHandler OnGotCategoryInfo;
        public static event Messages.EventHandler OnGotEntitlementList;
        public static event Messages.EventHandler OnGotProductInfo;
        public static event Messages.EventHandler OnGotProductList;
        public static event Messages.EventHandler OnProductBrowseAborted;
        public static event Messages.EventHandler OnProductBrowseFinished;
        public static event Messages.EventHandler OnProductBrowseStarted;
        public static event Messages.EventHandler OnProductBrowseSuccess;
        public static event Messages.EventHandler OnProductCategoryBrowseFinished;
        public static event Messages.EventHandler OnProductCategoryBrowseStarted;
        public static event Messages.EventHandler OnProductVoucherInputFinished;
        public static event Messages.EventHandler OnProductVoucherInputStarted;
        public static event Messages.EventHandler OnSessionAborted;
        public static event Messages.EventHandler OnSessionCreated;
    }

    public static class Facebook
    {
        public static event Messages.EventHandler OnFacebookDialogFinished;
        public static event Messages.EventHandler OnFacebookDialogStarted;
        public static event Messages.EventHandler OnFacebookMessagePosted;
        public static event Messages.EventHandler OnFacebookMessagePostFailed;
    }

    public static class Twitter
    {
        public static event Messages.EventHandler OnTwitterDialogCanceled;
        public static event Messages.EventHandler OnTwitterDialogFinished;
        public static event Messages.EventHandler OnTwitterDialogStarted;
        public static event Messages.EventHandler OnTwitterMessagePosted;
        public static event Messages.EventHandler OnTwitterMessagePostFailed;
    }

    public static class Ticketing
    {
        public static event Messages.EventHandler OnError;
        public static event Messages.EventHandler OnGotAccessToken;
        public static event Messages.EventHandler OnGotTicket;
    }

    public static class TusTss
    {
        public static event Messages.EventHandler OnTssDataRecieved;
        public static event Messages.EventHandler OnTssNoData;
        public static event Messages.EventHandler OnTusDataRecieved;
        public static event Messages.EventHandler OnTusDataSet;
        public static event Messages.EventHandler OnTusTssError;
        public static event Messages.EventHandler OnTusVariablesModified;
        public static event Messages.EventHandler OnTusVariablesRecieved;
        public static event Messages.EventHandler OnTusVariablesSet;
    }

    public static class WordFilter
    {
        public static event Messages.EventHandler OnCommentCensored;
        public static event Messages.EventHandler OnCommentNotCensored;
        public static event Messages.EventHandler OnCommentSanitized;
        public static event Messages.EventHandler OnWordFilterError;
    }
}
