/*
 * Debug helpers: fixed-answer switch functions, a lookup that reads the name of a caller's
 * argument from its source line, a null check that uses it, and log calls tagged with the frame
 * count that are kept only under certain build symbols.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class Debugging
{
    /// <summary>
    /// Each DAFy overload ignores its input and returns true or, for the float pair, the second
    /// argument; each DAFn returns false or the first argument.
    /// </summary>
    public static bool DAFy( int a )
    {
        return true;
    }

    public static float DAFy( float a, float b) {
        return b;
    }

    public static bool DAFy()
    {
        return true;
    }

    public static bool DAFn(int a)
    {
        return false;
    }

    public static float DAFn(float a, float b) {
       return a;
    }

    public static bool DAFn()
    {
        return false;
    }


    /// <summary>
    /// Cache keyed by source file path joined directly to the line number, for example "Game.cs42",
    /// so each call site's source is read only once.
    /// </summary>
    public static Dictionary<String, String> nameOfAlreadyAcessed = new Dictionary<String,String>();

    /// <summary>
    /// Takes the text between the first '(' and the next ')' on the calling source line, so
    /// "Debugging.Assert( player );" gives " player " with its spaces. It needs file and line data
    /// in the stack frame and the source file readable at that path.
    /// </summary>
    public static string nameOf( object obj, int level = 1 )
    {
        // Frame 0 is nameOf itself, so level 1 is its direct caller and higher levels go further
        // up the stack.
        StackFrame sf = new StackTrace( true ).GetFrame( level );

        string fileName = sf.GetFileName();
        Int32 lineNumber = sf.GetFileLineNumber();
        string fileNumberString = fileName + lineNumber;

        if (nameOfAlreadyAcessed.ContainsKey( fileNumberString ) )
        {
             return nameOfAlreadyAcessed[ fileNumberString ];
        }

        System.IO.StreamReader file = new System.IO.StreamReader( fileName );
        // Skips lineNumber - 1 lines so the next ReadLine returns the line the frame points at,
        // since line numbers start at 1.
        for( int i = 0; i < lineNumber - 1; i++ )
        {
            file.ReadLine();
        }
        string name = file.ReadLine().Split(new char[] { '(', ')' })[1];
        nameOfAlreadyAcessed.Add( fileNumberString, name );

        return name;
    }

    public static void Assert( object o )
    {
        if( o == null )
        {
            // Level 2 skips nameOf and Assert, so the name comes from the line that called Assert.
            throw new System.Exception( "Null object " + nameOf( o, 2 ) );
        }
    }

    /// <summary>
    /// Calls to Log are dropped at compile time unless one of these three symbols is defined where
    /// the call is made.
    /// </summary>
    [Conditional("BUILD_RELEASE")]
    [Conditional("BUILD_DEBUG")]
    [Conditional("DEBUG_FACILITIES")]
    public static void Log( string s )
    {
        Debug.Log( Frame.frameCount + ": " + s );
    }

    [Conditional("BUILD_RELEASE")]
    [Conditional("BUILD_DEBUG")]
    [Conditional("DEBUG_FACILITIES")]
    public static void LogError( string s )
    {
        // Sends the message with a crash note to Logging.ErrorMessage before writing it to the
        // Unity error log.
        Logging.ErrorMessage( s + "\nThe game has crashed. See the web interface for more details.", false );
        Debug.LogError( Frame.frameCount + ": " + s );
    }


}
