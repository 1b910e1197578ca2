/// <summary>
/// Holds five flags that tell which phase a match is in. Each transition method writes all five, so
/// no flag from the phase before it survives a transition. ToString turns the flags into a readable
/// status line.
/// </summary>
public class MatchStatus {

  public bool matchStarted;
  public bool playingSecondHalf;
  public bool playingExtraTime;
  public bool playingPenalties;
  public bool matchEnded;

  public MatchStatus() {
  }

  public void FirstHalf(bool extra = false) {
    matchStarted = true;
    playingSecondHalf = false;
    playingExtraTime = extra;
    playingPenalties = false;
    matchEnded = false;
  }

  /// <summary>
  /// Sets exactly the same flags as FirstHalf, so these fields alone cannot tell half-time apart
  /// from the first half.
  /// </summary>
  public void HalfTime(bool extra = false) {
    matchStarted = true;
    playingSecondHalf = false;
    playingExtraTime = extra;
    playingPenalties = false;
    matchEnded = false;
  }

  public void SecondHalf(bool extra = false) {
    matchStarted = true;
    playingSecondHalf = true;
    playingExtraTime = extra;
    playingPenalties = false;
    matchEnded = false;
  }

  public void EndMatch() {
    matchStarted = true;
    playingSecondHalf = true;
    playingExtraTime = false;
    playingPenalties = false;
    matchEnded = true;
  }

  public void StartShootouts() {
    matchStarted = true;
    playingSecondHalf = false;
    playingExtraTime = false;
    playingPenalties = true;
    matchEnded = false;
  }

  public override string ToString() {
    string s = "MATCH STATUS: ";
    // An ended match reports only that, and a match not yet started stops before the other checks.
    // Otherwise penalties take precedence over the half and extra-time flags.
    if (matchEnded) {
      s += "match ended";
      return s;
    }
    if (matchStarted) {
      s += "started";
    }
    else {
      s += "not yet started";
      return s;
    }
    if (playingPenalties) {
      s += ", playing penalties shootout";
    }
    else {
      if (playingSecondHalf) {
        s += ", playing 2nf half";
      }
      else {
        s += ", playing 1st half";
      }
      if (playingExtraTime) {
        s += " of extra-time";
      }
      else {
        s += " of regular time";
      }
    }
    return s;
  }
}
