/*
 * Holds one leaderboard entry. Assigning AvatarUrl stores the value and then raises
 * AvatarUrlUpdated with it. missingAvatar stays true until any URL, even an empty string, has been
 * assigned.
 */
using UnityEngine;

public class RankModel {
    private string _avatarUrl;

    public RankModel(int rank) {
    }

    public string OnlineId {
        get; private set;
    }

    public int Rank {
        get; private set;
    }

    public ulong Score {
        get; private set;
    }

    public string AvatarUrl {
        get { return _avatarUrl; }
        set {
            _avatarUrl = value;
            if (AvatarUrlUpdated != null) {
                AvatarUrlUpdated(value);
            }
        }
    }

    public System.Action<string> AvatarUrlUpdated {
        get; set;
    }

    public bool missingAvatar {
        get { return _avatarUrl == null; }
    }

    public void RequestAvatar() {
    }
}
