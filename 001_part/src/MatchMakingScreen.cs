/*
 * Status screen shown while matchmaking runs. Every frame it copies the message keys from
 * MatchmakingMessages and hides the secondary line when its key is empty. Closing the screen
 * cancels matchmaking. While the screen is shown, the nav bar offers only a back button labelled
 * Cancel, which goes back to Back on switch-out.
 */
using UnityEngine;

public class MatchMakingScreen : MenuScreen1P
{
	[Space(5)]
	public LocalizedText primaryInfo;
	public LocalizedText secondaryInfo;

	public Spinner spinner;

	public override ScreenID screenID { get { return ScreenID.Matchmaking; } }
	public override MenuState menuState { get { return Configuration.Manager.Data.matchmakingMenuState; } protected set { Configuration.Manager.Data.matchmakingMenuState = value; } }
	
	void Update()
	{
		primaryInfo.key = MatchmakingMessages.primaryInfo.key;
		secondaryInfo.key = MatchmakingMessages.secondaryInfo.key;
		secondaryInfo.gameObject.SetActive(!string.IsNullOrEmpty(MatchmakingMessages.secondaryInfo.key));
	}

	public override void OnWillClose(INavigable to, ScreenTransition transition = ScreenTransition.None)
	{
		MatchMaker.Cancel();
		base.OnWillClose(to, transition);
	}

	public override void OnSwitchIn(INavigable from, ScreenTransition transition = ScreenTransition.None)
	{
		if (NavBar._ != null)
		{
			NavBar._.primaryActionButton.Set(string.Empty, null);
			NavBar._.secondaryActionButton.Set(string.Empty, null);
			NavBar._.backButton.SetLabel("Cancel", false);
		}

		MatchmakingOverlay.Hide(false);
			
		base.OnSwitchIn(from, transition);
	}

	public override void OnSwitchOut(INavigable to, ScreenTransition transition = ScreenTransition.None)
	{
		if (NavBar._ != null)
		{
			NavBar._.backButton.SetLabel("Back", false);
		}

		base.OnSwitchOut(to, transition);
	}

	public override string SerialiseState()
	{
		// No state is kept, so LoadState always puts the cursor on the back button.
		return string.Empty;
	}

	public override void LoadState(string state)
	{
		defaultSelected = NavBar._.backButton.cursorTarget;
		firstSelected = defaultSelected;
	}
}
