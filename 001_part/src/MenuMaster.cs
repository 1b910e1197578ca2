using UnityEngine;

/// <summary>
/// The menu scene's master: MenuMaster._ is set while the menus are loaded, so code shared with the
/// match scene can tell which one it runs in. It sets up what the menus read, as Global does for a
/// match: the settings, the platform timers, the save, and once the profile is loaded the string
/// table, the team data and the tutorial progress. Menu time is the engine's, and the menus start with their input unlocked.
/// </summary>
public class MenuMaster : MonoBehaviour {
	public static MenuMaster _ { get; private set; }

	void Awake() {
		_ = this;
		ProjectGlobals.MenuMaster.inputLocked = false;

		if (!Configuration.Manager.isInitialised)
			GameConfiguration.Init();
		Platform.Init();
		Platform.getGameTime = null;
		SaveSystem.Init();
		SessionData.Init(() => {
			LocalizationManager.Init(SessionData.useDefaultLanguage, SessionData.language);
			DataManager.LoadData();
			TutorialManager.Init();
		});
	}

	void OnDestroy() {
		if (_ == this) _ = null;
	}
}
