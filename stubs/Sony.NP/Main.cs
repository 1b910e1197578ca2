// Stand-in for the Sony NP toolkit's start-up and system classes (PS4 platform service, not
// rebuilt): initialising does nothing, Update does nothing, there is no network connection and
// every request fails with ErrorCode.ServiceUnavailable. Events are never raised.
#pragma warning disable CS0067 // events never raised
namespace Sony.NP
{
    public static class Main
    {
        public static event Messages.EventHandler OnLog;
        public static event Messages.EventHandler OnLogError;
        public static event Messages.EventHandler OnLogWarning;
        public static event Messages.EventHandler OnNPInitialized;

        public static void Initialize(int creationFlags) { }
        public static void InitializeWithNpAgeRating(int creationFlags, int npAgeRating) { }
        public static ErrorCode RegisterCommsID(NpServiceType serviceType, string npCommsID, byte[] npCommunicationPassphrase, byte[] npCommunicationSignature) => ErrorCode.ServiceUnavailable;
        public static ErrorCode RegisterServiceLabel(NpServiceType serviceType, int serviceLabel) => ErrorCode.ServiceUnavailable;
        public static void SetSessionImage(string imageFilePath) { }
        public static void ShutDown() { }
        public static void Update() { }
    }

    public static class System
    {
        public enum NetDeviceType { }
        public class NetInfoBasic { }
        public class Bandwidth { }

        public static event Messages.EventHandler OnConnectionDown;
        public static event Messages.EventHandler OnConnectionUp;
        public static event Messages.EventHandler OnGotBandwidth;
        public static event Messages.EventHandler OnGotNetInfo;
        public static event Messages.EventHandler OnNetInfoError;
        public static event Messages.EventHandler OnSysEvent;
        public static event Messages.EventHandler OnSysNpMessageArrived;
        public static event Messages.EventHandler OnSysResume;
        public static event Messages.EventHandler OnSysStorePurchase;
        public static event Messages.EventHandler OnSysStoreRedemption;

        static ResultCode last;

        public static bool connectionUp => false;
        public static bool IsConnected => false;

        public static bool GetLastError(out ResultCode result) => Unavailable.Get(last, out result);

        /// <summary>There is never a connection, so the last connection attempt always failed.</summary>
        public static bool GetLastConnectionError(out ResultCode result)
        {
            // Each call builds a fresh failure and leaves the class's last untouched, so
            // GetLastError reflects only RequestBandwidthInfo and RequestNetInfo.
            ResultCode failed = default(ResultCode);
            Unavailable.Fail(ref failed, "System");
            return Unavailable.Get(failed, out result);
        }

        public static Bandwidth GetBandwidthInfo() => new Bandwidth();
        public static NetInfoBasic GetNetInfo() => new NetInfoBasic();
        public static NetDeviceType GetNetworkDeviceType() => default(NetDeviceType);
        /// <summary>
        /// Always 0 here, where the toolkit gives the network clock's time.
        /// </summary>
        public static long GetNetworkTime() => 0;
        public static bool ProcessMessage(Messages.PluginMessage msg) => false;
        public static ErrorCode RequestBandwidthInfo() => Unavailable.Fail(ref last, "System");
        public static bool RequestBandwidthInfoIsBusy() => false;
        public static ErrorCode RequestNetInfo() => Unavailable.Fail(ref last, "System");
    }
}
