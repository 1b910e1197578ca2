using UnityEngine;

/// <summary>
/// Shows the computer's difficulty levels (outfield players and keeper) that the cup plays with:
/// those stored in the cup, or the session's settings while no cup is loaded.
/// </summary>
public class AISettingsDisplayer : MonoBehaviour
{
	public LocalizedText AILevel;
	public LocalizedText keeperLevel;

	public void Load()
	{
		Cup cup = CupManager._.cup;

		AISkillLevel ai = cup != null ? cup.AIDifficulty : SessionData.AIDifficulty;
		AISkillLevel keeper = cup != null ? cup.keeperDifficulty : SessionData.keeperDifficulty;

		// The level names are the localisation keys.
		if (AILevel != null)
		{
			AILevel.key = ai.ToString();
		}
		if (keeperLevel != null)
		{
			keeperLevel.key = keeper.ToString();
		}
	}
}
