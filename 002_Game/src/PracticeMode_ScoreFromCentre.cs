/*
 * When switched on, sends PracticeModes a PracticeMode_ScoreFromCentre message carrying the pad's
 * callback.
 */
using UnityEngine;
using Game;

public class PracticeMode_ScoreFromCentre : PracticeModeSwitch
{
	public override void OnSet( ProcThread pthread, OnPitchOptions.Response func, GameObject g )
	{
		if( on )
			pthread.SendMessage( PracticeModes.@_, new Game.Messages.PracticeMode_ScoreFromCentre( func ) );
	}
}
