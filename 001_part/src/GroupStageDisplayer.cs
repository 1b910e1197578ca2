/*
 * Shows the group stage: one button and one stats table for each CupGroupID, with only the
 * selected group's table visible. Pressing a button sets displayed, and its setter cross-fades the
 * old table out and the new one in. LoadData and UpdateData reorder every group's table by the
 * cup's sorted slots and show or hide the last played fixture; LoadData does this instantly and
 * UpdateData fades. While a switch runs, menu input stays locked from the start of the hide until
 * the show completes. Hide and Show fade the whole panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// When a user mouses over a button, display a new stats table from the specific
/// group
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class GroupStageDisplayer : MonoBehaviour 
{
	[Space(5.0f)]
	[SerializeField] public RectTransform statsTable;
	[SerializeField] public CupGroupStatsTable statsTablePrefab;

	[Space(5.0f)]
	[SerializeField] public RectTransform buttonsTable;
	[SerializeField] public ExtendedButton groupButtonPrefab;

	[Space(5.0f)]
	[SerializeField] public FixtureTableItem lastMatch;

	private Dictionary<CupGroupID, CupGroupStatsTable> m_stats;
	private Dictionary<CupGroupID, ExtendedButton>     m_buttons;

    public CupGroupID displayed 
	{ 
		get
		{
			return m_displayed;
		}

		private set
		{
            // Choosing the group already shown does nothing, so no tween runs and input is not
            // locked.
            if(m_displayed != value)
            {
                // The old table fades out over 0.2 s, and the new one waits 0.2 s before fading in
                // over 0.2 s, so a switch takes 0.4 s.
                HideGroup(m_displayed, 0.2f);
                ShowGroup(value, 0.2f, 0.2f);
                // The new value is stored before the tweens finish, so displayed reports the
                // target group during the transition.
                m_displayed = value;
            }
		}
	}
    private CupGroupID m_displayed;

    public void Init()
	{
		m_stats   = new Dictionary<CupGroupID, CupGroupStatsTable>();
		m_buttons = new Dictionary<CupGroupID, ExtendedButton>();

		// The backing field is set directly so the setter's transition does not run before any
		// button or table exists.
		m_displayed = CupGroupID.A;
		CupGroupID[] instances = (CupGroupID[]) Enum.GetValues(typeof(CupGroupID));

		foreach(CupGroupID groupID in instances)
		{
			// new button
			GameObject      newButtonItem = GameObject.Instantiate(groupButtonPrefab.gameObject);
			ExtendedButton  newButton     = newButtonItem.GetComponent<ExtendedButton>();
			newButton.SetText(groupID.ToString(), false);

            CupGroupID groupCopy = groupID; // copy for the closure
            newButton.SetCallback(delegate { DisplayGroupStats(groupCopy); });
            // Only the initially displayed group's button starts locked, so it cannot be pressed
            // to re-show itself.
            newButton.locked = displayed == groupID;

			newButtonItem.transform.SetParent(buttonsTable, false);

			// new stats
			GameObject 			  newStatsItem = GameObject.Instantiate(statsTablePrefab.gameObject);
            CupGroupStatsTable    newStatsTable    = newStatsItem.GetComponent<CupGroupStatsTable>();
            // The slots of each group come from a static Cup lookup, so each table's rows are
            // fixed when it is built.
            newStatsTable.Init(Cup.GetGroupSlots(groupID));
            newStatsTable.transform.SetParent(statsTable, false);

            // if table isn't focused, hide it, to speed up initial load to menu
            newStatsItem.SetActive(displayed == groupID);

			// register them
			m_buttons.Add(groupID, newButton);
			m_stats.Add(groupID, newStatsTable);
		}

		// A layout rebuild is requested because buttons and tables were added as children in the
		// loop.
		LayoutRebuilder.MarkLayoutForRebuild(buttonsTable);
		LayoutRebuilder.MarkLayoutForRebuild(statsTable);
	}

	public void LoadData()
	{		
        // teams' stats in cup
		CupGroupID[] instances = (CupGroupID[]) Enum.GetValues(typeof(CupGroupID));
		foreach(CupGroupID groupID in instances)
		{
            // The sorted slot order sets the row order. The indexer would throw for a group with
            // no table, but Init registers all of them.
            m_stats[groupID].LoadData(CupManager.instance.cup.GetGroupSlotsSorted(groupID)); 
		}

        // load/init 'last match'
        Fixture lastFixture = CupManager.instance.cup.FindLastPlayedFixture();
        if(lastFixture == null)
        { 
            // On a full load the last-match row snaps to its state without a fade.
            HideLastMatch(true);
        }
        else
        {
            ShowLastMatch(true);
            lastMatch.LoadData(lastFixture);
        }
	}

    public void UpdateData()
    {
        // teams' stats in cup
        CupGroupID[] instances = (CupGroupID[]) Enum.GetValues(typeof(CupGroupID));
        foreach(CupGroupID groupID in instances)
        {
            m_stats[groupID].UpdateData(CupManager.instance.cup.GetGroupSlotsSorted(groupID)); 
        }

        // update 'last match'
        Fixture lastFixture = CupManager.instance.cup.FindLastPlayedFixture();
        if(lastFixture == null)
        {
            // On update the last-match row fades in or out over 0.2 s.
            HideLastMatch();
        }
        else
        {
            ShowLastMatch();
            lastMatch.LoadData(lastFixture);
        }
    }

	public void DisplayGroupStats(CupGroupID group)
	{
		// This goes through the property setter, which runs the cross-fade only when the group
		// changes.
		displayed = group;
	}

    private void HideGroup(CupGroupID group, float duration, float delay = 0.0f)
    {
        // lock input, so we don't glitch stuff
        ProjectGlobals.MenuMaster.inputLocked = true;
        
        // unblock button
        ExtendedButton button        = m_buttons[group];
        button.locked                = false;
        // The group that is leaving gets its button back, so it can be chosen again.
        button.cursorTarget.focusable = true;

        CupGroupStatsTable table     = m_stats[group];      
        // The stats table prefab must carry a CanvasGroup; unlike the last-match methods, none is
        // added here.
        CanvasGroup group2           = table.GetComponent<CanvasGroup>();

        // Alpha is reset to 1 so the fade always starts from fully visible.
        group2.alpha                 = 1.0f;
        LTDescr descr                = LeanTween.alphaCanvas(group2, 0.0f, duration);
        descr.setEase(LeanTweenType.easeInSine);
        descr.setDelay(delay);     
        descr.setOnComplete(delegate
            {               
                table.gameObject.SetActive(false);           
            }
        );
    }

    private void ShowGroup(CupGroupID group, float duration, float delay = 0.0f)
    {
        // block button
        ExtendedButton button       = m_buttons[group];
        button.locked               = true;
        // Locking the button and removing focus keeps the group already on screen from being
        // selected again.
        button.cursorTarget.focusable = false;

        // init table
        CupGroupStatsTable table = m_stats[group];    
        CanvasGroup group2       = table.GetComponent<CanvasGroup>();

        // Alpha starts at 0 so the table appears from invisible once the delay ends.
        group2.alpha             = 0.0f;
        LTDescr descr            = LeanTween.alphaCanvas(group2, 1.0f, duration);
        descr.setEase(LeanTweenType.easeOutSine);
        descr.setDelay(delay); 
        descr.setOnStart(delegate
            {
                table.gameObject.SetActive(true);
            }
        );
        descr.setOnComplete(delegate            
            {              
                // unlock input once the table is shown
                ProjectGlobals.MenuMaster.inputLocked = false;
            }
        );
    }

    public void HideLastMatch(bool instant = false)
    {
        CanvasGroup canvasGroup = lastMatch.GetComponent<CanvasGroup>();
        if(canvasGroup == null) { canvasGroup = lastMatch.gameObject.AddComponent<CanvasGroup>(); }

        // If the row is already fully transparent, the method returns without starting another
        // tween.
        if(canvasGroup.alpha <= 0.0f) { return; }

        if(instant)
        {
            canvasGroup.alpha = 0.0f;
        }
        else
        {
            // This only fades alpha to 0; the object stays active.
            LTDescr descr = LeanTween.alphaCanvas(canvasGroup, 0.0f, 0.2f);
            descr.setEase(LeanTweenType.easeOutSine);
        } 
        
   
    }

    public void ShowLastMatch(bool instant = false)
    {
        CanvasGroup canvasGroup = lastMatch.GetComponent<CanvasGroup>();
        if(canvasGroup == null) { canvasGroup = lastMatch.gameObject.AddComponent<CanvasGroup>(); }

        // If the row is already fully visible, no tween is started.
        if(canvasGroup.alpha >= 1.0f) { return; }

        if(instant)
        {
            canvasGroup.alpha = 1.0f;
        }
        else
        {
            LTDescr descr = LeanTween.alphaCanvas(canvasGroup, 1.0f, 0.2f);
            descr.setEase(LeanTweenType.easeInSine);
        } 
  
    }


    private CanvasGroup m_canvasGroup;

    public void Hide(float duration, float delay = 0.0f)
    {
        if(m_canvasGroup == null) { m_canvasGroup = GetComponent<CanvasGroup>(); }

        // A zero total snaps alpha and active state at once.
        if(duration + delay <= 0.0f)
        {
            m_canvasGroup.alpha = 0.0f;
            gameObject.SetActive(false);
        }
        else
        {
            LTDescr descr = LeanTween.alphaCanvas(m_canvasGroup, 0.0f, duration);
            descr.setEase(LeanTweenType.easeOutSine);
            descr.setDelay(delay);     
            // The panel is deactivated only after its fade-out finishes.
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
            // The panel is activated when the tween starts, after the delay.
            descr.setOnStart(delegate
                {
                    gameObject.SetActive(true);
                }
            );
        }
    }
}
