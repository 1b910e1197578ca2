using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays a sprite sheet animation on the UI Image of the same object, as AnimatedSprite does for a
/// SpriteRenderer.
/// </summary>
[RequireComponent(typeof(Image))]
public class AnimatedImage : Texture2DAnimation
{
	protected Image m_image;

	public AnimatedImage() : base() {}

	protected override void Start()
	{
		FetchImage();
		// A sheet given by code before the first frame is kept; only the inspector sheet is sliced
		// here.
		if (sprites == null || sprites.Length <= 0)
		{
			base.Start();
		}
		ShowFrame();
	}

	protected override void Update()
	{
		base.Update();
		// Also runs while stopped, so a frame chosen by Play on a sheet that cannot animate still
		// shows.
		ShowFrame();
	}

	public override void SetAnimationSheet(Texture2D sheet, int texCols = -1, int texRows = -1, float speed = -1f, int frames = 0)
	{
		base.SetAnimationSheet(sheet, texCols, texRows, speed, frames);
		// Shows the first frame at once so the image does not keep the previous sheet's sprite until
		// the next Update.
		ShowFrame();
	}

	public override void SetAnimationSpriteSheet(string spriteSheetName, int frames, float speed = -1f)
	{
		base.SetAnimationSpriteSheet(spriteSheetName, frames, speed);
		// Play needs a sheet; sprites sliced from one asset share its texture, so that becomes the
		// sheet.
		if (sprites != null && sprites.Length > 0 && sprites[0] != null)
		{
			spritesheet = sprites[0].texture;
		}
		ShowFrame();
	}

	/// <summary>
	/// Puts the current frame on the image; with no frames the image keeps what it has.
	/// </summary>
	protected void ShowFrame()
	{
		if (sprites == null || sprites.Length <= 0)
		{
			return;
		}
		FetchImage();
		if (m_image != null && m_image.sprite != sprite)
		{
			m_image.sprite = sprite;
		}
	}

	void FetchImage()
	{
		if (m_image == null)
		{
			m_image = GetComponent<Image>();
		}
	}
}
