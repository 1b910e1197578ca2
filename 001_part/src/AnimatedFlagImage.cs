using UnityEngine;

/// <summary>
/// A team's flag on a UI Image, animated from the flag sheet the team data loads
/// (TeamData.flag). The sheet's grid is set on the component; a flag whose grid is not set is shown
/// as a single still frame.
/// </summary>
public class AnimatedFlagImage : AnimatedImage
{
	public AnimatedFlagImage() : base() {}

	public override void SetAnimationSheet(Texture2D sheet, int texCols = -1, int texRows = -1, float speed = -1f, int frames = 0)
	{
		// Without a grid the sheet would be sliced into cells of width 0; one cell covers it all
		// instead.
		if (texCols <= 0 && columns <= 0)
		{
			texCols = 1;
		}
		if (texRows <= 0 && rows <= 0)
		{
			texRows = 1;
		}
		base.SetAnimationSheet(sheet, texCols, texRows, speed, frames);
	}
}
