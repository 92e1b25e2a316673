/*
 * Runs a seven-step daily gift screen. Start decides from the stored date and stage of the last
 * claimed reward whether a gift is due today and which of the seven it is, lays out the gifts and
 * floating islands, and shifts the camera down by its height. Update then bobs the islands and
 * pulses the prompts until OpenGift sets giftOpened, after which it fades them out. Claim grants
 * coins, saves today's date and stage, and starts the camera's return. CloseCongWindow fades the
 * result window and finishes through DisableDailyRewards, which restores the menus and destroys
 * this object.
 */
using UnityEngine;
using Assets.CommonB.UI;
using System;
using System.Collections;

public class DailyRewards : MonoBehaviour
{
	#region Singleton

	/// <summary>
	/// Set in Awake, so it points at the most recently awakened instance.
	/// </summary>
	public static DailyRewards instance;

	void Awake()
	{
		instance = this;
	}
	
	#endregion
	
	public FlexibleCamera cameraFlex;
	private Vector3 startCameraPosition;
	
	/// <summary>
	/// Read by Start only after dateChecked turns true, and only its Day and Month are used.
	/// </summary>
	public static DateTime currentDate;
	/// <summary>
	/// Static, so once DisableDailyRewards sets it, any later instance in the same run skips the
	/// rewards at the top of Start.
	/// </summary>
	public static bool dateChecked;
		
	/// <summary>
	/// Start and Update index these as 0 to 3, and the four-slot arrays below are indexed by them,
	/// so four islands are expected; child 1 holds a sprite whose alpha pulses and child 4 holds a
	/// TextMesh number.
	/// </summary>
	public GameObject[] islands;
	
	/// <summary>
	/// Needs at least four slots: they show gifts 0 to 3 on the first page and gifts 3 to 6 on the
	/// second, while rewardsImages and rewardsTexts are indexed by the gift number 0 to 6.
	/// </summary>
	public GameObject[] giftObjects;	
	public Sprite[] rewardsImages;
	public string[] rewardsTexts;
	
	/// <summary>
	/// Per-island phase on a sine wave, where one full cycle is 4 units of phase.
	/// </summary>
	private float[] islandPositions = new float[4];
	private bool[] orientations = new bool[4];
	
	public float bottomIslandBorder = -900;
	public float topIslandBorder = -850;
	
	/// <summary>
	/// Half the border range: with the defaults, (-850 - -900) / 2 = 25, so islands swing 25 units
	/// each way around -875.
	/// </summary>
	float islandDelta;
	/// <summary>
	/// Remaining camera offset, starting at cameraFlex.height and counted down to zero by
	/// MoveWorldFromRewards.
	/// </summary>
	float deltaToMove;
	
	/// <summary>
	/// Today's gift, 0 to 6; gifts 0 to 3 use the first page and 4 to 6 the second.
	/// </summary>
	int openingGiftIndex;
	
	bool giftOpened;
	
	public GameObject textTitle;
	public GameObject tapTitle;
	public GameObject light;
	public GameObject tapCatcher;
	public GameObject claimButton;
	
	float tapTitleScale;
	float claimButtonScale;
	float lightIntense;
	
	public GameObject congratulationsWindow;
	public SpriteRenderer fade;
	
	public GameObject moreGames;
	public GameObject mainMenu;
	
	IEnumerator Start () 
	{
		// Skips the screen when it was already handled this run or Game.instance.TutorialCompleted
		// is 0.
		if(dateChecked || Game.instance.TutorialCompleted == 0)
		{
			DisableDailyRewards();
			yield break;
		}
		
		// Waits until something sets dateChecked; only after that is currentDate read.
		while(!dateChecked)
			yield return null;
		
		// Stops if light has been deactivated, as DisableDailyRewards does.
		if(!light.activeSelf)
			yield break;
		
		// No reward on the first day of play: the first run stores today's day, and a later run on
		// a day with the same number ends here. Any other day overwrites it with -2, which no Day
		// (1 to 31) can match, so the check never blocks again.
		int firstDay = SPlayerPrefs.GetInt("first_day", -1);
		if(firstDay == -1)
			SPlayerPrefs.SetInt("first_day", currentDate.Day);
		
		if(currentDate.Day == SPlayerPrefs.GetInt("first_day", -1))
		{
			DisableDailyRewards();
			yield break;
		}
		SPlayerPrefs.SetInt("first_day", -2);
		
		giftOpened = false;
		
		islandDelta = topIslandBorder - bottomIslandBorder;
		islandDelta /= 2;
		
		// Claim writes these keys together; -1 means nothing has been claimed yet.
		int lastRewardDay = SPlayerPrefs.GetInt("last_reward_day_test", -1);
		int lastRewardMonth = SPlayerPrefs.GetInt("last_reward_month_test", -1);
		int lastRewardStage = SPlayerPrefs.GetInt("last_reward_stage_test", -1);
		
		bool nextDay = false;
		
		// After these checks nextDay is false only when the stored day and month both equal
		// today's, that is, today's gift was already claimed. For example, stored 31/1 with today
		// 1/2 passes through the month-end table, which treats February as 28 days.
		if(lastRewardDay == -1 || lastRewardMonth == -1)
			nextDay = true;
		
		if(lastRewardMonth == currentDate.Month && lastRewardDay + 1 == currentDate.Day)
			nextDay = true;
		
		if(currentDate.Day == 1)
		{
			if(lastRewardMonth == 1 && lastRewardDay == 31 ||
				lastRewardMonth == 2 && lastRewardDay == 28 ||
				lastRewardMonth == 3 && lastRewardDay == 31 ||
				lastRewardMonth == 4 && lastRewardDay == 30 ||
				lastRewardMonth == 5 && lastRewardDay == 31 ||
				lastRewardMonth == 6 && lastRewardDay == 30 ||
				lastRewardMonth == 7 && lastRewardDay == 31 ||
				lastRewardMonth == 8 && lastRewardDay == 31 ||
				lastRewardMonth == 9 && lastRewardDay == 30 ||
				lastRewardMonth == 10 && lastRewardDay == 31 ||
				lastRewardMonth == 11 && lastRewardDay == 30 ||
				 lastRewardMonth == 12 && lastRewardDay == 31)
				nextDay = true;
		}
		
		if(nextDay == false)
		{
			if(lastRewardMonth != currentDate.Month || lastRewardDay != currentDate.Day)
			{
				openingGiftIndex = -1;
				nextDay = true;
			}
		}
		
		if(nextDay)
		{
			// Advances the stage cyclically: no record (-1) gives 0, stage 3 gives 4, and stage 6
			// wraps to 0.
			openingGiftIndex = (lastRewardStage + 1) % 7;
			
			// First page: gifts before today are shown opened with their images.
			if(openingGiftIndex < 4)
			{
				for(int i = 0; i < openingGiftIndex; i++)
				{
					giftObjects[i].GetComponent<Animator>().SetBool("AlreadyOpened", true);
					giftObjects[i].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = rewardsImages[i];
				}
				
				giftObjects[openingGiftIndex].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = rewardsImages[openingGiftIndex];
			}
			else
			{
				// Second page: the four labels read 4 to 7 and slot k shows gift k + 3, so for
				// index 5, slots 0 and 1 show gifts 3 and 4 opened and slot 2 holds gift 5.
				for(int i = 0; i < 4; i++)
				{
					islands[i].transform.GetChild(4).GetComponent<TextMesh>().text = (i+4).ToString();
				}			
				
				for(int i = 3; i < openingGiftIndex; i++)
				{
					giftObjects[i - 3].GetComponent<Animator>().SetBool("AlreadyOpened", true);
					giftObjects[i - 3].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = rewardsImages[i];
				}
				
				giftObjects[openingGiftIndex - 3].transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = rewardsImages[openingGiftIndex];
			}
			
			
			// Kept so MoveWorldFromRewards can bring the camera back up from one full
			// cameraFlex.height below.
			startCameraPosition = cameraFlex.transform.localPosition;
	
			deltaToMove = cameraFlex.height;
			
			Vector3 pastPosition = cameraFlex.transform.localPosition;
			
			cameraFlex.transform.localPosition = new Vector3(pastPosition.x, pastPosition.y - deltaToMove, pastPosition.z);
	
			for(int i = 0; i < islands.Length; i++)
			{
				// Rerolls each island after the first until its height differs from the previous
				// island's by at least 10 units.
				while(true)
				{
					islands[i].transform.localPosition = new Vector3(islands[i].transform.localPosition.x, UnityEngine.Random.Range(bottomIslandBorder, topIslandBorder), islands[i].transform.localPosition.z);
						
					if(i == 0)
						break;
					if(Mathf.Abs(islands[i].transform.localPosition.y - islands[i - 1].transform.localPosition.y) >= 10)
						break;
				}
				// Inverts Update's height formula so bobbing starts at the rolled height: with the
				// defaults, y = -875 gives asin(0) = phase 0 and y = -850 gives phase 1.
				islandPositions[i] = Mathf.Asin((islands[i].transform.localPosition.y - bottomIslandBorder - islandDelta)/ islandDelta) * 2 / Mathf.PI;
					
				if(UnityEngine.Random.Range(0, 2) == 0)
					orientations[i] = true;
				else
					orientations[i] = false;			
			}
		}
		else
			DisableDailyRewards();
	}
	
	void Update () 
	{
		// Phase grows by 0.6 per second, so one full bob (4 phase units) takes about 6.7 s; until
		// Start sets islandDelta it is 0, so islands sit at bottomIslandBorder.
		for(int i = 0; i < islands.Length; i++)
		{
			islandPositions[i] += Time.deltaTime / 2f * 1.2f;
			
			islands[i].transform.localPosition = new Vector3(islands[i].transform.localPosition.x,
															Mathf.Sin(islandPositions[i] * Mathf.PI/2) * islandDelta + bottomIslandBorder + islandDelta, 
															islands[i].transform.localPosition.z);
		}
		
		// Before opening, the tap title scale pulses at 1 ± 0.1, light alpha at 0.7 ± 0.3 and each
		// island's child 1 alpha at 0.55 ± 0.45.
		if(!giftOpened)
		{
			tapTitleScale += Time.deltaTime * 1.4f;
			tapTitle.transform.localScale = new Vector3(1 + Mathf.Sin(tapTitleScale)*0.1f, 1 + Mathf.Sin(tapTitleScale)*0.1f, 1);
				
			lightIntense += Time.deltaTime;
			float lightDelta = Mathf.Sin(lightIntense) * 0.3f;
			
			light.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.7f + lightDelta);
			
			foreach(GameObject island in islands)
			{
				island.transform.GetChild(1).GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.55f + lightDelta*1.5f);
			}
		}
		else
		{
			// After opening, the claim button breathes around scale 1.2 while the tap title
			// shrinks by 1.8 per second and the light and island alphas fade by 0.5 per second,
			// each clamped at zero.
			claimButtonScale += Time.deltaTime * 3.5f;
			claimButton.transform.localScale = new Vector3(1.2f + Mathf.Sin(claimButtonScale)*0.02f, 1.2f + Mathf.Sin(claimButtonScale)*0.02f, 1);
			
			if(tapTitle.transform.localScale.x > 0)
			{
				if(tapTitle.transform.localScale.x < Time.deltaTime*1.8f)
					tapTitle.transform.localScale = new Vector3(0, 0, 1);
				else
					tapTitle.transform.localScale = new Vector3(tapTitle.transform.localScale.x - Time.deltaTime*1.8f, tapTitle.transform.localScale.y - Time.deltaTime*1.8f, 1);
			}
					
			if(light.GetComponent<SpriteRenderer>().color.a > 0)
			{
				float alpha = light.GetComponent<SpriteRenderer>().color.a - Time.deltaTime / 2;
				if(alpha < 0)
					alpha = 0;
				
				light.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, alpha);
			}
				
			// Island 0's alpha stands for all islands, since they are all set to the same value.
			if(islands[0].transform.GetChild(1).GetComponent<SpriteRenderer>().color.a > 0)
			{
				float alpha = islands[0].transform.GetChild(1).GetComponent<SpriteRenderer>().color.a - Time.deltaTime / 2;
				if(alpha < 0)
					alpha = 0;
				
				foreach(GameObject island in islands)
					island.transform.GetChild(1).GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, alpha);
			}
		}
	}

	
	/// <summary>
	/// Requires Start to have set openingGiftIndex. Uses the same page mapping (slot = index - 3
	/// from 4 up) and fills the congratulations window's child 0 sprite and child 1 text.
	/// </summary>
	public void OpenGift()
	{		
		giftOpened = true;
		
		if(openingGiftIndex >= 4)
			giftObjects[openingGiftIndex - 3].GetComponent<Animator>().SetBool("Opened", true);
		else
			giftObjects[openingGiftIndex].GetComponent<Animator>().SetBool("Opened", true);
		
		congratulationsWindow.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite = rewardsImages[openingGiftIndex];
		congratulationsWindow.transform.GetChild(1).GetComponent<TextMesh>().text = "you recieved " + rewardsTexts[openingGiftIndex];
		
		tapCatcher.SetActive(false);
		
		claimButton.GetComponent<Animator>().SetBool("Opened", true);
	}
	
	/// <summary>
	/// Coins for index 0 to 6 are 3, 5, 7, 10, 15, 20 and 25. Saving today's date and stage is what
	/// makes the next Start treat today's gift as claimed.
	/// </summary>
	public void Claim()
	{
		StartCoroutine(MoveWorldFromRewards());
		
		if(this.openingGiftIndex == 0)
			ShopManager.main.AddCoins(3);
		else if(this.openingGiftIndex == 1)
			ShopManager.main.AddCoins(5);
		else if(this.openingGiftIndex == 2)
			ShopManager.main.AddCoins(7);
		else if(this.openingGiftIndex == 3)
			ShopManager.main.AddCoins(10);
		else if(this.openingGiftIndex == 4)
			ShopManager.main.AddCoins(15);
		else if(this.openingGiftIndex == 5)
			ShopManager.main.AddCoins(20);
		else if(this.openingGiftIndex == 6)
			ShopManager.main.AddCoins(25);
				
		SPlayerPrefs.SetInt("last_reward_day_test", currentDate.Day);
		SPlayerPrefs.SetInt("last_reward_month_test", currentDate.Month);
		SPlayerPrefs.SetInt("last_reward_stage_test", openingGiftIndex);
		SPlayerPrefs.Save();
	}
	
	/// <summary>
	/// At 2000 units per second, a height of 1000 returns in 0.5 s. The fade rises by 2.4 per
	/// second until its alpha reaches 0.78, possibly passing it by one step.
	/// </summary>
	IEnumerator MoveWorldFromRewards()
	{
		textTitle.SetActive(false);
		congratulationsWindow.SetActive(true);
		
		while(deltaToMove > 0)
		{
			deltaToMove -= 2000 * Time.deltaTime;
			
			if(deltaToMove < 0)
				deltaToMove = 0;
			
			cameraFlex.transform.localPosition = new Vector3(startCameraPosition.x, startCameraPosition.y - deltaToMove, startCameraPosition.z);
			
			if(fade.color.a < 0.78f)
				fade.color = new Color(0, 0, 0, fade.color.a + Time.deltaTime * 2.4f);
			
			yield return null;
		}	
	}
	
	/// <summary>
	/// Shares the text of today's gift through PluginsManager.
	/// </summary>
	public void Share()
	{
		PluginsManager.instant.ShareWP8("I recieved " + rewardsTexts[openingGiftIndex]);
	}
	
	/// <summary>
	/// Must be run with StartCoroutine. Fades by 5 per second and scales the window by alpha /
	/// 0.78, so it shrinks from about full size to zero along with the fade.
	/// </summary>
	public IEnumerator CloseCongWindow()
	{
		
		while(fade.color.a > 0)
		{
			if(fade.color.a - Time.deltaTime * 5 < 0)
				fade.color = new Color(0, 0, 0, 0);
			else
				fade.color = new Color(0, 0, 0, fade.color.a - Time.deltaTime * 5);
			
			congratulationsWindow.transform.localScale = new Vector3(fade.color.a/0.78f, fade.color.a/0.78f, 1);
			
			yield return null;
		}
		
		congratulationsWindow.SetActive(false);		
		DisableDailyRewards();
	}
	
	/// <summary>
	/// Shared exit for every path: shows the menus, hides light, sets dateChecked so later
	/// instances skip, and destroys this object, which also ends its coroutines.
	/// </summary>
	public void DisableDailyRewards()
	{
		moreGames.SetActive(true);
		mainMenu.SetActive(true);
		
		light.SetActive(false);
		
		dateChecked = true;
		Destroy(gameObject);
	}
}
