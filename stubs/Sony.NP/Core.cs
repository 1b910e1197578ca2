// Stand-in for the Sony NP toolkit's shared result types (PS4 platform service, not rebuilt). No
// platform service is reached here: every call that would reach it fails with
// ErrorCode.ServiceUnavailable, and the class that failed keeps that result for its GetLastError.
namespace Sony.NP
{
    public enum ErrorCode
    {
        Success = 0,
        eOK = Success,
        Unknown,
        ServiceUnavailable,
    }

    public enum NpServiceType { }

    /// <summary>A class's last failure, as its GetLastError reports it.</summary>
    public struct ResultCode
    {
        public string className;
        public ErrorCode lastError;
        public int lastErrorSCE;
    }

    internal static class Unavailable
    {
        /// <summary>Records the failure of a call of className in last and returns its code.</summary>
        public static ErrorCode Fail(ref ResultCode last, string className)
        {
            last.className = className;
            last.lastError = ErrorCode.ServiceUnavailable;
            return last.lastError;
        }

        /// <summary>Gives the recorded result; true when it is a failure.</summary>
        public static bool Get(ResultCode last, out ResultCode result)
        {
            result = last;
            return last.lastError != ErrorCode.Success;
        }
    }
}
