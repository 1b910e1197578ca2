using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Defines a tutorial description panel.
/// </summary>
public class TutorialDescription : ModalWindow {
	#region Public members

	public LocalizedText description;
	public AnimatedImage panel;

	[Space(5)]
	public int fontSizeStepFit = 5;

	[Space(5)]
	public ExtendedButton readButton;
	public ExtendedButton exerciseButton;

	#endregion

	#region Private members

	Tutorial showingTutorial;
	KOCursorTarget comingFrom;

	int m_defaultFontSize;

	#endregion

	#region Accessors

	/// <summary>
	/// With nothing left to read and no exercise this returns null, so the panel offers no first
	/// child to land on.
	/// </summary>
	public override KOCursorTarget firstChild {
		get {
			if(showingTutorial.status>=Tutorial.Status.Read) {
				return showingTutorial.hasExercise ? exerciseButton.cursorTarget : null;
			}
			return readButton.cursorTarget;
		}
	}

	#endregion

	#region Public methods

	/// <summary>
	/// Initialization.
	/// </summary>
	public void Init() {
		// Listeners are added on every call, so calling Init more than once would run each
		// description switch several times per select.
		readButton.cursorTarget.onSelect.AddListener(ShowBasicDescription);
		exerciseButton.cursorTarget.onSelect.AddListener(ShowExerciseDescription);

		// Save the item used to came in this window to be able to come back after navigation
		onFocused = delegate (ModalTarget t) {
			// Captured on focus, before any navigation inside the panel changes the cursor
			// selection.
			comingFrom = cursor.selected;
		};
		// Navigate back to this item if the user canceled in this window
		onCanceled = delegate (ModalTarget t) {
			cursor.NavigateTo(comingFrom,false);
		};
		// Navigate back to this item if the user validated in this window
		onValidated = delegate (ModalTarget t) {
			cursor.NavigateTo(comingFrom,false);
		};

		// Read once here, so later fits always restart from the size the text had at Init rather
		// than from an already shrunk size.
		m_defaultFontSize = description.textComponent.fontSize;
	}

	/// <summary>
	/// Show the basic description.
	/// </summary>
	void ShowBasicDescription() {
		if(showingTutorial == null) {
			return;
		}
		description.key = showingTutorial.descKey;
		FitText();
	}

	/// <summary>
	/// Show the exercise description.
	/// </summary>
	void ShowExerciseDescription() {
		if(showingTutorial == null) {
			return;
		}
		description.key = showingTutorial.exerciseKey;
		FitText();
	}

	/// <summary>
	/// Update which tutorial will be shown.
	/// </summary>
	/// <param name="tut">The new tutorial.</param>
	public void Set(Tutorial tut) {
		// The null checks in the Show methods only guard this field; UpdateButtons and the sprite
		// sheet call below dereference tut directly.
		showingTutorial = tut;
		ShowBasicDescription();
		UpdateButtons();
		// The sheet name is looked up under a "Tutorial/" prefix, so panelSheet holds only the
		// name inside that folder.
		panel.SetAnimationSpriteSheet("Tutorial/"+tut.panelSheet,tut.panelAnimLength, tut.panelAnimSpeed);
		panel.Play(0);
		// Fitted again after the new animation starts, in case the panel layout changed since
		// ShowBasicDescription fitted it.
		FitText();
	}
	
	/// <summary>
	/// Makes sure text is readable in all langugages by fitting the panel field.
	/// </summary>
	void FitText() {
		UnityUIUtils.FitTextOnHeight(description.textComponent, m_defaultFontSize, fontSizeStepFit);
	}

	/// <summary>
	/// Updates the buttons.
	/// </summary>
	public void UpdateButtons() {
		// Reading is only offered while the status is still None; the button stays focusable so
		// the cursor can still rest on it.
		readButton.interactable = showingTutorial.status==Tutorial.Status.None;
		readButton.cursorTarget.focusable = true;

		exerciseButton.interactable = showingTutorial.hasExercise && !showingTutorial.locked;
		exerciseButton.cursorTarget.focusable = showingTutorial.hasExercise;
		exerciseButton.gameObject.SetActive(showingTutorial.hasExercise);

		// Navigate to the next available choice if the read button is selected
		if(cursor != null && cursor.parent == this && cursor.selected == readButton.cursorTarget) {
			if(showingTutorial.hasExercise && !showingTutorial.locked) {
				cursor.NavigateTo(exerciseButton.cursorTarget,false);
			} else {
				// Leaving the panel is used when the read button was selected and no usable
				// exercise remains to move to.
				Cancel();
			}
		}
	}

	#endregion


	#region Overriden methods

	/// <summary>
	/// Keeps the previously selected tutorial item highlighted if user tries to cancel.
	/// </summary>
	public override void ProcessMovementInput() {
		Vector2 direction = cursor.input.GetMovement();
		// Stick input must pass the 0.6 threshold to count as a move; weaker input falls through
		// to the hinting logic.
		MoveDirection dir = KOCursor.DetermineMoveDirection(direction, 0.6f);
		if(dir != MoveDirection.None) {
			base.ProcessMovementInput();
		} else {
			bool inCenter = Mathf.Abs(direction.x) < KOCursorManager._.hintingZone && Mathf.Abs(direction.y) < KOCursorManager._.hintingZone;
			// Inside the hinting zone display the preferred tutorial item
			if(inCenter) {
				// The hint strength is the squared distance over the squared zone size, so it
				// grows from 0 at rest to near 1 at the zone edge; with a zone of 0.5 and input of
				// 0.25 on one axis it is 0.25.
				cursor.HintTowards(comingFrom,direction.sqrMagnitude/(KOCursorManager._.hintingZone*KOCursorManager._.hintingZone));
			} else {
				// Input outside the hinting zone but too weak or diagonal to be a move closes the
				// panel.
				Cancel();
			}
		}
	}

	#endregion
}
