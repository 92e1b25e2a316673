using UnityEngine;

/// <summary>
/// The game's own front for PlayerPrefs: every value it keeps across launches goes through here.
/// </summary>
public static class SPlayerPrefs {

	public static int GetInt(string key, int defaultValue = 0) {
		return PlayerPrefs.GetInt(key, defaultValue);
	}

	public static void SetInt(string key, int value) {
		PlayerPrefs.SetInt(key, value);
	}

	public static void Save() {
		PlayerPrefs.Save();
	}
}
