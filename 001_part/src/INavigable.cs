/// <summary>
/// A menu screen as MenuScreenManager switches it: its ID, the navigation record it keeps, and the
/// calls of a switch, in order: OnWillClose / OnWillOpen at the start, OnSwitchOut / OnSwitchIn
/// once the other screen has arrived or left, OnClose / OnOpen at the end.
/// </summary>
public interface INavigable
{
    ScreenID screenID { get; }
    MenuState menuState { get; }
    void Init();
    void OnWillOpen(INavigable from, ScreenTransition transition = ScreenTransition.None);
    void OnOpen(INavigable from, ScreenTransition transition = ScreenTransition.None);
    void OnWillClose(INavigable to, ScreenTransition transition = ScreenTransition.None);
    void OnClose(INavigable to, ScreenTransition transition = ScreenTransition.None);
    void OnSwitchIn(INavigable from, ScreenTransition transition = ScreenTransition.None);
    void OnSwitchOut(INavigable to, ScreenTransition transition = ScreenTransition.None);
}
