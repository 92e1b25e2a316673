using UnityEngine;

/// <summary>
/// Brings a new runner in from the left to its run position, then turns itself off.
/// </summary>
public class MoveTo : MonoBehaviour {

	public float targetX = -350;
	public float speed = 600;

	void Update() {
		Vector3 position = transform.localPosition;
		if (position.x < targetX) {
			position.x = Mathf.Min(position.x + speed * Time.deltaTime, targetX);
			transform.localPosition = position;
		} else {
			enabled = false;
		}
	}
}
