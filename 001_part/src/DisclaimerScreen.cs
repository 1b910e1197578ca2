/*
 * Shows a disclaimer with the build version and a platform message, and waits for the player to
 * confirm with the NavBar primary button, which runs the MenuLoader on the same GameObject. The
 * back button is cleared while this screen is shown and restored to a standard Back action when
 * another screen arrives.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Disclaimer screen
/// </summary>
public class DisclaimerScreen : MenuScreen1P
{

	public Text version;
    public LocalizedText platformText;

	// define specified data for this screen
	public override ScreenID screenID { get { return ScreenID.Disclaimer; } }
	public override MenuState menuState
	{
		get { return Configuration.Manager.Data.disclaimerMenuState; }
		protected set { Configuration.Manager.Data.disclaimerMenuState = value; }
	}

	public override void OnWillOpen( INavigable from, ScreenTransition transition = ScreenTransition.None )
	{
		// Filled before the base call, so the text is set before the screen state loads.
		if( version != null ) version.text = "Version: " + Version.name + " " + Version.details;

        if (platformText != null)
        {
            // Key of the localized platform message; fixed to the PC text here.
            platformText.key = "SaveDisclaimerPC";
        }

		// init base class first
		base.OnWillOpen( from, transition );
	}

	/// <summary>
	/// Configure NavBar buttons for confirmation
	/// </summary>
	public override void OnSwitchIn( INavigable from, ScreenTransition transition = ScreenTransition.None )
	{
		if( NavBar._ != null )
		{
			// Cleared so the disclaimer can only be left through confirmation.
			NavBar._.backButton.Set( string.Empty );
			NavBar._.primaryActionButton.Set( "OK", ( InputSource dummy ) => { OpenNext(); } );
			NavBar._.secondaryActionButton.Set( string.Empty );
		}

		base.OnSwitchIn( from, transition );
	}

	/// <summary>
	/// Restore NavBar labels
	/// </summary>
	public override void OnSwitchOut( INavigable to, ScreenTransition transition = ScreenTransition.None )
	{
		if( NavBar._ != null )
		{
			// Gives the back button its usual Back behaviour again, undoing the clearing in
			// OnSwitchIn.
			NavBar._.backButton.Set( "Back", NavBar._.goBackDelegate );
			NavBar._.primaryActionButton.Set( string.Empty );
			NavBar._.secondaryActionButton.Set( string.Empty );
		}

		base.OnSwitchOut( to, transition );
	}

	public override string SerialiseState()
	{
		return string.Empty;
	}

	public override void LoadState( string state )
	{
		// Puts the cursor on the OK button when the screen opens.
		defaultSelected = NavBar._.primaryActionButton.cursorTarget;
		firstSelected = defaultSelected;
	}

	void OpenNext()
	{
		MenuLoader loader = GetComponent<MenuLoader>();
		// Does nothing when no MenuLoader is attached, leaving the player on this screen.
		if( loader != null ) loader.ExecuteSelf();
	}
}
