using UnityEngine;

public class VersionGUIText : MonoBehaviour {

	// Use this for initialization
	void Start () {
		var t = GetComponent<GUIText>();
		// Needs a GUIText on the same object.
		t.text = Version.name;
	}
	
}
