/*
 * Fades a gameplay background track as the character closes on this object along x, in the cave
 * and cemetery locations only. Each frame, while the character is 0 to 3500 units to the left, it
 * finds that location's track by name and sets its volume to the gap divided by 3500.
 */
using UnityEngine;

public class GameplaySoundVolumeController : MonoBehaviour {

    GameObject gameplaySound;

    Transform character;

    void Start () {
        character = Game.instance.character.transform;
    }
	
	void Update () {
        if (character)
        {
            float dist = transform.position.x - character.position.x;

            if (dist > 0 && dist < 3500)
            {
                // Cave
                if (LocationsController.instance.currentLocation == LocationsController.LocationType.CAVE)
                {
                    if (gameplaySound == null)
                        gameplaySound = GameObject.Find("BGSound_Gameplay");

                    // At 1750 units away the volume is 0.5; at 350 it is 0.1.
                    gameplaySound.GetComponent<AudioSource>().volume = dist / 3500;
                }

                // Werewolf
                if (LocationsController.instance.currentLocation == LocationsController.LocationType.CEMETERY)
                {
                    if (gameplaySound == null)
                        gameplaySound = GameObject.Find("BGSound_Gameplay2");

                    gameplaySound.GetComponent<AudioSource>().volume = dist / 3500;
                }
            }
            else
            {
                // Outside the range the cached track is dropped, so it is looked up again next
                // time.
                gameplaySound = null;
            }
        }
        else
        {
            if( Game.instance.character != null)
                character = Game.instance.character.transform;
        }
	}
}
