// Stand-in for the Sony NP toolkit's plugin messages (PS4 platform service, not rebuilt): only the
// types the game names. No platform service is reached, so no message is ever produced.
namespace Sony.NP
{
    public static class Messages
    {
        public enum MessageType { }

        public delegate void EventHandler(PluginMessage msg);

        public class PluginMessage
        {
            public MessageType type;
            public int userId;
            public int Int;
            public string Text;
        }
    }
}
