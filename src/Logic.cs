using UnityEngine;

/// <summary>
/// The state of a run: distance, speed, money, lives, shield and battery. Sits on the Game object;
/// other scripts reach it through main or Game.instance.logic.
/// </summary>
public class Logic : MonoBehaviour {

	public static Logic main;

	public static int life;
	public static float _bestDistance;
	public static bool hasDefence;
	public static int indexCutScen;

	/// <summary>
	/// Gravity while the runner is on the floor; it flips sign on the ceiling.
	/// </summary>
	public const float GRAVITY = -9.81f;

	/// <summary>
	/// Ground units per second per unit of speed, and metres per ground unit (as PlayDirector counts).
	/// </summary>
	const float GROUND_KOEFF = 5f;
	const float METERS_PER_UNIT = 0.018f;

	public float startSpeed = 50;

	public float _distance;
	public int distanceLenght;
	public int _money;
	public float _currentSpeed;
	public float batteryLevel = 100;
	public bool isGameStarted;
	public bool isInvulnerable;
	public bool buyBackNow;
	public int deathPrice;
	public bool cutScene = true;

	public TextMesh distanceText;
	public TextMesh moneyText;

	Character character;
	bool paused;

	void Awake() {
		main = this;
		life = SaveManager.GetLivesCount();
		_bestDistance = SaveManager.GetBestDistance();
		_money = SaveManager.GetMoneyCount();
	}

	void Update() {
		if (isGameStarted && !paused) {
			ParallaxController.main.SetMoveSpeed(_currentSpeed);
			_distance += _currentSpeed * GROUND_KOEFF * METERS_PER_UNIT * Time.deltaTime;
			distanceLenght = (int)_distance;
		}
		UpdateUIData();
	}

	public void startGame() {
		isGameStarted = true;
		paused = false;
		batteryLevel = 100;
		_currentSpeed = startSpeed;
		PlayDirector.main.initialFilling();
		ObstaclesController.main.InitStartObstacles();
	}

	public void pause(bool paused) {
		this.paused = paused;
	}

	/// <summary>
	/// An obstacle reached the runner: a held shield takes the hit, otherwise the run ends.
	/// </summary>
	public void onEnemyCollide() {
		if (isInvulnerable)
			return;
		if (hasDefence) {
			hasDefence = false;
			return;
		}
		if (!isGameStarted)
			return;
		isGameStarted = false;
		_currentSpeed = 0;
		ParallaxController.main.SetMoveSpeed(0);
		Game.instance.MinusLife();
		if (_distance > _bestDistance) {
			_bestDistance = (int)_distance;
			SaveManager.SaveBestDistance((int)_distance);
		}
		Game.instance.die();
	}

	/// <summary>
	/// A new run on the same scene.
	/// </summary>
	public void reset(bool b) {
		isGameStarted = false;
		_currentSpeed = 0;
		ResetRunData();
		PlayDirector.main.Reset();
	}

	/// <summary>
	/// The end of the tutorial: its run data goes and the normal obstacles come.
	/// </summary>
	public void ResetData() {
		ResetRunData();
		ObstaclesController.main.SetObstaclesAfterTutorial();
	}

	void ResetRunData() {
		_distance = 0;
		distanceLenght = 0;
		hasDefence = false;
		isInvulnerable = false;
	}

	public void SetCharacter(Character character) {
		this.character = character;
	}

	public void SetBuyBackPrive(int price) {
		deathPrice = price;
	}

	public void UpdateUIData() {
		if (distanceText)
			distanceText.text = distanceLenght + " m";
		if (moneyText)
			moneyText.text = _money.ToString();
	}
}
