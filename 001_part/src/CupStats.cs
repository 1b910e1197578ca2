using System;

/// <summary>
/// Summary instance used for calculating points table positions in the knockout phase. Each of such stats represents the results
/// for a team after the group stages.
/// </summary>
public class CupStats : IComparable {

    /// <summary>
    /// Cup reference
    /// </summary>
    public Cup cup { get; private set; }
    /// <summary>
    /// TeamID foor which these results have been calculated.
    /// </summary>
    public TeamID team { get; private set; }
    /// <summary>
    /// Number of fixtures played by this team
    /// </summary>
    public int played { get; private set; }
    /// <summary>
    /// Number of games this team won
    /// </summary>
    public int won { get; private set; }
    /// <summary>
    /// Number of games this team drew, each of those is worth 1 point
    /// </summary>
    public int draws { get; private set; }
    /// <summary>
    /// Number of games this team lost
    /// </summary>
    public int lost { get; private set; }
    /// <summary>
    /// Number of goals scored
    /// </summary>
    public int goalsFor { get; private set; }
    /// <summary>
    /// Number of goals conceded
    /// </summary>
    public int goalsAgainst { get; private set; }
    /// <summary>
    /// Simply a stats property that auto-calculates the difference between goals scored and conceded
    /// </summary>
    public int goalDiff { get { return goalsFor - goalsAgainst; } }
    /// <summary>
    /// Simply a stats property that auto-calculates the conventional points by multiplying victories (3) plus draws (1)
    /// </summary>
    public int points { get { return won * 3 + draws; } }

    /// <summary>
    /// This is the constructor, it requires references of the cup, team and existing fixtures the team already played.
    /// Fixture results are automatically added to stats categories.
    /// </summary>
    public CupStats(Cup cup, TeamID team, Fixture[] fixtures) {
        this.cup = cup;
        this.team = team;

        for (int i = 0; i < fixtures.Length; i++) {
            Fixture fixture = fixtures[i];
            int scored, conceded;
            // Any fixture where this team is not home is counted from the away side, so the array
            // must hold only this team's fixtures.
            if (fixture.homeTeam == team) {
                scored = fixture.homeScore;
                conceded = fixture.awayScore;
            } else {
                scored = fixture.awayScore;
                conceded = fixture.homeScore;
            }
            this.played++;
            // Shootout scores are ignored: a level regulation score counts as a draw worth 1
            // point.
            this.won += scored > conceded ? 1 : 0;
            this.draws += scored == conceded ? 1 : 0;
            this.lost += scored < conceded ? 1 : 0;
            // Unplayed fixtures hold -1 scores, which would be counted as a draw and subtract
            // goals.
            this.goalsFor += scored;
            this.goalsAgainst += conceded;
        }
    }

    /// <summary>
    /// Default comparer for multiple CupStats, ordering them by higher points
    /// </summary>
    public int CompareTo(object obj) {
        // Per IComparable, any instance sorts after null.
        if (obj == null) return 1;
        CupStats other = obj as CupStats;
        // Negated so higher points sort first; for example 7 points before 4.
        return points.CompareTo(other.points) * -1;
    }

    /// <summary>
    /// Explicit comparison method for sorting the Stats Array by points
    /// </summary>
    /// <param name="stats1">Team to compare</param>
    /// <param name="stats2">Team to compare with</param>
    /// <returns>Comparison result</returns>
    public static int SortByPoints(CupStats stats1, CupStats stats2) {
        if (stats1 == null && stats2 == null) return 0;
        // Here a null sorts before any instance, unlike CompareTo.
        if (stats1 == null) return -1;
        if (stats2 == null) return 1;

        // Ties return 0, so points alone do not separate equal teams; goal difference and goals
        // scored need their own sorts.
        return stats1.points.CompareTo(stats2.points) * -1;
    }

    /// <summary>
    /// Explicit comparison method for sorting the Stats Array by goal difference
    /// </summary>
    /// <param name="stats1">Team to compare</param>
    /// <param name="stats2">Team to compare with</param>
    /// <returns>Comparison result</returns>
    public static int SortByGoalDiff(CupStats stats1, CupStats stats2) {
        if (stats1 == null && stats2 == null) return 0;
        if (stats1 == null) return -1;
        if (stats2 == null) return 1;

        return stats1.goalDiff.CompareTo(stats2.goalDiff) * -1;
    }

    /// <summary>
    /// Explicit comparison method for sorting the Stats Array by goalsFor number
    /// </summary>
    /// <param name="stats1">Team to compare</param>
    /// <param name="stats2">Team to compare with</param>
    /// <returns>Comparison result</returns>
    public static int SortByGoalsFor(CupStats stats1, CupStats stats2) {
        if (stats1 == null && stats2 == null) return 0;
        if (stats1 == null) return -1;
        if (stats2 == null) return 1;

        return stats1.goalsFor.CompareTo(stats2.goalsFor) * -1;
    }

    /// <summary>
    /// Display, for debug purposes, stats info
    /// </summary>
    public override string ToString() {
        // Pads the name to 20 characters and each value to 2, keeping rows aligned for debug
        // output.
        string ret = string.Format("{0,20}", team.ToString().ToUpper());
        ret += string.Format(" - {0,3}: {1,2}", "P", played);
        ret += string.Format(" - {0,3}: {1,2}", "W", won);
        ret += string.Format(" - {0,3}: {1,2}", "D", draws);
        ret += string.Format(" - {0,3}: {1,2}", "L", lost);
        ret += string.Format(" - {0,3}: {1,2}", "F", goalsFor);
        ret += string.Format(" - {0,3}: {1,2}", "A", goalsAgainst);
        ret += string.Format(" - {0,3}: {1,2}", "+/-", goalDiff);
        ret += string.Format(" - {0,3}: {1,2}", "Pts", points);
        return ret;
    }
}
