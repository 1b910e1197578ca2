/*
 * Tutorial menu: builds one TutorialItem per entry in TutorialManager.allExercisesID, shows the
 * selected exercise in the right panel, and saves tutorial progress before leaving, starting an
 * exercise or starting free practice. Fill reconciles existing child items with the exercise list.
 * It destroys extras from the end, instantiates missing ones from the prefab under exercisesList,
 * then binds each item in order. The saving flag makes free practice and back ignore presses while
 * a save is running. The saved state is the selected item's index.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Collections.Generic;

public class TutorialScreen : MenuScreen1P
{
    [Space(5f)]
    public RectTransform exercisesList;
    public TutorialItem tutorialPrefab;

    [Space(5f)]
    public TutorialDescription rightPanel;

    private bool saving;
    private TutorialItem m_selectedItem;
    /// <summary>
    /// After Fill, m_items[i] corresponds to allExercisesID[i].
    /// </summary>
    private List<TutorialItem> m_items = new List<TutorialItem>();

    public override ScreenID screenID { get { return ScreenID.Tutorial; } }
    public override MenuState menuState
    {
        get { return Configuration.Manager.Data.tutorialMenuState; }
        protected set { Configuration.Manager.Data.tutorialMenuState = value; }
    }

    /// <summary>
    /// Setting the selection recolours the old item to default and the new one to selected; setting
    /// the same item again does nothing.
    /// </summary>
    public TutorialItem selectedItem
    {
        get { return m_selectedItem; }
        private set
        {
            if (m_selectedItem != value)
            {
                if (m_selectedItem != null)
                {
                    m_selectedItem.UseDefaultColor();
                }

                m_selectedItem = value;

                if (m_selectedItem != null)
                {
                    m_selectedItem.UseSelectedColor();
                }
            }
        }
    }


    public override void Init()
    {
        // Items are built and bound before the right panel and base initialisation run.
        Fill(false);

        rightPanel.Init();

        base.Init();
    }

    public override void OnSwitchIn(INavigable from, ScreenTransition transition = ScreenTransition.None)
    {
        if (NavBar._ != null)
        {
            NavBar._.primaryActionButton.Set(string.Empty, null);
            NavBar._.secondaryActionButton.Set(string.Empty, null);

            // Back is replaced with save-then-back; OnWillClose restores the nav bar's default
            // back action.
            NavBar._.backButton.SetAction((InputSource dummy) =>
            {
                SaveAndGoBack();
            });
        }

        // A save runs on entry only when the screen is switched in with no source screen and
        // tutorial data loaded. The flag stays set until its callback clears it.
        if (from == null && !TutorialManager.loadingFailed)
        {
            saving = true;
            TutorialManager.Save(() => saving = false);
        }

        base.OnSwitchIn(from, transition);
    }
    public override void OnOpen(INavigable from, ScreenTransition transition = ScreenTransition.None)
    {
        base.OnOpen(from, transition);

        // A failed tutorial load is reported each time the screen opens.
        if (TutorialManager.loadingFailed)
        {
            TutorialManager.ShowLoadingError();
        }
    }
    public override void OnWillClose(INavigable to, ScreenTransition transition = ScreenTransition.None)
    {
        if (NavBar._ != null)
        {
            NavBar._.backButton.SetAction(NavBar._.goBackDelegate);
        }

        base.OnWillClose(to, transition);
    }

    public override string SerialiseState()
    {
        // When nothing is selected, IndexOf gives -1 and "-1" is saved; LoadState rejects negative
        // indices.
        return m_items.IndexOf(selectedItem).ToString();
    }

    public override void LoadState(string state)
    {
        // The most relevant tutorial, when it has an item, takes priority over the saved index.
        if (TutorialManager._ != null && !TutorialManager.loadingFailed)
        {
            Tutorial relevant = TutorialManager._.GetMostRelevant();
            TutorialItem relevantItem = FindItemForTutorial(relevant);

            if (relevantItem != null)
            {
                firstSelected = relevantItem.cursorTarget;
            }
        }

        int index;
        // Example: with 10 items, state "3" selects item 3, while "12" or "-1" falls through to
        // the first item.
        if (firstSelected == null && !string.IsNullOrEmpty(state) && int.TryParse(state, out index) && m_items.Count > index && index >= 0)
        {
            firstSelected = m_items[index].cursorTarget;
        }

        if (firstSelected == null)
        {
            // This fallback needs at least one item in m_items.
            firstSelected = m_items[0].cursorTarget;
        }
    }

    public void Clear(bool immediate = false)
    {
        // Inactive children are included. Destroy is deferred to the end of the frame, while
        // DestroyImmediate removes the object at once.
        TutorialItem[] children = GetComponentsInChildren<TutorialItem>(true);
        foreach (TutorialItem pref in children)
        {
            if (immediate)
            {
                DestroyImmediate(pref.gameObject);
            }
            else
            {
                Destroy(pref.gameObject);
            }
        }
        m_items.Clear();
    }
    public void Fill(bool immediate = false)
    {
        m_items.Clear();
        // Existing children are reused, including inactive ones, in hierarchy order.
        m_items.AddRange(GetComponentsInChildren<TutorialItem>(true));

        // remove extra
        while (m_items.Count > TutorialManager.allExercisesID.Length && m_items.Count > 0)
        {
            TutorialItem temp = m_items[m_items.Count - 1];
            m_items.RemoveAt(m_items.Count - 1);

            if (immediate)
            {
                DestroyImmediate(temp.gameObject);
            }
            else
            {
                Destroy(temp.gameObject);
            }
        }

        // add missing
        for (int i = m_items.Count; i < TutorialManager.allExercisesID.Length; i++)
        {
            AddExercise();
        }

        // The bound on m_items.Count covers AddExercise returning null when no prefab is set.
        for (int i = 0; i < TutorialManager.allExercisesID.Length && i < m_items.Count; i++)
        {
            Tutorial.Exercise exercise = TutorialManager.allExercisesID[i];
            m_items[i].Set(exercise, OnExerciseSelected, OnExerciseSubmited);
        }
    }

    public TutorialItem AddExercise()
    {
        TutorialItem newItem = CreateExerciseEntry();
        if (newItem != null)
        {
            m_items.Add(newItem);
        }

        // Marking the layout for rebuild makes the list re-lay out with the new entry.
        LayoutRebuilder.MarkLayoutForRebuild(exercisesList);

        return newItem;
    }
    private TutorialItem CreateExerciseEntry()
    {
        if (tutorialPrefab == null)
        {
            return null;
        }

        GameObject newObj = Instantiate(tutorialPrefab.gameObject);
        // Passing false keeps the prefab's local layout values instead of its world position.
        newObj.transform.SetParent(exercisesList, false);

        return newObj.GetComponent<TutorialItem>();
    }

    public void OnExerciseSelected(TutorialItem item)
    {
        selectedItem = item;
        // The right panel always shows the tutorial of the item just selected.
        rightPanel.Set(item.tutorial);
    }
    public void OnExerciseSubmited()
    {
        // This moves the cursor into the right panel, so an item must already be selected.
        selectedItem.cursorTarget.cursor.NavigateTo(rightPanel, false);
    }

    public void MarkExerciseRead()
    {
        selectedItem.MarkAsRead();
        // The panel's buttons are refreshed after marking the item read.
        rightPanel.UpdateButtons();
    }
    public void StartExercise()
    {
        // Input stays locked until the save finishes; then practice starts with the selected
        // item's tutorial ID.
        ProjectGlobals.MenuMaster.inputLocked = true;

        TutorialManager.Save(() =>
        {
            ProjectGlobals.MenuMaster.inputLocked = false;
            MatchStarter.StartTutorialPractice(selectedItem.tutorial.ID);
        });
    }
    public void StartFreePractice()
    {
        // Presses are ignored while any save is running, including the save made on entry.
        if (saving)
        {
            return;
        }
        ProjectGlobals.MenuMaster.inputLocked = true;

        saving = true;
        TutorialManager.Save(() =>
        {
            saving = false;
            ProjectGlobals.MenuMaster.inputLocked = false;
            MatchStarter.StartPractice(false);
        });
        
    }

    private void SaveAndGoBack()
    {
        if (saving)
        {
            return;
        }
        ProjectGlobals.MenuMaster.inputLocked = true;

        saving = true;
        TutorialManager.Save(() =>
        {
            saving = false;
            ProjectGlobals.MenuMaster.inputLocked = false;
            MenuScreenManager._.GoBack();
        });
    }

    // state
    private TutorialItem FindItemForTutorial(Tutorial tut)
    {
        if(tut == null)
        {
            return null;
        }

        // Items are matched to the tutorial with ==, and Find returns null when none matches.
        return m_items.Find(item => item.tutorial == tut);
    }
}
