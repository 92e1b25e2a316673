using UnityEngine;

/// <summary>
/// The runner. It collects the items it touches; each item is named by its kind, with "_N" after it.
/// </summary>
public class Character : MonoBehaviour {

	public Animator animator;
	public SpriteRenderer speedDefence;

	void OnTriggerEnter2D(Collider2D other) {
		GameObject item = other.gameObject;
		string kind = item.name.Replace("(Clone)", string.Empty).Split('_')[0];
		switch (kind) {
		case "coin":
			Logic.main._money++;
			SaveManager.SaveCurrentMoneyCount(Logic.main._money);
			ObstaclesController.main.coinsCount = 0;
			break;
		case "battery":
			Logic.main.batteryLevel = 100;
			ObstaclesController.main.batteryCount = 0;
			break;
		case "slow":
			Logic.main._currentSpeed *= 0.8f;
			ObstaclesController.main.slowCount = 0;
			break;
		case "def":
			Logic.hasDefence = true;
			break;
		case "letter":
			GameObject word = GameObject.Find("word");
			if (word != null)
				word.GetComponent<Word>().TakeLetter(item.GetComponent<Letter>().letter);
			break;
		case "cherry":
		case "lighter":
			ShopManager.main.AddItem(kind);
			break;
		case "teleport":
			LocationsController.instance.SetLocation((LocationsController.LocationType)(((int)LocationsController.instance.currentLocation + 1) % 4));
			PlayDirector.main.CleanContainersForTeleport();
			break;
		default:
			return;
		}
		Destroy(item);
		// In the tutorial's "collect items" step a collected item ends the step.
		if (cutSceneController.main && Game.instance.TutorialCompleted == 0 && cutSceneController.main.step == 3)
			cutSceneController.main.FadeDownText();
	}
}
