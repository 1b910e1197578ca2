/*
 * When switched on, adds one to the away score and reports a finished action.
 */
using UnityEngine;
using Game;

public class MatchDebug_AwayGoal : PracticeModeSwitch
{
	public override void OnSet( ProcThread pthread, OnPitchOptions.Response func, GameObject g )
	{
		if( on ) 
		{
			Referee.@_.scoreAway++;

			func.Invoke( null, false, -1 );
		}
	}
}
