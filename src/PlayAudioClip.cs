using UnityEngine;

/// <summary>
/// Plays its sound on request.
/// </summary>
public class PlayAudioClip : MonoBehaviour {

	public AudioSource source;

	public void Play() {
		source.Play();
	}
}
