/*
 * Tracks one tutorial's progress: it is built from a database record and holds a status, a best
 * score, a lock flag and the exercises its completion unlocks. UpdateScore keeps only improvements
 * and derives the status from the score and completionScore. When the tutorial is completed, it
 * unlocks the listed exercises through the TutorialManager singleton. changed marks unsaved
 * progress and OnSaved clears it. SaveProgress and LoadProgress write and read the same three
 * fields in the same order.
 */
using UnityEngine;
using System.IO;

public class Tutorial {
    public enum Exercise {
        None,
        Dribbling,
        SlowDribbling,
        Shooting,
        ShootLow,
        Cross,
        PowerShot,
        Steal,
        CloseBallControl,
        Pass,
        ShortPass,
        Header,
        Slide,
        Swerve,
        TopSpin,
        FreeKick,
        Formations,
        OfferFriendly,
        PracLonger,
        ee_ball_practice,
        TargetArea,
        FreePractice
        // NOTE: add new values before the last one
    };

    public enum Status {
        None,

        /// <summary>
        /// Locked is -1, so it orders below None (0). UpdateStatus only moves upward, so it can
        /// never set Locked.
        /// </summary>
        Locked = -1,
        Read = 1,               // tutorial page read
        Practiced,              // after free execution
        PracticedWithScore,     // free execution with a score greater than 0
        Completed,              // after skill exercise execution
        CompletedWithScore      // after skill exercise execution with an assigned completion score and greater than 0
    };

    public Exercise ID { get; private set; }
    public Status status { get; private set; }
    public int score { get; private set; }
    public int lastScore { get; private set; }
    public int completionScore { get; private set; }
    public bool hasExercise { get; private set; }

    public string nameKey { get; private set; }
    public string descKey { get; private set; }
    public string exerciseKey { get; private set; }

    public string panelSheet { get; private set; }
    public int panelAnimLength { get; private set; }
    public float panelAnimSpeed { get; private set; }

    public bool changed { get; private set; }
    public bool locked { get; private set; }

    private Exercise[] unlocks;
    int order = 999;

    public Tutorial(TutorialDatabase.TutorialData tut) {
        ID = tut.ID;
        status = Tutorial.Status.None;
        // -99 lies below any score of 0 or more, so the first such UpdateScore counts as an
        // improvement.
        score = -99;
        completionScore = tut.completionScore;
        hasExercise = tut.hasExercise;
        nameKey = tut.nameKey;
        descKey = tut.descriptionKey;
        exerciseKey = tut.exerciseKey;
        panelSheet = tut.panelTexture;
		panelAnimLength = tut.panelSheetFrames;
		panelAnimSpeed = tut.panelSpeed;
        changed = false;
        order = tut.order;
        unlocks = tut.unlocks;
        locked = tut.startLocked;
    }

    public void SaveProgress(BinaryWriter bw) {
        bw.Write((int)status);
        bw.Write(score);
        bw.Write(locked);
    }

    public void LoadProgress(BinaryReader br) {
        // The manager's load loop catches this exception, like any other.
        if (br == null || br.BaseStream.Length <= 0) {
            throw new System.NullReferenceException("Tutorial.LoadProgress : Stream is null or empty");
        }

        status = (Tutorial.Status)br.ReadInt32();
        score = br.ReadInt32();
        locked = br.ReadBoolean();
    }

    /// <summary>
    /// Compares the underlying values. For example, Read (1) to Practiced (2) succeeds, while
    /// Completed to Read returns false and leaves changed untouched.
    /// </summary>
    public bool UpdateStatus(Status newStatus) {
        if (newStatus <= status) {
            return false;
        }

        status = newStatus;

        changed = true;

        return true;
    }

    /// <summary>
    /// lastScore records every attempt, even one that is not an improvement. With completionScore
    /// 100, a score of 80 gives PracticedWithScore and 120 gives CompletedWithScore plus the
    /// unlocks. With completionScore 0, a positive score gives Completed and a score of 0 gives
    /// Practiced.
    /// </summary>
    public bool UpdateScore(int newScore = 0) {
        lastScore = newScore;

        if (newScore <= score) {
            return false;
        }

        score = newScore;

        if (completionScore > 0) {
            if (score >= completionScore) {
                status = Status.CompletedWithScore;
                UnlockNext();
            }
            else {
                status = Status.PracticedWithScore;
            }
        }
        else if (score > 0) {
            status = Status.Completed;
            UnlockNext();
        }
        else {
            status = Status.Practiced;
        }

        changed = true;

        return true;
    }

    public void OnSaved() {
        changed = false;
    }

    /// <summary>
    /// Null entries sort before non-null ones; otherwise tutorials are ordered by ascending order.
    /// </summary>
    public static int SortByOrder(Tutorial t1, Tutorial t2) {
        if (t1 == null) {
            return (t2 == null) ? (0) : (-1);
        }
        else if (t2 == null) {
            return (1);
        }

        return t1.order.CompareTo(t2.order);
    }

    #region Private Methods
    /// <summary>
    /// Clears the lock on each listed exercise the manager knows about and skips unknown IDs. It
    /// does nothing before the manager instance exists.
    /// </summary>
    private void UnlockNext() {
        if (unlocks == null || unlocks.Length <= 0 || TutorialManager._ == null) {
            return;
        }

        foreach (var u in unlocks) {
            var tut = TutorialManager._.GetTutorial(u);
            if (tut != null)
                tut.locked = false;
        }
    }
    #endregion
}
