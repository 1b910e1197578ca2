using UnityEngine;

/// <summary>
/// Records the trophies earned, in PlayerPrefs ("Trophy.&lt;name&gt;"); a trophy is awarded once.
/// No platform service is asked.
/// </summary>
public static class TrophyManager {
	public static void AwardTrophy(KORTrophy trophy) {
		string key = "Trophy." + trophy;
		if (PlayerPrefs.GetInt(key, 0) != 0) return;
		PlayerPrefs.SetInt(key, 1);
		Debug.Log("TROPHY " + trophy);
	}
}
