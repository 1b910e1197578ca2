/*
 * Set stores the new on state before calling OnSet, so each override can read on. OnStart is an
 * empty default for an initial display.
 */
using UnityEngine;

// Base for everything an on-pitch pad can trigger
public abstract class PracticeModeSwitch
{
	public abstract void OnSet( ProcThread pthread, OnPitchOptions.Response func, GameObject g );

	public bool on { get; protected set; }

	public void Set( ProcThread pthread, bool value, OnPitchOptions.Response func, GameObject g = null )
	{
		on = value;
		OnSet( pthread, func, g );
	}

	public virtual void OnStart( ProcThread pthread, OnPitchOptions.Response func, GameObject g )
	{
	}
}
