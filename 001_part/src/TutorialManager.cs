/*
 * Keeps a singleton that owns one Tutorial per database entry, sorted by order, and persists their
 * progress through SaveSystem. Init creates the instance, records every ID and starts Load. Load
 * hands an existing save to Deserialise, or finishes at once when there is nothing to load.
 * loadingFailed starts true and is cleared on success, while dataLoaded is set at the end either
 * way. Save skips writing when no tutorial has changes; on a save error it shows a dialog whose
 * retry calls Save again. The save layout is a version header, a count, then for each tutorial its
 * ID followed by status, score and lock flag.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

public class TutorialManager : ISavable {
    /// <summary>
    /// Marker passed to SaveSystem's version helpers to tag tutorial saves.
    /// </summary>
    private const int VERSION_TOKEN = 0xF00FBAF;
    private const string CURRENT_VERSION = "1.0";

    private static TutorialManager instance;

    List<Tutorial> m_exercises;

    private TutorialManager() {
        m_exercises = new List<Tutorial>();
        foreach (var tut in TutorialDatabase.tutorialsData) {
            m_exercises.Add(new Tutorial(tut));
        }

        m_exercises.Sort(Tutorial.SortByOrder);
    }

    public static TutorialManager _ {
        get { return instance; }
    }

    public static bool dataLoaded {
        get; private set;
    }

    public static bool loadingFailed {
        get; private set;
    }

    public static Tutorial.Exercise[] allExercisesID {
        get; private set;
    }

    private static bool initialized {
        get { return (instance != null); }
    }

    private static bool changed {
        get { return instance != null ? (instance.HasAnyTutorialChanges()) : (false); }
    }

    public static bool completed {
        get {
            if (!initialized || instance == null) {
                return false;
            }

            return instance.HasAnyCompletedExercise();
        }
    }

    /// <summary>
    /// A repeated call only invokes onLoaded and does not reload. On the first call, onLoaded runs
    /// when Load finishes, which can be later through SaveSystem's callbacks.
    /// </summary>
    public static void Init(Action onLoaded = null) {
        if (initialized) {
            if (onLoaded != null)
                onLoaded();
            return;
        }

        Debug.Log("Initializing Tutorial Manager");
        instance = new TutorialManager();

        // store all exercise IDs
        allExercisesID = new Tutorial.Exercise[instance.m_exercises.Count];
        int c = 0;
        foreach (var tut in instance.m_exercises) {
            allExercisesID[c++] = tut.ID;
        }

        // Stays true until one of Load's callbacks reports success, so it must be set before Load
        // starts.
        loadingFailed = true;
        dataLoaded = false;
        Load(onLoaded);
    }

    public byte[] Serialise() {
        MemoryStream mstream = new MemoryStream();
        using (BinaryWriter bw = new BinaryWriter(mstream)) {
            Serialise(bw);

            // GetBuffer returns the stream's internal array, which can extend past the written
            // bytes. Deserialise reads only count entries, so any tail is not parsed.
            return (mstream.GetBuffer());
        }
    }

    /// <summary>
    /// The order must match Deserialise: version header, count, then each ID followed by that
    /// tutorial's SaveProgress fields.
    /// </summary>
    public void Serialise(BinaryWriter bw) {
        SaveSystem.WriteVersion(VERSION_TOKEN, CURRENT_VERSION, bw);

        bw.Write(m_exercises.Count);
        foreach (var tutorial in m_exercises) {
            bw.Write((int)tutorial.ID);

            tutorial.SaveProgress(bw);
        }
    }

    public void OnSaved() {
        foreach (var tutorial in m_exercises) {
            tutorial.OnSaved();
        }
    }

    private void Deserialise(BinaryReader br) {
        // A null or empty stream leaves every tutorial at its database defaults.
        if (br == null || br.BaseStream.Length <= 0) {
            return;
        }

        if (m_exercises == null) {
            m_exercises = new List<Tutorial>();
            foreach (var tut in TutorialDatabase.tutorialsData) {
                m_exercises.Add(new Tutorial(tut));
            }
        }

        string loadedVersion = SaveSystem.ReadVersion(VERSION_TOKEN, br);
        // Without a version header, the stream is rewound so the data is read from its start as
        // the count.
        if (string.IsNullOrEmpty(loadedVersion)) {
            Debug.Log("Tutorial save has no save version.");
            br.BaseStream.Seek(0, SeekOrigin.Begin);
        }
        else {
            Debug.Log("Tutorial save version is " + loadedVersion + ", current is " + CURRENT_VERSION);
        }

        // The count is read outside the try block, so a stream that ends here throws to the
        // caller.
        int count = br.ReadInt32();
        try {
            for (; count > 0; --count) {
                var exercise = (Tutorial.Exercise)br.ReadInt32();

                var tutorial = GetTutorial(exercise);
                // An unknown ID ends loading through the catch below. Tutorials read before it
                // keep their loaded values, and the rest keep their defaults.
                if (tutorial == null) {
                    throw new Exception("No tutorial with the ID [" + exercise + "] could be found in the manager");
                }

                tutorial.LoadProgress(br);
            }
        }
        catch {
            Debug.LogWarning("An error occured while deserialising tutorial progress data. Default values will be used.");
        }
    }
    
    /// <summary>
    /// Throws if Init has not run. When nothing changed, it runs the callback and returns true
    /// without writing; otherwise it returns SaveTutorial's result.
    /// </summary>
    public static bool Save(System.Action onSaveComplete = null) {
        if (!initialized) {
            throw new System.NotSupportedException("Saving a TutorialManager instance that is not initialized");
        }

        if (!changed) {
            if (onSaveComplete != null)
                onSaveComplete();

            return (true);
        }

        Action<SaveSystem.Errors> onError = (err) => { 
            DialogBox.MsgType msgType;
            DialogBox.BoxType boxType;
            string errKey;

            if (HandleSaveError(err, out errKey, out msgType, out boxType)) {
                // Retry calls Save again with the same callback. Skip or cancel only runs the
                // callback, so the changed flags stay set and a later Save writes again.
                DialogBox.@_.SetCallbacks(() => { Save(onSaveComplete); }, /*onSkipOrCancelCallback = */() => { if (onSaveComplete != null) { onSaveComplete(); } });
                DialogBox.@_.content.key = errKey;
                DialogBox.@_.Show(msgType, boxType);
            }
        };

        return SaveSystem.SaveTutorial(instance, onSaveComplete, onError);
    }

    public static void Load(System.Action onLoaded = null) {
        // Goes through SaveSystem when a tutorial save exists or when SaveSystem is busy;
        // otherwise it completes at once as a successful empty load.
        if (SaveSystem.IsBusy || SaveSystem.TutorialSaveExists()) {
            SaveSystem.LoadTutorial(
                (br) => {
                    // Both flags are set before Deserialise. Because Deserialise catches its own
                    // errors, a partly read save still counts as loaded.
                    loadingFailed = false;
                    dataLoaded = true;
                    instance.Deserialise(br);
                }, onLoaded, 
                (err) => {
                    // This callback also receives NONE, which counts as success. Any other code is
                    // kept for ShowLoadingError.
                    if (err != SaveSystem.Errors.NONE) {
                        loadingError = err;
                        Debug.Log("Encountered error while loading Tutorial data (" + loadingError + ")");
                    }
                    else {
                        loadingFailed = false;
                    }
                    dataLoaded = true;

                    if (onLoaded != null)
                        onLoaded();
                }
            );
        }
        else {
            loadingFailed = false;
            dataLoaded = true;

            if (onLoaded != null)
                onLoaded();
        }
    }

    /// <summary>
    /// Always shows a Simple box whatever box type HandleLoadError picks, then clears
    /// loadingFailed.
    /// </summary>
    public static void ShowLoadingError() {
        DialogBox.MsgType msgType;
        DialogBox.BoxType boxType;
        string errKey;

        if (HandleLoadError(loadingError, out errKey, out msgType, out boxType)) {
            DialogBox.@_.SetCallbacks(null, null);
            DialogBox.@_.content.key = errKey;
            DialogBox.@_.Show(msgType, DialogBox.BoxType.Simple);
        }

        loadingFailed = false;
    }

    /// <summary>
    /// Maps a save error to a localization key, message type and box type. Errors not listed keep
    /// an empty key with Warning and Simple. Returns true in every case.
    /// </summary>
    public static bool HandleSaveError(SaveSystem.Errors err, out string errKey, out DialogBox.MsgType errType, out DialogBox.BoxType errAction) {
        errKey = string.Empty;
        errType = DialogBox.MsgType.Warning;
        errAction = DialogBox.BoxType.Simple;

        switch (err) {
            case SaveSystem.Errors.FILE_CORRUPTED: {
                    errKey = "ErrorCorruptedTutorialSaving";
                    errType = DialogBox.MsgType.Error;
                    errAction = DialogBox.BoxType.RetrySkip;
                    break;
                }

            case SaveSystem.Errors.INVALID_USER: {
                    errKey = "ErrorInvalidUserSave";
                    errType = DialogBox.MsgType.Warning;
                    errAction = DialogBox.BoxType.RetrySkip;
                    break;
                }

            case SaveSystem.Errors.OUT_OF_MEMORY: {
                    errKey = "ErrorStorageOutOfSpace";
                    errType = DialogBox.MsgType.Error;
                    errAction = DialogBox.BoxType.RetrySkip;
                    break;
                }

            case SaveSystem.Errors.FILE_NOT_FOUND:
            case SaveSystem.Errors.UNKNOWN_ERROR: {
                    errKey = "ErrorUnexpectedTutorialSaving";
                    errType = DialogBox.MsgType.Error;
                    errAction = DialogBox.BoxType.RetrySkip;
                    break;
                }
        }

        return (true);
    }

    public static bool HandleLoadError(SaveSystem.Errors err, out string errKey, out DialogBox.MsgType errType, out DialogBox.BoxType errAction) {
        errKey = string.Empty;
        errType = DialogBox.MsgType.Warning;
        errAction = DialogBox.BoxType.Simple;

        switch (err) {
            case SaveSystem.Errors.FILE_CORRUPTED: {
                    errKey = "ErrorCorruptedTutorialLoading";
                    errType = DialogBox.MsgType.Error;
                    errAction = DialogBox.BoxType.Simple;
                    break;
                }

            case SaveSystem.Errors.FILE_NOT_FOUND: {
                    errKey = "ErrorFileNotFound";
                    errType = DialogBox.MsgType.Warning;
                    errAction = DialogBox.BoxType.Simple;
                    break;
                }

            case SaveSystem.Errors.INVALID_USER: {
                    errKey = "ErrorInvalidUserLoad";
                    errType = DialogBox.MsgType.Warning;
                    errAction = DialogBox.BoxType.Simple;
                    break;
                }

            case SaveSystem.Errors.UNKNOWN_ERROR:
            case SaveSystem.Errors.OUT_OF_MEMORY: {
                    errKey = "ErrorUnexpectedTutorialLoading";
                    errType = DialogBox.MsgType.Error;
                    errAction = DialogBox.BoxType.Simple;
                    break;
                }
        }

        return (true);
    }

    public Tutorial GetTutorial(Tutorial.Exercise type) {
        return m_exercises.Find((Tutorial t) => { return t.ID == type; });
    }

    /// <summary>
    /// Returns false for a missing or locked tutorial. Otherwise the result does not depend on
    /// whether the score improved. It is false for FreePractice, for ShortPass when this attempt is
    /// below completionScore, and for PowerShot when this attempt scored 0; it is true for
    /// everything else.
    /// </summary>
    public bool UpdateExerciseScore(Tutorial.Exercise type, int score = 0) {
        var tutorial = GetTutorial(type);
        if (tutorial == null || tutorial.locked) {
            return false;
        }

        tutorial.UpdateScore(score);

        return (type != Tutorial.Exercise.FreePractice &&
                !(type == Tutorial.Exercise.ShortPass && GetTutorial(type).lastScore < GetTutorial(type).completionScore) &&
                !(type == Tutorial.Exercise.PowerShot && GetTutorial(type).lastScore == 0));
    }

    public bool HasAnyTutorialChanges() {
        if (m_exercises == null || m_exercises.Count <= 0) {
            return (false);
        }

        return (m_exercises.Exists((Tutorial t) => { return t.changed; }));
    }

    /// <summary>
    /// Returns the first unlocked tutorial in display order whose status is below Read, which means
    /// None or Locked.
    /// </summary>
    public Tutorial GetMostRelevant() {
        if (m_exercises == null || m_exercises.Count <= 0) {
            return null;
        }

        return m_exercises.Find((t) => { return !t.locked && t.status < Tutorial.Status.Read; });
    }

    /// <summary>
    /// Gives every tutorial that has an exercise a score one past its completionScore, whatever its
    /// lock flag. Each such tutorial becomes completed and unlocks its followers; with
    /// completionScore 0, a score of 1 yields Completed. A tutorial whose best score is already
    /// that high is left as it is.
    /// </summary>
    public static void CompleteAllTutorials() {
        if (!initialized || instance.m_exercises == null || instance.m_exercises.Count <= 0) {
            return;
        }

        foreach (var exercise in instance.m_exercises) {
            if (!exercise.hasExercise)
                continue;

            exercise.UpdateScore(exercise.completionScore + 1);
        }
    }

    public bool HasAnyCompletedExercise() {
        if (m_exercises == null || m_exercises.Count <= 0) {
            return (false);
        }

        // Compares with Completed by value, so CompletedWithScore also counts.
        return m_exercises.Find((t) => { return t.hasExercise && t.status >= Tutorial.Status.Completed; }) != null;
    }

    /// <summary>
    /// Starts as UNKNOWN_ERROR, so ShowLoadingError before any recorded failure shows the
    /// unexpected-error message.
    /// </summary>
    private static SaveSystem.Errors loadingError = SaveSystem.Errors.UNKNOWN_ERROR;
}
