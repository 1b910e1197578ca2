using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// One player's menu cursor. It selects one KOCursorTarget at a time and moves by direction between
/// the enabled targets its player may reach at its level: the top level, or the children of the
/// modal target that holds it (parent). Entering a modal target focuses it; a target outside the
/// modal makes it lose focus. KOCursorManager drives it each frame.
/// </summary>

public class KOCursor
{
	// Stick or pad push that counts as a move.
	const float moveThreshold = 0.5f;
	// A held direction moves again after repeatDelay, then every repeatInterval seconds.
	const float repeatDelay = 0.4f;
	const float repeatInterval = 0.15f;
	// A full hint moves the marker this part of the way to the hinted target.
	const float hintReach = 0.25f;
	// The marker closes this part of its distance to the goal each second.
	const float glideSpeed = 20f;

	public readonly InputSource source;
	readonly int m_padIndex;

	MoveDirection m_heldDirection = MoveDirection.None;
	MoveDirection m_lockedDirection = MoveDirection.None;
	float m_nextRepeat;

	KOCursorTarget m_hintTarget;
	float m_hintAmount;

	int m_handledFrame = -1;

	public KOCursor(InputSource source, int padIndex)
	{
		this.source = source;
		m_padIndex = padIndex;
	}

	/// <summary>
	/// The target the cursor is on; it stays the last one after the cursor is deactivated.
	/// </summary>
	public KOCursorTarget selected { get; private set; }

	/// <summary>
	/// The modal target that holds the cursor, or null at the top level.
	/// </summary>
	public ModalTarget parent { get; internal set; }

	/// <summary>
	/// Set while the cursor takes its player's input and shows on its target.
	/// </summary>
	public bool active { get; internal set; }

	/// <summary>
	/// Where the cursor's marker is: it glides to the selected target and leans towards a hinted one.
	/// </summary>
	public Vector3 position { get; private set; }

	/// <summary>
	/// The player's menu pad, or null while no pad is connected for it.
	/// </summary>
	public MenuInput input
	{
		get
		{
			if (UInput._ == null || UInput._.menuInputs == null) return null;
			return UInput._.GetMenuController(m_padIndex);
		}
	}

	/// <summary>
	/// The move asked for this frame: a direction on the frame it is pushed and again while it is held
	/// (after repeatDelay, every repeatInterval), else None.
	/// </summary>
	internal MoveDirection moveDirection { get; private set; }

	/// <summary>
	/// Set on a frame where the cursor or its modal took a submit or a cancel, so the NavBar
	/// shortcuts do not act on the same press again.
	/// </summary>
	internal bool handledInputThisFrame { get { return m_handledFrame == Time.frameCount; } }

	internal void MarkInputHandled()
	{
		m_handledFrame = Time.frameCount;
	}

	/// <summary>
	/// Dominant direction of the vector when that axis reaches the threshold and the other does not;
	/// a weaker or diagonal vector gives None. The threshold must be above 0.
	/// </summary>
	public static MoveDirection DetermineMoveDirection(Vector2 direction, float threshold)
	{
		bool horizontal = Mathf.Abs(direction.x) >= threshold;
		bool vertical = Mathf.Abs(direction.y) >= threshold;
		if (horizontal == vertical) return MoveDirection.None;
		if (horizontal) return direction.x > 0f ? MoveDirection.Right : MoveDirection.Left;
		return direction.y > 0f ? MoveDirection.Up : MoveDirection.Down;
	}

	/// <summary>
	/// Moves to the target, leaving the modal targets that do not hold it and focusing those that do.
	/// A modal window entered this way passes the cursor on to its first child. Unless
	/// bypassDirectionCheck, the direction held at that moment is ignored until it is let go, so the
	/// push that led here does not carry the cursor on.
	/// </summary>
	public void NavigateTo(KOCursorTarget target, bool bypassDirectionCheck = false)
	{
		if (target == null) return;

		if (!bypassDirectionCheck)
		{
			m_lockedDirection = m_heldDirection;
			moveDirection = MoveDirection.None;
		}
		m_hintTarget = null;

		// leave the modals that do not hold the target, innermost first
		while (parent != null && !IsWithin(target, parent))
		{
			ModalTarget modal = parent;
			modal.LoseFocus();
			if (parent == modal) parent = modal.parent;
		}

		// enter the modals that hold the target, outermost first
		if (target != parent) EnterModalsAbove(target);

		ModalTarget targetModal = target as ModalTarget;
		if (targetModal != null && parent != targetModal)
		{
			targetModal.cursor = this;
			targetModal.Focus();
			if (parent != targetModal) parent = targetModal;
			ModalWindow window = targetModal as ModalWindow;
			if (window != null && window.focused && window.firstChild != null && window.firstChild != window)
			{
				Select(window.firstChild);
				return;
			}
		}

		Select(target);
	}

	/// <summary>
	/// Runs the selected target: enters a modal target that is not focused, validates one that is,
	/// runs a NavButton's action, or sends a submit to the target's object (a Button's onClick).
	/// </summary>
	public void Submit()
	{
		KOCursorTarget target = selected;
		if (target == null || !active) return;
		MarkInputHandled();

		ModalTarget modal = target as ModalTarget;
		if (modal != null)
		{
			if (!modal.focused)
			{
				NavigateTo(modal);
			}
			else if (modal.onValidated != null)
			{
				modal.onValidated(modal);
			}
			return;
		}

		NavButton navButton = target.GetComponent<NavButton>();
		if (navButton != null)
		{
			navButton.Execute(source);
			return;
		}

		ExecuteEvents.Execute(target.gameObject, NewEventData(), ExecuteEvents.submitHandler);
	}

	/// <summary>
	/// Moves to the nearest target in the direction asked for this frame, among the enabled targets
	/// of the same level that this player may reach.
	/// </summary>
	public void ProcessMovementInput()
	{
		if (moveDirection == MoveDirection.None || selected == null) return;

		KOCursorTarget next = FindTarget(moveDirection);
		if (next != null) NavigateTo(next, bypassDirectionCheck: true);
	}

	/// <summary>
	/// Leans the marker towards the target by amount (0 to 1) for this frame.
	/// </summary>
	public void HintTowards(KOCursorTarget target, float amount)
	{
		m_hintTarget = target;
		m_hintAmount = Mathf.Clamp01(amount);
	}

	//============================================================================================================================//
	// Driven by KOCursorManager

	/// <summary>
	/// One frame of input: movement, then submit and cancel (the modal that holds the cursor takes
	/// both; at the top level cancel is the NavBar's Back shortcut, which NavBar.StepUpdate runs).
	/// </summary>
	internal void ProcessInput()
	{
		MenuInput pad = input;
		if (pad == null) return;

		UpdateMoveDirection(pad);

		ModalTarget modal = parent;
		if (modal != null)
		{
			modal.ProcessMovementInput();
			// Input goes to the modal only if the move left the cursor in it.
			if (active && parent == modal) modal.ProcessInput();
		}
		else
		{
			KOCursorTarget before = selected;
			ProcessMovementInput();
			if (active && selected == before && pad.CheckSubmit()) Submit();
		}
	}

	/// <summary>
	/// Turns the cursor off: it leaves its modals and deselects its target, but keeps it as selected.
	/// </summary>
	internal void Deactivate()
	{
		while (parent != null)
		{
			ModalTarget modal = parent;
			modal.LoseFocus();
			if (parent == modal) parent = modal.parent;
		}
		KOCursorTarget target = selected;
		if (target != null && target.cursor == this)
		{
			target.cursor = null;
			target.OnDeselect(NewEventData());
		}
		active = false;
		m_heldDirection = MoveDirection.None;
		m_lockedDirection = MoveDirection.None;
		moveDirection = MoveDirection.None;
	}

	/// <summary>
	/// Glides the marker towards the selected target, leaning towards this frame's hint.
	/// </summary>
	internal void Animate(float deltaTime, bool snap)
	{
		if (selected == null) return;
		Vector3 goal = selected.transform.position;
		if (m_hintTarget != null)
		{
			goal += (m_hintTarget.transform.position - goal) * (hintReach * m_hintAmount);
		}
		position = snap ? goal : Vector3.Lerp(position, goal, Mathf.Clamp01(deltaTime * glideSpeed));
		m_hintTarget = null;
	}

	//============================================================================================================================//
	// Internals

	void UpdateMoveDirection(MenuInput pad)
	{
		MoveDirection dir = DetermineMoveDirection(pad.GetMovement(), moveThreshold);
		moveDirection = MoveDirection.None;

		if (dir == MoveDirection.None)
		{
			m_heldDirection = MoveDirection.None;
			m_lockedDirection = MoveDirection.None;
			return;
		}
		// still held since a jump that asked to wait for it to be let go
		if (dir == m_lockedDirection) return;
		m_lockedDirection = MoveDirection.None;

		if (dir != m_heldDirection)
		{
			m_heldDirection = dir;
			m_nextRepeat = Time.unscaledTime + repeatDelay;
			moveDirection = dir;
		}
		else if (Time.unscaledTime >= m_nextRepeat)
		{
			m_nextRepeat = Time.unscaledTime + repeatInterval;
			moveDirection = dir;
		}
	}

	KOCursorTarget FindTarget(MoveDirection direction)
	{
		Vector2 dir = Vector2.zero;
		switch (direction)
		{
			case MoveDirection.Left: dir = new Vector2(-1f, 0f); break;
			case MoveDirection.Right: dir = new Vector2(1f, 0f); break;
			case MoveDirection.Up: dir = new Vector2(0f, 1f); break;
			case MoveDirection.Down: dir = new Vector2(0f, -1f); break;
		}

		Vector2 from = selected.transform.position;
		KOCursorTarget best = null;
		float bestScore = 0f;
		foreach (KOCursorTarget target in KOCursorTarget.allCursorTargets)
		{
			if (target == selected || target.parent != parent || !target.IsAllowed(source)) continue;
			Vector2 offset = (Vector2)target.transform.position - from;
			float along = Vector2.Dot(offset, dir);
			if (along <= 0f) continue;
			// Nearer and straighter ahead scores higher.
			float score = along / offset.sqrMagnitude;
			if (score > bestScore)
			{
				bestScore = score;
				best = target;
			}
		}
		return best;
	}

	void Select(KOCursorTarget target)
	{
		active = true;
		if (selected == target && target.cursor == this) return;

		KOCursorTarget old = selected;
		selected = target;
		if (old != null && old != target && old.cursor == this)
		{
			old.cursor = null;
			old.OnDeselect(NewEventData());
		}
		target.cursor = this;
		target.OnSelect(NewEventData());
	}

	void EnterModalsAbove(KOCursorTarget target)
	{
		// the chain of modals between the cursor's level and the target, innermost first
		System.Collections.Generic.List<ModalTarget> chain = new System.Collections.Generic.List<ModalTarget>();
		for (ModalTarget modal = target.parent; modal != null && modal != parent; modal = modal.parent)
		{
			chain.Add(modal);
		}
		for (int i = chain.Count - 1; i >= 0; i--)
		{
			chain[i].cursor = this;
			chain[i].Focus();
			if (parent != chain[i]) parent = chain[i];
		}
	}

	static bool IsWithin(KOCursorTarget target, ModalTarget modal)
	{
		if (target == modal) return true;
		for (ModalTarget p = target.parent; p != null; p = p.parent)
		{
			if (p == modal) return true;
		}
		return false;
	}

	static BaseEventData NewEventData()
	{
		return new BaseEventData(EventSystem.current);
	}
}
