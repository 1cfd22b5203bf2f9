/// <summary>
/// Holds the app's package name as one compile-time string constant.
/// </summary>
public static class GPGSIds {
	public const string package_name = "com.ixmelix.trackrush";
}
