/*
 * When switched on, calls the referee's ForceMatchEnd, then reports a finished action with no
 * message.
 */
using UnityEngine;
using Game;

public class MatchDebug_EndMatch : PracticeModeSwitch
{
	public override void OnSet( ProcThread pthread, OnPitchOptions.Response func, GameObject g )
	{
		if( on ) 
		{
			Referee.@_.ForceMatchEnd();

			func.Invoke( null, false, -1 );
		}
	}
}
