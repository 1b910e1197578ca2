using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A Button with a label, label colours and the cursor target on its object. The code sets its click
/// action (SetCallback) and its text (SetText); a locked button ignores clicks.
/// </summary>
[RequireComponent(typeof(KOCursorTarget))]
public class ExtendedButton : Button {
	/// <summary>
	/// The label; when not set, the first Text below the button's object.
	/// </summary>
	public Text label;
	public ColorBlock labelColors = ColorBlock.defaultColorBlock;

	KOCursorTarget m_cursorTarget;

	public bool locked { get; set; }

	public KOCursorTarget cursorTarget {
		get {
			if (m_cursorTarget == null) m_cursorTarget = GetComponent<KOCursorTarget>();
			return m_cursorTarget;
		}
	}

	protected override void Awake() {
		base.Awake();
		// Reachable by every player unless the scene says otherwise.
		if (cursorTarget != null && cursorTarget.allowed == 0) cursorTarget.allowed = InputSource.Player1 | InputSource.Player2;
	}

	/// <summary>
	/// Sets the button's tint colours and the label's colours, and colours the label.
	/// </summary>
	public void SetColors(ColorBlock buttonColors, ColorBlock textColors) {
		colors = buttonColors;
		labelColors = textColors;
		if (FindLabel() != null) label.color = interactable ? labelColors.normalColor : labelColors.disabledColor;
	}

	/// <summary>
	/// The click runs this action instead of the one set before (scene-set calls still run).
	/// </summary>
	public void SetCallback(Action callback) {
		onClick.RemoveAllListeners();
		if (callback != null) onClick.AddListener(() => callback());
	}

	/// <summary>
	/// Shows the text as a localisation key, or as it is when localized is false.
	/// </summary>
	public void SetText(string text, bool localized = true) {
		if (FindLabel() == null) return;
		LocalizedText localizedText = label.GetComponent<LocalizedText>();
		if (localizedText != null) {
			if (localized) localizedText.key = text;
			else localizedText.text = text;
		}
		else {
			label.text = (localized && LocalizationManager._ != null) ? LocalizationManager._.GetLocalizedText(text) : text;
		}
	}

	Text FindLabel() {
		if (label == null) label = GetComponentInChildren<Text>(true);
		return label;
	}

	public override void OnSubmit(BaseEventData eventData) {
		if (locked) return;
		base.OnSubmit(eventData);
	}

	public override void OnPointerClick(PointerEventData eventData) {
		if (locked) return;
		base.OnPointerClick(eventData);
	}
}
