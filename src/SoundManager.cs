/*
 * Holds the game's AudioSources behind one static main instance, set in Awake, so other scripts
 * can play each sound or pause and resume the music.
 */
using UnityEngine;

/// <summary>
/// The game's sounds and its music.
/// </summary>
public class SoundManager : MonoBehaviour {

	public static SoundManager main;

	public AudioSource music;
	public AudioSource[] flips;
	public AudioSource startGame;
	public AudioSource lose;
	public AudioSource buyUpgrade;
	public AudioSource buyDeny;

	void Awake() {
		main = this;
	}

	public void PauseMusic(bool pause) {
		if (pause)
			music.Pause();
		else
			music.Play();
	}

	public void PlayFlip(int n) {
		// Out-of-range n picks the nearest clip: with 3 flips, 7 plays index 2 and -1 plays index
		// 0.
		flips[Mathf.Clamp(n, 0, flips.Length - 1)].Play();
	}

	public void PlayStartGame() {
		startGame.Play();
	}

	public void PlayLose() {
		lose.Play();
	}

	public void PlayBuyUpgrade() {
		buyUpgrade.Play();
	}

	public void PlayBuyDeny() {
		buyDeny.Play();
	}
}
