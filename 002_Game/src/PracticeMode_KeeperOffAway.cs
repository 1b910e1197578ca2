/*
 * Each switch-on flips a stored flag, reports it as on or off, and applies it to the away keeper's
 * passiveKeeper.
 */
using UnityEngine;
using Game;

public class PracticeMode_KeeperOffAway : PracticeModeSwitch
{
	bool status;

	public override void OnSet( ProcThread pthread, OnPitchOptions.Response func, GameObject g )
	{
		if( on )
			status = !status;
		if( func != null )
			func.Invoke( !status ? "off" : "on", false, 0 );
		Captain.away.passiveKeeper = status;
	}
}
