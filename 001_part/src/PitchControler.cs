using UnityEngine;

/// <summary>
/// This is a helper class that lays out the PitchPosition markers of a tactic. Each number in the tactic's name is
/// the number of markers in a line; the lines are placed at quarter steps of the pitch's height and the markers of
/// a line are spread evenly across the pitch's width.
/// </summary>
public class PitchControler : MonoBehaviour 
{
	private PitchPosition[] m_markers;
	private Tactic m_layoutTactic;

	public RectTransform field;

	public bool playUpwards { get; private set; }

	public bool rectUpToDate
	{
		get
		{
			// A zero sized rect means layout has not run yet, so marker positions would all
			// collapse to the origin.
			return field != null && (field.rect.width != 0 || field.rect.height != 0);
		}
	}

	/// <summary>
	/// Indexes follow the order set in Init; an empty or uninitialised set gives null.
	/// </summary>
	public PitchPosition this[int key] { get { return m_markers == null || m_markers.Length <= 0 ? null : m_markers[key]; } }

	public void Init()
	{
		m_markers = GetComponentsInChildren<PitchPosition>();
		// Sorted by screen position, then reversed, so index 0 is the highest marker and ties on y
		// are broken by x descending.
		System.Array.Sort(m_markers, ComparePitchPositions);
		System.Array.Reverse(m_markers);
	}

	public void Select(int posOnPitch)
	{
		m_markers[posOnPitch].Highlight();
	}

	public void Deselect(int posOnPitch)
	{
		m_markers[posOnPitch].Normal();
	}

	public void UnselectAll()
	{
		foreach (PitchPosition posOnPitch in m_markers)
			posOnPitch.Normal();
	}

	public void LoadTactic(TacticID tacticID, bool home)
	{
		Tactic tactic = TacticsManager.GetTactic(tacticID);

		if (tactic != null)
			LoadTactic(tactic, home);
	}

	/// <summary>
	/// Layout the markers required by the tactic on the screen. The tactic's name holds the number of markers of
	/// each line separated by spaces; the goalkeeper is placed after all lines. If the pitch's rect is not yet
	/// known, the layout is deferred until it is.
	/// </summary>
	public void LoadTactic(Tactic tactic, bool home)
	{
		if (m_markers == null)
			Init();

		playUpwards = home;
		// The tactic is kept and Update retries until the rect has a size.
		if (!rectUpToDate)
		{
			m_layoutTactic = tactic;
			return;
		}
			
		string[] instructions = tactic.name.Split(new char[] { ' ' });
		int index = 0;

		for (int i = 0; i < instructions.Length; i++)
		{
			// Every space-separated part of the name must parse as an integer or this throws.
			int p = int.Parse(instructions[i]);

			// A line of 3 puts markers at 1/4, 1/2 and 3/4 of the width.
			float columnStep = 1.0f / (p + 1);
			float columnPercentage = columnStep;
			while (columnPercentage < 1f)
			{
				Vector2 posOnPitch = Vector2.zero;
				posOnPitch.x = columnPercentage * field.rect.width;

				// Line i sits at (i+1) quarters of the height, flipped when playing downwards; a
				// name with four lines reaches the far edge.
				float lineHeightPercentage = (i + 1) * 0.25f;
				posOnPitch.y = (playUpwards ? lineHeightPercentage : 1f - lineHeightPercentage) * field.rect.height;

				m_markers[index].fieldPosition = posOnPitch;
				index++;

				columnPercentage += columnStep;
			}
		}

		// the goalkeeper is placed last, close to the own goal line
		PitchPosition goalKeeper = m_markers[index];

		Vector2 keeperOnPitch = Vector2.zero;
		keeperOnPitch.x = 0.5f * field.rect.width;
		keeperOnPitch.y = (playUpwards ? 0.1f : 0.9f) * field.rect.height;
		goalKeeper.fieldPosition = keeperOnPitch;


		m_layoutTactic = null;
	}

	/// <summary>
	/// Loads the required team markers.
	/// </summary>
	public void SetTeamColors(string teamMarker, string teamMarkerHiglighted)
	{
		if (m_markers == null)
			Init();

		Sprite markerSmall = ResourcesLoader.LoadPitchMarker(teamMarker);
		Sprite markerSmallHighlighted = ResourcesLoader.LoadPitchMarker(teamMarkerHiglighted);

		for (int i = 0; i < m_markers.Length; i++)
		{
			PitchPosition posOnPitch = m_markers[i];
			if (posOnPitch != null)
				posOnPitch.SetMarkers(markerSmall, markerSmallHighlighted);
		}
	}

	private static int ComparePitchPositions(PitchPosition a, PitchPosition b)
	{
		// Nulls sort before any marker.
		if (a == null)
		{
			if (b == null)
				return 0;
			return -1;
		}

		if (b == null)
			return 1;

		RectTransform aRT = a.GetComponent<RectTransform>();
		RectTransform bRT = b.GetComponent<RectTransform>();

		float yDiff;
		yDiff = aRT.position.y - bRT.position.y;
		// Positions within one unit count as equal, so slight misalignment does not split a row.
		if (Mathf.Abs(yDiff) <= 1)
		{
			float xDiff;
			xDiff = aRT.position.x - bRT.position.x;
			if (Mathf.Abs(xDiff) <= 1)
				return 0;
			return xDiff < 0 ? -1 : 1;
		}

		return yDiff < 0 ? -1 : 1;
	}

	/// <summary>
	/// Finishes a layout that was deferred while the pitch rect had no size.
	/// </summary>
	public void Update()
	{
		if(m_layoutTactic != null && rectUpToDate)
			LoadTactic(m_layoutTactic, playUpwards);
	}
}
