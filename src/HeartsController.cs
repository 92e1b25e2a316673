using UnityEngine;

/// <summary>
/// Shows the lives count.
/// </summary>
public class HeartsController : MonoBehaviour {

	public TextMesh text;

	public void setHealth(int lives) {
		text.text = lives.ToString();
	}
}
