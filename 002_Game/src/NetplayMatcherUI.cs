/*
 * Links the netplay setup form to NetplayMatcher. Start fills the team dropdown from TeamID names
 * and wires the Connect and Host buttons. A click reads IP, port, team and rank and calls
 * NetplayMatcher.StartNetplay as guest or host. Each getter logs an error and returns a fallback
 * when its field is unassigned.
 */
using Obbetia.UI;
using UnityEngine;
using UnityEngine.UI;

public class NetplayMatcherUI : MonoBehaviour
{
  public InputField IPField;
  public InputField portField;
  public Dropdown teamDrop;
  public InputField rankField;
  public Button connectButton;
  public Button hostButton;

  public void Start()
  {
    if (teamDrop != null)
    {
      teamDrop.ClearOptions();
      var options = new System.Collections.Generic.List<string>(System.Enum.GetNames(typeof(TeamID)));
      teamDrop.AddOptions(options);
      LayoutRebuilder.ForceRebuildLayoutImmediate(teamDrop.transform.parent as RectTransform);
    }

    if (connectButton != null)
    {
      connectButton.onClick.AddListener(Connect);
    }
    
    if (hostButton != null)
    {
      hostButton.onClick.AddListener(Host);
    }

    // Rebuilds the layout of the first Canvas found so the new dropdown options and sizes take
    // effect in the same frame.
    LayoutRebuilder.ForceRebuildLayoutImmediate(FindObjectOfType<Canvas>().GetComponent<RectTransform>());
  }

  private void Connect()
  {
    StartNetplay(false);
  }

  private void Host()
  {
    StartNetplay(true);
  }

  private void StartNetplay(bool host)
  {
    NetplayMatcher.StartNetplay(host, GetIP(), GetPort(), GetTeam(), GetRank());
  }
  
  private string GetIP()
  {
    if (IPField != null)
    {
      return IPField.text;
    }
    Debug.LogError("Cannot find IP value");
    return "localhost";
  }

  private ushort GetPort()
  {
    if (portField != null)
    {
      // ushort.Parse throws on empty or non-numeric text or on values above 65535, and that
      // exception propagates out of the button click.
      return ushort.Parse(portField.text);
    }
    Debug.LogError("Cannot find port value");
    return 0;
  }

  private TeamID GetTeam()
  {
    if (teamDrop != null)
    {
      var teams = System.Enum.GetValues(typeof(TeamID)) as TeamID[];
      // The dropdown index maps into Enum.GetValues order, which matches the GetNames order used
      // to fill the options in Start (both sort by underlying value).
      return teams[teamDrop.value];
    }
    Debug.LogError("Cannot find team value");
    return default(TeamID);
  }

  private int GetRank()
  {
    if (rankField != null)
    {
      int rank = 0;
      // Unparseable text, including an empty field, gives 1000, while a missing field gives 0.
      return int.TryParse(rankField.text, out rank) ? rank : 1000;
    }
    Debug.LogError("Cannot find rank value");
    return 0;
  }
}
