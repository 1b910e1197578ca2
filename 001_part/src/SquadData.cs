/// <summary>
/// The order of a team's squad, as the roster's spots are: index 0 keeps goal, 1 to 10 are the
/// other starters and the rest are the substitutes.
/// </summary>
public class SquadData
{
	public const int Starters = 11;

	public TeamID team { get; private set; }
	public PlayerData[] players { get; private set; }

	/// <summary>
	/// The team's roster in its own spot order; empty for a team without players.
	/// </summary>
	public SquadData(TeamID team) : this(team, DataManager.GetTeamPlayers(team)) { }

	public SquadData(TeamID team, PlayerData[] players)
	{
		this.team = team;
		this.players = players ?? new PlayerData[0];
	}

	public void Swap(int a, int b)
	{
		PlayerData player = players[a];
		players[a] = players[b];
		players[b] = player;
	}
}
