using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's text in the chosen language, looked up by key. A table is the text asset
/// Resources/Localization/&lt;Language&gt; with one "key&lt;TAB&gt;text" line per entry ("\n" in a text
/// is a line break). A language without a table falls back to English, and a key without text is
/// shown as the key itself.
/// </summary>
public class LocalizationManager {
	public static LocalizationManager _ { get; private set; }
	public static LocalizationManager instance { get { return _; } }

	public e_Languages language { get; private set; }

	readonly Dictionary<string, string> table = new Dictionary<string, string>();

	LocalizationManager(e_Languages language) {
		this.language = language;
		if (!Load(language)) {
			this.language = e_Languages.eL_English;
			Load(e_Languages.eL_English);
		}
	}

	/// Loads the table of the given language, or of English when the default is asked for.
	public static void Init(bool useDefault, e_Languages lang) {
		_ = new LocalizationManager(useDefault ? e_Languages.eL_English : lang);
	}

	bool Load(e_Languages lang) {
		var asset = Resources.Load<TextAsset>("Localization/" + lang.ToString().Substring(3));
		if (asset == null) return false;
		table.Clear();
		foreach (var line in asset.text.Split('\n')) {
			int tab = line.IndexOf('\t');
			if (tab > 0) table[line.Substring(0, tab)] = line.Substring(tab + 1).TrimEnd('\r').Replace("\\n", "\n");
		}
		return true;
	}

	public string GetLocalizedText(string key) {
		if (string.IsNullOrEmpty(key)) return string.Empty;
		string text;
		return table.TryGetValue(key, out text) ? text : key;
	}

	/// <summary>The HUD font of the current language's alphabet, from the GameFonts asset in Resources.</summary>
	public Font GetHUDFont() {
		var fonts = Resources.Load<GameFonts>("GameFonts");
		return fonts != null ? fonts.fonts.GetHUDFont(GameFonts.GetAlphabet(language)) : null;
	}

	public string GetLocalizedFormatedText(string key, params object[] args) {
		return string.Format(GetLocalizedText(key), args);
	}
}
