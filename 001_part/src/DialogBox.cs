using System;
using UnityEngine;

/// <summary>
/// The menu scene's message dialog. Show opens it with its content and the buttons of its box
/// type; Confirm (OK, Yes, Retry) and Cancel (No, Cancel, Skip) close it and run the callbacks
/// set by SetCallbacks. A Simple box has only the confirming button. While it is up the cursor is
/// held on its buttons (B cancels), and goes back where it was when it closes.
/// </summary>
public class DialogBox : MonoBehaviour {
	public enum MsgType { Info, Warning, Error }
	public enum BoxType { Simple, YesNo, OkCancel, RetrySkip }

	public static DialogBox _ { get; private set; }

	public LocalizedText content;
	public LocalizedText title;
	public LocalizedText confirmLabel;
	public LocalizedText cancelLabel;
	public GameObject panel;
	public GameObject cancelButton;
	/// <summary>The panel's modal window: Player1's cursor is held in it while the box is up.</summary>
	public ModalWindow window;

	Action m_onConfirm, m_onCancel;
	KOCursorTarget m_returnTo;

	public bool isShown { get { return panel != null && panel.activeSelf; } }
	public MsgType msgType { get; private set; }
	public BoxType boxType { get; private set; }

	void Awake() {
		_ = this;
		if (panel != null) panel.SetActive(false);
	}

	void OnDestroy() {
		if (_ == this) _ = null;
	}

	public void SetCallbacks(Action onConfirm, Action onCancel) {
		m_onConfirm = onConfirm;
		m_onCancel = onCancel;
	}

	public void Show(MsgType type, BoxType box) {
		msgType = type;
		boxType = box;
		if (title != null) title.key = "Dialog" + type;
		if (confirmLabel != null) confirmLabel.key = box == BoxType.YesNo ? "Yes" : (box == BoxType.RetrySkip ? "Retry" : "OK");
		if (cancelLabel != null) cancelLabel.key = box == BoxType.YesNo ? "No" : (box == BoxType.RetrySkip ? "Skip" : "Cancel");
		if (cancelButton != null) cancelButton.SetActive(box != BoxType.Simple);
		if (panel != null) panel.SetActive(true);
		if (window != null && KOCursorManager._ != null) {
			m_returnTo = KOCursorManager._.GetSelected(InputSource.Player1);
			window.onCanceled = w => Cancel();
			KOCursorManager._.GetCursor(InputSource.Player1).NavigateTo(window, true);
		}
		Debug.Log("DIALOG " + type + " " + box + ": " + (content != null ? content.textComponent.text : string.Empty));
	}

	public void Confirm() {
		Close(m_onConfirm);
	}

	public void Cancel() {
		// A Simple box has no cancelling button: its one button confirms.
		Close(boxType == BoxType.Simple ? m_onConfirm : m_onCancel);
	}

	void Close(Action callback) {
		if (panel != null) panel.SetActive(false);
		if (m_returnTo != null && KOCursorManager._ != null) KOCursorManager._.SetSelected(m_returnTo, InputSource.Player1, true);
		m_returnTo = null;
		m_onConfirm = m_onCancel = null;
		if (callback != null) callback();
	}
}
