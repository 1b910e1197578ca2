using UnityEngine;

/// <summary>
/// Base class for single-player menu screens
/// </summary>
public abstract class MenuScreen1P : MenuScreen
{
    /// <summary>
    /// First selectable UI element when opening, defaulted to defaultSelected if not set
    /// </summary>
    public virtual KOCursorTarget firstSelected { get; protected set; }

    /// <summary>
    /// The cursor is turned off before the base saves state, so SerialiseState may find nothing
    /// selected and fall back to the stored state.
    /// </summary>
    public override void OnWillClose(INavigable to, ScreenTransition transition = ScreenTransition.None)
    {
        // deactivate Player1 cursor
        if (KOCursorManager._ != null)
        {
            KOCursorManager._.DeactivateCursor(InputSource.Player1);
        }

        base.OnWillClose(to, transition);
    }

    public override void OnOpen(INavigable from, ScreenTransition transition = ScreenTransition.None)
    {
        // Base runs first so music and the last-menu record are set before the cursor moves.
        base.OnOpen(from, transition);

        // restore selected cursor target
        if (KOCursorManager._ != null && firstSelected != null)
        {
            // Nothing is selected if firstSelected is null; subclasses are expected to set it in
            // LoadState.
            KOCursorManager._.SetSelected(firstSelected, InputSource.Player1, true);
        }
    }
}
