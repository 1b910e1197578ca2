using System;
using UnityEngine;

/// <summary>
/// The main class for dealing with tournaments in-game. It allows you to create a new tournament, save it to disk, 
/// load from the last save and eventually delete the save data once ended, all through a convenient singleton interface.
/// </summary>
public class CupManager {

    /// <summary>
    /// CupManager instance, singleton pattern.
    /// </summary>
    private static CupManager sm_instance;

    /// <summary>
    /// Cup instance, most of the data is contained and managed via this object.
    /// </summary>
    public Cup cup { get; private set; }
    /// <summary>
    /// Singleton property, allows quick access to manager instance.
    /// </summary>
    public static CupManager instance { get { return _; } }
    public static CupManager _ {
        get {
            // Created lazily on first access; the constructor is private so this is the only
            // instance.
            if (sm_instance == null) sm_instance = new CupManager();
            return sm_instance;
        }
    }
    /// <summary>
    /// Checks whether a cup has been saved to disk.
    /// </summary>
    private bool saveExists = false;

    /// <summary>
    /// Private constructor, the Cup instance is assigned later when a cup is loaded or started.
    /// </summary>
    private CupManager() {
        cup = null;
        saveExists = false;
    }

    /// <summary>
    /// Saves the current cup's data to disk.
    /// </summary>
    /// <param name="onSaveComplete">Callback method to run once the save completes</param>
    /// <returns>True if operation can start, false if the save operation can't run for the current state of the cup</returns>
    public bool SaveCup(Action onSaveComplete = null) {
        // With no cup there is nothing to write, and this still reports true.
        if (cup == null) return true;

        //Prepare callbacks
        Action onComplete = () => {
            saveExists = true;
            if (onSaveComplete != null)
                onSaveComplete();
        };
        Action<SaveSystem.Errors> onError = err => {
            // A failed save marks the save as absent until a later save succeeds.
            saveExists = false;

            DialogBox.MsgType msgType; DialogBox.BoxType actionType; string msgKey;
            if (HandleSaveError(err, out msgKey, out msgType, out actionType)) {

                DialogBox._.SetCallbacks(
                    () => { SaveCup(onComplete); },
                    () => { if (onComplete != null) onComplete(); }
                );

                DialogBox._.content.key = msgKey;
                DialogBox._.Show(msgType, actionType);
            }
        };

        return SaveSystem.SaveCup(cup, onComplete, onError);
    }

    /// <summary>
    /// Loads the current cup's data from disk.
    /// </summary>
    /// <param name="onLoadComplete">Callback method to call when the operation completes without error</param>
    /// <param name="onLoadError">Callback method to call if an error occurs</param>
    public void LoadCup(Action onLoadComplete, Action onLoadError = null) {
        // An in-memory cup takes priority and is returned without touching disk.
        if (cup != null) {
            onLoadComplete();
            return;
        }

        Action<SaveSystem.Errors> onLoadErr = (SaveSystem.Errors err) => {

            DialogBox.MsgType msgType; DialogBox.BoxType actionType; string msgKey;
            if (HandleLoadError(err, out msgKey, out msgType, out actionType)) {
                DialogBox._.SetCallbacks(null, null);
                DialogBox._.content.key = msgKey;
                DialogBox._.Show(msgType, actionType);
            }

            // Runs after the dialog is shown, whatever the error kind.
            saveExists = false;
            if (onLoadError != null)
                onLoadError();
        };

        SaveSystem.LoadCup(br => {
            // An empty or missing stream starts a fresh cup instead of raising a load error.
            if (br == null || br.BaseStream.Length <= 0) StartNewCup();
            else cup = Cup.Deserialise(br);
        }, onLoadComplete, onLoadErr);
    }

    /// <summary>
    /// Delete the old save from disk
    /// </summary>
    public void DeleteCup() {
        Debug.Log("Deleting save");
        SaveSystem.DeleteCupSave();
        this.cup = null;
        this.saveExists = false;
    }

    /// <summary>
    /// Stop cup and check trophy, this will result in the cup save disappearing from the game,
    /// since it no longer reflects a valid or interesting state.
    /// </summary>
    public void FinishCup() {
        if (cup == null) return;
        // The trophy is checked before deletion because DeleteCup clears the cup reference.
        cup.CheckTrophy();
        DeleteCup();
    }

    /// <summary>
    /// Checks whether a serialized <see cref="Cup"/> data exists on disk.
    /// </summary>
    public bool SavedCupExists() {
        // Caches a positive answer so later calls skip the disk query; only DeleteCup or a failure
        // resets it.
        return saveExists = (saveExists || SaveSystem.CupSaveExists());
    }

    /// <summary>
    /// Start a new tournament with the new game flow for team selection.
    /// </summary>
    public void StartNewCup() {
        cup = new Cup();
    }

    #region Helpers

    /// <summary>
    /// Every error maps to a retry-or-skip dialog; unlisted errors keep an empty key with a simple
    /// warning. Always returns true.
    /// </summary>
    public bool HandleSaveError(SaveSystem.Errors err, out string errKey, out DialogBox.MsgType errType, out DialogBox.BoxType errAction) {
        errKey = string.Empty;
        errType = DialogBox.MsgType.Warning;
        errAction = DialogBox.BoxType.Simple;
        switch (err) {
            case SaveSystem.Errors.FILE_CORRUPTED: {
                errKey = "ErrorCorruptedDataSave";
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
                errKey = "ErrorUnexpectedSaving";
                errType = DialogBox.MsgType.Error;
                errAction = DialogBox.BoxType.RetrySkip;
                break;
            }
        }
        return true;
    }

    /// <summary>
    /// Load errors only ever produce a simple dialog with no retry. Always returns true.
    /// </summary>
    public bool HandleLoadError(SaveSystem.Errors err, out string errKey, out DialogBox.MsgType errType, out DialogBox.BoxType errAction) {
        errKey = string.Empty;
        errType = DialogBox.MsgType.Warning;
        errAction = DialogBox.BoxType.Simple;
        switch (err) {
            case SaveSystem.Errors.FILE_CORRUPTED: {
                errKey = "ErrorCorruptedDataLoad";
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
            case SaveSystem.Errors.OUT_OF_MEMORY:
            case SaveSystem.Errors.UNKNOWN_ERROR: {
                errKey = "ErrorUnexpectedLoading";
                errType = DialogBox.MsgType.Error;
                errAction = DialogBox.BoxType.Simple;
                break;
            }
        }
        return true;
    }

    #endregion Helpers

}
