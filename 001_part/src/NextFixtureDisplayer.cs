/*
 * Shows the next match: a phase label, a group letter for group matches, and each side's team name
 * and control. A null fixture shows the "NoMoreMatches" key with dashes for the teams. After each
 * load, the EnsureSymmetry coroutine measures both columns and pads the narrower one so the two
 * end up the same width.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// displays which fixture is about to happen next
/// </summary>
public class NextFixtureDisplayer : MonoBehaviour
{
    [Space(5.0f)]
    [SerializeField] public LocalizedText group;
    [SerializeField] public LocalizedText groupLetter;

    [Space(5.0f)]
    [SerializeField] public RectTransform homeColumn;
    [SerializeField] public LocalizedText homeTeam;
    [SerializeField] public LocalizedText homeControl;

    [Space(5.0f)]
    [SerializeField] public RectTransform awayColumn;
    [SerializeField] public LocalizedText awayTeam;
    [SerializeField] public LocalizedText awayControl;

    public void LoadData(Fixture f)
    {
        if(f != null)
        {
            TeamData homeTeamData = DataManager.GetTeamData(f.homeTeam);
            TeamData awayTeamData = DataManager.GetTeamData(f.awayTeam);
  
            // The group letter is shown only for Selection and GroupStage fixtures; knockout
            // phases hide it.
            groupLetter.gameObject.SetActive(f.phase == CupPhase.Selection || f.phase == CupPhase.GroupStage);

            switch(f.phase)
            {
                // A phase not listed in this switch leaves group.key with its previous value.
                case CupPhase.Selection: case CupPhase.GroupStage:
                {
                    group.key = "EuroCupGroup";
                    // The group is worked out from the home team's slot.
                    groupLetter.text = CupManager.instance.cup.GetGroupFromSlot(f.homeSlot).ToString();
                    break;
                }

                case CupPhase.RoundOf16:
                {
                    group.key = "Finals8th";
                    break;
                }
                    
                case CupPhase.QuarterFinals:
                {
                    group.key = "QuarterFinals";
                    break;
                }

                case CupPhase.SemiFinals:
                {
                    group.key = "SemiFinals";
                    break;
                }

                case CupPhase.Final:
                {
                    group.key = "Final";
                    break;
                }
            }          

            homeTeam.key = homeTeamData.ID.ToString();
            awayTeam.key = awayTeamData.ID.ToString();

            // Each side's control enum name is used as a localization key.
            homeControl.key = CupManager.instance.cup.GetSlotControl(f.homeSlot).ToString();
            awayControl.key = CupManager.instance.cup.GetSlotControl(f.awaySlot).ToString();
        }
        else
        {
            group.key =  "NoMoreMatches";

            homeTeam.text = "-";
            awayTeam.text = "-";
            
            // Empty text leaves both control labels blank when there is no next match.
            homeControl.text = string.Empty;
            awayControl.text = string.Empty;
        }

        // Unity cannot start a coroutine on an inactive GameObject, so this must be called while
        // the displayer is active.
        StartCoroutine(EnsureSymmetry());
    }

    public IEnumerator EnsureSymmetry()
    {
        var homeLayout = homeColumn.GetComponent<UnityEngine.UI.LayoutGroup>();
        var awayLayout = awayColumn.GetComponent<UnityEngine.UI.LayoutGroup>();

        // Padding is cleared first so the rebuild measures each column's natural width.
        homeLayout.padding.left = 0;
        awayLayout.padding.right = 0;

        // Forcing a rebuild makes the rects reflect the new texts before the frame wait.
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(homeColumn);
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(awayColumn);

        // Waiting one frame lets the layout settle before the widths are read.
        yield return null;

        var homeRect = homeColumn.rect;
        float maxWidth = Mathf.Max(homeRect.width, awayColumn.rect.width);

        // For example, a 120-wide home column and an 80-wide away column give a max of 120. The
        // home left padding becomes 0 and the away right padding becomes 40, rounded to whole
        // pixels.
        homeLayout.padding.left = Mathf.RoundToInt(maxWidth - homeColumn.rect.width);
        awayLayout.padding.right = Mathf.RoundToInt(maxWidth - awayColumn.rect.width);

        // A second rebuild applies the new padding so both columns end the same width.
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(homeColumn);
        UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(awayColumn);
    }
}
