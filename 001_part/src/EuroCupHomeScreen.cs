/*
 * Entry screen for the cup mode. Starting a new cup asks before overwriting a saved cup.
 * Continuing loads the saved cup and then opens the next screen through the button's MenuLoader.
 */
using UnityEngine;

public class EuroCupHomeScreen : ButtonsScreen
{
	[Space(5)]
	public ExtendedButton newCup;
	public ExtendedButton continueCup;

	public override ScreenID screenID { get { return ScreenID.EuroCupHome; } }
	public override MenuState menuState { get { return Configuration.Manager.Data.euroCupHomeMenuState; } protected set { Configuration.Manager.Data.euroCupHomeMenuState = value; } }

	public void StartNewCup()
	{
		if (CupManager._.SavedCupExists())
		{
			DialogBox._.SetCallbacks(() =>
			{
				CupManager._.StartNewCup();
				newCup.GetComponent<MenuLoader>().ExecuteSelf();
			}, null);
			DialogBox._.content.key = "OverwriteCup";
			DialogBox._.Show(DialogBox.MsgType.Info, DialogBox.BoxType.OkCancel);
		}
		else
		{
			CupManager._.StartNewCup();
			newCup.GetComponent<MenuLoader>().ExecuteSelf();
		}
	}

	public void ContinueCup()
	{
		// The second callback given to LoadCup re-enables the continue button's DisableWhenSaving
		// component.
		CupManager._.LoadCup(() => continueCup.GetComponent<MenuLoader>().ExecuteSelf(), UpdateContinueButton);
	}

	void UpdateContinueButton()
	{
		continueCup.GetComponent<DisableWhenSaving>().enabled = true;
	}
}
