using UnityEngine;

/// <summary>
/// A window that can be switched on and off; -555 as the height keeps it where it is.
/// </summary>
public class UIWindow : MonoBehaviour {

	public const float KEEP_POSITION = -555f;

	public void Deactive(bool active, float y) {
		if (y != KEEP_POSITION)
			transform.localPosition = new Vector3(transform.localPosition.x, y, transform.localPosition.z);
		gameObject.SetActive(active);
	}
}
