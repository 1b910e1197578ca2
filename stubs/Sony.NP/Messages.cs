// Stand-in for the Sony NP toolkit's plugin messages (PS4 platform service): only the types the
// game names; no platform service is reached.
namespace Sony.NP
{
    public static class Messages
    {
        public class PluginMessage { }
    }
}
