/*
 * Plain value struct holding one glyph's layout metrics and the texture coordinates of its four
 * corners.
 */
using UnityEngine;
using Torteren.Platform.Unity.Types;
namespace Torteren.Platform.Unity.NWP.Types
{
	public struct CharacterInfo
	{
		public int advance;

		public int bearing;

		public int glyphHeight;

		public int glyphWidth;

		public int maxX;

		public int maxY;

		public int minX;

		/// <summary>
		/// 		BEWARE: In Unity this is: glyphHeight - minY
		/// </summary>
		public int minY;

		/// <summary>
		/// Only the minY comment above defines any of these conventions.
		/// </summary>
		public int index;

		public Vector2 uvBottomLeft;

		public Vector2 uvBottomRight;

		public Vector2 uvTopLeft;

		public Vector2 uvTopRight;
	}
}
