/*
 * Keeps four upgrade levels in fields. Awake loads them from SPlayerPrefs keys "upgrade_" plus the
 * type name, and a missing key gives level 0. Upgrade matches the type name, and Raise stores the
 * new level under the same key. An unknown type name changes nothing.
 */
using UnityEngine;

/// <summary>
/// The four upgrade levels, 0 to 5, kept across launches.
/// </summary>
public class UpgradesManager : MonoBehaviour {

	public const int MAX_LEVEL = 5;

	public static UpgradesManager instance;

	public int redBootsCurrent;
	public int blueBootsCurrent;
	public int coinsCurrent;
	public int shieldCurrent;

	void Awake() {
		instance = this;
		redBootsCurrent = SPlayerPrefs.GetInt("upgrade_red_boots");
		blueBootsCurrent = SPlayerPrefs.GetInt("upgrade_blue_boots");
		coinsCurrent = SPlayerPrefs.GetInt("upgrade_coins");
		shieldCurrent = SPlayerPrefs.GetInt("upgrade_shield");
	}

	public void Upgrade(string upgradeType) {
		if (upgradeType == "red_boots")
			redBootsCurrent = Raise(upgradeType, redBootsCurrent);
		else if (upgradeType == "blue_boots")
			blueBootsCurrent = Raise(upgradeType, blueBootsCurrent);
		else if (upgradeType == "coins")
			coinsCurrent = Raise(upgradeType, coinsCurrent);
		else if (upgradeType == "shield")
			shieldCurrent = Raise(upgradeType, shieldCurrent);
	}

	int Raise(string upgradeType, int level) {
		// The level never passes MAX_LEVEL: at 5 it stays 5, though it is still saved.
		level = Mathf.Min(level + 1, MAX_LEVEL);
		SPlayerPrefs.SetInt("upgrade_" + upgradeType, level);
		SPlayerPrefs.Save();
		return level;
	}
}
