/// The menu screens, as MenuScreen.screenID, MenuState and the saved menu states name them.
public enum ScreenID {
	None,
	Disclaimer,
	Main,
	Play,
	PlayType,
	TeamSelection1P,
	TeamSelection2P,
	SquadScreen2P,
	NetPlay,
	Matchmaking,
	TeamSelectionNetplay,
	EuroCupHome,
	TeamSelectionEuroCup,
	EuroCupGroups,
	EuroCupFinals,
	Tutorial,
	Credits
}
