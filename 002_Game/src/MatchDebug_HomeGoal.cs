/*
 * When switched on, adds one to the home score and reports a finished action.
 */
using UnityEngine;
using Game;

public class MatchDebug_HomeGoal : PracticeModeSwitch
{
	public override void OnSet( ProcThread pthread, OnPitchOptions.Response func, GameObject g )
	{
		if( on ) 
		{
			Referee.@_.scoreHome++;

			func.Invoke( null, false, -1 );
		}
	}
}
