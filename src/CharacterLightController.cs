using UnityEngine;

/// <summary>
/// The dark mask around the runner's headlight.
/// </summary>
public class CharacterLightController : MonoBehaviour {

	public static CharacterLightController instance;

	public GameObject mask;

	void Awake() {
		instance = this;
	}

	public void SetActiveMask(bool active) {
		mask.SetActive(active);
	}
}
