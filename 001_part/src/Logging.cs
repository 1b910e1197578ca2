using System;
using System.IO;
using UnityEngine;

/// <summary>The on-screen error message and the per-module log files.</summary>
public static class Logging {
	/// <summary>Shows a message on the screen's message panel (null hides it) and logs it.</summary>
	public static void ErrorMessage(string message, bool isError) {
		MessageBox.message = message;
		if (message == null) return;
		if (isError) Debug.LogError(message);
		else Debug.Log(message);
	}

	/// <summary>Appends a line to the module's log file under persistentDataPath and logs it.</summary>
	public static void ModuleLog(Type module, string fileName, string message) {
		string line = DateTime.Now.ToString("HH:mm:ss.fff") + " [" + module.Name + "] " + message;
		Debug.Log(line);
		File.AppendAllText(Path.Combine(DebugUtils.GetTransientDataPath(), fileName), line + Environment.NewLine);
	}
}
