using UnityEngine;

namespace Assets.CommonB.UI
{
	/// <summary>
	/// Places a UI object at a point of the screen (corner: -1..1 on each axis, from the centre) plus
	/// the indent, in the camera's local space.
	/// </summary>
	public class Anchor : MonoBehaviour
	{
		public Vector2 corner;
		public Vector2 indent;

		void Update()
		{
			float halfHeight = Camera.main ? Camera.main.orthographicSize : Screen.height / 2f;
			float halfWidth = halfHeight * Screen.width / Screen.height;
			transform.localPosition = new Vector3(corner.x * halfWidth + indent.x, corner.y * halfHeight + indent.y, transform.localPosition.z);
		}
	}
}
