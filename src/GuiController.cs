using UnityEngine;

/// <summary>
/// The game's windows and the lives display; sits on the Game object.
/// </summary>
public class GuiController : MonoBehaviour {

	public GameObject gui;
	public GameObject MainMenu;
	public HeartsController HeartsController;

	public GameObject missionWindow;
	public GameObject reviveWindow;
	public GameObject rankingWindow;
	public GameObject settingsWindow;
	public GameObject saveMeWindow;
	public GameObject cutSceneWindow;

	public TextMesh bonusLifeText;
	public TextMesh bonusLifeTextInMenu;

	void Start() {
		HeartsController.setHealth(Logic.life);
	}

	public void showMissionWindow() {
		missionWindow.SetActive(true);
	}

	public void showReviveWindow() {
		reviveWindow.SetActive(true);
	}

	public void showRankingWindow() {
		rankingWindow.SetActive(true);
	}

	public void showSettings() {
		settingsWindow.SetActive(true);
	}

	public void showSaveMe() {
		saveMeWindow.SetActive(true);
	}

	/// <summary>
	/// The tutorial's window shows with each new runner until the tutorial is done.
	/// </summary>
	public void CutSceneWindow() {
		cutSceneWindow.SetActive(Game.instance.TutorialCompleted == 0);
	}

	public void setBonusLifeText(int minutes, int seconds) {
		bonusLifeText.text = minutes + ":" + seconds.ToString("00");
	}

	public void setBonusLifeTextInMenu(int minutes, int seconds) {
		bonusLifeTextInMenu.text = minutes + ":" + seconds.ToString("00");
	}

	/// <summary>
	/// Hides the windows of the run that ended.
	/// </summary>
	public void Reset() {
		saveMeWindow.SetActive(false);
		reviveWindow.SetActive(false);
	}
}
