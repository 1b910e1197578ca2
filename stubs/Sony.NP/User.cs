// Stand-in for the Sony NP toolkit's user class (PS4 platform service, not rebuilt): nobody is
// signed in and signing in fails. Requests fail with ErrorCode.ServiceUnavailable, kept for the
// matching GetLast...Error. Events are never raised.
#pragma warning disable CS0067 // events never raised
namespace Sony.NP
{
    public static class User
    {
        public class UserProfile { }
        public class RemoteUserProfile { }

        public static event Messages.EventHandler OnGotRemoteUserNpID;
        public static event Messages.EventHandler OnGotRemoteUserProfile;
        public static event Messages.EventHandler OnGotUserProfile;
        public static event Messages.EventHandler OnPresenceError;
        public static event Messages.EventHandler OnPresenceSet;
        public static event Messages.EventHandler OnSignedIn;
        public static event Messages.EventHandler OnSignedOut;
        public static event Messages.EventHandler OnSignInError;
        public static event Messages.EventHandler OnUserProfileError;

        static ResultCode lastSignIn, lastProfile, lastPresence;

        /// <summary>Always false; setting it signs nobody in.</summary>
        public static bool signedIn { get => false; set { } }
        public static bool IsSignedIn => false;
        public static bool IsSignedInPSN => false;
        public static bool IsSigninBusy => false;
        public static bool IsUserProfileBusy => false;

        public static ErrorCode SignIn() => Unavailable.Fail(ref lastSignIn, "User");
        public static ErrorCode RequestUserProfile() => Unavailable.Fail(ref lastProfile, "User");
        public static ErrorCode RequestRemoteUserNpID(string onlineID) => Unavailable.Fail(ref lastProfile, "User");
        public static ErrorCode RequestRemoteUserProfileForNpID(byte[] npID) => Unavailable.Fail(ref lastProfile, "User");
        public static ErrorCode RequestRemoteUserProfileForOnlineID(string onlineID) => Unavailable.Fail(ref lastProfile, "User");
        public static ErrorCode SetOnlinePresence(string text) => Unavailable.Fail(ref lastPresence, "User");
        public static bool UserProfileIsBusy() => false;
        public static bool OnlinePresenceIsBusy() => false;

        public static bool GetLastSignInError(out ResultCode result) => Unavailable.Get(lastSignIn, out result);
        public static bool GetLastUserProfileError(out ResultCode result) => Unavailable.Get(lastProfile, out result);
        public static bool GetLastPresenceError(out ResultCode result) => Unavailable.Get(lastPresence, out result);

        public static byte[] GetCachedRemoteUserNpID() => new byte[0];
        public static RemoteUserProfile GetCachedRemoteUserProfile() => new RemoteUserProfile();
        public static UserProfile GetCachedUserProfile() => new UserProfile();

        /// <summary>-1: there is no current user.</summary>
        public static int GetCurrentUserId() => -1;
        /// <summary>-1: failed, no user can be made current.</summary>
        public static int SetCurrentUserId(int UserId) => -1;
        /// <summary>-1: failed, nobody is signed in.</summary>
        public static int LogOutUser(int UserId) => -1;

        /// <summary>0: signed out; npID is empty.</summary>
        public static int GetUserSigninStatus(int userID, out byte[] npID)
        {
            npID = new byte[0];
            return 0;
        }

        public static bool ProcessMessage(Messages.PluginMessage msg) => false;
    }
}
