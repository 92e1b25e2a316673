/*
 * On Awake, fills a TextMeshSet on the same object with the string lang returns for key.
 */
using UnityEngine;

namespace Assets.CommonB
{
	public class LocalizeB : MonoBehaviour
	{
		public Lang lang;
		public string key;
		
		void Awake()
		{
			TextMeshSet textMesh = GetComponent<TextMeshSet>();
			if(textMesh)
				textMesh.text = lang.Get(key);
		}
	}
}
