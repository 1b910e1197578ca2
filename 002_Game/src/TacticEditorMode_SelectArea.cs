using UnityEngine;
using Game;

// Selects an area of the pitch when user is in tactic editor menu
public class TacticEditorMode_SelectArea : PracticeModeSwitch
{
	/// <summary>
	/// The eight named areas map to 12 to 19; any other name must be an integer string, or
	/// int.Parse throws.
	/// </summary>
	public static int ParseAreaName( string s )
	{
		// Parse pseodo directions into index 12 onwards now.
		switch( s )
		{
			case "TKO": return 12;
			case "DKO": return 13;
			case "TGK": return 14;
			case "DGK": return 15;
			case "DCL": return 16;
			case "TCL": return 17;
			case "DCR": return 18;
			case "TCR": return 19;
		}
		return int.Parse( s );
	}

	private static string[] areaNames = { "TKO", "DKO", "TGK", "DGK", "DCL", "TCL", "DCR", "TCR" };

	/// <summary>
	/// This is the inverse of ParseAreaName: an index below 12 gives its number, and 12 to 19 give
	/// the names.
	/// </summary>
	public static string GetAreaName( int a )
	{
		// Additional indexes hardcoded so PI override data loading is not broken as it loads in all area data
		// as index pattern 12 -19 whereas code references data by index 0 - 7
		if (a < 12)
          return a.ToString();

    // Return the area name for indexes above 12
    return areaNames[a-12];
	}

	public override void OnSet( ProcThread pthread, OnPitchOptions.Response func, GameObject g )
	{
		// The call is skipped when there is no response, so the reset Set call sends no selection.
		if( func != null )
		{
			func.Invoke( null, false, 0 );
			// The pad's GameObject name is the area identifier, so pads must be named after an
			// area.
			pthread.SendMessage( Referee.@_, new Game.Messages.TacticEditor_SelectArea( ParseAreaName( g.name ) ) );
		}
	}
}
