using UnityEngine;

/// <summary>
/// Missions and levels: each level has three tasks on the counters the game feeds (flips, avoided
/// obstacles, distance in one run), with targets that grow with the level. Kept across launches.
/// </summary>
public class Achivments : MonoBehaviour {

	public static Achivments main;

	public LevelWindow levelWindow;

	public int currentLevel;
	public int taps;
	public int obstacles;
	public int distance;
	public bool task_skipped_1;
	public bool task_skipped_2;
	public bool task_skipped_3;
	public bool taskSkiped;
	public bool LevelIsUp;
	public bool worked;

	void Awake() {
		main = this;
		currentLevel = SPlayerPrefs.GetInt("level");
		taps = SPlayerPrefs.GetInt("level_taps");
		obstacles = SPlayerPrefs.GetInt("level_obstacles");
		distance = SPlayerPrefs.GetInt("level_distance");
		task_skipped_1 = SPlayerPrefs.GetInt("level_skipped_1") == 1;
		task_skipped_2 = SPlayerPrefs.GetInt("level_skipped_2") == 1;
		task_skipped_3 = SPlayerPrefs.GetInt("level_skipped_3") == 1;
	}

	void Update() {
		if (Logic.main && Logic.main.distanceLenght > distance)
			distance = Logic.main.distanceLenght;
	}

	/// <summary>
	/// The counters are kept when the scene ends (a level load or the app quitting).
	/// </summary>
	void OnDestroy() {
		Save();
	}

	void Save() {
		SPlayerPrefs.SetInt("level_taps", taps);
		SPlayerPrefs.SetInt("level_obstacles", obstacles);
		SPlayerPrefs.SetInt("level_distance", distance);
		SPlayerPrefs.Save();
	}

	public int TapsTarget { get { return 20 * (currentLevel + 1); } }
	public int ObstaclesTarget { get { return 10 * (currentLevel + 1); } }
	public int DistanceTarget { get { return 200 * (currentLevel + 1); } }

	public bool Completed(int num) {
		if (num == 1)
			return taps >= TapsTarget;
		if (num == 2)
			return obstacles >= ObstaclesTarget;
		return distance >= DistanceTarget;
	}

	/// <summary>
	/// 0 to 10; 10 when all three tasks are done or skipped.
	/// </summary>
	public int Progress() {
		int done = 0;
		if (Completed(1) || task_skipped_1) done++;
		if (Completed(2) || task_skipped_2) done++;
		if (Completed(3) || task_skipped_3) done++;
		return done == 3 ? 10 : done * 3;
	}

	public void SetUIData() {
		levelWindow.UpdateData(distance.ToString(), Logic.main._money.ToString(), currentLevel,
			"Flip " + TapsTarget + " times (" + Mathf.Min(taps, TapsTarget) + "/" + TapsTarget + ")",
			"Avoid " + ObstaclesTarget + " obstacles (" + Mathf.Min(obstacles, ObstaclesTarget) + "/" + ObstaclesTarget + ")",
			"Run " + DistanceTarget + " m (" + Mathf.Min(distance, DistanceTarget) + "/" + DistanceTarget + ")",
			Completed(1), Completed(2), Completed(3), Progress());
	}

	public void SkipTask(int num) {
		if (num == 1) task_skipped_1 = true;
		if (num == 2) task_skipped_2 = true;
		if (num == 3) task_skipped_3 = true;
		SPlayerPrefs.SetInt("level_skipped_" + num, 1);
		SPlayerPrefs.Save();
		taskSkiped = true;
		SetUIData();
	}

	/// <summary>
	/// The next level, with its tasks from zero.
	/// </summary>
	public void LevelUp() {
		currentLevel++;
		taps = 0;
		obstacles = 0;
		distance = 0;
		task_skipped_1 = task_skipped_2 = task_skipped_3 = false;
		SPlayerPrefs.SetInt("level", currentLevel);
		for (int i = 1; i <= 3; i++)
			SPlayerPrefs.SetInt("level_skipped_" + i, 0);
		Save();
	}
}
