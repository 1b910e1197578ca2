/*
 * Gives a Unity component the proc-running API by forwarding each call to one ProcThread, created
 * on first use. Every instance member goes through GetProcThread, so the first call of any kind,
 * even reading stateTime, creates the thread. Loop and initialised forward to ProcThread statics
 * and need no instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProcBehaviour : MonoBehaviour
{
    /// <summary>
    /// Public so a thread can be assigned from outside; an assigned thread is used as is because
    /// GetProcThread only creates one when the field is null.
    /// </summary>
    [NonSerialized]
    public ProcThread procThread;

    /// <summary>
    /// Lazy creation means a ProcBehaviour that is never called holds no ProcThread.
    /// </summary>
    private ProcThread GetProcThread()
    {
		if ( procThread == null ) {
			procThread = new ProcThread();
		}

        return procThread;
    }

    public void                 AddProc( IEnumerable n )                                    { GetProcThread().AddProc( n ); }
    public void                 ProcExec()                                                  { GetProcThread().ProcExec(); }
    public string               CurrentStateName()                                          { return GetProcThread().CurrentStateName(); }
    /// <summary>
    /// Passes maxCount straight on, with 50 when the caller gives none.
    /// </summary>
    public static      bool     Loop( int maxCount = 50 )                                   { return ProcThread.Loop( maxCount ); }
    /// <summary>
    /// Goes through GetProcThread(), so reading stateTime also creates the thread if it is missing.
    /// </summary>
    public float                stateTime                                                   { get { return GetProcThread().state.stateTime; } }

    /// <summary>
    /// Always passes false as the third argument, so this wrapper cannot send with that option set.
    /// </summary>
    public void                 SendMessage( ProcThread pt, ProcMessage message )           { GetProcThread().SendMessage( pt, message, false ); }
    public void                 OnInterruptableQuery( ProcThread.InterruptableQueryDelegate h ) { GetProcThread().OnInterruptableQuery( h ); }
    public void                 On( Type tm, ProcThread.HandlerDelegate h )                 { GetProcThread().On( tm, h ); }
    public void                 OnExit( ProcThread.ExitHandlerDelegate h )                  { GetProcThread().OnExit( h ); }
    public IEnumerable          _Pause_( float time )                                       { return GetProcThread()._Pause_( time ); }
    public IEnumerable          _PauseUT_( double time )                                    { return GetProcThread()._PauseUT_( time ); }
    public IEnumerable          _DoNothing_()                                               { return GetProcThread()._DoNothing_(); }
    public void                 TerminateMyself()                                           { GetProcThread().TerminateMyself(); }
    public void                 ReplaceMyself( IEnumerable n )                              { GetProcThread().ReplaceMyself( n ); }
    /// <summary>
    /// Always passes true to ProcThread.TerminateSubProc; callers cannot choose the other value
    /// through this wrapper.
    /// </summary>
    public void                 TerminateSubProc()                                          { GetProcThread().TerminateSubProc( true ); }
    public void                 ClearStackWithPrejudice()                                   { GetProcThread().ClearStackWithPrejudice(); }
	public static IEnumerable   initialised                                                 { get { return ProcThread.initialised; } }
}
