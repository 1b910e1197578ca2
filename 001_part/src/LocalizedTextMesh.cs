using UnityEngine;

/// <summary>
/// A TextMesh (text drawn on the pitch) whose content comes from the string table: setting key
/// shows that key's text, setting text shows the text as given. With doNotLocalize the text set in
/// the scene stays as it is.
/// </summary>
[RequireComponent(typeof(TextMesh))]
public class LocalizedTextMesh : MonoBehaviour {
	[SerializeField] string m_key = string.Empty;
	public bool doNotLocalize;
	TextMesh m_mesh;

	TextMesh mesh {
		get {
			if (m_mesh == null) m_mesh = GetComponent<TextMesh>();
			return m_mesh;
		}
	}

	public string key {
		get { return m_key; }
		set {
			m_key = value ?? string.Empty;
			mesh.text = LocalizationManager._ != null ? LocalizationManager._.GetLocalizedText(m_key) : m_key;
		}
	}

	public string text {
		get { return mesh.text; }
		set { mesh.text = value; }
	}

	void Awake() {
		if (!doNotLocalize && !string.IsNullOrEmpty(m_key)) key = m_key;
	}
}
