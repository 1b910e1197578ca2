using UnityEngine;

/// <summary>
/// Base class for two-player local menu screens
/// </summary>
public abstract class MenuScreen2P : MenuScreen
{
    /// <summary>
    /// First player cursor selectable UI element when opening, defaulted to defaultSelected if not set
    /// </summary>
    public virtual KOCursorTarget firstSelectedP1 { get; protected set; }
    /// <summary>
    /// Second player cursor selectable UI element when opening, defaulted to defaultSelected if not set
    /// </summary>
    public virtual KOCursorTarget firstSelectedP2 { get; protected set; }

    public override void OnOpen(INavigable from, ScreenTransition transition = ScreenTransition.None)
    {
        // Base runs first, then each player's cursor is placed on its own target.
        base.OnOpen(from, transition);

        // restore selected cursor target
        if (KOCursorManager._ != null && firstSelectedP1 != null)
        {
            KOCursorManager._.SetSelected(firstSelectedP1, InputSource.Player1, true);
        }

        if (KOCursorManager._ != null && firstSelectedP2 != null)
        {
            // Player2 is restored separately so a missing P2 target does not stop P1 from being
            // restored.
            KOCursorManager._.SetSelected(firstSelectedP2, InputSource.Player2, true);
        }
    }

    /// <summary>
    /// Both cursors are turned off before state is saved, as in the one-player screen.
    /// </summary>
    public override void OnWillClose(INavigable to, ScreenTransition transition = ScreenTransition.None)
    {
        // deactivate cursors
        if (KOCursorManager._ != null)
        {
            KOCursorManager._.DeactivateCursor(InputSource.Player1);
            KOCursorManager._.DeactivateCursor(InputSource.Player2);
        }

        base.OnWillClose(to, transition);
    }
}
