/*
 * Changes Logic.life; each change updates the hearts display and saves the count, and AddLife and
 * AddLives also save the current lives timestamp. Neither adding method caps at
 * LifesMeter.MAX_COUNT.
 */
using UnityEngine;

public class LivesManager : MonoBehaviour {
	
	public static LivesManager main;
	// Use this for initialization
	void Awake () 
	{
		print("LivesManager object : " + this.name);
		main = this;
	}
	
	public void AddLife()
	{
		print("AddLife");
		Logic.life ++;

		Game.instance.guiController.HeartsController.setHealth(Logic.life);
			SaveManager.SaveLivesCount(Logic.life);
			SaveManager.SetLifesDate();
	}
	
	public void AddLives(int count)
	{
		print("AddLives");
		Logic.life += count;

		Game.instance.guiController.HeartsController.setHealth(Logic.life);
			SaveManager.SaveLivesCount(Logic.life);
			SaveManager.SetLifesDate();
	}
	
	public void SetLifesCount(int count)
	{
		print("SetLifesCount");
		// Applies count only while lives are below the maximum, but always saves.
		if(Logic.life < LifesMeter.MAX_COUNT)
		{
			Logic.life = count;
			Game.instance.guiController.HeartsController.setHealth(Logic.life);
		}
		SaveManager.SaveLivesCount(Logic.life);
	}
}
