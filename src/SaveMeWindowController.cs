using UnityEngine;

/// <summary>
/// The ways to go on after a death that the save-me window offers: a video ad, a game install or
/// invited friends.
/// </summary>
public class SaveMeWindowController : MonoBehaviour {

	public static SaveMeWindowController main;

	public GameObject adsButton;
	public GameObject installGameButton;
	public GameObject inviteFriendsButton;

	public bool canClickOnAds;
	public bool canInstallGame;
	public bool canInviteFriends;

	void Awake() {
		main = this;
	}

	void Update() {
		adsButton.SetActive(canClickOnAds);
		installGameButton.SetActive(canInstallGame);
		inviteFriendsButton.SetActive(canInviteFriends);
	}

	public void Reset() {
		canClickOnAds = false;
		canInstallGame = false;
		canInviteFriends = false;
	}
}
