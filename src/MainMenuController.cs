using UnityEngine;

/// <summary>
/// The main menu's buttons.
/// </summary>
public class MainMenuController : MonoBehaviour {

	public void Hide() {
		gameObject.SetActive(false);
	}
}
