/*
 * Applies alpha, starting at 1, to the sprite material colour each frame.
 */
using UnityEngine;

public class LetterAnimation : MonoBehaviour {
	
	public float alpha;
	
	void Start () {
		
		alpha = 1.0f;
		
	}
	
	void Update () {
		
		GetComponent<SpriteRenderer>().material.SetColor("_Color", new Color(1.0f, 1.0f, 1.0f, alpha));
		
	}
}
