using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// The saved time of the last lives change, compared with now to refill lives.
/// </summary>
public class LifesDate {
	public int day;
	public int hour;
	public int minute;
	public int second;
}

/// <summary>
/// Saved player data: lives with their time stamp, money and best distance (static part), and the
/// player's identity for the leaderboard (Instance).
/// </summary>
public class SaveManager {

	public static SaveManager Instance = new SaveManager();

	public static Sprite UserAvatar;

	public static int GetLivesCount() {
		return SPlayerPrefs.GetInt("lives_count", LifesMeter.MAX_COUNT);
	}

	public static void SaveLivesCount(int lives) {
		SPlayerPrefs.SetInt("lives_count", lives);
		SPlayerPrefs.Save();
	}

	public static LifesDate GetLifesDate() {
		LifesDate date = new LifesDate();
		date.day = SPlayerPrefs.GetInt("lives_date_day");
		date.hour = SPlayerPrefs.GetInt("lives_date_hour");
		date.minute = SPlayerPrefs.GetInt("lives_date_minute");
		date.second = SPlayerPrefs.GetInt("lives_date_second");
		return date;
	}

	public static void SetLifesDate() {
		DateTime now = DateTime.Now;
		SPlayerPrefs.SetInt("lives_date_day", now.Day);
		SPlayerPrefs.SetInt("lives_date_hour", now.Hour);
		SPlayerPrefs.SetInt("lives_date_minute", now.Minute);
		SPlayerPrefs.SetInt("lives_date_second", now.Second);
		SPlayerPrefs.Save();
	}

	public static int GetMoneyCount() {
		return SPlayerPrefs.GetInt("money");
	}

	public static void SaveCurrentMoneyCount(int money) {
		SPlayerPrefs.SetInt("money", money);
		SPlayerPrefs.Save();
	}

	public static int GetBestDistance() {
		return SPlayerPrefs.GetInt("best_distance");
	}

	public static void SaveBestDistance(int distance) {
		SPlayerPrefs.SetInt("best_distance", distance);
		SPlayerPrefs.Save();
	}

	public int Score {
		get { return GetBestDistance(); }
	}

	public string Country {
		get { return RegionInfo.CurrentRegion.TwoLetterISORegionName.ToLower(); }
	}

	public string Name {
		get { return PlayerPrefs.GetString("player_name", "Player"); }
	}

	/// <summary>
	/// The leaderboard account of a player who is not logged in with Facebook; made once.
	/// </summary>
	public string TempUsername {
		get {
			if (PlayerPrefs.GetString("temp_username", string.Empty) == string.Empty) {
				PlayerPrefs.SetString("temp_username", Guid.NewGuid().ToString("N"));
				PlayerPrefs.Save();
			}
			return PlayerPrefs.GetString("temp_username", string.Empty);
		}
	}
}
