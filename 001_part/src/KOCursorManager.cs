using UnityEngine;

/// <summary>
/// Keeps one KOCursor per player (Player1 on the first menu pad, Player2 on the second). Each frame,
/// unless the menu input is locked, the active cursors take their pad's input and then the NavBar
/// runs its shortcuts.
/// </summary>

public class KOCursorManager : MonoBehaviour
{
	public static KOCursorManager _ { get; private set; }

	/// <summary>
	/// Stick deflection, on each axis, under which a modal may hint instead of moving.
	/// </summary>
	[Range(0f, 1f)]
	public float hintingZone = 0.5f;

	readonly KOCursor[] m_cursors = new KOCursor[] {
		new KOCursor(InputSource.Player1, 0),
		new KOCursor(InputSource.Player2, 1)
	};

	void Awake()
	{
		_ = this;
	}

	void OnDestroy()
	{
		if (_ == this) _ = null;
	}

	void Update()
	{
		if (!ProjectGlobals.MenuMaster.inputLocked)
		{
			foreach (KOCursor cursor in m_cursors)
			{
				if (cursor.active) cursor.ProcessInput();
			}
			if (NavBar._ != null) NavBar._.StepUpdate();
		}

		foreach (KOCursor cursor in m_cursors)
		{
			if (cursor.active) cursor.Animate(Time.unscaledDeltaTime, false);
		}
	}

	/// <summary>
	/// The cursor of the player (Player1 for any other value).
	/// </summary>
	public KOCursor GetCursor(InputSource source)
	{
		return source == InputSource.Player2 ? m_cursors[1] : m_cursors[0];
	}

	/// <summary>
	/// Turns the player's cursor on and puts it on the target; immediate puts its marker there at once
	/// rather than gliding.
	/// </summary>
	public void SetSelected(KOCursorTarget target, InputSource source, bool immediate = false)
	{
		if (target == null) return;
		KOCursor cursor = GetCursor(source);
		cursor.NavigateTo(target, bypassDirectionCheck: false);
		if (immediate) cursor.Animate(0f, true);
	}

	/// <summary>
	/// Turns the player's cursor off; GetSelected still gives its last target.
	/// </summary>
	public void DeactivateCursor(InputSource source)
	{
		GetCursor(source).Deactivate();
	}

	public KOCursorTarget GetSelected(InputSource source)
	{
		return GetCursor(source).selected;
	}

	/// <summary>
	/// True while the player's cursor is held by a modal target.
	/// </summary>
	public bool IsModal(InputSource source)
	{
		KOCursor cursor = GetCursor(source);
		return cursor.active && cursor.parent != null;
	}
}
