// Stand-in for the Sony NP toolkit's matching (online sessions) class (PS4 platform service, not
// rebuilt): there is never a session, no session is found, and every request fails with
// ErrorCode.ServiceUnavailable, kept for GetLastError. Events are never raised.
#pragma warning disable CS0067 // events never raised
namespace Sony.NP
{
    public static class Matching
    {
        public enum FlagSessionSearch { }
        public enum FlagSessionCreate { }
        public enum EnumSessionType { }
        public enum EnumAttributeType { }
        public enum EnumAttributeMaxSize { }
        public enum EnumSearchOperators { eEquals }

        public class Session { }

        public class SessionAttribute
        {
            public string name;
            public int intValue;
            public string binValue;
            public EnumSearchOperators searchOperator;
        }

        public class ModifySessionAttribute
        {
            public string name;
            public int intValue;
        }

        public class SessionAttributeInfo
        {
            public string attributeBinValue;
        }

        public static event Messages.EventHandler OnCreatedSession;
        public static event Messages.EventHandler OnFoundSessions;
        public static event Messages.EventHandler OnJoinedSession;
        public static event Messages.EventHandler OnJoinInvalidSession;
        public static event Messages.EventHandler OnKickedOut;
        public static event Messages.EventHandler OnLeftSession;
        public static event Messages.EventHandler OnSessionDestroyed;
        public static event Messages.EventHandler OnSessionError;
        public static event Messages.EventHandler OnUpdatedSession;

        static ResultCode last;

        static ErrorCode Fail() => Unavailable.Fail(ref last, "Matching");

        public static bool InSession => false;
        public static bool IsHost => false;
        public static bool SessionIsBusy => false;

        public static ErrorCode AddAttributeDefinitionBin(string name, EnumAttributeType type, EnumAttributeMaxSize maxSize) => Fail();
        public static ErrorCode AddAttributeDefinitionInt(string name, EnumAttributeType type) => Fail();
        public static ErrorCode AddModifySessionAttribute(ModifySessionAttribute sessionAttribute) => Fail();
        public static ErrorCode AddSessionAttribute(SessionAttribute sessionAttribute) => Fail();
        public static ErrorCode ClearAttributeDefinitions() => Fail();
        public static ErrorCode ClearModifySessionAttributes() => Fail();
        public static ErrorCode ClearSessionAttributes() => Fail();
        public static ErrorCode RegisterAttributeDefinitions() => Fail();

        public static ErrorCode CreateFriendsSession(string name, int serverID, int worldID, int numSlots, int friendSlots, string password, FlagSessionCreate creationFlags, string ps4SessionStatus) => Fail();
        public static ErrorCode CreateSession(string name, int serverID, int worldID, int numSlots, string password, FlagSessionCreate creationFlags, EnumSessionType sessionType, string ps4SessionStatus) => Fail();
        public static ErrorCode FindSession(int serverID, int worldID) => Fail();
        public static ErrorCode FindSession(int serverID, int worldID, FlagSessionSearch flags) => Fail();
        public static ErrorCode FindSessionFriends(int serverID, int worldID) => Fail();
        public static ErrorCode FindSessionRegional(int serverID, int worldID) => Fail();
        public static ErrorCode InviteToSession(string text, int npIDCount) => Fail();
        public static ErrorCode InviteToSession(string text, string[] invitedOnlineIDs, bool userEditable) => Fail();
        public static ErrorCode JoinInvitedSession() => Fail();
        public static ErrorCode JoinInvitedSession(string password) => Fail();
        public static ErrorCode JoinSession(int sessionID, string password) => Fail();
        public static ErrorCode LeaveSession() => Fail();
        public static ErrorCode ModifySession(EnumAttributeType attributeType) => Fail();

        /// <summary>
        /// info is a new, empty object rather than one read from an invitation, so its
        /// attributeBinValue is null even though the call reports ServiceUnavailable.
        /// </summary>
        public static ErrorCode GetSessionInviteSessionAttribute(string attributeName, out SessionAttributeInfo info)
        {
            info = new SessionAttributeInfo();
            return Fail();
        }

        /// <summary>
        /// Always a new empty array here, so callers iterate nothing. The toolkit lists the
        /// sessions its last search found.
        /// </summary>
        public static Session[] GetFoundSessionList() => new Session[0];
        /// <summary>
        /// A new empty Session on every call, even though InSession is false. The toolkit gives the
        /// current session's details.
        /// </summary>
        public static Session GetSession() => new Session();
        public static global::System.IntPtr GetSessionInformationPtr() => global::System.IntPtr.Zero;
        public static bool GetLastError(out ResultCode result) => Unavailable.Get(last, out result);
        public static bool ProcessMessage(Messages.PluginMessage msg) => false;
    }
}
