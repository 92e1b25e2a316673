/*
 * When enabled, picks a texture quality level from the screen height, so that screens smaller than
 * targetHeight use lower texture resolution.
 */
using UnityEngine;

namespace Assets.CommonB {
	public class AcceptQuality : MonoBehaviour {
		private const int qualityLevels = 4;
		public int targetHeight = 1536;
		
		void OnEnable () {
			UpdateQualityLevel();
		}

		private void Test () {
			int[] resolutions = {320, 480, 600, 752, 768, 800, 1024, 1080, 1536, 2048};
			foreach(int res in resolutions) {
				Debug.Log(res + ": " + GetQualityLevel(res));
			}
		}

		private void UpdateQualityLevel () {
			int height = GetQualityLevel(Screen.currentResolution.height);
			QualitySettings.masterTextureLimit = height;
		}

		/// <summary>
		/// The level is log2(targetHeight/height), rounded and clamped to 0..3. With targetHeight
		/// 1536, height 768 gives ratio 2 and level 1, height 480 gives ratio 3.2, log about 1.68
		/// and level 2, and height 2048 gives level 0.
		/// </summary>
		private int GetQualityLevel (int height) {
			float ratio = targetHeight/((float) height);
			float b = Mathf.Log(ratio, 2f);
			int level = Mathf.RoundToInt(b);
			return Mathf.Clamp(level, 0, qualityLevels - 1);
		}
	}
}
