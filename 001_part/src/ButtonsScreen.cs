using UnityEngine;

/// <summary>
/// Base class for buttons based menu screens
/// </summary>
public abstract class ButtonsScreen : MenuScreen1P
{
    /// <summary>
    /// Define the list of menu buttons in the hierarchy
    /// </summary>
    public MenuButtonList buttonsList { get; protected set; }

    /// <summary>
    /// Initialises UI for this screen
    /// </summary>
    public override void Init()
    {
        // Runs the shared screen setup before the lists are toggled, so this screen's own list
        // setup comes last.
        base.Init();

        // disable all lists in the hierarchy but one
        MenuButtonList[] lists = gameObject.GetComponentsInChildren<MenuButtonList>();
        // Every list found is switched off first, so exactly one list is active once the loop
        // ends.
        foreach (MenuButtonList list in lists)
        {
            list.gameObject.SetActive(false);
        }

        // assume we want the first one if multiple found
        buttonsList = lists[0];
        // With no list in the hierarchy, lists[0] throws, so a subclass screen needs at least one
        // MenuButtonList child.
        buttonsList.gameObject.SetActive(true);

        // update selectable as this was not available at bake or show time (because list was not active)
        defaultSelected = buttonsList.transform.GetChild(0).GetComponent<KOCursorTarget>();
    }

    /// <summary>
    /// Smoothly cross-fade from another list to this one
    /// </summary>
    public void FadeFrom(ButtonsScreen from, float duration, float delay, System.Action onComplete)
    {
        // Does nothing when either screen has no list, so onComplete is never called in that case.
        if (buttonsList == null || from == null || from.buttonsList == null) return;

        // move the old list to the same parent
        from.buttonsList.transform.SetParent(buttonsList.transform.parent, true);

        // instant cross-fade if no duration
        if (duration <= 0)
        {
            // With zero or negative duration the swap happens at once and onComplete runs right
            // away.
            from.buttonsList.canvasGrp.alpha = 0;
            buttonsList.canvasGrp.alpha = 1;

            if (onComplete != null) onComplete();
        }
        else
        {
            // start fade-out
            from.buttonsList.canvasGrp.alpha = 1;
            // Starting alphas are forced to 1 and 0 so the tweens run from a known state.
            buttonsList.canvasGrp.alpha = 0;

            LeanTween.alphaCanvas(from.buttonsList.canvasGrp, 0f, duration).setEase(LeanTweenType.easeInOutQuad);

            LTDescr newTween = LeanTween.alphaCanvas(buttonsList.canvasGrp, 1f, duration);
            // Only the fade-in is delayed; the fade-out starts at once, so a delay leaves a moment
            // where both lists are dim.
            if (delay > 0f) newTween.setDelay(delay);
            newTween.setEase(LeanTweenType.easeInOutQuad);
            // The old list is destroyed only when the fade-in ends, so it stays visible during the
            // whole cross-fade.
            newTween.setOnComplete(() =>
            {
                // delete old list
                Destroy(from.buttonsList.gameObject);

                if (onComplete != null) onComplete();
            });
        }
    }

    /// <summary>
    /// Reset NavBar labels and normalise button sizes
    /// </summary>
    public override void OnSwitchIn(INavigable from, ScreenTransition transition = ScreenTransition.None)
    {
        // reset NavBar labels until async operations return
        if (NavBar._ != null)
        {
            // Labels are cleared before the base call so stale actions from the previous screen
            // are not shown.
            NavBar._.primaryActionButton.Set(string.Empty);
            NavBar._.secondaryActionButton.Set(string.Empty);
        }

        // force all buttons in the list to the same size
        buttonsList.NormalizeButtonsSizes();

        // Buttons are sized before the base call so the cursor lands on buttons that already have
        // their final sizes.
        base.OnSwitchIn(from, transition);
    }

    /// <summary>
    /// Extract the currently selected option
    /// </summary>
    public override string SerialiseState()
    {
        // If Player1 has no selection, the previously saved state is kept rather than being
        // overwritten.
        KOCursorTarget selectedTarget = KOCursorManager._.GetSelected(InputSource.Player1);
        if (selectedTarget != null)
        {
            // Defaults to 0, the first list button, when the selection is neither a list child nor
            // a NavButton.
            int id = 0;

            // check if target is a buttonsList child
            if (selectedTarget.transform.parent == buttonsList.transform)
            {
                // nice match!
                id = selectedTarget.transform.GetSiblingIndex();
            }
            else
            {
                // look for any navBtn
                NavButton nav = selectedTarget.GetComponent<NavButton>();
                if (nav != null)
                {
                    // NavButtons are stored as negative ids so they cannot clash with list
                    // indexes; nav type 2 becomes "-2". A nav type of 0 gives "0" and reads back
                    // as list button 0.
                    id = ((int)nav.navType) * -1;
                }
            }

            return id.ToString();
        }
        else
        {
            // Null menuState gives an empty string, which LoadState treats as "use
            // defaultSelected".
            return (menuState != null) ? menuState.screenState : string.Empty;
        }
    }

    /// <summary>
    /// Load and resume selected option
    /// </summary>
    /// <param name="state"></param>
    public override void LoadState(string state)
    {
        int firstSelectedIndex = 0;

        // Empty or non-numeric state fails to parse and falls through to defaultSelected.
        if (int.TryParse(state, out firstSelectedIndex))
        {
            // A negative id turns back into a NavButtonType; "-2" selects the NavBar button of
            // type 2.
            if (firstSelectedIndex < 0)
            {
                // extract desired NavButton
                NavButtonType btnType = (NavButtonType)(firstSelectedIndex * -1);
                firstSelected = NavBar._.GetButton(btnType).cursorTarget;
            }
            else if (buttonsList != null && firstSelectedIndex < buttonsList.transform.childCount)
            {
                Transform selectable = buttonsList.transform.GetChild(firstSelectedIndex);
                firstSelected = selectable.gameObject.GetComponent<KOCursorTarget>();
            }
        }

        // revert to default if our calculation didn't go through
        if (firstSelected == null) firstSelected = defaultSelected;
    }
}
