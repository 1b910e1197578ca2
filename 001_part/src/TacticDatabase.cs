/*
 * Lists the selectable tactics as a static table of TacticInfo entries, each tying a TacticID to a
 * display name and a file name; every entry in the table is active.
 */
using UnityEngine;

/////////////////////////////////////////////////////////////////////////

public class TacticDatabase
{
    //----

    public class TacticInfo
    {
        public TacticID ID;
        public string name;
        /// <summary>
        /// For the numbered formations this is the name with spaces turned to hyphens, e.g. "4 2 4"
        /// gives "4-2-4"; named tactics reuse the name unchanged.
        /// </summary>
        public string file;
        public bool active;
    }

    //----

    public static TacticInfo[] data = new[]{
        new TacticInfo(){ ID=TacticID.o424, name="4 2 4", file="4-2-4", active=true },
        new TacticInfo(){ ID=TacticID.o442, name="4 4 2", file="4-4-2", active=true },
        new TacticInfo(){ ID=TacticID.o433, name="4 3 3", file="4-3-3", active=true },
        new TacticInfo(){ ID=TacticID.o532, name="5 3 2", file="5-3-2", active=true },
        new TacticInfo(){ ID=TacticID.oBALANCED, name="BALANCED", file="BALANCED", active=true },
        new TacticInfo(){ ID=TacticID.oBLITZ, name="BLITZ", file="BLITZ", active=true },
        new TacticInfo(){ ID=TacticID.oFALCON, name="FALCON", file="FALCON", active=true },
        new TacticInfo(){ ID=TacticID.oLOCKOUT, name="LOCKOUT", file="LOCKOUT", active=true },
    };
}
