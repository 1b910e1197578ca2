using UnityEngine;

/// <summary>The "replay" marker shown on screen while an action replay plays.</summary>
public class RecordIcon : MonoBehaviour {
	public static RecordIcon _;

	public GameObject icon;

	void Awake() {
		_ = this;
		Hide();
	}

	public void Show() {
		if (icon != null) icon.SetActive(true);
	}

	public void Hide() {
		if (icon != null) icon.SetActive(false);
	}
}
