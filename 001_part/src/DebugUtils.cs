using System.IO;
using UnityEngine;

public static class DebugUtils {
	/// <summary>The folder for debug output files, ending in a separator.</summary>
	public static string GetTransientDataPath() {
		return Application.temporaryCachePath + Path.DirectorySeparatorChar;
	}
}
