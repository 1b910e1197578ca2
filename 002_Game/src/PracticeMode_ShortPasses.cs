/*
 * When switched on, sends PracticeModes a Practice_PassesShort message carrying the pad's
 * callback.
 */
using UnityEngine;
using Game;

public class PracticeMode_ShortPasses : PracticeModeSwitch
{
	public override void OnSet( ProcThread pthread, OnPitchOptions.Response func, GameObject g )
	{
		if( on )
			pthread.SendMessage( PracticeModes.@_, new Game.Messages.Practice_PassesShort( func ) );
	}
}
