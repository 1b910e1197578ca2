/// Capture the state of a navigation event
public class MenuState {
	public ScreenID from;					// Our previous screen
	public ScreenTransition transitionFrom; // The type of transition we did to move between screens
	public string screenState;				// State data that the incoming screen sent from last time it was on

	public MenuState(ScreenID prev, ScreenTransition prevTransit, string state = "") {
		this.from = prev;
		this.transitionFrom = prevTransit;
		this.screenState = state;
	}

	/// Serialize the manditory content, with the option for the screen to append additional data
	public override string ToString() {
		var strings = new string[] { from.ToString(), transitionFrom.ToString(), screenState };
		// Fields are joined with '|', so a '|' inside screenState splits into extra components on
		// Parse and only the first piece survives.
		return string.Join("|", strings);
	}

	/// Build a menu state from its serialized content
	public static MenuState Parse(string serialized) {
		var components = serialized.Split('|');
		var from = ScreenID.None;
		var transitionFrom = ScreenTransition.None;
		var screenState = string.Empty;
		// Fewer than three components (e.g. an empty string) yields None, None and an empty state
		// instead of throwing.
		if (components.Length >= 3) {
			// Enum.Parse throws if a name no longer exists in the enum.
			from = (ScreenID)System.Enum.Parse(typeof(ScreenID), components[0]);
			transitionFrom = (ScreenTransition)System.Enum.Parse(typeof(ScreenTransition), components[1]);
			screenState = components[2];
		}
		return new MenuState(from, transitionFrom, screenState);
	}
}
