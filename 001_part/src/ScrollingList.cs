/*
 * Keeps as many pooled item views as fit the viewport height and shows a window of the data array
 * in them. m_selectedIndex tracks the selected data entry, and m_selectedItemIndex tracks the view
 * slot that shows it. Scrolling goes through OnSelectionChanged, which wraps or clamps the index.
 * It then either moves the highlight between slots or rewrites the views' contents, depending on
 * selectionAlignment. When the component is active, Init defers filling and selection by one frame
 * through a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

public interface IScrollableList
{
	void ScrollUp();

	void ScrollDown();
}

/// <summary>
/// Generic template for a scrollable list that can be cycled in a loop. It will dynamically generate the necessary
/// views for covering the visible area but will try to reuse the already instantiated ones.
/// </summary>
/// <typeparam name="T">Item prefab's type. Must derive from ScrollingListItem<U>.</typeparam>
/// <typeparam name="U">Data type.</typeparam>
public class ScrollingList<T, U> : MonoBehaviour, IScrollableList where T : ScrollingListItem<U>
{
	protected U[] m_data;
	protected List<T> m_items = new List<T>();

	[HideInInspector]
	public bool loop = true;
	[HideInInspector]
	public T itemPrefab;
	[HideInInspector]
	public ScrollRect scrollRect;
	[HideInInspector]
	public SelectedItemAlignment selectionAlignment;

	public OnSelectionChangedEvent onChanged = new OnSelectionChangedEvent();

	/// <summary>
	/// Index into m_data, -1 until a selection is applied.
	/// </summary>
	protected int m_selectedIndex = -1;
	/// <summary>
	/// Index into m_items of the view that shows the selection. Only Moving mode changes it after
	/// init.
	/// </summary>
	protected int m_selectedItemIndex = -1;

	public T selectedItem { get { return m_selectedItemIndex >= 0 && m_selectedItemIndex < m_items.Count ? m_items[m_selectedItemIndex] : null; } }

	public virtual void Init(U[] data, int selected)
	{
		m_data = data;
		if (isActiveAndEnabled)
			StartCoroutine(DelayOneFrame(() => InitDelayed(selected)));
		else
			InitDelayed(selected);
	}

	private void InitDelayed(int selected)
	{
		Fill(m_data);
		switch (selectionAlignment)
		{
			case SelectedItemAlignment.Top:
			case SelectedItemAlignment.Moving:
				m_selectedItemIndex = 0;
				break;
			case SelectedItemAlignment.Bottom:
				m_selectedItemIndex = m_items.Count - 1;
				break;
			case SelectedItemAlignment.Center:
				m_selectedItemIndex = Mathf.FloorToInt(m_items.Count * 0.5f);
				break;
			default:
				m_selectedItemIndex = 0;
				break;
		}
		selectedItem.selected = true;
		// When the component is inactive, the requested index is stored as is and OnEnable applies
		// it later with force.
		if (isActiveAndEnabled)
		{
			// After Fill the first view shows the first entry, so steps are counted from there.
			m_selectedIndex = 0;
			OnSelectionChanged(selected, true);
		}
		else
			m_selectedIndex = selected;
	}

	public void OnEnable()
	{
		OnSelectionChanged(m_selectedIndex, true);
	}

	/// <summary>
	/// Reapplies the current selection after inspector edits. OnSelectionChanged returns early
	/// while there is no data.
	/// </summary>
	public void OnValidate()
	{
		OnSelectionChanged(m_selectedIndex, true);
	}

	public void OnDestroy()
	{
		StopAllCoroutines();
	}

	public void AddItem(T item)
	{
		if (item != null)
		{
			m_items.Add(item);
			LayoutRebuilder.MarkLayoutForRebuild(transform as RectTransform);
		}
	}

	public T AddItem()
	{
		T item = CreateItem();
		AddItem(item);
		return item;
	}

	protected T CreateItem()
	{
		if (itemPrefab == null || scrollRect == null)
			return null;
		GameObject go = GameObject.Instantiate(itemPrefab.gameObject);
		go.transform.SetParent(scrollRect.content, false);
		return go.GetComponent<T>();
	}

	public virtual void Clear(bool immediate = false)
	{
		// Passing true includes inactive children. Destroy removes them at the end of the frame,
		// DestroyImmediate removes them at once.
		T[] items = GetComponentsInChildren<T>(true);
		for (int i = 0; i < items.Length; ++i)
		{
			T child = items[i];
			if (immediate)
				DestroyImmediate(child.gameObject);
			else
				Destroy(child.gameObject);
		}
		m_items.Clear();
		m_selectedIndex = -1;
		m_data = null;
	}

	public virtual void Fill(U[] data, bool immediate = false)
	{
		m_items.Clear();
		m_items.AddRange(GetComponentsInChildren<T>(true));
		// At least one view is needed to measure the item height.
		if (m_items.Count == 0)
			AddItem();
		// This rebuild gives the views their sizes before one is measured. The later rebuild lays
		// out any added views.
		LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
		T item = m_items[0];
		// The view count is the viewport height divided by the first item's height, rounded. For
		// example, 500 over 120 gives 4.
		int maxNumItemsInView = Mathf.RoundToInt(scrollRect.viewport.rect.height / item.size.y);
		while (m_items.Count > maxNumItemsInView && m_items.Count > 0)
		{
			T child = m_items[m_items.Count - 1];
			m_items.RemoveAt(m_items.Count - 1);
			if (immediate)
				DestroyImmediate(child.gameObject);
			else
				Destroy(child.gameObject);
		}
		for (int i = m_items.Count; i < maxNumItemsInView; ++i)
			AddItem();
		LayoutRebuilder.ForceRebuildLayoutImmediate(transform as RectTransform);
		for (int i = 0; i < m_items.Count && i < data.Length; ++i)
		{
			T child = m_items[i];
			child.Set(data[i]);
			child.SetVisibility(true);
			child.selected = false;
		}
		// Views beyond the data length are hidden through alpha, not removed.
		if (data.Length < m_items.Count)
		{
			for (int i = data.Length; i < m_items.Count; ++i)
			{
				T child = m_items[i];
				child.SetVisibility(false);
			}
		}
	}

	protected void OnSelectionChanged(int newSelectedIndex, bool force = false)
	{
		if (m_items.Count <= 1 || m_data == null || m_data.Length == 0)
			return;

		// In loop mode delta is taken before wrapping, so stepping up from 0 gives -1 even though
		// the index becomes the last entry.
		int delta = newSelectedIndex - m_selectedIndex;

		if (loop)
			WrapIndex(newSelectedIndex, 0, m_data.Length, out newSelectedIndex);
		else
		{
			newSelectedIndex = Mathf.Clamp(newSelectedIndex, 0, m_data.Length - 1);

			delta = newSelectedIndex - m_selectedIndex;

			// Without loop, a repeated step at either end stops here unless forced. Loop mode
			// always redraws.
			if (newSelectedIndex == m_selectedIndex && !force)
				return;
		}

		UpdateSelection(newSelectedIndex, delta);
		m_selectedIndex = newSelectedIndex;
		onChanged.Invoke();
	}

	private IEnumerator DelayOneFrame(Action action)
	{
		yield return null;
		action();
	}

	public virtual void ScrollUp()
	{
		OnSelectionChanged(m_selectedIndex - 1);
	}

	public virtual void ScrollDown()
	{
		OnSelectionChanged(m_selectedIndex + 1);
	}

	private void UpdateSelection(int newSelectedIndex, int delta)
	{
		if (selectionAlignment == SelectedItemAlignment.Moving)
			MoveSelection(newSelectedIndex, delta);
		else
			UpdateContent(newSelectedIndex, delta);
	}

	private void MoveSelection(int newSelectedIndex, int delta)
	{
		if (m_selectedItemIndex < 0)
			return;

		// Moves the highlight one slot per step. Past the top or bottom slot it scrolls the
		// content instead and leaves the highlight at the edge.
		for (int steps = 0; steps < Mathf.Abs(delta); ++steps)
		{
			bool atTop = m_selectedItemIndex == 0;
			bool atBottom = m_selectedItemIndex == m_items.Count - 1;

			int d = (int)Mathf.Sign(delta);
			if ((atTop && d < 0) || (atBottom && d > 0))
				UpdateContent(newSelectedIndex, d);
			else
			{
				selectedItem.selected = false;
				m_selectedItemIndex += d;
				selectedItem.selected = true;
			}
		}
	}

	/// <summary>
	/// Chooses the data window [i0, i1) from the alignment. With Center, five views and selection
	/// 7, the window is 5 to 9, which puts entry 7 in slot 2, the slot InitDelayed picked. In
	/// Moving mode, scrolling up puts the selection in the top slot and scrolling down puts it in
	/// the bottom slot.
	/// </summary>
	private void UpdateContent(int newSelectedIndex, int delta)
	{
		int i0 = 0;
		int i1 = m_data.Length;
		int maxNumItemsInView = Mathf.RoundToInt(scrollRect.viewport.rect.height / selectedItem.size.y);
		switch (selectionAlignment)
		{
			case SelectedItemAlignment.Top:
				i0 = newSelectedIndex;
				i1 = i0 + maxNumItemsInView;
				break;
			case SelectedItemAlignment.Center:
				i0 = newSelectedIndex - Mathf.FloorToInt(maxNumItemsInView * 0.5f);
				i1 = i0 + maxNumItemsInView;
				break;
			case SelectedItemAlignment.Bottom:
				i1 = newSelectedIndex + 1;
				i0 = i1 - maxNumItemsInView;
				break;
			case SelectedItemAlignment.Moving:
				if (delta < 0)
				{
					i0 = newSelectedIndex;
					i1 = i0 + maxNumItemsInView;
				}
				else
				{
					i1 = newSelectedIndex + 1;
					i0 = i1 - maxNumItemsInView;
				}
				break;
		}
		for (int i = i0, j = 0; i < i1 && j < m_items.Count; ++i, ++j)
		{
			int idx;
			// Positions out of range wrap when looping. Otherwise their views are hidden, so near
			// the ends of a non-looping list some slots stay blank.
			bool isOutsideRange = WrapIndex(i, 0, m_data.Length, out idx);

			if (isOutsideRange && !loop)
			{
				T child = m_items[j];
				child.SetVisibility(false);
			}
			else
			{
				T child = m_items[j];
				child.SetVisibility(true);
				child.Set(m_data[idx]);
			}
		}
	}

	/// <summary>
	/// Adds max until the index is at least min, then takes the remainder. With max 6, -1 gives 5
	/// and 7 gives 1. Returns whether the input lay outside [min, max). max must be positive.
	/// </summary>
	private static bool WrapIndex(int index, int min, int max, out int wrapped)
	{
		bool isOutsideRange = (index < min || index >= max);

		for (; index < min; index += max);
		wrapped = index % max;

		return isOutsideRange;
	}
}
