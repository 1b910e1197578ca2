namespace Game
{

    /// <summary>
    /// This should encapsulate both local lags
    /// </summary>
    public static class Network
    {
        public static float localLag;
        public static float overallLag;
        public static float lagMargin;
        public static void Reset()
        {
            // Both lags restart at 10 and overrideLag is cleared; lagMargin is left as it was.
            localLag = overallLag = 10f;
            overrideLag = false;
        }
        public static int integerLag
        {
            // Truncates toward zero, so 10.9 gives 10.
            get { return (int)localLag; }
        }

        public static bool netPlayInterrupted
        {
            get
            {
                bool inNetPlay = (NetplayConnection._.status == NetplayConnection.ConnectionStatus.Connected);
                bool justAfterConnection = true;
                bool bufferingIncomplete = true;
                // With both flags fixed at true this is simply "not connected".
                return !(inNetPlay && bufferingIncomplete && justAfterConnection);
            }
        }
        /// <summary>
        /// HACK since it's hard to account for the possession switching in a single frame. This way, we
        /// just give the head start to the player on the side with possession
        /// </summary>
        /// <returns></returns>
        public static float GetPossessionMultiplier()
        {
            // With no possessor neither side gets an advantage.
            if (Master._.currentPossessor == null)
                return 1.0f;
            // possessorIsLocal is true when the possessor's side is the local side: away with
            // home remote, or home with home local. The local possessor gets 0, so no input delay
            // (the head start), and the remote one 2.0.
            bool possessorIsLocal = Master._.currentPossessor.captain.side == Bridge.Side.AWAY ^ Configuration.homeIsLocal;
            if (!possessorIsLocal)
                return 2.0f;
            return 0;
        }
        public static double fairLag
        {
            get;
            private set;
        }
        public static double theoreticalLag
        {
            get;
            private set;
        }
        /// <summary>
        /// Case when extreme circumstances require us to set equal lag
        /// (sudden disconnection)
        /// </summary>
        public static bool overrideLag
        {
            get;
            private set;
        }
        public static int overrideLagValue
        {
            get;
            private set;
        }
        public static void ComputeLag()
        {
            if (!Configuration.netPlay)
                return;
        }
        public static void CloseConnection()
        {
            // The connection is closed before the controllers are rebuilt, so no more remote input
            // reaches the new setup.
            NetplayConnection._.CloseConnection();
            GameConfiguration.ReconfigureControllersOnDisconnection();
        }
        public static void DumpBuffers()
        {
        }
    }
}
