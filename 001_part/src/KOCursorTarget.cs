using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// This is the lowest level modal target.
/// </summary>

public class KOCursorTarget : UIBehaviour, ISelectHandler, IDeselectHandler
{
	/// <summary>
	/// List of KOCursor targets currently active.
	/// </summary>

	static List<KOCursorTarget> s_List = new List<KOCursorTarget>();
	/// <summary>
	/// The same list object is returned, not a copy, so callers see live registration changes and
	/// must not iterate it while targets enable or disable.
	/// </summary>
	static public List<KOCursorTarget> allCursorTargets { get { return s_List; } }

	[HideInInspector]
	public KOCursor cursor;
	[HideInInspector]
	public ModalTarget parent;
	[HideInInspector]
	[EnumFlagAttribute("Accessible by")]
	public InputSource allowed;
	[HideInInspector]
	public bool focusable = true;

	public UnityEngine.Events.UnityEvent onSelect { get; private set; }
	public UnityEngine.Events.UnityEvent onDeselect { get; private set; }

	public Selectable selectable { get; private set; }

	/// <summary>
	/// A target counts as selected exactly while a cursor is assigned.
	/// </summary>
	public bool selected { get { return cursor != null; } }

	protected override void Awake()
	{
		base.Awake();
		selectable = GetComponent<Selectable>();
		onSelect = new UnityEngine.Events.UnityEvent();
		onDeselect = new UnityEngine.Events.UnityEvent();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Registration follows the active state: added on enable, removed on disable, so only
		// enabled targets appear in the list.
		s_List.Add(this);
		// Fetched again here because the Selectable may have been added or replaced after Awake.
		selectable = GetComponent<Selectable>();
	}

	protected override void OnDisable()
	{
		s_List.Remove(this);
		base.OnDisable();
	}

	/// <summary>
	/// Determine if the input source is allowed to access this cursor.
	/// </summary>

	public bool IsAllowed(InputSource source)
	{
		// Every flag in source must be set in allowed; with allowed = A|B, a source of A passes
		// but A|C fails. A non-focusable target rejects every source.
		return focusable && (allowed & source) == source;
	}

	/// <summary>
	/// OnSelect sends out an onSelect event call.
	/// </summary>

	public virtual void OnSelect(BaseEventData eventData)
	{
		onSelect.Invoke();
	}

	/// <summary>
	/// OnDeselect sends out an onDeselect event call.
	/// </summary>

	public virtual void OnDeselect(BaseEventData eventData)
	{
		onDeselect.Invoke();
	}
}
