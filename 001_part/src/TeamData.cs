using UnityEngine;

/// <summary>A team as the menus show it: its ID, its name in the current language and its flag.</summary>
public class TeamData {
	public TeamID ID { get; private set; }
	public string localisedName { get; private set; }
	public Texture2D flag { get; private set; }

	public TeamData(TeamDatabase.Team team) {
		ID = team.ID;
		localisedName = LocalizationManager._ != null ? LocalizationManager._.GetLocalizedText(team.ID.ToString()) : team.name;
		flag = ResourcesLoader.LoadFlag(team.flagTexture);
	}
}
