using UnityEngine;
using System.Collections;

/// <summary>
/// Checks once whether the network answers; the ranking window's online tabs wait for it.
/// </summary>
public class TestNetworckConnetion : MonoBehaviour {

	public static bool isChecked;
	public static bool isConnected;

	public string url = "http://www.google.com";

	IEnumerator Start() {
		WWW www = new WWW(url);
		yield return www;
		isConnected = string.IsNullOrEmpty(www.error);
		isChecked = true;
	}
}
