using UnityEngine;

/////////////////////////////////////////////////////////////////////////

public class PlayerDatabase
{
    //----

    public class Player
    {
        /// <summary>
        /// Record identity, kept separate from the shirt number.
        /// </summary>
        public int ID;
        public TeamID team;
        public string fname;
        public string lname;
        public int shirt;
        public string status;
        public string position;
        /// <summary>
        /// Squad spot, held apart from the position text.
        /// </summary>
        public int spot;
        //--
        public float pace;
        public float stamina;
        public float aggression;
        public float resilience;
        public float passing;
        public float shooting;
        public float tackling;
        public float keeping;
    }

    //----

    /// <summary>
    /// Players in each squad: spots 1 to 11 start (spot 1 is the keeper), the rest are the bench.
    /// </summary>
    public const int SquadSize = 16;

    static readonly string[] positions = { "GK", "DF", "DF", "DF", "DF", "MF", "MF", "MF", "MF", "FW", "FW", "GK", "DF", "MF", "MF", "FW" };

    /// <summary>
    /// The rosters: for every team of TeamDatabase, SquadSize players named by team code and shirt
    /// number (shirt = spot), with middling ratings.
    /// </summary>
    public static Player[] data = BuildRosters();

    static Player[] BuildRosters()
    {
        var players = new System.Collections.Generic.List<Player>();
        foreach (TeamDatabase.Team team in TeamDatabase.data)
        {
            for (int spot = 1; spot <= SquadSize; spot++)
            {
                players.Add(new Player()
                {
                    ID = players.Count,
                    team = team.ID,
                    fname = team.countryCode,
                    lname = "Player " + spot,
                    shirt = spot,
                    status = "active",
                    position = positions[spot - 1],
                    spot = spot,
                    pace = .5f,
                    stamina = .5f,
                    aggression = .5f,
                    resilience = .5f,
                    passing = .5f,
                    shooting = .5f,
                    tackling = .5f,
                    keeping = positions[spot - 1] == "GK" ? .5f : .1f,
                });
            }
        }
        return players.ToArray();
    }
}
