using UnityEngine;

/// <summary>
/// This component loads a specific menu screen. It helps simplify testing and also accessing screens via gamepad.
/// </summary>

public class MenuLoader : MonoBehaviour {

	/// <summary>
	/// Target screen to access.
	/// </summary>

	public ScreenID targetScreen;
	/// <summary>
	/// Screen transition to use.
	/// </summary>

	public ScreenTransition transition;
	
	/// <summary>
	/// Call this to load a specific menu.
	/// </summary>

	public void ExecuteSelf()
	{
		// Relies on the MenuScreenManager instance existing when this is called.
		MenuScreenManager._.LoadMenu(targetScreen,transition);
	}

}
