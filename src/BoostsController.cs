using UnityEngine;

/// <summary>
/// The boosts used in the current run.
/// </summary>
public class BoostsController : MonoBehaviour {

	public static BoostsController instance;

	public bool redBootsUsed;

	void Awake() {
		instance = this;
	}

	public void ResetUsingItems() {
		redBootsUsed = false;
	}
}
