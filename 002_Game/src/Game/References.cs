/*
 * Exposes UCaptain's home and away captain platforms as read-only static properties, read again on
 * each access.
 */
namespace Game
{
    /// <summary>
    /// Static refererences for critical objects
    /// </summary>
    public static class References
    {
        public static CaptainPlatform homeCaptainPlatform
        {
            get { return UCaptain.homePlatform; }
        }
        public static CaptainPlatform awayCaptainPlatform
        {
            get { return UCaptain.awayPlatform; }
        }
    }
}
