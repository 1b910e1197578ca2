// Stand-in for the Sony NP toolkit's messaging class (PS4 platform service, not rebuilt): nothing
// is ever received, and sending or showing a message fails (false). Events are never raised.
#pragma warning disable CS0067 // events never raised
namespace Sony.NP
{
    public static class Messaging
    {
        public class MsgRequest { }
        public class InGameDataMessage { }

        public static event Messages.EventHandler OnCustomDataMessageRetrieved;
        public static event Messages.EventHandler OnCustomInviteMessageRetrieved;
        public static event Messages.EventHandler OnInGameDataMessageRetrieved;
        public static event Messages.EventHandler OnMessageCanceled;
        public static event Messages.EventHandler OnMessageError;
        public static event Messages.EventHandler OnMessageNotSent;
        public static event Messages.EventHandler OnMessageNotSentFreqTooHigh;
        public static event Messages.EventHandler OnMessageSent;
        public static event Messages.EventHandler OnMessageSessionInviteAccepted;
        public static event Messages.EventHandler OnMessageSessionInviteReceived;
        public static event Messages.EventHandler OnSessionInviteMessageRetrieved;

        public static bool IsBusy() => false;
        public static bool SendMessage(MsgRequest request) => false;
        public static bool SendGameInvite(MsgRequest request) => false;
        public static bool SendInGameDataMessage(byte[] npID, byte[] data) => false;
        public static bool ShowRecievedDataMessageDialog() => false;
        public static bool ShowRecievedInviteDialog() => false;
        public static bool InGameDataMessagesRecieved() => false;
        public static InGameDataMessage GetInGameDataMessage() => new InGameDataMessage();
        public static byte[] GetGameInviteAttachment() => new byte[0];
        public static byte[] GetMessageAttachment() => new byte[0];
        public static int GetErrorFromMessage(Messages.PluginMessage msg) => 0;
        public static bool ProcessMessage(Messages.PluginMessage msg) => false;
    }
}
