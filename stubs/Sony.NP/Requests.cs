// Stand-in for the Sony NP toolkit's account requests and system dialogs (PS4 platform service, not
// rebuilt): requests and dialogs fail with ErrorCode.ServiceUnavailable (Dialogs keeps it for
// GetLastError), no dialog is open, and the PlayStation Plus check answers not paid. Events are
// never raised.
#pragma warning disable CS0067 // events never raised
namespace Sony.NP
{
    public static class Requests
    {
        public enum PlusFeature { }

        public static event Messages.EventHandler OnAccountLanguageResult;
        public static event Messages.EventHandler OnCheckPlusResult;
        public static event Messages.EventHandler OnParentalControlResult;

        public static ErrorCode CheckNpAvailability(string onlineId) => ErrorCode.ServiceUnavailable;
        public static ErrorCode CheckPlus(PlusFeature features) => ErrorCode.ServiceUnavailable;
        public static ErrorCode NotifyPlusFeature(PlusFeature features) => ErrorCode.ServiceUnavailable;
        public static ErrorCode NotifyPlusFeature(int userid, PlusFeature features) => ErrorCode.ServiceUnavailable;
        public static ErrorCode GetAccountLanguage(string onlineId) => ErrorCode.ServiceUnavailable;
        public static ErrorCode GetParentalControlInfo(string onlineId) => ErrorCode.ServiceUnavailable;
        public static ErrorCode SetGamePresenceOnline(string onlineId) => ErrorCode.ServiceUnavailable;

        /// <summary>Not paid.</summary>
        public static void GetCheckPlusResult(Messages.PluginMessage msg, out bool CheckPlusResult, out int userId)
        {
            CheckPlusResult = false;
            userId = 0;
        }

        /// <summary>Nothing is known of the account, so both restrictions are on.</summary>
        public static void GetParentalControlInfoResult(Messages.PluginMessage msg, out int Age, out bool chatRestriction, out bool ugcRestriction)
        {
            Age = 0;
            chatRestriction = true;
            ugcRestriction = true;
        }

        public static string GetAccountLanguageResult(Messages.PluginMessage msg) => "";
        public static string GetRequestOnlineId(Messages.PluginMessage msg) => "";
        public static byte[] GetRequestResultData(Messages.PluginMessage msg) => new byte[0];
        public static bool ProcessMessage(Messages.PluginMessage msg) => false;
    }

    public static class Dialogs
    {
        public enum CommerceDialogMode { }
        public class NpDialogReturn { }

        public static event Messages.EventHandler OnDlgCommerceClosed;
        public static event Messages.EventHandler OnDlgFriendsListClosed;
        public static event Messages.EventHandler OnDlgProfileClosed;
        public static event Messages.EventHandler OnDlgSharedPlayHistoryClosed;

        static ResultCode last;

        public static bool IsDialogOpen => false;

        public static ErrorCode Commerce(CommerceDialogMode mode, Requests.PlusFeature features) => Unavailable.Fail(ref last, "Dialogs");
        public static ErrorCode FriendsList() => Unavailable.Fail(ref last, "Dialogs");
        public static ErrorCode Profile(byte[] npID) => Unavailable.Fail(ref last, "Dialogs");
        public static ErrorCode SharedPlayHistory() => Unavailable.Fail(ref last, "Dialogs");
        public static NpDialogReturn GetDialogResult() => new NpDialogReturn();
        public static bool GetLastError(out ResultCode result) => Unavailable.Get(last, out result);
        public static bool ProcessMessage(Messages.PluginMessage msg) => false;
    }
}
