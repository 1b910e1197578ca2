/*
 * Crowd animation whose Awake sets playback options and scale from scaling before the base Awake
 * runs.
 */
using UnityEngine;

public class Crowd : AnimatedAtlasTexture {
  	public float scaling;
	public bool home;

	public Crowd() : base() { }

	protected override void Awake()
	{
		playOnEnable = false;
		animIndex = 0;
		useNewMaterialInstance = true;
		scale.Set(scaling, scaling);
		
		base.Awake();
	}
	
	public void Play()
	{
		Play(animIndex);
	}
}
