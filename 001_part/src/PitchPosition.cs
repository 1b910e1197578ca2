/*
 * A pitch marker that shows one of three states, normal, highlighted or disabled, by swapping its
 * Image sprite and its scale. Layout code places it through fieldPosition, which reads and writes
 * the anchored position.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class PitchPosition : MonoBehaviour
{
	public Sprite normal;
	[Space(5)]
	public Sprite highlighted;
	[Space(5)]
	public Sprite disabled;
	[Space(10)]
	public Vector2 highlightedScale = Vector2.one;
	public Vector2 disabledScale = Vector2.one;
	[Space(10)]
	public Text kitNumber;
	public Color numberColor = Color.white;

	private Image m_imageComp;
	private RectTransform m_rectTransform;

	public bool isHighlighted { get; private set; }
	
	public bool isDisabled { get; private set; }

	public bool isNormal { get { return !isHighlighted && !isDisabled; } }

	public Vector2 fieldPosition
	{
		get
		{
			// Fetches the RectTransform on first use and caches it for both the getter and the
			// setter.
			if (m_rectTransform == null)
				m_rectTransform = GetComponent<RectTransform>();
			return m_rectTransform.anchoredPosition;
		}
		set
		{
			if (m_rectTransform == null)
				m_rectTransform = GetComponent<RectTransform>();
			m_rectTransform.anchoredPosition = value;
		}
	}

	public void Highlight()
	{
		// Each state setter clears the other flag, so at most one of highlighted and disabled is
		// set.
		isDisabled = false;
		isHighlighted = true;
		UpdateVisuals();
	}

	public void Disable()
	{
		isHighlighted = false;
		isDisabled = true;
		UpdateVisuals();
	}

	public void Normal()
	{
		isHighlighted = false;
		isDisabled = false;
		UpdateVisuals();
	}

	public void SetNumber(int _kitNumber)
	{
		if (kitNumber != null)
		{
			kitNumber.text = _kitNumber.ToString();
			kitNumber.color = numberColor;
		}
	}


	public void SetMarkers(Sprite normalMarker, Sprite highlightedMarker, Sprite disabledMarker = null)
	{
		normal = normalMarker;
		highlighted = highlightedMarker;
		UpdateVisuals();
	}

	private void UpdateVisuals()
	{
		if (m_imageComp == null)
			m_imageComp = GetComponent<Image>();

		// Highlighted takes priority over disabled. The normal state resets the scale to one
		// instead of reading a field.
		if (isHighlighted)
		{
			m_imageComp.sprite = highlighted;
			transform.localScale = highlightedScale;
		}
		else if (isDisabled)
		{
			m_imageComp.sprite = disabled;
			transform.localScale = disabledScale;
		}
		else
		{
			m_imageComp.sprite = normal;
			transform.localScale = Vector3.one;
		}
	}
}
