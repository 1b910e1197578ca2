/*
 * When switched on, sends PracticeModes a PracticeMode_Shoot message with the pad's callback and
 * true.
 */
using UnityEngine;
using Game;

public class PracticeMode_ShootLow : PracticeModeSwitch
{
	public override void OnSet( ProcThread pthread, OnPitchOptions.Response func, GameObject g )
	{
		if( on )
			pthread.SendMessage( PracticeModes.@_, new Game.Messages.PracticeMode_Shoot( func, true ) );
	}
}
