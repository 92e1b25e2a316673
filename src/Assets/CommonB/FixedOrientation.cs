/*
 * Locks the screen to landscape or portrait, or makes it follow the device, and puts back the
 * orientation found at Start when the component is disabled. Start saves the current orientation,
 * then either applies the rule once or starts a coroutine. That coroutine re-applies the rule
 * every fixed update, so the screen keeps tracking device turns within the allowed orientations.
 */
using System.Collections;
using UnityEngine;

namespace Assets.CommonB {
	public class FixedOrientation : MonoBehaviour {
		public enum Orientation {Landscape, Portrait, Both};
		/// <summary>
		/// Captured in Start and written back by OnDisable.
		/// </summary>
		private ScreenOrientation savedScreenOrientation;
		
		public bool fixOrientationOnStart;
		public Orientation orientation;
		
		void Start () {
			SaveOrientation();
			
			if (fixOrientationOnStart) {
				ApplyOrientation();
			} else {
				StartCoroutine(Spy());
			}
		}
		
		private IEnumerator Spy() {
			// Has no exit of its own; it runs for as long as Unity keeps the coroutine going.
			while (true) {
				ApplyOrientation();
				yield return new WaitForFixedUpdate();
			}
		}
		
		private void SaveOrientation() {
			savedScreenOrientation = Screen.orientation;
		}
		
		private void RestoreOrientation() {
			Screen.orientation = savedScreenOrientation;
		}
		
		private void ApplyOrientation() {
			DeviceOrientation devOrientation = Input.deviceOrientation;
			ScreenOrientation scrOrientation = Screen.orientation;
						
			switch(orientation) {
				case Orientation.Landscape:
					// Follows the device between the two landscape sides. When the device reports
					// anything else (flat, portrait or unknown), the screen is forced to
					// LandscapeRight, but only if it is not already landscape.
					if (devOrientation == DeviceOrientation.LandscapeLeft)
						Screen.orientation = ScreenOrientation.LandscapeLeft;
					else if (devOrientation == DeviceOrientation.LandscapeRight)
						Screen.orientation = ScreenOrientation.LandscapeRight;
					else if (scrOrientation != ScreenOrientation.LandscapeLeft && scrOrientation != ScreenOrientation.LandscapeRight)
						Screen.orientation = ScreenOrientation.LandscapeRight;
					break;
				
				case Orientation.Portrait:
					// Same rule for portrait, falling back to upright Portrait.
					if (devOrientation == DeviceOrientation.PortraitUpsideDown)
						Screen.orientation = ScreenOrientation.PortraitUpsideDown;
					else if (devOrientation == DeviceOrientation.Portrait)
						Screen.orientation = ScreenOrientation.Portrait;
					else if (scrOrientation != ScreenOrientation.Portrait && scrOrientation != ScreenOrientation.PortraitUpsideDown)
						Screen.orientation = ScreenOrientation.Portrait;
					break;
				
				default:
					// Both: the screen copies the device orientation.
					Screen.orientation = DeviceOrientationToScreenOrientation(devOrientation);
					break;
			}
		}
		
		private ScreenOrientation DeviceOrientationToScreenOrientation(DeviceOrientation deviceOrientation) {
			switch(deviceOrientation) {
				case DeviceOrientation.PortraitUpsideDown:
					return ScreenOrientation.PortraitUpsideDown;
					
				case DeviceOrientation.Portrait:
					return ScreenOrientation.Portrait;
				
				case DeviceOrientation.LandscapeLeft:
					return ScreenOrientation.LandscapeLeft;
				
				case DeviceOrientation.LandscapeRight:
					return ScreenOrientation.LandscapeRight;
				
				// FaceUp, FaceDown and Unknown have no screen equivalent, so the current
				// orientation is kept.
				default:
					return Screen.orientation;
			}
		}
		
		void OnDisable () {
			RestoreOrientation();
		}
		
		private void RevertScreenOrientation() {
			Screen.orientation = savedScreenOrientation;
		}
	}
}
