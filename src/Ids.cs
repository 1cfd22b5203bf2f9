/// <summary>
/// Gathers compile-time string constants: app version, social and news web links, share text and a
/// store link. Because they are const, the values are copied into callers when those callers
/// compile.
/// </summary>
public static class Ids {
	public const string APP_VERSION = "0.9.972";
	public const string IXMELIX_FACEBOOK = "https://www.facebook.com/ixmelix";
	public const string IXMELIX_TWITTER = "https://www.twitter.com/ixmelix";
	public const string IXMELIX_YOUTUBE = "http://www.youtube.com/ixmelix/videos";
	public const string IXMELIX_WHATSAPP_NEWS = "http://www.studio.example/whatsapp";
	public const string SHARE_TEXT = "#TrackRush : https://play.google.com/store/apps/details?id=com.ixmelix.trackrush ";
	public const string APP_STORE_LINK = "market://details?id=com.ixmelix.trackrush";
}
