using UnityEngine;
using Game;

// Controls the ON / OFF toogle for local interpolation on the tactic editor
public class TacticEditor_Interpolation : PracticeModeSwitch
{
	/// <summary>
	/// Shows the current value on the pad when it starts; func is required here.
	/// </summary>
	public override void OnStart( ProcThread pthread, OnPitchOptions.Response func, GameObject g )
	{
		// Set text on the on-pitch interpolation pad
		int interpolation = Captain.home.tactic.GetInterpolation();
		func.Invoke( interpolation.ToString(), false, 0 );
	}

	public override void OnSet( ProcThread pthread, OnPitchOptions.Response func, GameObject g )
	{
		// Get interpolation
		int interpolation = Captain.home.tactic.GetInterpolation();

		// Increment to next interpolation setting, make sure we don't go out of bounds
		interpolation++;
		// The value cycles 0, 1, 2 and back to 0; for example, 2 becomes 3 and then 0.
		interpolation %= 3;

		// Invoke on-pitch response
		if( func != null )
			func.Invoke(interpolation.ToString(), false, 0 );

		// Set interpolation
		Captain.home.tactic.SetInterpolation(interpolation);
	}
}
