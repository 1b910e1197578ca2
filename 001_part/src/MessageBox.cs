/*
 * Shows a text message on a panel through a static setter backed by the most recently started
 * instance. A null value hides the panel, and a write made before Start or with no panel does
 * nothing.
 */
using UnityEngine;
using System;

public class MessageBox : MonoBehaviour {
	static MessageBox _;
	
	public GameObject panel;

	public void Start() {
		_ = this;

		if (panel == null) {
			throw new Exception("Panel object not set in inspector");
		}
	}

	public static string message {
		set {
			if (_ != null && _.panel != null) {
				if (value == null) {
					_.panel.SetActive (false);
				} else {
					_.panel.SetActive(true);
					_.panel.transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text = value;
				}
			}
		}
	}
}
