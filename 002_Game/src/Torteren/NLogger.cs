namespace Torteren {
	/// <summary>The Torteren library's logger; the files that import it log through Debug instead.</summary>
	public class NLogger {
	}
}
