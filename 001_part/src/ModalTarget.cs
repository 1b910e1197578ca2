using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A cursor target that can hold the cursor: once focused, the cursor moves only between the targets
/// under it (their parent is this) and the modal takes the cursor's input.
/// </summary>

public class ModalTarget : KOCursorTarget
{
	/// <summary>
	/// Set for each NavBar button whose shortcut this modal handles itself while focused; NavBar then
	/// leaves that shortcut alone.
	/// </summary>
	public bool overrideBackButton;
	public bool overridePrimaryButton;
	public bool overrideSecondaryButton;

	public System.Action<ModalTarget> onFocused;
	public System.Action<ModalTarget> onCanceled;
	public System.Action<ModalTarget> onValidated;

	public virtual bool focused { get { return cursor != null && cursor.parent == this; } }

	protected override void Awake()
	{
		base.Awake();

		// The targets below this one belong to it, unless a nearer modal holds them.
		foreach (KOCursorTarget target in GetComponentsInChildren<KOCursorTarget>(true))
		{
			if (target.gameObject == gameObject) continue;
			ModalTarget owner = null;
			for (Transform t = target.transform.parent; t != null && owner == null; t = t.parent)
			{
				owner = t.GetComponent<ModalTarget>();
			}
			if (owner == this) target.parent = this;
		}
	}

	/// <summary>
	/// Takes the cursor assigned to this target: it now moves inside this modal.
	/// </summary>
	public virtual void Focus()
	{
		if (cursor == null) return;
		cursor.parent = this;
		if (onFocused != null) onFocused(this);
	}

	/// <summary>
	/// Gives the cursor back to the level around this modal. If the cursor is on one of the children,
	/// this modal is deselected too.
	/// </summary>
	public virtual void LoseFocus()
	{
		KOCursor c = cursor;
		if (c == null) return;
		if (c.parent == this) c.parent = parent;
		if (c.selected != this)
		{
			cursor = null;
			OnDeselect(new BaseEventData(EventSystem.current));
		}
	}

	/// <summary>
	/// Moves the cursor between the children.
	/// </summary>
	public virtual void ProcessMovementInput()
	{
		cursor.ProcessMovementInput();
	}

	/// <summary>
	/// Submit runs the cursor's target; cancel cancels, if this modal handles Back.
	/// </summary>
	public virtual void ProcessInput()
	{
		if (cursor.input.CheckSubmit())
		{
			cursor.Submit();
		}
		else if (overrideBackButton && cursor.input.CheckCancel())
		{
			Cancel();
		}
	}

	/// <summary>
	/// Tells onCanceled, then gives up the focus if the callback did not move the cursor out.
	/// </summary>
	public void Cancel()
	{
		if (cursor != null) cursor.MarkInputHandled();
		if (onCanceled != null) onCanceled(this);
		if (focused) LoseFocus();
	}
}
