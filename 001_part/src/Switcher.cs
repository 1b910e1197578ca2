using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A widget that shows one value of a fixed list and steps to the next one (wrapping round) each
/// time it is submitted, e.g. who controls a cup team.
/// </summary>
public class Switcher : Selectable, ISubmitHandler
{
	[Serializable]
	public class SwitcherEvent : UnityEvent<int> { }

	public LocalizedText label;
	public ColorBlock labelColors = ColorBlock.defaultColorBlock;

	/// <summary>
	/// Sent with the new index when the player changes the value; not sent by SetValues or
	/// SetSelected.
	/// </summary>
	public SwitcherEvent onChanged = new SwitcherEvent();

	string[] m_values = new string[0];
	bool m_localize;
	int m_selected;

	KOCursorTarget m_cursorTarget;
	public KOCursorTarget cursorTarget {
		get {
			if (m_cursorTarget == null) m_cursorTarget = GetComponent<KOCursorTarget>();
			return m_cursorTarget;
		}
	}

	/// <summary>
	/// Sets the list of values and shows the one at selected; with localize the values are
	/// localisation keys, otherwise they are shown as they are.
	/// </summary>
	public void SetValues(string[] values, int selected, bool localize)
	{
		m_values = values ?? new string[0];
		m_localize = localize;
		SetSelected(selected);
	}

	/// <summary>
	/// Shows the value at index, clamped into the list.
	/// </summary>
	public void SetSelected(int index)
	{
		m_selected = m_values.Length == 0 ? 0 : Mathf.Clamp(index, 0, m_values.Length - 1);
		UpdateLabel();
	}

	public void SetColors(ColorBlock colors, ColorBlock labelColors)
	{
		this.colors = colors;
		this.labelColors = labelColors;
		UpdateColors();
	}

	public void OnSubmit(BaseEventData eventData)
	{
		if (!IsActive() || !IsInteractable() || m_values.Length == 0)
		{
			return;
		}

		m_selected = (m_selected + 1) % m_values.Length;
		UpdateLabel();
		onChanged.Invoke(m_selected);
	}

	void UpdateLabel()
	{
		if (label == null || m_values.Length == 0)
		{
			return;
		}

		if (m_localize)
		{
			label.key = m_values[m_selected];
		}
		else
		{
			label.text = m_values[m_selected];
		}
	}

	void UpdateColors()
	{
		bool usable = IsInteractable();
		if (targetGraphic != null)
		{
			targetGraphic.color = usable ? colors.normalColor : colors.disabledColor;
		}
		if (label != null)
		{
			label.textComponent.color = usable ? labelColors.normalColor : labelColors.disabledColor;
		}
	}
}
