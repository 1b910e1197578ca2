using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A ButtonsScreen's list of buttons: its children are the buttons, each with a KOCursorTarget.
/// The CanvasGroup fades the whole list.
/// </summary>
[RequireComponent(typeof(CanvasGroup))]
public class MenuButtonList : MonoBehaviour {
	CanvasGroup m_canvasGrp;

	public CanvasGroup canvasGrp {
		get {
			if (m_canvasGrp == null) m_canvasGrp = GetComponent<CanvasGroup>();
			return m_canvasGrp;
		}
	}

	void Awake() {
		// The buttons are reachable by every player unless the scene says otherwise.
		foreach (Transform child in transform) {
			KOCursorTarget target = child.GetComponent<KOCursorTarget>();
			if (target != null && target.allowed == 0) target.allowed = InputSource.Player1 | InputSource.Player2;
		}
	}

	/// <summary>
	/// Gives every shown button the width of the widest one.
	/// </summary>
	public void NormalizeButtonsSizes() {
		float width = 0f;
		foreach (Transform child in transform) {
			RectTransform rect = child as RectTransform;
			if (rect == null || !child.gameObject.activeSelf) continue;
			width = Mathf.Max(width, rect.rect.width, LayoutUtility.GetPreferredWidth(rect));
		}
		foreach (Transform child in transform) {
			RectTransform rect = child as RectTransform;
			if (rect == null || !child.gameObject.activeSelf) continue;
			rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
		}
	}
}
