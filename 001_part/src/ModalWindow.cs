using UnityEngine;

public class ModalWindow : ModalTarget {
	private KOCursor m_internalCursor;
	[HideInInspector] public KOCursorTarget m_firstChild;

	/// <summary>
	/// Focused only while the cursor captured on Focus still has this window as its parent.
	/// </summary>
	public override bool focused { get { return m_internalCursor != null && m_internalCursor.parent == this; } }
	public virtual KOCursorTarget firstChild { get { return m_firstChild; } }

	// If we have focus, ignore the deselect and force the selected cursor item so we don't lose focus
	public override void OnDeselect(UnityEngine.EventSystems.BaseEventData eventData) {
		if (focused) {
			// Reasserting the cursor keeps input trapped inside the window when focus would
			// otherwise leave it.
			cursor = m_internalCursor;
		}
		else {
			base.OnDeselect(eventData);
		}
	}

	public override void Focus() {
		// Capture the cursor before base.Focus so focused reads true as soon as the base class
		// reparents it.
		m_internalCursor = cursor;
		base.Focus();
	}

	public override void LoseFocus() {
		m_internalCursor = null;
		base.LoseFocus();
	}

	// Let our input proceses
	public override void ProcessMovementInput() {
		cursor.ProcessMovementInput();
	}

	// Let our input proceses
	public override void ProcessInput() {
		if (cursor.input.CheckSubmit()) {
			cursor.Submit();
		}
		else if (overrideBackButton && cursor.input.CheckCancel()) {
			Cancel();
		}
	}
}
