/*
 * Shows the knockout stage as one fixtures table per phase after the group stage, with one table
 * visible at a time. Init builds the tables and leaves only RoundOf16 active. LoadData fills a
 * phase's table and switches to it; UpdateData refreshes a single fixture in the table for its
 * phase. ShowPhase cross-fades by fading out the current table, then fading in the new one after a
 * delay of the same length. Hide and Show fade the whole panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows finals stage logic
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class FinalsStageDisplayer : MonoBehaviour
{
	[SerializeField] public FixturesTable fixturesTablePrefab;

    private Dictionary<CupPhase, FixturesTable> m_tables;

    public CupPhase displayed { get; private set; }

    private CanvasGroup m_canvasGroup;


    public void Init()
	{
        m_tables  = new Dictionary<CupPhase, FixturesTable>();
        // Starts at RoundOf16 to match the only table left active in the loop below.
        displayed = CupPhase.RoundOf16;

		CupPhase[] phases = (CupPhase[]) Enum.GetValues(typeof(CupPhase));
		foreach(CupPhase phase in phases)
		{
            // Any phase whose value is not above GroupStage is skipped, so only the later phases
            // get a table.
            if(phase <= CupPhase.GroupStage) { continue; }

            GameObject        itemObj = GameObject.Instantiate(fixturesTablePrefab.gameObject);
            FixturesTable     item    = itemObj.GetComponent<FixturesTable>();
            // Each table's rows are fixed here from the fixtures the cup holds at Init time.
            item.Init(CupManager.instance.cup.GetPhaseFixtures(phase));
            item.transform.SetParent(this.transform, false);
            
            // set active only matching tables, trimming a bit
            itemObj.SetActive(displayed == phase);

            m_tables.Add(phase, item);                         
		}

	}

    public void LoadData(CupPhase phase)
    {                            
        FixturesTable table;
        // A phase with no table, such as the group stage, is ignored.
        if(!m_tables.TryGetValue(phase, out table)) { return; }

        table.LoadData();   

        // The switch is immediate. If the phase is already displayed, as on a first
        // LoadData(RoundOf16), ShowPhase does nothing.
        ShowPhase(phase, true);
    }

    public void UpdateData(Fixture f)
    {
        FixturesTable table;
        if(!m_tables.TryGetValue(f.phase, out table)) { return; }

        // UpdateData does not change which phase is displayed; it only refreshes a row.
        table.UpdateData(f);
    }

    public void ShowPhase(CupPhase phase, bool immediate = false)
    {
        if(displayed == phase) { return; }

        // For a normal switch, the old table fades over 0.2 s, and the new one waits 0.2 s and
        // then fades in over 0.2 s, so the switch takes 0.4 s in total.
        float duration = immediate ? 0.0f : 0.2f;
        // Even with immediate set, both steps still run through zero-length LeanTween tweens
        // rather than setting alpha directly.
        HideFixtures(displayed, duration); ShowFixtures(phase, duration, duration);
        // displayed changes right away, before the fades finish.
        displayed = phase;
    }


    public void Hide(float duration, float delay = 0.0f)
    {
        if(m_canvasGroup == null) { m_canvasGroup = GetComponent<CanvasGroup>(); }

        // A zero total snaps alpha and activation state without starting a tween.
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
            // Deactivation waits until the fade-out completes.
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
            // Activation happens when the tween starts, after any delay.
            descr.setOnStart(delegate
                {
                    gameObject.SetActive(true);
                }
            );
        }
    }

    public void HideFixtures(CupPhase phase, float duration, float delay = 0.0f)
    {
        FixturesTable table;
        if(!m_tables.TryGetValue(phase, out table)) { return; }

        CanvasGroup group = table.GetComponent<CanvasGroup>();
        // A CanvasGroup is added on first use, so the table prefab does not need one.
        if(group == null) { group = table.gameObject.AddComponent<CanvasGroup>(); }

        LTDescr descr = LeanTween.alphaCanvas(group, 0.0f, duration);
        descr.setEase(LeanTweenType.easeInSine);
        descr.setDelay(delay);     
        descr.setOnComplete(delegate
            {
                // The table is deactivated only once its fade-out ends.
                table.gameObject.SetActive(false);
            }
        );
    }

    public void ShowFixtures(CupPhase phase, float duration, float delay = 0.0f)
    {
        FixturesTable table;
        if(!m_tables.TryGetValue(phase, out table)) { return; }

        CanvasGroup group = table.GetComponent<CanvasGroup>();
        if(group == null) { group = table.gameObject.AddComponent<CanvasGroup>(); }

        LTDescr descr = LeanTween.alphaCanvas(group, 1.0f, duration);
        descr.setEase(LeanTweenType.easeOutSine);
        descr.setDelay(delay);     
        descr.setOnStart(delegate
            {
                // The table is activated when the fade-in starts, so it is visible while its alpha
                // rises.
                table.gameObject.SetActive(true);
            }
        );
    }
}
