using UnityEngine;

/// <summary>
/// Loads the team art from Resources (Kits/, Flags/, PitchMarkers/, Crowd/). Art that is not there
/// comes back as a blank placeholder of the same name, so the game runs without it.
/// </summary>
public static class ResourcesLoader {
	public static Texture2D LoadKit(string name) { return LoadTexture("Kits/", name); }
	public static Texture2D LoadFlag(string name) { return LoadTexture("Flags/", name); }
	public static Texture2D LoadCrowdAtlas(string name) { return LoadTexture("Crowd/", name); }

	public static Sprite LoadPitchMarker(string name) {
		Sprite sprite = Resources.Load<Sprite>("PitchMarkers/" + name);
		return sprite != null ? sprite : Sprite.Create(Blank(name), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
	}

	static Texture2D LoadTexture(string folder, string name) {
		Texture2D texture = Resources.Load<Texture2D>(folder + name);
		return texture != null ? texture : Blank(name);
	}

	static Texture2D Blank(string name) {
		return new Texture2D(1, 1) { name = name };
	}
}
