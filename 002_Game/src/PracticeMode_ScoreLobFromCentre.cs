/*
 * When switched on, sends PracticeModes a PracticeMode_ScoreLobFromCentre message carrying the
 * pad's callback.
 */
using UnityEngine;
using Game;

public class PracticeMode_ScoreLobFromCentre : PracticeModeSwitch
{
	public override void OnSet( ProcThread pthread, OnPitchOptions.Response func, GameObject g )
	{
		if( on )
			pthread.SendMessage( PracticeModes.@_, new Game.Messages.PracticeMode_ScoreLobFromCentre( func ) );
	}
}
