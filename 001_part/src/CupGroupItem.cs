/*
 * Shows one team slot in a cup setup: a switch that chooses who controls the slot and a button
 * that shows the slot's country. Init fills the switch with every SlotControl value, defaults to
 * the last one, and wires cursor focus on both widgets to swap their colours. Init also routes
 * country button presses to the caller's callback. LoadData then sets the team, flag, label and
 * control, and moves the switch to that control by casting the enum to an index. Init must run
 * first, because that cast only works once the switch holds the enum values in order.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Represents a control switch, usually appears when playing a cup to control each individual team
/// </summary>
public class CupGroupItem : MonoBehaviour
{
    [SerializeField] public Switcher controlSwitch;        // widget to allow changing control of the team
    [SerializeField] public ExtendedButton countryButton;  // button to check which country this slot belongs to

    [SerializeField]
    public AnimatedFlagImage flag;

    private bool m_controlSelected;
    private bool controlSelected
    {
        set
        {
            // Returning early matters because SwitchColors changes the colours relative to their
            // current values, so a repeated select would change them again.
            if(m_controlSelected == value) { return; }
            m_controlSelected = value;
            // Both the widget colours and the label colours change, so the focused widget stands
            // out while the cursor is on it.
            controlSwitch.SetColors(SwitchColors(controlSwitch.colors), SwitchColors(controlSwitch.labelColors));
        }

        get { return m_controlSelected; }
    }

    private bool m_countrySelected;
    private bool countrySelected
    {
        set
        {
            if(m_countrySelected == value) { return; }
            m_countrySelected = value;
            countryButton.SetColors(SwitchColors(countryButton.colors), SwitchColors(countryButton.labelColors));
        }

        get { return m_countrySelected; }
    }

    /// <summary>
    /// True while the cursor is on either the control switch or the country button.
    /// </summary>
    public bool selected { get { return m_controlSelected || m_countrySelected; } }  

    // automatically filled in Init
    public TeamData team { get; private set; }
    public TeamID   teamID
    {
        get
        { 
            // Until LoadData receives a known ID, team stays null and this reports Unknown.
            if(team == null) { return TeamID.Unknown; }
            return team.ID;
        }
    }
        
    public SlotControl control { get; private set; }                            
    public void Init(Action changeTeamCallback)
    {
        // start empty, it'll be filled afterwards
        team = null;

        // Enum.GetValues returns the members sorted by value, so switch index i maps to
        // controls[i] here, in OnValueChanged and in LoadData's cast.
        SlotControl[] controls = (SlotControl[]) Enum.GetValues(typeof(SlotControl));

        string[] controlsStrings = new string[controls.Length];
        for(int i = 0; i < controls.Length; ++i)
        {
            controlsStrings[i] = controls[i].ToString();
        }

        // The default control is the last enum member, which matches the switch's starting index
        // of Length - 1.
        control = controls[controls.Length - 1];
        controlSwitch.SetValues(controlsStrings, controlsStrings.Length - 1, true);
        // Init adds listeners each time it runs, so it is meant to be called once per item; a
        // second call would register every handler twice.
        controlSwitch.onChanged.AddListener(OnValueChanged);
        controlSwitch.cursorTarget.onSelect.AddListener(delegate { controlSelected = true; });
        controlSwitch.cursorTarget.onDeselect.AddListener(delegate { controlSelected = false;});

        countryButton.cursorTarget.onSelect.AddListener(delegate { countrySelected = true; });
        countryButton.cursorTarget.onDeselect.AddListener(delegate { countrySelected = false; });
        // The caller decides what changing the team means; this item only forwards the button
        // press.
        countryButton.SetCallback(changeTeamCallback.Invoke);
    }

    public void LoadData(TeamID teamID, SlotControl teamControl)
    {
        // An Unknown ID leaves the previous team, text, flag and control as they were.
        if(teamID == TeamID.Unknown)
        {
            return;
        }

        team = DataManager.GetTeamData(teamID);
        countryButton.SetText(teamID.ToString());
        flag.SetAnimationSheet(team.flag);
        control = teamControl;
        // The cast assumes the enum values are 0..n-1, so a value equals its switch position. For
        // example, with three members the value 2 selects the third entry.
        controlSwitch.SetSelected((int) control);
    }

    // utils
    private static ColorBlock SwitchColors(ColorBlock original)
    {       
        // ColorBlock is a struct, so this line edits a copy. The normal state shows the old
        // highlighted colour, and the highlighted and pressed states show the old normal colour.
        ColorBlock colors = original;
        colors.normalColor      = original.highlightedColor;
        colors.pressedColor     = original.normalColor;
        colors.highlightedColor = original.normalColor;
        return colors;
    }

    // callbacks
    private void OnValueChanged(int newIndex)
    {
        // The new switch index is mapped back through the same sorted array that Init used to
        // build the labels.
        SlotControl[] controls = (SlotControl[]) Enum.GetValues(typeof(SlotControl));       
        control                = controls[newIndex];
    }
}
