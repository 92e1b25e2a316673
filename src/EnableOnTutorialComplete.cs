/*
 * On enable, deactivates its own object unless the Tutorial_Completed pref is nonzero.
 */
using UnityEngine;

public class EnableOnTutorialComplete : MonoBehaviour 
{
	void OnEnable()
	{
		if(SPlayerPrefs.GetInt("Tutorial_Completed", 0) == 0)
			this.gameObject.SetActive(false);
	}
}
