/*
 * Runs a single bottom navigation bar with back, primary and secondary buttons, each set up from a
 * NavButtonData entry. Awake claims the static instance and initializes the buttons. Start records
 * the shown and hidden positions, so a Hide or Show made before Start slides toward Vector3.zero.
 * Hide and Show slide the bar with LeanTween and lock or unlock all three buttons together.
 * StepUpdate is not a Unity message, so the buttons' shortcut handling runs only when something
 * calls it.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class NavButtonData {
	public NavButton button;
	public InputActions shortcut;
	
	public Color32 colorPS = Color.white;
	public Sprite iconPS;

	public Color32 colorXBOX = Color.white;
	public Sprite iconXBOX;

	/// <summary>
	/// Both getters always return the XBOX fields, whatever the platform.
	/// </summary>
	public Sprite icon { get { return iconXBOX; } }
	public Color32 color { get { return colorXBOX; } }
}

public class NavBar : MonoBehaviour {
	//============================================================================================================================//
	// References and data
	public static NavBar _ { get; private set; }
	public NavButtonData _backButton;
	public NavButtonData _primaryActionButton;
	public NavButtonData _secondaryActionButton;

	public NavButton backButton { get { return _backButton.button; } }
	public NavButton primaryActionButton { get { return _primaryActionButton.button; } }
	public NavButton secondaryActionButton { get { return _secondaryActionButton.button; } }

	/// <summary>
	/// Each read builds a new delegate that ignores its InputSource argument and calls GoBack.
	/// </summary>
	public UnityAction<InputSource> goBackDelegate { 
		get {
			return new UnityAction<InputSource>((dummy) => {
				MenuScreenManager._.GoBack();
			});
		} 
	}
	
	
	//============================================================================================================================//
	// Movement
	[Space(5)] public bool startHidden = true;
	Vector3 m_shownPos = Vector3.zero;
	Vector3 m_hiddenPos = Vector3.zero;
	public bool hidden { get; private set; }

	// Lock out navigation activation
	bool m_locked = false;
	public bool locked {
		get { return m_locked; }
		set {
			// The setter pushes the value to all three buttons before storing it; the getter reads
			// only m_locked.
			backButton.locked = value;
			primaryActionButton.locked = value;
			secondaryActionButton.locked = value;
			m_locked = value;
		}
	}
	
	//============================================================================================================================//
	// Unity messages
	public void Awake() {
		// A later instance destroys its own GameObject and returns before touching any buttons, so
		// the first instance stays registered.
		if(_ != null) { Destroy(gameObject); return; }
		_ = this;

		// Prepare buttons for animation
		backButton.Init(NavButtonType.Back, _backButton);
		backButton.Set("Back", goBackDelegate);

		primaryActionButton.Init(NavButtonType.Primary, _primaryActionButton);
		primaryActionButton.Set(string.Empty);

		secondaryActionButton.Init(NavButtonType.Secondary, _secondaryActionButton);
		secondaryActionButton.Set(string.Empty);
	}

	public void Start() {
		var rTrans = transform as RectTransform;
		Vector3 size = rTrans.rect.size;
		size.x = 0f;
		// The hidden offset is purely vertical: the rect height plus the anchored y plus a 5-unit
		// margin. For example, a height of 80 and an anchored y of 20 put the hidden position 105
		// units below the shown one.
		size.y += rTrans.anchoredPosition.y + 5f;
		m_shownPos = rTrans.localPosition;
		m_hiddenPos = m_shownPos - size;
		// The hidden flag starts false, so this zero-length Hide passes its guard and snaps the
		// bar away at once.
		if(startHidden) { Hide(0,0); }
	}

	//============================================================================================================================//
	// Hide/show
	public void Hide(float duration = 0.2f, float delay = 0f) {
		// A repeated Hide is ignored, which also leaves the lock untouched.
		if(hidden) { return; }
		hidden = true;
		MoveToPos(m_hiddenPos, duration, delay, null);
		locked = true;
	}
	
	public void Show(float duration = 0.2f, float delay = 0f) {
		if(!hidden) { return; }
		// hidden becomes false as soon as the slide starts, so a second Show during the tween
		// returns early.
		hidden = false;
		MoveToPos(m_shownPos, duration, delay, null);
		locked = false;
	}
	
	void MoveToPos(Vector3 pos, float duration, float delay, System.Action onComplete) {
		// Cancelling first stops a Show issued mid-Hide from fighting the earlier tween on the
		// same object.
		LeanTween.cancel(gameObject);
		var move = LeanTween.moveLocal(gameObject, pos, duration);
		move.setEase(LeanTweenType.easeInOutQuad);
		move.setDelay(delay);
		if(onComplete != null) {
			// If the tween has no length, the callback runs at once instead of waiting on the
			// tween. Every caller here passes null, so this branch is skipped.
			if(delay + duration < 0.0001f) { onComplete(); }
			else { move.setOnComplete(onComplete); }
		}
	}

	//============================================================================================================================//
	// Execute shortcuts
	public void StepUpdate() {
		var backAction = backButton.active;
		var primaryAction = primaryActionButton.active;
		var secondaryAction = secondaryActionButton.active;

		// While Player1 is in a modal, a button's shortcut is skipped if the modal cursor's parent
		// overrides that button. A null parent leaves every button as it was.
		if(KOCursorManager._.IsModal(InputSource.Player1)) {
			var modal = KOCursorManager._.GetCursor(InputSource.Player1).parent;
			backAction &= modal == null || !modal.overrideBackButton;
			primaryAction &= modal == null || !modal.overridePrimaryButton;
			secondaryAction &= modal == null || !modal.overrideSecondaryButton;
		}

		if(backAction) { backButton.StepUpdate(); }
		if(primaryAction) { primaryActionButton.StepUpdate(); }
		if(secondaryAction) { secondaryActionButton.StepUpdate(); }
	}
	
	//============================================================================================================================//
	// Public interface

	public NavButton GetButton(NavButtonType button) {
		NavButton navButton = null;
		switch(button) {
			case NavButtonType.Back: navButton = backButton; break;
			case NavButtonType.Primary: navButton = primaryActionButton; break;
			case NavButtonType.Secondary: navButton = secondaryActionButton; break;
		}
		// An enum value outside the three cases returns null.
		return navButton;
	}

	// Select the done button
	public void SelectDoneButton(KOCursorTarget fromTarget) {
		NavBar._.SelectButton(fromTarget, NavBar._.primaryActionButton);
	}

	// Select back button
	public void SelectBackButton(KOCursorTarget fromTarget) {
		NavBar._.SelectButton(fromTarget, NavBar._.backButton);
	}

	// Select secondary button
	public void SelectSecondaryButton(KOCursorTarget fromTarget) {
		NavBar._.SelectButton(fromTarget, NavBar._.secondaryActionButton);
	}

	void SelectButton(KOCursorTarget fromTarget, NavButton button) {
		// A target without a cursor does nothing.
		if(fromTarget.cursor == null) { return; }
		fromTarget.cursor.NavigateTo(button.cursorTarget, bypassDirectionCheck: false);
	}

	// Control what the back action does based on the current stack
	public void ControlBackStatus(INavigable screen) {
		// The back button gets no action for a null screen or one reached from ScreenID.None, so
		// the first screen in the stack cannot go back.
		backButton.SetAction((screen == null || screen.menuState.from == ScreenID.None) ? null : goBackDelegate);
	}
}

public class NavButtonEvent : UnityEvent<InputSource> { }
