using UnityEngine;
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Represents an item in the tutorial list of a TutorialWindow.
/// </summary>
[RequireComponent(typeof(KOCursorTarget))]
public class TutorialItem : MonoBehaviour, ISubmitHandler {
	#region Public members

	[HideInInspector]
	public LocalizedText nameLabel;
	[HideInInspector]
	public Image nameBackground;
	[HideInInspector]
	public LocalizedText progressLabel;
	[HideInInspector]
	public Image progressBackground;

	[HideInInspector]
	public Color nameBGDefaultColor = Color.white;
	[HideInInspector]
	public Color nameTextDefaultColor = Color.black;
	[HideInInspector]
	public Color nameBGSelectedColor = Color.white;
	[HideInInspector]
	public Color nameTextSelectedColor = Color.black;
	[HideInInspector]
	public Color progressBGDefaultColor = Color.white;
	[HideInInspector]
	public Color progressTextDefaultColor = Color.black;
	[HideInInspector]
	public Color progressBGSelectedColor = Color.white;
	[HideInInspector]
	public Color progressTextSelectedColor = Color.black;

	#endregion

	#region Private members

	/// <summary>
	/// Filled lazily by the cursorTarget accessor; RequireComponent guarantees the component
	/// exists.
	/// </summary>
	KOCursorTarget m_cursorTarget;
	Action<TutorialItem> onTutorialSelected;
	Action onTutorialSubmited;

	#endregion


	#region Accessors

	public Tutorial tutorial { get; private set; }

	public KOCursorTarget cursorTarget {
		get {
			if(m_cursorTarget == null) {
				m_cursorTarget = GetComponent<KOCursorTarget>();
			}
			return m_cursorTarget;
		}
	}

	#endregion


	#region Monobehaviour methods

	/// <summary>
	/// Monobehaviour lifecyle.
	/// </summary>
	public void Start() {
		cursorTarget.onSelect.AddListener(OnSelect);
	}

	#endregion


	#region Public methods

	/// <summary>
	/// Sets the tutorial this item represents.
	/// </summary>
	/// <param name="type">The tutorial exercise type.</param>
	/// <param name="onSelected">Called when this item is selected.</param>
	/// <param name="onSubmited">Called when this item is submitted.</param>
	public void Set(Tutorial.Exercise type, Action<TutorialItem> onSelected, Action onSubmited) {
		// Set can run before Start, so the selection listener may not be hooked yet when this
		// assigns the callbacks.
		tutorial = TutorialManager._.GetTutorial(type);
		UpdateTexts();

		onTutorialSelected = onSelected;
		onTutorialSubmited = onSubmited;
	}

	/// <summary>
	/// Updates the texts.
	/// </summary>
	void UpdateTexts() {
		// GetTutorial may return null for an unknown type; the item then keeps its previous texts.
		if(tutorial==null) {
			return;
		}
		nameLabel.key = tutorial.nameKey;
		UpdateProgress();
	}

	/// <summary>
	/// Updates the progress display.
	/// </summary>
	void UpdateProgress() {
		if(tutorial==null) {
			return;
		}
		// Read is handled first and for all tutorials, so items without an exercise still show
		// their read state.
		if(tutorial.status == Tutorial.Status.Read) {
			// Each branch sets doNotLocalize before writing, since the same label alternates
			// between keys and literal text.
			progressLabel.doNotLocalize = false;

			// The locked variant is only shown when there is an exercise to be locked out of.
			progressLabel.key = tutorial.locked && tutorial.hasExercise ? "TutorialStatusReadLocked" : "TutorialStatusRead";
		} else if(tutorial.hasExercise) {
			switch(tutorial.status) {
				case Tutorial.Status.Practiced:
					progressLabel.doNotLocalize = false;
					progressLabel.key = "TutorialStatusPracticed";
					break;
				case Tutorial.Status.Completed:
					progressLabel.doNotLocalize = false;
					progressLabel.key = "TutorialStatusCompleted";
					break;
				case Tutorial.Status.PracticedWithScore:
					progressLabel.doNotLocalize = false;
					// The score and the completion score are both passed to the format key, giving
					// for example 7 of 10.
					progressLabel.Format("TutorialStatusPracticedWithScore",tutorial.score,tutorial.completionScore);
					break;
				case Tutorial.Status.CompletedWithScore:
					progressLabel.doNotLocalize = false;
					progressLabel.Format("TutorialStatusCompletedWithScore",tutorial.score,tutorial.completionScore);
					break;
				case Tutorial.Status.None:
				default:
					if(tutorial.locked) {
						progressLabel.doNotLocalize = false;
						progressLabel.key = "TutorialStatusLocked";
					} else {
						// A literal dash marks an unlocked, unstarted exercise and bypasses
						// localization.
						progressLabel.doNotLocalize = true;
						progressLabel.text = "-";
					}
					break;
			}
		} else {
			progressLabel.doNotLocalize = true;
			// A single space rather than empty text, for tutorials without an exercise that are
			// not marked read.
			progressLabel.text = " ";
		}
	}

	/// <summary>
	/// Marks the associated tutorial as read and update the progress display.
	/// </summary>
	public void MarkAsRead() {
		// The display is refreshed only when UpdateStatus reports a change.
		if(tutorial.UpdateStatus(Tutorial.Status.Read)) {
			UpdateProgress();
		}
	}

	/// <summary>
	/// Raises the submit event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnSubmit(BaseEventData eventData) {
		// Inactive items ignore submit and select, so hidden list entries cannot trigger the
		// callbacks.
		if(!isActiveAndEnabled) {
			return;
		}
		if(onTutorialSubmited!=null) {
			onTutorialSubmited();
		}
	}

	/// <summary>
	/// Called when this target has been focused via a move operation.
	/// </summary>
	public void OnSelect() {
		if(!isActiveAndEnabled) {
			return;
		}
		if(onTutorialSelected!=null) {
			onTutorialSelected(this);
		}
	}

	/// <summary>
	/// Sets component color for activated state.
	/// </summary>
	public void UseSelectedColor() {
		nameBackground.color = nameBGSelectedColor;
		nameLabel.textComponent.color = nameTextSelectedColor;
		progressBackground.color = progressBGSelectedColor;
		progressLabel.textComponent.color = progressTextSelectedColor;
	}

	/// <summary>
	/// Sets component color for inactive state.
	/// </summary>
	public void UseDefaultColor() {
		nameBackground.color = nameBGDefaultColor;
		nameLabel.textComponent.color = nameTextDefaultColor;
		progressBackground.color = progressBGDefaultColor;
		progressLabel.textComponent.color = progressTextDefaultColor;
	}
	#endregion
}
