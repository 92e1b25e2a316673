/// <summary>
/// Text helpers for the tutorial's hints.
/// </summary>
public static class StrFunctions {

	/// <summary>
	/// The text as it is shown on screen.
	/// </summary>
	public static string CreateString(string s) {
		return s;
	}
}
