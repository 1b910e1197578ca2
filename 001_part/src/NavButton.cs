using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// One NavBar button: a localised label, an action for the player who runs it (through the cursor
/// or through the button's shortcut), its icon and the cursor target on its object. A button with no
/// action is disabled; a button with no label is hidden.
/// </summary>
[RequireComponent(typeof(KOCursorTarget))]
public class NavButton : MonoBehaviour {
	/// <summary>
	/// The label and the icon; when not set, the first LocalizedText and the first Image below the
	/// button's object.
	/// </summary>
	public LocalizedText label;
	public Image icon;

	NavButtonData m_data;
	UnityAction<InputSource> m_action;
	KOCursorTarget m_cursorTarget;

	public NavButtonType navType { get; private set; }

	/// <summary>
	/// A locked button runs neither its shortcut nor Execute (the bar is hidden or moving).
	/// </summary>
	public bool locked { get; set; }

	/// <summary>
	/// Shown, with an action, and not locked.
	/// </summary>
	public bool active { get { return m_action != null && !locked && gameObject.activeSelf; } }

	public KOCursorTarget cursorTarget {
		get {
			if (m_cursorTarget == null) m_cursorTarget = GetComponent<KOCursorTarget>();
			return m_cursorTarget;
		}
	}

	/// <summary>
	/// Gives the button its place in the bar, its shortcut and its icon.
	/// </summary>
	public void Init(NavButtonType type, NavButtonData data) {
		navType = type;
		m_data = data;

		if (label == null) label = GetComponentInChildren<LocalizedText>(true);
		if (icon == null) {
			foreach (Image image in GetComponentsInChildren<Image>(true)) {
				if (image.gameObject != gameObject) { icon = image; break; }
			}
		}
		if (icon != null && data != null) {
			if (data.icon != null) icon.sprite = data.icon;
			icon.color = data.color;
		}

		// Reachable by every player unless the scene says otherwise.
		if (cursorTarget != null && cursorTarget.allowed == 0) cursorTarget.allowed = InputSource.Player1 | InputSource.Player2;
	}

	/// <summary>
	/// Sets the label (an empty key hides the button) and the action (null disables it).
	/// </summary>
	public void Set(string labelKey, UnityAction<InputSource> action = null) {
		SetLabel(labelKey, true);
		SetAction(action);
	}

	/// <summary>
	/// Shows the label key's text. With updateVisibility the button is shown only if the key is not
	/// empty; without it only the text changes.
	/// </summary>
	public void SetLabel(string key, bool updateVisibility) {
		if (label != null) label.key = key;
		if (updateVisibility) {
			bool show = !string.IsNullOrEmpty(key);
			if (gameObject.activeSelf != show) gameObject.SetActive(show);
		}
	}

	/// <summary>
	/// Sets what the button does; null disables it, and the cursor then passes it by.
	/// </summary>
	public void SetAction(UnityAction<InputSource> action) {
		m_action = action;
		if (cursorTarget != null) cursorTarget.focusable = action != null;
	}

	/// <summary>
	/// Runs the action for the player, if the button is active.
	/// </summary>
	public void Execute(InputSource source) {
		if (!active) return;
		m_action(source);
	}

	/// <summary>
	/// Runs the action for the first player whose pad pressed the shortcut this frame. Only players
	/// with an active cursor count, and not one whose cursor took the press this frame or is held by
	/// a modal target that handles this button.
	/// </summary>
	public void StepUpdate() {
		if (!active || m_data == null || UInput._ == null || UInput._.menuInputs == null) return;

		MenuInput[] pads = UInput._.menuInputs;
		for (int i = 0; i < pads.Length && i < 2; i++) {
			InputSource source = i == 0 ? InputSource.Player1 : InputSource.Player2;
			if (pads[i] == null || !pads[i].Check(m_data.shortcut) || !Takes(source)) continue;
			Execute(source);
			return;
		}
	}

	bool Takes(InputSource source) {
		if (KOCursorManager._ == null) return true;
		KOCursor cursor = KOCursorManager._.GetCursor(source);
		if (!cursor.active || cursor.handledInputThisFrame) return false;
		if (!KOCursorManager._.IsModal(source)) return true;
		ModalTarget modal = cursor.parent;
		switch (navType) {
			case NavButtonType.Back: return !modal.overrideBackButton;
			case NavButtonType.Primary: return !modal.overridePrimaryButton;
			case NavButtonType.Secondary: return !modal.overrideSecondaryButton;
		}
		return true;
	}
}
