/*
 * Top-level menu. Practice and Play pass through a tutorial prompt until the tutorial is
 * completed, but the prompt is shown at most once per run because its flag is static. A loading
 * error is reported when the menu opens.
 */
using UnityEngine;
using System;

public class MainScreen : ButtonsScreen
{
	public override ScreenID screenID { get { return ScreenID.Main; } }
	public override MenuState menuState { get { return Configuration.Manager.Data.mainMenuState; } protected set { Configuration.Manager.Data.mainMenuState = value; } }

	private static bool tutorialPopupShown = false;
	
	public override void SaveNavigationFrom(INavigable from, ScreenTransition transition)
	{
		// The caller is always discarded, so this screen records no origin to return to.
		base.SaveNavigationFrom(null, ScreenTransition.None);
	}
	
	public override void OnOpen(INavigable from, ScreenTransition transition = ScreenTransition.None)
	{
		if (SessionData.loadingFailed)
		{
			SessionData.ShowLoadingError();
		}
		base.OnOpen(from, transition);
	}

	public void CheckBeforePractice(MatchStarterExecutor exec)
	{
		if (exec == null)
		{
			return;
		}

		if (TutorialManager.completed || tutorialPopupShown)
		{
			exec.StartPractice();
		}
		else
		{
			ShowTutorialCheckPopup(() => exec.StartPractice());
		}
	}

	public void CheckBeforePlay(MenuLoader loader)
	{
		if (loader == null)
		{
			return;
		}

		if (TutorialManager.completed || tutorialPopupShown)
		{
			loader.ExecuteSelf();
		}
		else
		{
			ShowTutorialCheckPopup(() => loader.ExecuteSelf());
		}
	}

	void ShowTutorialCheckPopup(System.Action cancelCallback)
	{
		// Yes opens the tutorial, and No continues with the original action. The flag is set as
		// soon as the prompt is shown, whatever the answer.
		DialogBox._.SetCallbacks(() => MenuScreenManager._.LoadMenu(ScreenID.Tutorial, ScreenTransition.SlideRight), cancelCallback);
		DialogBox._.content.key = "TutorialPopupText";
		DialogBox._.Show(DialogBox.MsgType.Info, DialogBox.BoxType.YesNo);
		tutorialPopupShown = true;
	}

	public void QuitGame()
	{
		Application.Quit();
	}
}
