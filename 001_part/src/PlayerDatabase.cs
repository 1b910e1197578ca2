using UnityEngine;

/////////////////////////////////////////////////////////////////////////

public class PlayerDatabase
{
    //----

    public class Player
    {
        /// <summary>
        /// Record identity, kept separate from the shirt number.
        /// </summary>
        public int ID;
        public TeamID team;
        public string fname;
        public string lname;
        public int shirt;
        public string status;
        public string position;
        /// <summary>
        /// Squad spot, held apart from the position text.
        /// </summary>
        public int spot;
        //--
        public float pace;
        public float stamina;
        public float aggression;
        public float resilience;
        public float passing;
        public float shooting;
        public float tackling;
        public float keeping;
    }
}
