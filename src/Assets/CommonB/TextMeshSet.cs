using UnityEngine;

namespace Assets.CommonB
{
	/// <summary>
	/// One text shown by several TextMeshes (a text and its shadow, say).
	/// </summary>
	public class TextMeshSet : MonoBehaviour
	{
		public TextMesh[] meshes;

		public string text
		{
			get { return meshes.Length > 0 ? meshes[0].text : string.Empty; }
			set
			{
				foreach (TextMesh mesh in meshes)
					mesh.text = value;
			}
		}
	}
}
