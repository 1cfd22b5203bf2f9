/// <summary>
/// The texts of the screens in the player's language. Each key is the English text, and English is
/// the only language the game ships, so the text of a key is the key itself.
/// </summary>
public static class TextManager {

	public static string GetText(string key) {
		return key;
	}
}
