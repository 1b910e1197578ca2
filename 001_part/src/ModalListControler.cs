using UnityEngine;

/// <summary>
/// A list as a single cursor target. Focused, it holds the cursor and up and down scroll the list
/// (the IScrollableList on this object or below it); submit validates the list (onValidated) and, if
/// it handles Back, cancel cancels it.
/// </summary>

public class ModalListControler : ModalTarget
{
	IScrollableList m_list;

	IScrollableList list
	{
		get
		{
			if (m_list == null) m_list = GetComponentInChildren<IScrollableList>(true);
			return m_list;
		}
	}

	public override void ProcessMovementInput()
	{
		if (list == null) return;

		MoveDirection dir = cursor.moveDirection;
		if (dir == MoveDirection.Up)
		{
			list.ScrollUp();
		}
		else if (dir == MoveDirection.Down)
		{
			list.ScrollDown();
		}
	}
}
