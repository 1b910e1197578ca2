using UnityEngine;

/// <summary>
/// Base implementation for all screens
/// </summary>
public abstract class MenuScreen : MonoBehaviour, INavigable
{
    public Sprite background;

    public abstract ScreenID screenID { get; }
    public abstract MenuState menuState { get; protected set; }
    public abstract string SerialiseState(); // must implement
    public abstract void LoadState(string state); // must implement

    // Override to init manually
    /// <summary>
    /// Optional initialisation method
    /// </summary>
    public virtual void Init() { }

    /// <summary>
    /// Default selected UI element, use firstSelected instead to leave this intact
    /// </summary>
    public virtual KOCursorTarget defaultSelected { get; protected set; }

    /// <summary>
    /// Sent at beginning of Switch animations
    /// </summary>
    public virtual void OnWillOpen(INavigable from, ScreenTransition transition = ScreenTransition.None)
    {
        // Arriving from a screen other than the one this screen last sent the user to counts as a
        // fresh visit, so saved selection is dropped and the referrer is recorded.
        if (from != null && screenID != from.menuState.from)
        {
            LoadState(string.Empty);

            // save navigation state to restore when coming back
            SaveNavigationFrom(from, transition);
        }
        else
        {
            // Coming back from the screen this one opened, or with no referrer, restores the saved
            // selection.
            LoadState(menuState.screenState);
        }

    }

    /// <summary>
    /// Sent after Switch animations
    /// </summary>
    public virtual void OnOpen(INavigable from, ScreenTransition transition = ScreenTransition.None)
    {
        // The last opened screen is stored in the shared configuration data.
        Configuration.Manager.Data.lastLoadedMenu = screenID;

        // start menu music when navigating in menu
        if (screenID != ScreenID.Credits)
        {
            // Main menu music restarts only on first open or when leaving Credits, which plays its
            // own track.
            if (from == null || from.screenID == ScreenID.Credits)
            {
                AudioManager._.PlayMainMenuTrack();
            }
        }
    }

    /// <summary>
    /// Sent at beginning of Switch animations
    /// </summary>
    public virtual void OnWillClose(INavigable to, ScreenTransition transition = ScreenTransition.None)
    {
        // State is captured at the start of closing, while the cursor still points at this
        // screen's selection.
        SaveState();
    }

    /// <summary>
    /// Sent after Switch animations
    /// </summary>
    public virtual void OnClose(INavigable to, ScreenTransition transition = ScreenTransition.None) { }

    /// <summary>
    /// Sent when another screen has left
    /// </summary>
    public virtual void OnSwitchIn(INavigable from, ScreenTransition transition = ScreenTransition.None) { }

    /// <summary>
    /// Sent when another screen arrives
    /// </summary>
    public virtual void OnSwitchOut(INavigable to, ScreenTransition transition = ScreenTransition.None)
    {
    }

    /// <summary>
    /// Take a snapshot of current state
    /// </summary>
    public void SaveState()
    {
        if (menuState != null)
        {
            // Keeps referrer and transition and replaces only the serialised selection.
            menuState = new MenuState(menuState.from, menuState.transitionFrom, SerialiseState());
        }
        else
        {
            // init only if none exists
            menuState = new MenuState(ScreenID.None, ScreenTransition.None, SerialiseState());
        }
    }

    /// <summary>
    /// Store referrer screen in state
    /// </summary>
    public virtual void SaveNavigationFrom(INavigable from, ScreenTransition transition)
    {
        ScreenID fromID = (from == null) ? ScreenID.None : from.screenID;

        SaveNavigationFrom(fromID, transition);
    }

    /// <summary>
    /// Store referrer screen in state
    /// </summary>
    public void SaveNavigationFrom(ScreenID from, ScreenTransition transition)
    {
        // Needs an existing menuState; called on a null state this throws.
        menuState = new MenuState(from, transition, menuState.screenState);
    }
}
