using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Switches the screens of a menu scene. The screens are the INavigable components under this
/// object; the one on show is active, the others inactive. On Start it loads the settings file (as
/// Global does in the match scene), so the menus and the matches they start carry its values, then
/// opens the menu that was open when the last match started, or firstScreen.
/// </summary>
public class MenuScreenManager : MonoBehaviour
{
    public static MenuScreenManager _;

    public ScreenID firstScreen = ScreenID.Main;

    public INavigable current { get; private set; }

    readonly Dictionary<ScreenID, INavigable> screens = new Dictionary<ScreenID, INavigable>();
    readonly HashSet<ScreenID> initialised = new HashSet<ScreenID>();

    void Awake()
    {
        _ = this;
    }

    void Start()
    {
        Configuration.Manager.Deserialise();
        // The screens are put away until opened; each sets itself up the first time it opens,
        // when what it shows exists (the cup's screens need a cup).
        foreach (MonoBehaviour b in GetComponentsInChildren<MonoBehaviour>(true))
        {
            INavigable screen = b as INavigable;
            if (screen == null) continue;
            screens[screen.screenID] = screen;
            b.gameObject.SetActive(false);
        }
        ScreenID last = Configuration.Manager.Data.lastLoadedMenu;
        LoadMenu(screens.ContainsKey(last) ? last : firstScreen, ScreenTransition.None);
    }

    System.Action m_endOfSwitch;
    int m_switchFrame;

    void Update()
    {
        AudioManager._.StepUpdate();
        if (Time.frameCount > m_switchFrame) EndSwitch();
    }

    void EndSwitch()
    {
        System.Action end = m_endOfSwitch;
        m_endOfSwitch = null;
        if (end != null) end();
    }

    /// <summary>
    /// Closes the screen on show and opens the one with this ID; an unknown ID does nothing. The
    /// switch takes a frame whatever the transition.
    /// </summary>
    public void LoadMenu(ScreenID id, ScreenTransition transition)
    {
        EndSwitch();
        INavigable to;
        if (!screens.TryGetValue(id, out to) || to == current) return;
        INavigable from = current;

        if (from != null) from.OnWillClose(to, transition);
        ((MonoBehaviour)to).gameObject.SetActive(true);
        if (initialised.Add(id)) to.Init();
        to.OnWillOpen(from, transition);
        if (NavBar._ != null)
        {
            NavBar._.ControlBackStatus(to);
            NavBar._.Show();
        }
        if (from != null) from.OnSwitchOut(to, transition);
        to.OnSwitchIn(from, transition);
        current = to;
        m_switchFrame = Time.frameCount;
        // The switch ends at the next frame, when its animation (none here) would have played:
        // the objects the screen made on opening have started by then.
        m_endOfSwitch = () =>
        {
            if (from != null)
            {
                from.OnClose(to, transition);
                ((MonoBehaviour)from).gameObject.SetActive(false);
            }
            to.OnOpen(from, transition);
        };
    }

    /// <summary>Returns to the screen that opened the one on show, with the opposite slide.</summary>
    public void GoBack()
    {
        if (current == null || current.menuState == null || current.menuState.from == ScreenID.None) return;
        ScreenTransition back = current.menuState.transitionFrom;
        if (back == ScreenTransition.SlideRight) back = ScreenTransition.SlideLeft;
        else if (back == ScreenTransition.SlideLeft) back = ScreenTransition.SlideRight;
        LoadMenu(current.menuState.from, back);
    }
}
