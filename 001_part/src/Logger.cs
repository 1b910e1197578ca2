using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>An on-screen log panel: keeps the last lines and shows them in its Text.</summary>
public class Logger : MonoBehaviour {
	public Text output;
	public int maxLines = 20;

	readonly List<string> lines = new List<string>();

	public void Log(string message) {
		lines.Add(message);
		if (lines.Count > maxLines) lines.RemoveAt(0);
		if (output != null) output.text = string.Join("\n", lines.ToArray());
	}

	public void Clear() {
		lines.Clear();
		if (output != null) output.text = string.Empty;
	}
}
