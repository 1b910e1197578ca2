using UnityEngine;

/// <summary>The matchmaking progress panel shown over the menus.</summary>
public class MatchmakingOverlay : MonoBehaviour {
	static MatchmakingOverlay _;

	public GameObject panel;

	void Awake() {
		_ = this;
	}

	/// <summary>Hides the panel; with fade the panel fades out first (it is hidden at once here).</summary>
	public static void Hide(bool fade) {
		if (_ != null && _.panel != null) _.panel.SetActive(false);
	}
}
