using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A UI Text whose content comes from the string table: setting key shows that key's text in the
/// current language, setting text shows the text as given.
/// </summary>
[RequireComponent(typeof(Text))]
public class LocalizedText : MonoBehaviour {
	[SerializeField] string m_key = string.Empty;
	Text m_text;
	object[] m_args;

	/// <summary>The text set is shown as it is, and the key is not looked up when the text starts.</summary>
	public bool doNotLocalize;

	public Text textComponent {
		get {
			if (m_text == null) m_text = GetComponent<Text>();
			return m_text;
		}
	}

	public string key {
		get { return m_key; }
		set {
			m_key = value ?? string.Empty;
			m_args = null;
			textComponent.text = LocalizationManager._ != null ? LocalizationManager._.GetLocalizedText(m_key) : m_key;
		}
	}

	public string text {
		get { return textComponent.text; }
		set { m_key = string.Empty; m_args = null; textComponent.text = value; }
	}

	/// Shows the key's text with the arguments put in its {0}, {1}... places.
	public void Format(string key, params object[] args) {
		m_key = key ?? string.Empty;
		m_args = args;
		textComponent.text = LocalizationManager._ != null ? LocalizationManager._.GetLocalizedFormatedText(m_key, args) : string.Format(m_key, args);
	}

	/// <summary>The text is looked up again whenever it is shown, in case the language changed.</summary>
	void OnEnable() {
		if (doNotLocalize || string.IsNullOrEmpty(m_key)) return;
		if (m_args != null) Format(m_key, m_args);
		else key = m_key;
	}
}
