/// The build stamp shown on the disclaimer and credits screens and written into each
/// configuration by ConfigurationModes.
public static class Version {
	public static string name = "1.0.0";
	public static string details = "standalone";
	public static string platform = "PC";
	public static string config = "Release";
	public static string shortVersion = "1.0";
}
