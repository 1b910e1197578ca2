using Obbetia.UI;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Class for getting the player's Steam ID and displaying it on a UI element. 
/// </summary>
public class SteamIDGetter : MonoBehaviour {
    /// <summary>
    /// The Text element to display the Steam ID on.
    /// </summary>
    public Text label;
}
