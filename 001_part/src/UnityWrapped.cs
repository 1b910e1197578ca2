using UnityEngine;
using UnityEngine.SceneManagement;

// Since we can't reference UnityEngine.dll (compiled in .net 3.5) from a 
// .dll with references to Sony's plugin (compiled in .net 4.6)
// we add a .cs file to compile directly in the application
public class UnityWrapped {
	/// <summary>
	/// Passes calls straight through to Unity's SceneManager.
	/// </summary>
	public class SceneManager {
		public static void UnloadSceneAsync(string name) {
			UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(name);
		}
	}
}
