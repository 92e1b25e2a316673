/*
 * Keeps one object per uniqueName alive across scene loads; later copies with an already
 * registered name destroy themselves.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.CommonB {
	public class DontDestroyOnLoad : MonoBehaviour {
		public string uniqueName;
		private static Dictionary<string, GameObject> uniques = new Dictionary<string, GameObject>();
			
		void Awake () {
			GameObject go;
			
			// An entry whose object has since been destroyed tests false, so the newcomer replaces
			// it.
			if (uniques.TryGetValue(uniqueName, out go) && go) {
				Destroy(gameObject);
			} else {
				uniques[uniqueName] = gameObject;
				DontDestroyOnLoad (gameObject);
			}
		}
	}
}
