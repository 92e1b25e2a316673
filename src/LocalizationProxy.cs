/*
 * Forwards a language code to each direct child by sending it an "Execute" message, the method
 * LocalizationBase exposes.
 */
using UnityEngine;


[ExecuteInEditMode]
public class LocalizationProxy : MonoBehaviour
{	
	public LocalizationProxy()
	{
	}

	public void Execute (string lang)
	{
		foreach(Transform child in transform)
			child.SendMessage("Execute", lang);
	}
	
}
