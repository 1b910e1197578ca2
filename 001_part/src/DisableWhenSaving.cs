using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Makes the Selectable on this object non-interactable while a save is being written, and
/// interactable again once it is done. Disabling the component gives the Selectable back.
/// </summary>
[RequireComponent(typeof(Selectable))]
public class DisableWhenSaving : MonoBehaviour
{
	Selectable m_selectable;
	bool m_disabled;

	void Update()
	{
		bool saving = SaveSystem.IsBusy;
		// Only changes of the save state touch the Selectable, so other code may still set it
		// while no save runs.
		if (saving == m_disabled)
		{
			return;
		}

		m_disabled = saving;
		SetInteractable(!saving);
	}

	void OnDisable()
	{
		if (m_disabled)
		{
			m_disabled = false;
			SetInteractable(true);
		}
	}

	void SetInteractable(bool interactable)
	{
		if (m_selectable == null)
		{
			m_selectable = GetComponent<Selectable>();
		}
		if (m_selectable != null)
		{
			m_selectable.interactable = interactable;
		}
	}
}
