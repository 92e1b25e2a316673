/*
 * Connects to Google Play once the splash screen allows continuing, then loads achievements once
 * the connection reports connected. Each flag makes its step happen only once per component.
 */
using UnityEngine;

public class GoogleServices : MonoBehaviour {

	private bool connected = false;

	private bool achievmentsLoaded = false;

	// Use this for initialization
	void Start () {
		connected = false;
		achievmentsLoaded = false;
	}
	
	// Update is called once per frame
	void Update () {
        if (!connected && SplashScreen.instance.canContinue) {
            GooglePlayConnection.instance.connect();
            connected = true;
        }

        if (!achievmentsLoaded && GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED) {
            GooglePlayManager.instance.LoadAchievements();
            achievmentsLoaded = true;
        }
	}
}
