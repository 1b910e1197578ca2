/*
 * Shows one row of a group stats table for a cup slot. RegisterForSlot stores the slot and must
 * run first. LoadData asks the cup which team is in that slot, sets its flag and name key, then
 * calls UpdateData, which copies the slot's stats into the text fields.
 */
using UnityEngine;
using UnityEngine.UI;


public class CupGroupStatsTableItem : MonoBehaviour
{
	[SerializeField] public AnimatedFlagImage 	flag;
	[SerializeField] public LocalizedText 		teamName;
	[SerializeField] public Text 					played;
	[SerializeField] public Text 					won;
	[SerializeField] public Text 					draws;
	[SerializeField] public Text 					lost;
	[SerializeField] public Text 					goalsFor;
	[SerializeField] public Text 					goalsAgainst;
	[SerializeField] public Text 					goalDiff;
	[SerializeField] public Text 					points;

    public CupSlotID slot { get; private set; }

    public void RegisterForSlot(CupSlotID slot)
    {
        this.slot = slot;
    }

	public void LoadData()
	{
		// The team is looked up through the slot on every load, so the row follows the slot rather
		// than a fixed team.
		TeamData team = DataManager.GetTeamData(CupManager.instance.cup.GetTeamBySlot(slot));

		flag.SetAnimationSheet(team.flag);
		// The name is set as a localization key, while the stat fields below get raw numbers as
		// text.
		teamName.key = team.ID.ToString();

        UpdateData();
	}

    public void UpdateData()
    {
        // Stats are read by slot each call, so UpdateData alone refreshes the numbers without
        // touching flag or name.
        CupStats stats = CupManager.instance.cup.GetTeamStatsInSlot(slot);     	
        played.text 	= stats.played.ToString();
        won.text 		= stats.won.ToString();
        draws.text 		= stats.draws.ToString();
        lost.text 		= stats.lost.ToString();
        goalsFor.text 	= stats.goalsFor.ToString();
        goalsAgainst.text = stats.goalsAgainst.ToString();
        goalDiff.text 	  = stats.goalDiff.ToString();
        points.text 	  = stats.points.ToString();  
    }
}
