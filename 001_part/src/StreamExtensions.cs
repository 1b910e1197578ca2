using System.IO;

public static class StreamExtensions {
	/// <summary>Copies the rest of one stream, from its position, to another.</summary>
	public static void CopyTo(Stream from, Stream to) {
		byte[] buffer = new byte[81920];
		int read;
		while ((read = from.Read(buffer, 0, buffer.Length)) > 0)
			to.Write(buffer, 0, read);
	}
}
