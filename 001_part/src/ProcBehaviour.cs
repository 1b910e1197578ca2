using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Thin MonoBehaviour front for one ProcThread, created lazily on first use so no setup call is
/// needed.
/// </summary>
public class ProcBehaviour : MonoBehaviour
{
    /// <summary>
    /// Not serialised by Unity, so every instance starts with null and builds a fresh thread.
    /// </summary>
    [NonSerialized]
    public ProcThread procThread;

    private ProcThread p()
    {
		if ( procThread == null ) {
			procThread = new ProcThread();
		}

        return procThread;
    }

    public void                 AddProc( IEnumerable n )                                    { p().AddProc( n ); }
    public void                 ProcExec()                                                  { p().ProcExec(); }
    public string               CurrentStateName()                                          { return p().CurrentStateName(); }
    public static      bool     Loop( int maxCount = 50 )                                   { return ProcThread.Loop( maxCount ); }
    /// <summary>
    /// Goes through p(), so reading stateTime also creates the thread if it is missing.
    /// </summary>
    public float                stateTime                                                   { get { return p().state.stateTime; } }

    /// <summary>
    /// Always sends with false as the third argument; use ProcThread directly for the other value.
    /// </summary>
    public void                 SendMessage( ProcThread pt, ProcMessage message )           { p().SendMessage( pt, message, false ); }
    public void                 OnInterruptableQuery( ProcThread.InterruptableQueryDelegate h ) { p().OnInterruptableQuery( h ); }
    public void                 On( Type tm, ProcThread.HandlerDelegate h )                 { p().On( tm, h ); }
    public void                 OnExit( ProcThread.ExitHandlerDelegate h )                  { p().OnExit( h ); }
    public IEnumerable          _Pause_( float time )                                       { return p()._Pause_( time ); }
    public IEnumerable          _PauseUT_( double time )                                    { return p()._PauseUT_( time ); }
    public IEnumerable          _DoNothing_()                                               { return p()._DoNothing_(); }
    public void                 TerminateMyself()                                           { p().TerminateMyself(); }
    public void                 ReplaceMyself( IEnumerable n )                              { p().ReplaceMyself( n ); }
    public void                 TerminateSubProc()                                          { p().TerminateSubProc( true ); }
    public void                 ClearStackWithPrejudice()                                   { p().ClearStackWithPrejudice(); }
	public static IEnumerable   initialised                                                 { get { return ProcThread.initialised; } }
}
