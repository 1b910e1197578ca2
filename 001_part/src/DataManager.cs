using System;
using System.Collections.Generic;
using System.Linq;
using TournamentLoaderEntities;
using Color = UnityEngine.Color;
using Random = UnityEngine.Random;

public class DataManager {

    private static bool sm_loaded = false;

    #region Data Sources

    private static bool sm_changed = false;
    private static Dictionary<TeamID, TeamData> sm_teams = new Dictionary<TeamID, TeamData>();
    private static Dictionary<TeamID, List<PlayerData>> sm_players = new Dictionary<TeamID, List<PlayerData>>();
    private static Dictionary<ColorID, ColorData> sm_hudColors = new Dictionary<ColorID, ColorData>();

    #endregion Data Sources

    #region Team Selection Data

    private static TeamID sm_homeTeam = TeamID.Unknown, sm_awayTeam = TeamID.Unknown;
    public static TeamID homeTeam {
        get { return sm_homeTeam; }
        set {
            // The configuration is written even when the team is unchanged, keeping it in sync.
            Configuration.Manager.Data.homeTeam = value;
            if (value == sm_homeTeam) return;
            sm_homeTeam = value;
            // Changing either side rebuilds both local sides' cached data, since kit clash colours
            // depend on the pair.
            UpdateCachedData(true, false);
            sm_changed = true;
        }
    }
    public static SideTeamData homeTeamData { get; private set; }
    public static TeamID awayTeam {
        get { return sm_awayTeam; }
        set {
            Configuration.Manager.Data.awayTeam = value;
            if (value == sm_awayTeam) return;
            sm_awayTeam = value;
            UpdateCachedData(true, false);
            sm_changed = true;
        }
    }
    public static SideTeamData awayTeamData { get; private set; }

    private static TeamID sm_netplayTeam = TeamID.Unknown;
    public static TeamID netplayTeam {
        get { return sm_netplayTeam; }
        set {
            if (value == sm_netplayTeam) return;
            sm_netplayTeam = value;
            UpdateCachedData(false, true);
            sm_changed = true;
        }
    }
    public static SideTeamData netplayTeamData { get; private set; }

    #endregion Team Selection Data

    /// <summary>
    /// Assess whether data manager is up and ready.
    /// </summary>
    public static bool loaded { get { return sm_loaded; } }

    /// <summary>
    /// Load team data (team logos, kit colors, name), team players (statistics, names, shirt number)
    /// </summary>
    public static void LoadData() {
        // Loading runs once; the dictionaries use Add, which would throw on duplicate keys if run
        // again.
        if (sm_loaded) return;

        //Load team color pairs
        for (int i = 0; i < TeamColors.data.Length; i++) {
            TeamColors.ColorRule pair = TeamColors.data[i];
            if (pair == null) continue;

            // Color IDs must be unique across the color table or Add throws.
            sm_hudColors.Add(pair.ID, new ColorData(pair.mainColor, pair.scannerDot));
        }

        //Load dynamic team info (logo and kits)
        List<TeamData> tmpTeams = new List<TeamData>(TeamDatabase.data.Length);
        for (int i = 0; i < TeamDatabase.data.Length; i++) {
            TeamDatabase.Team teamInfo = TeamDatabase.data[i];
            if (teamInfo == null) continue;

            TeamData team = new TeamData(teamInfo);
            tmpTeams.Add(team);
        }
        // Teams are inserted in localised name order, so GetAllTeamsData returns them
        // alphabetically.
        tmpTeams.Sort((a, b) => a.localisedName.CompareTo(b.localisedName));

        foreach (TeamData team in tmpTeams) {
            sm_teams.Add(team.ID, team);
            sm_players.Add(team.ID, new List<PlayerData>());
        }

        //Load team players
        for (int i = 0; i < PlayerDatabase.data.Length; i++) {
            PlayerDatabase.Player player = PlayerDatabase.data[i];
            // Players whose team is not in the team table are dropped.
            if (player == null || !sm_players.ContainsKey(player.team)) continue;

            PlayerStatVal[] stats = new PlayerStatVal[8];
            stats[0] = new PlayerStatVal("P", player.pace);
            stats[1] = new PlayerStatVal("S", player.stamina);
            stats[2] = new PlayerStatVal("A", player.aggression);
            stats[3] = new PlayerStatVal("R", player.resilience);
            stats[4] = new PlayerStatVal("P", player.passing);
            // Index 7 holds shooting, so the display order is not the assignment order.
            stats[7] = new PlayerStatVal("S", player.shooting); //Change this layout accordingly with font
            stats[5] = new PlayerStatVal("T", player.tackling);
            stats[6] = new PlayerStatVal("K", player.keeping);

            // Spots in the database are 1-based and stored 0-based, so spot 1 becomes 0.
            PlayerData playerHuman = new PlayerData(player.fname, player.lname, player.shirt, player.spot - 1, stats);

            //Add information to team
            sm_players[player.team].Add(playerHuman);
        }
        //Sort by spot
        foreach (TeamData team in tmpTeams) {
            List<PlayerData> teamPlayers = sm_players[team.ID];
            teamPlayers.Sort(PlayerData.SortBySpot);
        }

        //Load last saved configuration
        {
            bool needsSave = false;

            //Store teams for convenience
            sm_homeTeam = SessionData.homeTeam;
            sm_awayTeam = SessionData.awayTeam;
            if (sm_homeTeam == TeamID.Unknown) {
                //Get random from db
                needsSave = true;
                // Random.Range with ints excludes the upper bound, so any index in the list may be
                // chosen.
                sm_homeTeam = tmpTeams[Random.Range(0, tmpTeams.Count)].ID;
            }
            if (sm_awayTeam == TeamID.Unknown) {
                //Get random from db, but != from homeTeam
                needsSave = true;
                // Needs at least two teams; with only one this loop never ends.
                do {
                    sm_awayTeam = tmpTeams[Random.Range(0, tmpTeams.Count)].ID;
                } while (sm_awayTeam == sm_homeTeam);
            }

            sm_netplayTeam = SessionData.netplayTeam;
            if (sm_netplayTeam == TeamID.Unknown) {
                needsSave = true;
                sm_netplayTeam = sm_homeTeam;
            }

            // Assigning through the setters writes the configuration and flags changes, but equal
            // values return early without rebuilding caches.
            homeTeam = sm_homeTeam;
            awayTeam = sm_awayTeam;
            netplayTeam = sm_netplayTeam;

            if (needsSave) SaveChosenTeams(true, true, true);
        }

        sm_loaded = true;
        UnityEngine.Debug.Log("DATA LOADING COMPLETE");
        // The final rebuild covers the case where the setters returned early on unchanged values.
        UpdateCachedData(true, true);
    }

    /// <summary>
    /// Retrieve team and (in the future) player info
    /// </summary>
    /// <param name="teamID">Fetches data for a specific team</param>
    public static TeamDatabase.Team GetRawTeamData(TeamID teamID) {
        for (int i = 0; i < TeamDatabase.data.Length; i++) {
            // Entries are read without a null check, unlike the loading loop.
            if (TeamDatabase.data[i].ID == teamID)
                return TeamDatabase.data[i];
        }
        return null;
    }

    /// <summary>
    /// Fetch all available team options for selection and utility purposes
    /// </summary>
    /// <returns>All cached and loaded team instances</returns>
    public static TeamData[] GetAllTeamsData() {
        return sm_teams.Values.ToArray();
    }

    /// <summary>
    /// Fetch out team object for selection and utility purposes.
    /// </summary>
    /// <param name="teamID">Identifier of the team to query for</param>
    /// <returns>Team object corresponding to this </returns>
    public static TeamData GetTeamData(TeamID teamID) {
        TeamData ret;
        sm_teams.TryGetValue(teamID, out ret);
        return ret;
    }

    /// <summary>
    /// Fetch players from specified team. Result is sorted by player spot.
    /// </summary>
    public static PlayerData[] GetTeamPlayers(TeamData team) {
        return GetTeamPlayers(team.ID);
    }

    /// <summary>
    /// Fetch players from specified team. Result is sorted by player spot.
    /// </summary>
    public static PlayerData[] GetTeamPlayers(TeamID teamID) {
        List<PlayerData> ret = null;
        sm_players.TryGetValue(teamID, out ret);
        // A copy is returned, so callers cannot alter the cached list; unknown teams give null.
        return ret == null ? null : ret.ToArray();
    }

    /// <summary>
    /// Fetch specific player for team through kit number
    /// </summary>
    public static PlayerData GetPlayerData(TeamID teamID, int kitNumber) {
        List<PlayerData> team = null;
        sm_players.TryGetValue(teamID, out team);
        return team == null ? null : team.Find(player => player.kitNumber == kitNumber);
    }

    /// <summary>
    /// Recalculates and refreshes data cache depending on the current combinated schemes
    /// </summary>
    private static void UpdateCachedData(bool local, bool netplay) {
        // Both local sides must be known together, since colours are resolved as a pair.
        if ((local && (homeTeam == TeamID.Unknown || awayTeam == TeamID.Unknown)) || (netplay && netplayTeam == TeamID.Unknown)) throw new Exception("[DataManager] invalid TeamID while updating teams cached data");

        //In-Game data
        if (local) {
            TeamDatabase.Team homeTeamInfo = GetRawTeamData(homeTeam);
            TeamDatabase.Team awayTeamInfo = GetRawTeamData(awayTeam);

            ColorScheme homeColSche, awayColSche;
            ColorID homeColID, awayColID;
            ColorScheme homeKitColSche, awayKitColSche;
            ColorID homeKitColID, awayKitColID;

            // Colours are chosen for both teams at once so home and away kits do not clash.
            KitClashTester.GetTeamsColors(
                homeTeamInfo, awayTeamInfo,
                out homeColSche, out homeColID, out awayColSche, out awayColID,
                out homeKitColSche, out homeKitColID, out awayKitColSche, out awayKitColID);

            homeTeamData = new SideTeamData(GetTeamData(homeTeam), homeColSche, homeColID, homeKitColSche, homeKitColID);
            awayTeamData = new SideTeamData(GetTeamData(awayTeam), awayColSche, awayColID, awayKitColSche, awayKitColID);
        }

        //Netplay data
        if (netplay) {
            TeamData netplayTeamInfo = GetTeamData(sm_netplayTeam);
            netplayTeamData = new SideTeamData(netplayTeamInfo);
        }
    }

    public static Color GetTeamHUDColor(ColorID colorID) {
        ColorData colors;
        if (sm_hudColors.TryGetValue(colorID, out colors))
            return colors.hud;
        // Unknown colour IDs fall back to white rather than failing.
        return Color.white;
    }

    public static int GetTeamScannerDotIndex(ColorID colorID) {
        ColorData colors;
        if (sm_hudColors.TryGetValue(colorID, out colors))
            return colors.scannerDot;
        // Unknown colour IDs fall back to scanner dot index 0.
        return 0;
    }

    /// <summary>
    /// Save team IDs for both sides, if IDs are not valid these will be discarded and not saved (only valid ones).
    /// </summary>
    /// <returns>False if changes can't be saved, true the opposite</returns>
    public static bool SaveChosenTeams(bool home, bool away, bool netplay, Action onComplete = null) {
        // Requesting nothing counts as failure, yet the callback still runs.
        if (!home && !away && !netplay) {
            if (onComplete != null) onComplete();
            return false;
        }
        // With no changes nothing is written, but the callback still runs and true is returned.
        if (!sm_changed) {
            if (onComplete != null) onComplete();
            return true;
        }

        if (home) SessionData.homeTeam = homeTeam;
        if (away) SessionData.awayTeam = awayTeam;
        if (netplay) {
            UnityEngine.Debug.Log("Saving netplay team " + netplayTeam);
            SessionData.netplayTeam = netplayTeam;
        }

        SessionData.Save(onComplete);

        // The flag is cleared when the save starts, not when it completes.
        sm_changed = false;
        return true;
    }

    /// <summary>
    /// Try to load team IDs for both sides, if IDs are not valid these will be discarded and not load (only valid ones).
    /// </summary>
    public static void LoadFavoriteTeams(bool home, bool away, bool netplay) {
        if (!home && !away && !netplay)
            return;

        if (home) {
            TeamID homeFav = SessionData.homeTeam;
            // Unknown or unchanged favourites are skipped so the setter does not rebuild caches.
            if (homeFav != TeamID.Unknown && homeFav != homeTeam)
                homeTeam = homeFav;
        }
        if (away) {
            TeamID awayFav = SessionData.awayTeam;
            if (awayFav != TeamID.Unknown && awayFav != awayTeam)
                awayTeam = awayFav;
        }
        if (netplay) {
            TeamID netFav = SessionData.netplayTeam;
            if (netFav != TeamID.Unknown && netFav != netplayTeam)
                netplayTeam = netFav;
        }
    }
}

/// <summary>
/// Packages a team's hud color and scanner dots color into a single object for convenient caching.
/// </summary>
public class ColorData {
    public ColorData(string hudColorStr, int scannerDotIndex) {
        Color tmpHUDColor;
        // An unparsable HTML colour string falls back to white.
        this.hud = UnityEngine.ColorUtility.TryParseHtmlString(hudColorStr, out tmpHUDColor) ? tmpHUDColor : Color.white;
        this.scannerDot = scannerDotIndex;
    }
    public Color hud { get; private set; }
    public int scannerDot { get; private set; }
}
