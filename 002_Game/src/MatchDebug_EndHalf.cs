/*
 * When switched on, forces the clock to the ClockEvent.HalfEndReg value, then reports a finished
 * action.
 */
using UnityEngine;
using Game;

public class MatchDebug_EndHalf : PracticeModeSwitch
{
	public override void OnSet( ProcThread pthread, OnPitchOptions.Response func, GameObject g )
	{
		if( on ) 
		{
			Clock.ForceTime( (int)ClockEvent.HalfEndReg );
			func.Invoke( null, false, -1 );
		}
	}
}
