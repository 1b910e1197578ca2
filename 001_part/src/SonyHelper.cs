/*
 * Resolves and logs error codes from the Sony NP plugin's matching, friends, ranking, trophy and
 * system services. Each handler follows the same pattern. A non-success code makes it ask that
 * service for its last error; it logs the class name, the error and the SCE code as eight hex
 * digits, then returns that last error instead. If the passed code is Success, or the service's
 * last error is Success, the passed code comes back unchanged. Matching and Friends log through
 * LogError, while Ranking, Trophy and System use plain Log.
 */
using UnityEngine;
using Sony.NP;
using static NPWrapper;

public static class SonyHelper {
    // Matching
    public static Sony.NP.ErrorCode MatchingErrorHandler(Sony.NP.ErrorCode errorCode = Sony.NP.ErrorCode.Unknown) {
        if (errorCode != Sony.NP.ErrorCode.Success) {
            ResultCode res;
            NPWrapper.Matching.GetLastError(out res);

            if (res.lastError != Sony.NP.ErrorCode.Success) {
                Debug.LogError("Matching Error: " + res.className + ": " + res.lastError + ", sce error 0x" + res.lastErrorSCE.ToString("X8"));
                return res.lastError;
            }
        }

        return errorCode;
    }

    // Friends
    public static Sony.NP.ErrorCode FriendsErrorHandler(Sony.NP.ErrorCode errorCode = Sony.NP.ErrorCode.Unknown) {
        if (errorCode != Sony.NP.ErrorCode.Success) {
            ResultCode res;
            Sony.NP.Friends.GetLastError(out res);

            if (res.lastError != Sony.NP.ErrorCode.Success) {
                Debug.LogError("Friends Error: " + res.className + ": " + res.lastError + ", sce error 0x" + res.lastErrorSCE.ToString("X8"));
                return res.lastError;
            }
        }

        return errorCode;
    }

    // Ranking
    public static Sony.NP.ErrorCode RankingErrorHandler(Sony.NP.ErrorCode errorCode = Sony.NP.ErrorCode.Unknown) {
        if (errorCode != Sony.NP.ErrorCode.Success) {
            ResultCode res;
            NPWrapper.Ranking.GetLastError(out res);

            if (res.lastError != Sony.NP.ErrorCode.Success) {
                Debug.Log("Ranking Error: " + res.className + ": " + res.lastError + ", sce error 0x" + res.lastErrorSCE.ToString("X8"));
                return res.lastError;
            }
        }

        return errorCode;
    }

    // Trophy
    public static Sony.NP.ErrorCode TrophyErrorHandler(Sony.NP.ErrorCode errorCode = Sony.NP.ErrorCode.Unknown) {
        if (errorCode != Sony.NP.ErrorCode.Success) {
            ResultCode res;
            Sony.NP.Trophies.GetLastError(out res);

            if (res.lastError != Sony.NP.ErrorCode.Success) {
                Debug.Log("Trophy Error: " + res.className + ": " + res.lastError + ", sce error 0x" + res.lastErrorSCE.ToString("X8"));
                return res.lastError;
            }
        }

        return errorCode;
    }

    // System
    public static Sony.NP.ErrorCode SystemErrorHandler(Sony.NP.ErrorCode errorCode = Sony.NP.ErrorCode.Unknown) {
        if (errorCode != Sony.NP.ErrorCode.Success) {
            ResultCode res;
            NPWrapper.System.GetLastError(out res);

            if (res.lastError != Sony.NP.ErrorCode.Success) {
                Debug.Log("System Error: " + res.className + ": " + res.lastError + ", sce error 0x" + res.lastErrorSCE.ToString("X8"));
                return res.lastError;
            }
        }

        return errorCode;
    }
}
