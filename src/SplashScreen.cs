/*
 * Plays a splash sequence once per session: Start hides the UI and begins a time request, then
 * FadeUp, ScaleUp and FadeDown run in turn, each rescheduling itself with Invoke. FadeDown finally
 * deactivates this object and shows the UI and loader. On success the fetched time is stored on
 * DailyRewards; on failure daily rewards are disabled.
 */
using UnityEngine;
using System.Collections;

using System.Text.RegularExpressions;
using System;

public class SplashScreen : MonoBehaviour
{
	public SpriteRenderer sprite1;
	public SpriteRenderer sprite2;
	public GameObject UI;
	public GameObject loader;
	Vector3 scale;
	public float fadeSpeed=0.01f;
	public float scaledMaxSize=0.01f;
	public float scaleSpeed=0.01f;
	public float delayBeforeFadeUp=0.5f;
	public float delayBeforeScaleUp=0.5f;
	public float delayBeforeFadeDown=0.5f;
	public bool enableLoader = true;
//Only called one time
	static bool showed=false;
	public static SplashScreen instance=null;
	public bool canContinue;
	void FadeUp()
	{
		// GetTime sets this when the request returns, whether it succeeded or failed; until then
		// FadeUp only reschedules itself.
		if(canContinue)
		{
			if(sprite2.color.a<1)
				sprite2.color=new Color(1,1,1,sprite2.color.a+fadeSpeed);
			if(sprite2.color.a<1)
				Invoke("FadeUp",0.01f);
			else
			{
				sprite1.gameObject.SetActive(false);
				Invoke("ScaleUp",delayBeforeScaleUp);
			}}
			else
				Invoke("FadeUp",0.01f);
	}
	void FadeDown()
	{
		if(sprite2.color.a>0)
			sprite2.color=new Color(1,1,1,sprite2.color.a-fadeSpeed);
		if(sprite2.color.a>0)
			Invoke("FadeDown",0.01f);
		else{
			gameObject.SetActive(false);
			if(UI)
				UI.SetActive(true);
			if(loader && enableLoader)
				loader.SetActive(true);
		}
	}
	void ScaleUp()
	{
		if(sprite2.transform.localScale.x<scaledMaxSize)
		{
			// Adds scaleSpeed to the scale cached in Start. For example, x 0.5 with scaleSpeed
			// 0.01 and scaledMaxSize 0.6 takes about ten steps.
			sprite2.gameObject.transform.localScale=new Vector3(scale.x+scaleSpeed,scale.y+scaleSpeed,1);
			scale=sprite2.gameObject.transform.localScale;
		}
		if(sprite2.transform.localScale.x<scaledMaxSize)
			Invoke("ScaleUp",0.01f);
		else
			Invoke("FadeDown",delayBeforeFadeDown);
	}
	void Awake()
	{
		instance=this;
		// showed is static, so any instance that wakes after the first splash has started
		// deactivates itself instead of replaying.
		if(showed)
			gameObject.SetActive(false);
	}
	#region Start
	void Start()
	{

		if(!showed)
			showed=true;
		else
			return;
		sprite2.color=new Color(1,1,1,0);
		scale=sprite2.transform.localScale;
		if(UI)
			UI.SetActive(false);
		Invoke("FadeUp",delayBeforeFadeUp);

		StartCoroutine(GetTime());
	}

	public GameObject dailyRewards;
	public GameObject mainMenu;
	public GameObject light;
	public GameObject moreGames;

	IEnumerator GetTime()
	{
		WWW www=new WWW("http://nist.time.gov/actualtime.cgi?lzbc=siqm9b");
		yield return www;//this pauses the coroutine till the object is loaded.
		canContinue = true;
		if(String.IsNullOrEmpty(www.error))
		{
			// Takes the text after time=" up to the next quote. It is divided by 1000 and added as
			// milliseconds to 1970-01-01.
			string time=Regex.Match(www.text, @"(?<=\btime="")[^""]*").Value;
			//use value	
			double millisec = Convert.ToInt64(time)/1000d;
			DailyRewards.currentDate=new DateTime(1970,1,1).AddMilliseconds(millisec);
			DailyRewards.dateChecked = true;
		}
		else if(DailyRewards.instance != null)
			DailyRewards.instance.DisableDailyRewards();	//Server connect failed
	}
	#endregion
}
