/*
 * Accepts an int ContactType call on this component and does nothing with it.
 */
using UnityEngine;

public class UAnimMessageHandler : MonoBehaviour {

    public void ContactType(int i) { }
	
}
