/*
 * Destroys each listed GameObject at once, also in edit mode, and skips entries that are null or
 * already destroyed.
 */
using UnityEngine;

namespace Assets.CommonB
{
	[ExecuteInEditMode]
	public class Remover : MonoBehaviour
	{	
		public GameObject[] gameObjects;
		
		public void Execute()
		{
			foreach(GameObject gameObject in gameObjects)
				if(gameObject)
					DestroyImmediate(gameObject);
		}
	}
}
