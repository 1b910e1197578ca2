using UnityEngine;

/// <summary>
/// The one-player squad screen. TeamSelectionScreen1P keeps it as its next screen but never opens
/// it, and ScreenID has no value for it, so it holds nothing yet.
/// </summary>
public class SquadScreen1P : MonoBehaviour
{
}
