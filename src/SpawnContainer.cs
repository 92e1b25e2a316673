using UnityEngine;

/// <summary>
/// A ground field's two holders for what spawns on it: ceiling and floor.
/// </summary>
public class SpawnContainer : MonoBehaviour {
	public GameObject top;
	public GameObject bottom;
}
