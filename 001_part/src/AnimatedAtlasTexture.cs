using UnityEngine;

/// <summary>
/// Animates a material through the frames of an atlas texture: each row of the atlas is one
/// animation and each cell of it one frame; scale is the size of a cell in texture coordinates,
/// so a row holds 1/scale.x frames. The frames advance by framesPerSecond of game time on each
/// StepUpdate.
/// </summary>
public class AnimatedAtlasTexture : MonoBehaviour {
	public Texture2D atlas;
	public Material material;
	public Vector2 scale = Vector2.one;
	public float framesPerSecond = 10f;
	public bool playOnEnable = true;
	public bool useNewMaterialInstance;
	public int animIndex;

	int frame;
	float frameTime;
	bool playing;

	public AnimatedAtlasTexture() : base() { }

	protected virtual void Awake() {
		Renderer r = GetComponent<Renderer>();
		if (r != null) {
			if (useNewMaterialInstance && r.material != null) r.material = new Material(r.material);
			if (r.material != null) material = r.material;
		}
		if (material != null && atlas != null) material.mainTexture = atlas;
	}

	void OnEnable() {
		if (playOnEnable) Play(animIndex);
	}

	public void Play(int index) {
		animIndex = index;
		frame = 0;
		frameTime = 0f;
		playing = true;
		Apply();
	}

	public void StepUpdate() {
		if (!playing || framesPerSecond <= 0f) return;
		frameTime += Platform.fixedDeltaTime;
		if (frameTime < 1f / framesPerSecond) return;
		frameTime -= 1f / framesPerSecond;
		int frames = scale.x > 0f ? Mathf.Max(1, Mathf.RoundToInt(1f / scale.x)) : 1;
		frame = (frame + 1) % frames;
		Apply();
	}

	void Apply() {
		if (material == null) return;
		material.SetTextureScale("_MainTex", scale);
		material.SetTextureOffset("_MainTex", new Vector2(frame * scale.x, 1f - (animIndex + 1) * scale.y));
	}
}
