using UnityEngine;

/// <summary>
/// The windows and buttons of the game's screens.
/// </summary>
public class UIManager : MonoBehaviour {

	public static UIManager instant;

	public GameObject shopWindow;
	public GameObject livesCounter;
	public GameObject pauseWindow;
	public GameObject moreGamesPause;
	public GameObject PauseButton;
	public GameObject GameplaySound;
	public GameObject GameplaySound2;
	public GameObject TutorialCompletedWindow;
	public GameObject upgradesAttention;
	public GameObject[] shopAttentions;
	public GameObject[] upgradesAttentions;

	public GameObject boostsWindow;
	public GameObject missionsWindow;
	public GameObject saveMeWindow;
	public GameObject skipTaskWindow;
	public GameObject enoughMoneyWindow;
	public TextMesh enoughMoneyText;
	public GameObject speedLabel;
	public GameObject[] teleportTypes;

	public bool dead;

	void Awake() {
		instant = this;
	}

	/// <summary>
	/// The shop, opened on its hearts tab.
	/// </summary>
	public void OpenMoreHeart() {
		shopWindow.SetActive(true);
		ShopManager.main.nextStateHearts = true;
	}

	public void LoadMainMenu() {
		Application.LoadLevel(Application.loadedLevelName);
	}

	/// <summary>
	/// Tells how many coins are missing.
	/// </summary>
	public void OpenEnoutMoneyWindow(int missing) {
		enoughMoneyWindow.SetActive(true);
		enoughMoneyText.text = missing.ToString();
	}

	public void SetTeleportType(int type) {
		for (int i = 0; i < teleportTypes.Length; i++)
			teleportTypes[i].SetActive(i == type);
	}

	public void ShowBoostsWindow() {
		boostsWindow.SetActive(true);
	}

	public void ShowMissions(int n) {
		missionsWindow.SetActive(n != 0);
	}

	public void HideWindowOnResetGame() {
		saveMeWindow.SetActive(false);
		pauseWindow.SetActive(false);
		enoughMoneyWindow.SetActive(false);
	}

	public void HidePauseButton() {
		PauseButton.SetActive(false);
	}

	public void HideSpeedLaybel() {
		speedLabel.SetActive(false);
	}

	/// <summary>
	/// The boosts window closes and the run's controls show.
	/// </summary>
	public void StartGame() {
		boostsWindow.SetActive(false);
		PauseButton.SetActive(true);
	}

	/// <summary>
	/// A level window's task button (1..3): the skip window for that task.
	/// </summary>
	public void OpenSkipTask(int num) {
		ShopManager.main.skipTaskNum = num;
		skipTaskWindow.SetActive(true);
	}

	public void CloseSkipTask() {
		skipTaskWindow.SetActive(false);
	}
}
