using UnityEngine;

namespace Assets.CommonB.UI
{
	/// <summary>
	/// Keeps the design width on screen whatever the aspect ratio; height is the world height shown.
	/// </summary>
	public class FlexibleCamera : MonoBehaviour
	{
		public float width = 1024;
		public float height;

		void Awake()
		{
			Fit();
		}

		void Update()
		{
			Fit();
		}

		void Fit()
		{
			height = width * Screen.height / Screen.width;
			Camera cam = GetComponent<Camera>();
			if (cam)
				cam.orthographicSize = height / 2;
		}
	}
}
