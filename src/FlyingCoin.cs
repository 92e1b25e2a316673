/*
 * Flies a sprite from where it spawns toward a point near the screen's top-left corner, shrinking
 * it and fading it out according to its progress along the way.
 */
using UnityEngine;

public class FlyingCoin : MonoBehaviour {
	public Vector3 startPosition;
	public Vector3 endPosition;
	
	public bool startTransp;
	
	void Start ()
	{
		startPosition = transform.position;
		// Sits 4% across and 95% up the screen, kept at the start depth.
		endPosition = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width*0.04f, Screen.height*0.95f, 0));
		endPosition.z = startPosition.z;
		
		if(startTransp)
			GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
	}
	
	void Update () {
		if(!startTransp){
			transform.position += (endPosition - transform.position).normalized * Time.deltaTime * 700;
		}
		else
			transform.position += (endPosition - transform.position).normalized * Time.deltaTime * 1000;
		
		// progress runs from 0 to 1 by remaining distance; with startTransp the coin fades in over
		// the first quarter (alpha = 4 × progress).
		float progress = 1 - (transform.position - endPosition).magnitude / (startPosition - endPosition).magnitude;
		
		if(!startTransp)
			transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 0.6f, progress);
		else
			transform.localScale = Vector3.Lerp(Vector3.one * 0.5f, Vector3.one * 0.6f, progress);
		
		if(startTransp && progress < 0.25f)
		{
			float transp = progress * 4;
			GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, transp);
		}
		
		if(progress > 0.7f)
		{
			
			// Fades from 1 at progress 0.7 to 0 at 0.95 (for example, 0.8 gives 0.6), then the
			// object destroys itself.
			float transp = (1-progress - 0.05f) * 4;
			
			GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, transp);
			
			if(transp <= 0)
				Destroy(gameObject);
		}
	}
}
