namespace Torteren.Platform.Unity.NWP.Types
{
	/// <summary>
	/// The engine values the NWP protocol sends, in its own types so the protocol does not depend
	/// on the engine's. Files that import both this namespace and UnityEngine name Unity's
	/// Vector3 with an alias.
	/// </summary>
	public struct Vector3
	{
		public float x, y, z;
	}

	public struct Color
	{
		public float r, g, b, a;
	}

	/// <summary>The screen's state as one value: the static Screen has no instance to send.</summary>
	public struct Screen_instance
	{
		public int width, height;
	}
}
