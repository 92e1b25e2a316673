/*
 * Restores and regenerates lives. Init loads the saved count and timestamp, credits lives earned
 * while away through CalculateDateData, then runs BonusLifeMeter. BonusLifeMeter is a per-frame
 * countdown that adds one life through LivesManager each time secLeft drops below zero and shows
 * the minutes and seconds in the GUI. Counting stops once Logic.life reaches MAX_COUNT.
 */
using UnityEngine;
using System.Collections;

public class LifesMeter : MonoBehaviour {
	
	public const int MAX_COUNT = 9;
	
	const int MAX_WAIT_TIME = 180;

	public static bool activeCounter;
		
	public LifesDate livesDate;
	
	public int livesCount;
	
	float secLeft;
		
	public static LifesMeter main = null;

	void Awake()
	{
		main = this;
	}
	
	void Start () 
	{
		Init();
	}
		
	public void Init()
	{
		livesDate = SaveManager.GetLifesDate();
		livesCount = SaveManager.GetLivesCount();
		activeCounter = false;
		if(livesCount < MAX_COUNT)
		{
			CalculateDateData();
		}
		// Set after CalculateDateData, so the coroutine always starts even when AddFullHeart
		// cleared the flag; it then stops at once if lives are full.
		activeCounter = true;
		StartCoroutine(BonusLifeMeter());
	}
		
	#region GIVES LOGIC	
	private System.Collections.IEnumerator BonusLifeMeter()
	{
		while (activeCounter)
		{
			if(Logic.life >= MAX_COUNT)
			{
				secLeft = 0;
				Game.instance.guiController.setBonusLifeText((int)(secLeft/60.00), (int)secLeft % 60);
				Game.instance.guiController.setBonusLifeTextInMenu((int)(secLeft/60.00), (int)secLeft % 60);
				
				activeCounter = false;
			}
			else
			{
				secLeft -= Time.deltaTime;
			
				if(secLeft<0)
				{
					LivesManager.main.AddLife();
					
					if(Logic.life >= MAX_COUNT)
					{
						activeCounter = false;
					}
					else
					{
						secLeft = MAX_WAIT_TIME;
					}
					
				}
				else
				{
					// A secLeft of 125.4 shows as 2 minutes 5 seconds.
					Game.instance.guiController.setBonusLifeText((int)(secLeft/60.00), (int)secLeft % 60);
					Game.instance.guiController.setBonusLifeTextInMenu((int)(secLeft/60.00), (int)secLeft % 60);
		
				}
				
				yield return null;
			}
			
		}
	}
	#endregion
	
	#region SET DATE
	private void ResetData()
	{
		activeCounter = false;
		SaveManager.SetLifesDate();

	}
	
	public void AddFullHeart()
	{
		ResetData();

		LivesManager.main.SetLifesCount(MAX_COUNT);		
		
		Debug.LogError("CalculateDateData: AddFullHeart");
	}
	
	//calculate count heart to add and time sec left to add next heart
	private void CalculateDateData()
	{
		int day = System.DateTime.Now.Day;
		int hour = System.DateTime.Now.Hour;
		int min = System.DateTime.Now.Minute;
		int sec = System.DateTime.Now.Second;
		
		if(day != livesDate.day)
		{		
			AddFullHeart();
			
			SaveManager.SetLifesDate();
			
			return;
		}
		
		// Seconds since the saved time on the same day; a different day or a negative value grants
		// full lives.
		int secCount = (hour - livesDate.hour) * 3600  + (min - livesDate.minute) * 60  + (sec - livesDate.second);
		
		if(secCount < 0)
		{		
			AddFullHeart();
			
			SaveManager.SetLifesDate();
			
			return;
		}
		
		// One life per 180 s: saved at 10:00:00 and now 10:07:30 gives 450 s, so two lives are
		// added and secLeft becomes 90.
		while (livesCount < MAX_COUNT && secCount >= MAX_WAIT_TIME)
		{								
			livesCount++;
			
			LivesManager.main.SetLifesCount(livesCount);
			
			secCount -= MAX_WAIT_TIME;
			
			SaveManager.SetLifesDate();
		}
		
		//calculate sec left to add next heart
		if(livesCount < MAX_COUNT)
		{
			secLeft = MAX_WAIT_TIME - secCount;
		}
	}
	#endregion
}
