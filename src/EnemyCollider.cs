/*
 * Counts an enemy as avoided once it passes x = -520 without touching the character, and reports a
 * touch to Game.instance.logic instead.
 */
using UnityEngine;

public class EnemyCollider : MonoBehaviour {
	
	public static int avoidedEnemy = 0;
	
	private bool added = false;
	
	private bool enter = false;

    private Transform _transform;

	/// <summary>
	/// Registers its own Animator and its first child's Animator with the animation controller.
	/// </summary>
	void Start () 
	{
        _transform = transform;
		if(GetComponent<Animator>() != null)
			Game.instance.animationController.Register(GetComponent<Animator>());
		
		if(transform.childCount > 0 && transform.GetChild(0).GetComponent<Animator>() != null)
			Game.instance.animationController.Register(transform.GetChild(0).GetComponent<Animator>());
	}
	
	void Update () 
	{
		// added makes the count happen at most once, and enter keeps collided enemies out of it.
		if (!added)
		{
			if (_transform.position.x < -520f && !enter)
            {
                EnemyCollider.avoidedEnemy++;
                if (Achivments.main)
                    Achivments.main.obstacles++;
                added = true;
            }
		}
	}
	
	void OnTriggerEnter2D(Collider2D other)
	{
		if(other.gameObject.tag == "Character")
		{
			enter = true;
			Game.instance.logic.onEnemyCollide();
			// Disabling the collider stops repeat reports from the same enemy.
			collider2D.enabled = false;
		}
	}
}
