/*
 * Each time it is enabled, hides the listed objects while Game.instance.inMenu is true and shows
 * them otherwise.
 */
using UnityEngine;

public class DisableInMainMenu : MonoBehaviour 
{
	public GameObject[] disableObjects;
	
	void DisableObjects()
	{
		for(int i = 0; i < disableObjects.Length; i++)
		{
			if(Game.instance.inMenu)
				disableObjects[i].SetActive(false);
			else
				disableObjects[i].SetActive(true);
		}
	}
	
	void OnEnable()
	{
		DisableObjects();
	}
}
