/*
 * When switched on, calls TutorialManager.CompleteAllTutorials, then reports a finished action
 * with no message.
 */
using UnityEngine;

public class MatchDebug_CompleteTutorials : PracticeModeSwitch
{
	public override void OnSet( ProcThread pthread, OnPitchOptions.Response func, GameObject g )
	{
		if( on )
		{
			TutorialManager.CompleteAllTutorials();
			func.Invoke( null, false, -1 );
		}
	}
}
