using UnityEngine;

/// <summary>
/// Holds references to the lives meter and more-games objects; it has no behaviour.
/// </summary>
public class LifesMeterVisibleController : MonoBehaviour {
	
	public GameObject lifesMeter;
	
	public GameObject moreGames;

	
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
