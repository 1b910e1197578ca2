/*
 * Shows the cup winner screen: the final's fixtures table plus the winning team's flag, name and
 * control label. Init builds the fixtures table for the Final phase, and LoadData fills it and the
 * winner's details. Hide and Show fade the CanvasGroup with LeanTween. Hide deactivates the object
 * after fading out, Show activates it when the fade-in starts, and a total time of zero is applied
 * at once.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Displays cup team
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class CupWinnerDisplayer : MonoBehaviour
{
    [SerializeField] public FixturesTable finalFixture;
    [SerializeField] public AnimatedFlagImage teamFlag;
    [SerializeField] public LocalizedText teamName;
    [SerializeField] public LocalizedText playerData;

    private CanvasGroup m_canvasGroup;

	public void Init()
	{
        // The table rows are created here from the Final phase fixtures; LoadData later fills
        // them.
        finalFixture.Init(CupManager.instance.cup.GetPhaseFixtures(CupPhase.Final));
	}

    public void LoadData(CupPhase phase)
    {                            
       finalFixture.LoadData(); 

        // winner data

        TeamData team = DataManager.GetTeamData(CupManager.instance.cup.winner);
        teamName.key = team.ID.ToString();
        teamFlag.SetAnimationSheet(team.flag);

        teamFlag.Play(-1);

        SlotControl slotControl = CupManager.instance.cup.GetSlotControl(CupManager.instance.cup.winnerSlot);
        // The control's enum name is used as a localization key, and the result is wrapped in
        // parentheses below.
        string controlString = LocalizationManager.instance.GetLocalizedText(slotControl.ToString());
        if(slotControl == SlotControl.CPU)
        {
            playerData.text = "(" + controlString + ")";
        }
        else
        {
            playerData.text = "(" + controlString + ")";
        }
        
    }

    public void Hide(float duration, float delay = 0.0f)
    {
        // The CanvasGroup is found once and cached; RequireComponent keeps one on this object.
        if(m_canvasGroup == null) { m_canvasGroup = GetComponent<CanvasGroup>(); }

        // Only a zero total snaps. For example, Hide(0, 0.5) still tweens: it waits 0.5 s, then
        // runs a zero-length fade.
        if(duration + delay <= 0.0f)
        {
            m_canvasGroup.alpha = 0.0f;
            gameObject.SetActive(false);
        }
        else
        {
            LTDescr descr = LeanTween.alphaCanvas(m_canvasGroup, 0.0f, duration);
            descr.setEase(LeanTweenType.easeInSine);
            descr.setDelay(delay);     
            // The object is deactivated only after the fade ends, so the fade-out stays visible.
            descr.setOnComplete(delegate
                {
                    gameObject.SetActive(false);
                }
            );
        }
    }

    public void Show(float duration, float delay = 0.0f)
    {
        if(m_canvasGroup == null) { m_canvasGroup = GetComponent<CanvasGroup>(); }

        if(duration + delay <= 0.0f)
        {
            m_canvasGroup.alpha = 1.0f;
            gameObject.SetActive(true);
        }
        else
        {
            LTDescr descr = LeanTween.alphaCanvas(m_canvasGroup, 1.0f, duration);
            descr.setEase(LeanTweenType.easeOutSine);
            descr.setDelay(delay);     
            // Activation waits for the tween to start, so the object stays hidden through the
            // delay.
            descr.setOnStart(delegate
                {
                    gameObject.SetActive(true);
                }
            );
        }
    }
}
