/*
 * Shows one fixture row: the home and away flag, team name, score and shootout score. LoadData
 * reloads the team visuals only when it is given a different fixture than last time, but it always
 * refreshes the scores.
 */
using UnityEngine;

using UnityEngine.UI;

public class FixtureTableItem : MonoBehaviour
{
    /// <summary>
    /// Holds the last fixture passed in, so the flags and names are not reloaded when the same
    /// fixture comes back.
    /// </summary>
    private Fixture    displayed;

    [Space(5.0f)]
    [SerializeField] public AnimatedFlagImage    homeFlag;
    [SerializeField] public LocalizedText        homeTeam;
    [SerializeField] public LocalizedText        homeScore;
    [SerializeField] public LocalizedText        homeShootoutScore;

    [Space(5.0f)]
    [SerializeField] public AnimatedFlagImage    awayFlag;
    [SerializeField] public LocalizedText        awayTeam;
    [SerializeField] public LocalizedText        awayScore;
    [SerializeField] public LocalizedText        awayShootoutScore;

    public void LoadData(Fixture f)
    {
        // Scores are refreshed outside this branch, so calling again with the same fixture still
        // shows updated results.
        if(f != displayed)
        {
            // team data
            TeamData homeTeamData = DataManager.GetTeamData(f.homeTeam);
            homeFlag.SetAnimationSheet(homeTeamData.flag);
            homeTeam.key = homeTeamData.ID.ToString();

            TeamData awayTeamData = DataManager.GetTeamData(f.awayTeam);
            awayFlag.SetAnimationSheet(awayTeamData.flag);
            awayTeam.key = awayTeamData.ID.ToString();

            // save it so we don't Load data AGAIN, next time this function triggers
            displayed = f;
        }

        // A negative score shows as "-". For example, -1 gives "-" and 2 gives "2".
        homeScore.text = f.homeScore < 0 ? "-" : f.homeScore.ToString();
        awayScore.text = f.awayScore < 0 ? "-" : f.awayScore.ToString();

        // Shootout scores are shown in parentheses; a score of 4 becomes "(4)".
        if(f.playedShootout)
        {                  
            homeShootoutScore.text = string.Format("({0})", f.homeShootoutScore.ToString());
            awayShootoutScore.text = string.Format("({0})", f.awayShootoutScore.ToString());
        }

        // When there was no shootout the labels are hidden; their old text is left in place but
        // not visible.
        homeShootoutScore.gameObject.SetActive(f.playedShootout);
        awayShootoutScore.gameObject.SetActive(f.playedShootout);
    }
}
