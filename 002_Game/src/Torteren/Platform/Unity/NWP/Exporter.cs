using System.IO;

namespace Torteren.Platform.Unity.NWP
{
	/// <summary>Writes the NWP values that are more than one field; the reader takes the same order.</summary>
	public static class Exporter
	{
		public static void Serialise(BinaryWriter bw, Types.Screen_instance screen)
		{
			bw.Write(screen.width);
			bw.Write(screen.height);
		}
	}
}
