/*
 * Holds a fixed table of colour rules, one ColorRule for each of 38 distinct ColorID values,
 * pairing a shade with a main and an exclude colour and a scannerDot number. The table is a static
 * array built once when the class is first used. Nothing in this class reads or searches it, so
 * callers pick a rule out of data themselves.
 */
using UnityEngine;



/// <summary>
/// The table is not sorted by name: BLUE_RED follows YELLOW_GREEN and the keeper rules run from
/// KEEPER8 down to KEEPER1, so matching on the ID field finds a rule whatever its place in the
/// array.
/// </summary>
public class TeamColors
{
    //----

    public class ColorRule
    {
        public ColorID ID;
        /// <summary>
        /// One of DARK, NORMAL or BRIGHT, and it can differ between rows sharing a main colour,
        /// e.g. BLUE is DARK while BLUE_WHITE is NORMAL.
        /// </summary>
        public ColorShade shade;
        /// <summary>
        /// A "#RRGGBB" hex string; the table uses seven such values across its rows, plus one more
        /// found only in KEEPER1.
        /// </summary>
        public string mainColor;
        /// <summary>
        /// Same "#RRGGBB" form; the single-colour rows BLUE, WHITE, BLACK and KEEPER5 to KEEPER2
        /// repeat their mainColor here, while paired rows such as RED_BLUE take a different value.
        /// </summary>
        public string excludeColor;
        /// <summary>
        /// Runs from 0 to 6 in this table, and rows sharing a mainColor share a scannerDot, e.g.
        /// every "#ff8d5b" row uses 0 and every "#00FFFF" row uses 1; KEEPER1, with its own main
        /// colour, uses 2 like the "#d49cff" rows.
        /// </summary>
        public int scannerDot;
    }

    //----
    
    public static ColorRule[] data = new[]{
        new ColorRule(){ ID=ColorID.BLACK_RED, shade=ColorShade.DARK, mainColor="#d49cff", excludeColor="#ff8d5b", scannerDot=2 },
        new ColorRule(){ ID=ColorID.BLUE, shade=ColorShade.DARK, mainColor="#00FFFF", excludeColor="#00FFFF", scannerDot=1 },
        new ColorRule(){ ID=ColorID.BLUE_BLACK, shade=ColorShade.DARK, mainColor="#00FFFF", excludeColor="#d49cff", scannerDot=1 },
        new ColorRule(){ ID=ColorID.BLUE_WHITE, shade=ColorShade.NORMAL, mainColor="#00FFFF", excludeColor="#ffffff", scannerDot=1 },
        new ColorRule(){ ID=ColorID.GREEN, shade=ColorShade.DARK, mainColor="#A9FF00", excludeColor="#00FFFF", scannerDot=5 },
        new ColorRule(){ ID=ColorID.GREEN_RED, shade=ColorShade.DARK, mainColor="#A9FF00", excludeColor="#00FFFF", scannerDot=5 },
        new ColorRule(){ ID=ColorID.GREEN_WHITE, shade=ColorShade.DARK, mainColor="#A9FF00", excludeColor="#00FFFF", scannerDot=5 },
        new ColorRule(){ ID=ColorID.RED, shade=ColorShade.DARK, mainColor="#ff8d5b", excludeColor="#ffff00", scannerDot=0 },
        new ColorRule(){ ID=ColorID.RED_BLACK, shade=ColorShade.DARK, mainColor="#ff8d5b", excludeColor="#d49cff", scannerDot=0 },
        new ColorRule(){ ID=ColorID.RED_BLUE, shade=ColorShade.DARK, mainColor="#ff8d5b", excludeColor="#00FFFF", scannerDot=0 },
        new ColorRule(){ ID=ColorID.RED_WHITE, shade=ColorShade.BRIGHT, mainColor="#ff8d5b", excludeColor="#ffffff", scannerDot=0 },
        new ColorRule(){ ID=ColorID.RED_YELLOW, shade=ColorShade.DARK, mainColor="#ff8d5b", excludeColor="#ffff00", scannerDot=0 },
        new ColorRule(){ ID=ColorID.WHITE, shade=ColorShade.BRIGHT, mainColor="#ffffff", excludeColor="#ffffff", scannerDot=4 },
        new ColorRule(){ ID=ColorID.WHITE_BLACK, shade=ColorShade.BRIGHT, mainColor="#ffffff", excludeColor="#d49cff", scannerDot=4 },
        new ColorRule(){ ID=ColorID.WHITE_BLUE, shade=ColorShade.BRIGHT, mainColor="#ffffff", excludeColor="#00FFFF", scannerDot=4 },
        new ColorRule(){ ID=ColorID.WHITE_GREEN, shade=ColorShade.BRIGHT, mainColor="#ffffff", excludeColor="#A9FF00", scannerDot=4 },
        new ColorRule(){ ID=ColorID.WHITE_RED, shade=ColorShade.BRIGHT, mainColor="#ffffff", excludeColor="#ff8d5b", scannerDot=4 },
        new ColorRule(){ ID=ColorID.YELLOW, shade=ColorShade.BRIGHT, mainColor="#ffff00", excludeColor="#ff8d5b", scannerDot=6 },
        new ColorRule(){ ID=ColorID.YELLOW_BLACK, shade=ColorShade.NORMAL, mainColor="#ffff00", excludeColor="#d49cff", scannerDot=6 },
        new ColorRule(){ ID=ColorID.YELLOW_BLUE, shade=ColorShade.BRIGHT, mainColor="#ffff00", excludeColor="#00FFFF", scannerDot=6 },
        new ColorRule(){ ID=ColorID.YELLOW_GREEN, shade=ColorShade.BRIGHT, mainColor="#ffff00", excludeColor="#A9FF00", scannerDot=6 },
		new ColorRule(){ ID=ColorID.BLUE_RED, shade=ColorShade.DARK, mainColor="#00FFFF", excludeColor="#ff8d5b", scannerDot=1 },
        new ColorRule(){ ID=ColorID.YELLOW_RED, shade=ColorShade.BRIGHT, mainColor="#ffff00", excludeColor="#ff8d5b", scannerDot=6 },
        new ColorRule(){ ID=ColorID.BLACK, shade=ColorShade.DARK, mainColor="#d49cff", excludeColor="#d49cff", scannerDot=2 },
        new ColorRule(){ ID=ColorID.RED_GREEN, shade=ColorShade.DARK, mainColor="#ff8d5b", excludeColor="#A9FF00", scannerDot=0 },
        new ColorRule(){ ID=ColorID.BLACK_BLUE, shade=ColorShade.DARK, mainColor="#d49cff", excludeColor="#00FFFF", scannerDot=2 },
        new ColorRule(){ ID=ColorID.BLACK_WHITE, shade=ColorShade.DARK, mainColor="#d49cff", excludeColor="#ffffff", scannerDot=2 },
        new ColorRule(){ ID=ColorID.GREY, shade=ColorShade.NORMAL, mainColor="#97bcff", excludeColor="#ffffff", scannerDot=3 },
        new ColorRule(){ ID=ColorID.GREY_BLUE, shade=ColorShade.DARK, mainColor="#97bcff", excludeColor="#00FFFF", scannerDot=3 },
        new ColorRule(){ ID=ColorID.BLUE_YELLOW, shade=ColorShade.NORMAL, mainColor="#00FFFF", excludeColor="#ffff00", scannerDot=1 },
        new ColorRule(){ ID=ColorID.KEEPER8, shade=ColorShade.BRIGHT, mainColor="#ffff00", excludeColor="#ff8d5b", scannerDot=6 },
        new ColorRule(){ ID=ColorID.KEEPER7, shade=ColorShade.BRIGHT, mainColor="#ffff00", excludeColor="#ff8d5b", scannerDot=6 },
        new ColorRule(){ ID=ColorID.KEEPER6, shade=ColorShade.DARK, mainColor="#00FFFF", excludeColor="#A9FF00", scannerDot=1 },
        new ColorRule(){ ID=ColorID.KEEPER5, shade=ColorShade.NORMAL, mainColor="#ff8d5b", excludeColor="#ff8d5b", scannerDot=0 },
        new ColorRule(){ ID=ColorID.KEEPER4, shade=ColorShade.NORMAL, mainColor="#A9FF00", excludeColor="#A9FF00", scannerDot=5 },
        new ColorRule(){ ID=ColorID.KEEPER3, shade=ColorShade.NORMAL, mainColor="#00FFFF", excludeColor="#00FFFF", scannerDot=1 },
        new ColorRule(){ ID=ColorID.KEEPER2, shade=ColorShade.DARK, mainColor="#d49cff", excludeColor="#d49cff", scannerDot=2 },
        new ColorRule(){ ID=ColorID.KEEPER1, shade=ColorShade.NORMAL, mainColor="#ff00ff", excludeColor="#ff8d5b", scannerDot=2 },
    };
}
