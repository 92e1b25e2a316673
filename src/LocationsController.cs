/*
 * Switches the active location. Number keys 1 to 4 call SetLocation, which hides the current
 * location's objects and shows the new one's. It also sets the character light mask, the teleport
 * type and which gameplay sound plays, and unlocks Google Play achievements on certain moves.
 * currentLocation must still hold the old location during the swap.
 */
using UnityEngine;

public class LocationsController : MonoBehaviour {

	[System.Serializable]
	public class MultiDimensionalGameObject
	{
		public GameObject[] locationObjects;
	}

	public enum LocationType
	{
		FOREST,
		CAVE,
		CITY,
		CEMETERY
	}

	public static LocationsController instance;
	public LocationType currentLocation;

	/// <summary>
	/// Indexed by the LocationType value, so there must be four entries in FOREST, CAVE, CITY,
	/// CEMETERY order.
	/// </summary>
	public MultiDimensionalGameObject[] locationsObjects;

	// Use this for initialization
	void Start () {
		instance = this;
	}
	
	// Update is called once per frame
	void Update () {

		if(Input.GetKeyDown(KeyCode.Alpha1)){
			SetLocation(LocationType.FOREST);
		}if(Input.GetKeyDown(KeyCode.Alpha2)){
			SetLocation(LocationType.CAVE);
		}if(Input.GetKeyDown(KeyCode.Alpha3)){
			SetLocation(LocationType.CITY);
		}if(Input.GetKeyDown(KeyCode.Alpha4)){
			SetLocation(LocationType.CEMETERY);
		}

	}




	public void SetLocation(LocationType location)
	{

		// Selecting the current location again hides its objects, then shows them, leaving them
		// active.
		foreach(GameObject go in locationsObjects[(int)currentLocation].locationObjects){
			go.SetActive(false);
		}

		foreach(GameObject go in locationsObjects[(int)location].locationObjects){
			go.SetActive(true);
		}


		
		// Checked before currentLocation is overwritten, so it fires only when moving from
		// CEMETERY to FOREST.
		if(currentLocation==LocationType.CEMETERY && location == LocationType.FOREST)
		{
			SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_FROM_DEATH_TO_NEWBIE");
		}
		
		
		currentLocation = location;

		// Cave and city turn the light mask off; forest and cemetery turn it on.
		if(location == LocationType.CAVE || location == LocationType.CITY)
		{
			CharacterLightController.instance.SetActiveMask(false);
		}
		else
		{
			CharacterLightController.instance.SetActiveMask(true);
		}
		
		// The teleport type is 1 for cave, 2 for city, and 0 for forest and cemetery.
		if(location == LocationType.CAVE)
		{
			UIManager.instant.SetTeleportType(1);
		}
		else if(location == LocationType.CITY)
		{
			UIManager.instant.SetTeleportType(2);
		}
		else
		{
			UIManager.instant.SetTeleportType(0);
		}
		
		// City and cemetery play GameplaySound2 and the others play GameplaySound, each set to
		// full volume when it has an AudioSource.
		if(location == LocationType.CITY || location == LocationType.CEMETERY)
		{
			UIManager.instant.GameplaySound.SetActive(false);
			UIManager.instant.GameplaySound2.SetActive(true);
			
			if(UIManager.instant.GameplaySound2.GetComponent<AudioSource>()!=null)
			UIManager.instant.GameplaySound2.GetComponent<AudioSource>().volume = 1.0f;
		}
		else
		{
			UIManager.instant.GameplaySound.SetActive(true);
			UIManager.instant.GameplaySound2.SetActive(false);
			
			if(UIManager.instant.GameplaySound.GetComponent<AudioSource>()!=null)
			UIManager.instant.GameplaySound.GetComponent<AudioSource>().volume = 1.0f;
		}
		
		if(location == LocationType.CAVE)
		{
			SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_ADVENTURER_HERO");
		}
		else if(location == LocationType.CITY)
		{
			SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("YOUR_ACHIEVEMENT_ID_PERSISTANT_HERO");
		}

	}
}
