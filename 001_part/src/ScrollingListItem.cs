/*
 * Base class for a ScrollingList view. Subclasses render one data value in Set. The selected
 * setter calls OnSelected or OnDeselected only when the flag actually changes.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
[RequireComponent(typeof(RectTransform))]
[ExecuteInEditMode]
public abstract class ScrollingListItem<T> : MonoBehaviour
{
	protected bool m_selected;

	#region Public Properties

	public bool selected
	{
		get { return m_selected; }
		set
		{
			if (value != m_selected)
			{
				m_selected = value;
				OnSelectionChanged();
			}
		}
	}

	public abstract void Set(T data);

	public Vector2 size { get { return GetComponent<RectTransform>().rect.size; } }

	#endregion

	#region Public Functions

	public virtual void OnSelected() { }

	public virtual void OnDeselected() { }

	#endregion

	#region Private Functions

	private void OnSelectionChanged()
	{
		if (selected)
			OnSelected();
		else
			OnDeselected();
	}

	/// <summary>
	/// Hiding only sets the CanvasGroup alpha to zero, so the view keeps its place in the layout.
	/// </summary>
	public void SetVisibility(bool visible)
	{
		GetComponent<CanvasGroup>().alpha = visible ? 1f : 0f;
	}
	#endregion
}
