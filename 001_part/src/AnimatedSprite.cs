/*
 * Shows Texture2DAnimation frames on the attached SpriteRenderer. While playing, each Update
 * advances the base animation and swaps in sprites[frame] when it changed, and loading a sheet
 * resets the renderer to the first sprite.
 */
using UnityEngine;

public class AnimatedSprite : Texture2DAnimation
{
	protected SpriteRenderer spr;
	
	public AnimatedSprite() : base() {}

	protected override void Start()
	{
		spr = GetComponent<SpriteRenderer>();
		base.Start();
	}

	protected override void Update()
	{
		if (!m_playing) { return; }
		base.Update();
		if (spr != null && spr.sprite != sprites[frame])
		{
			spr.sprite = sprites[frame];
		}
	}
	
	public override void SetAnimationSheet(Texture2D sheet, int texCols = -1, int texRows = -1, float speed = -1f, int frames = 0)
	{
		base.SetAnimationSheet(sheet, texCols, texRows, speed, frames);
		if (sprites != null && sprites.Length > 0 && spr != null)
		{
			spr.sprite = sprites[0];
		}
	}
}
