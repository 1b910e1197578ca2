using UnityEngine;

/// <summary>
/// One side of a match as the match draws it: the team, its roster in spot order, the kits it
/// wears, its HUD colour and scanner dot, and its crowd textures.
/// </summary>
public class SideTeamData {
	public TeamID ID { get; private set; }
	public PlayerData[] players { get; private set; }
	public Color color { get; private set; }
	public int scannerDotIndex { get; private set; }
	public string playerKit { get; private set; }
	public string keeperKit { get; private set; }
	public string crowdHome { get; private set; }
	public string crowdAway { get; private set; }

	public SideTeamData(TeamData team, ColorScheme colorScheme, ColorID colorID, ColorScheme kitScheme, ColorID kitColorID) {
		ID = team.ID;
		players = DataManager.GetTeamPlayers(team.ID);
		color = DataManager.GetTeamHUDColor(colorID);
		scannerDotIndex = DataManager.GetTeamScannerDotIndex(colorID);
		TeamDatabase.Team raw = DataManager.GetRawTeamData(team.ID);
		bool main = kitScheme == ColorScheme.Main;
		playerKit = main ? raw.playerKitHome : raw.playerKitAway;
		keeperKit = main ? raw.keeperKitHome : raw.keeperKitAway;
		crowdHome = raw.crowdTextureHome;
		crowdAway = raw.crowdTextureAway;
	}

	/// <summary>A side on its own (online), in its main colours.</summary>
	public SideTeamData(TeamData team)
		: this(team, ColorScheme.Main, DataManager.GetRawTeamData(team.ID).mainColor, ColorScheme.Main, DataManager.GetRawTeamData(team.ID).mainColor) {
	}
}
