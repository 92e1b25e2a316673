/*
 * Runs a step-driven tutorial on top of the running game. A saved step counter picks the prompt
 * shown in a TextMesh, and each prompt fades in and out through self-rescheduled Invoke calls. In
 * this class, FadeDownText is the only place that increments step. NextStep then shows the next
 * prompt, and InitObstacles rewrites PlayDirector's static spawn counts and weights for that step.
 * Update tracks progress within a step, and Finish ends the tutorial: it shows the completion
 * window, pauses, saves the completed flag and grants one unit of money.
 */
using UnityEngine;

public class cutSceneController : MonoBehaviour {
	
	public BoxCollider2D tapToFlipTrriget;
	public GameObject MissionWindow;
	public TextMesh inputTextTutorial;
	public GameObject TutorialItems;
	private GameObject TutorialItemsInScene;

	/// <summary>
	/// Set in Awake so other components can reach the active instance.
	/// </summary>
	public static cutSceneController main;
	public GameObject altPause;
	public GameObject skipTutorial;
	Color textColor;
	
	/// <summary>
	/// Saved under "Tutorial_step" in OnDestroy and reloaded in Awake, so a session resumes at the
	/// step it left; defaults to 1 when nothing is stored.
	/// </summary>
	public int step;
	/// <summary>
	/// Seconds between fade ticks. With alpha steps of 0.2, a text fade takes about half a second;
	/// with steps of 0.1, the skip text takes about one second.
	/// </summary>
	private float fadeDelay = 0.1f;
	private bool stepTwo;
	private bool stepOutrun;
	public int tutorialCompleted;
	public GameObject DistanceLabelObject;
	public TextMesh DistanceLabelText;
	private int meters;
	private int metersBuf;
	public bool tutorialCompletedWindow;
	public TextMesh skipTutorialText;

	private bool createItems;



	void OnDestroy() {
		SPlayerPrefs.SetInt ("Tutorial_step",step);
		SPlayerPrefs.Save ();
	}

	void Awake () {
		step = SPlayerPrefs.GetInt ("Tutorial_step", 1);
		main = this;
		inputTextTutorial.color = new Color(1,1,1,0);
		tutorialCompleted = SPlayerPrefs.GetInt ("Tutorial_Completed", 0);
		Logic.indexCutScen = 1;
		// Only an unfinished tutorial starts the prompt sequence. InitObstacles below still runs
		// but returns at once if the game already reports completion.
		if (tutorialCompleted == 0) {
			Invoke("StartTutorial",0.5f);
		}

		InitObstacles ();

	}

	void EnableSkipTutorial () {
		skipTutorial.SetActive (true);
		textColor = new Color(1,1,1,0);
		FadeUPSkipText ();

	}

	/// <summary>
	/// Lowers the skip-text alpha by 0.1 per tick and hides the skip object once alpha reaches
	/// zero.
	/// </summary>
	public void FadeDownSkipText () {
		if (skipTutorialText.color.a > 0) {
			textColor = skipTutorialText.color;
			textColor.a -= 0.1f;
			// While paused, the color is not written back, so alpha stays put and the next tick
			// retries; this holds the fade until play resumes.
			if (!Game.instance.isPaused) {
				skipTutorialText.color = textColor;
			}
			if (skipTutorialText.color.a > 0) {
				Invoke("FadeDownSkipText",fadeDelay);
			} else {
				skipTutorial.SetActive (false);
			}
		}
	}

	public void FadeUPSkipText () {
		if (skipTutorialText.color.a < 1) {
			textColor = skipTutorialText.color;
			textColor.a += 0.1f;
			if (!Game.instance.isPaused) {
				skipTutorialText.color = textColor;
			}
			if (skipTutorialText.color.a < 1)
				Invoke("FadeUPSkipText",fadeDelay);
		}
	}

		void StartTutorial() {
			NextStep();

		}

		/// <summary>
		/// Each tick removes 0.2 alpha. When the text is fully transparent, it advances step and
		/// schedules NextStep half a second later, so each prompt's exit drives the move to the
		/// next step.
		/// </summary>
		public void FadeDownText () {

			if (step == 3) {
				altPause.SetActive(false);
			}
			
			if (inputTextTutorial.color.a > 0) {
				textColor = inputTextTutorial.color;
				textColor.a -= 0.2f;
				if (!Game.instance.isPaused) {
					inputTextTutorial.color = textColor;
				}
				if (inputTextTutorial.color.a > 0) {
					Invoke("FadeDownText",fadeDelay);
				} else {
					step ++;
					Invoke("NextStep",0.5f);
				}
			}


		}

		public void FadeUPText () {

			// Keeps the text hidden once the tutorial is completed.
			if (tutorialCompleted == 1) {
				return;
			}
		

			if (inputTextTutorial.color.a < 1) {
				textColor = inputTextTutorial.color;
				textColor.a += 0.2f;
				if (!Game.instance.isPaused) {
					inputTextTutorial.color = textColor; 
				}
				if (inputTextTutorial.color.a < 1)
					Invoke("FadeUPText",fadeDelay);
			}
		}

		/// <summary>
		/// Acts only on the current step value, which does not change inside these blocks, so at
		/// most one block runs per call.
		/// </summary>
		void NextStep() {
			textColor = new Color(1,1,1,0);
			// Step 0 shows a greeting and starts its own fade-out 1.5 seconds later, which moves
			// to step 1.
			if (step == 0) {
				FadeUPText();
				inputTextTutorial.text = StrFunctions.CreateString("Hello !");
				Invoke("FadeDownText", 1.5f);
			}
			// Step 1 enables the tap trigger; the move to step 2 comes from the fade-out scheduled
			// by TapToFlip.
			if (step == 1) {
				inputTextTutorial.text = StrFunctions.CreateString("Tap To Flip !");
			tapToFlipTrriget.enabled = true;
				FadeUPText();
			}
			if (step == 2) {
				inputTextTutorial.text = StrFunctions.CreateString("Avoid Obstacles !");
				// Lets Update count avoided enemies during this step.
				stepTwo = true;
			Invoke ("EnableSkipTutorial",0.5f);
				InitObstacles();
				FadeUPText();
			}
		if (step == 3) {
			// Zero spawn limits keep PlayDirector from adding objects while the instantiated item
			// set is on screen; createItems lets Update respawn that set.
			PlayDirector.MIN_OBJECTS = 0;
			PlayDirector.MAX_OBJECTS = 0;
			CollectItems();
			createItems = true;
		}


			if (step == 4) {
			// Stops here if the game already marks the tutorial done, so Finish is not scheduled.
			if (Game.instance.TutorialCompleted == 1) {
				return;
			}
				UIManager.instant.HidePauseButton();
				Invoke("Finish",1);

			}

			if (step == 5) {
				GetBatery();
			}

			if (step == 6) {
				UIManager.instant.HidePauseButton();
			}

		}

	public void Finish () {
		if (Game.instance.TutorialCompleted == 1) {
			return;
		}
		print("Tutorial completed, Finish");
		if (TutorialItemsInScene)	{
			Debug.LogError ("TutorialItemsInScene Destroy");
			Destroy( TutorialItemsInScene );
		}

		// Errors while enabling the shop and upgrade markers are logged, so the rest of Finish
		// still runs.
		try {
			foreach (GameObject go in UIManager.instant.shopAttentions) {
				go.SetActive(true);
			}
		
			UIManager.instant.upgradesAttention.SetActive(true);
			foreach (GameObject go in UIManager.instant.upgradesAttentions) {
				go.SetActive(true);
			}
		}
		catch(System.Exception e)
		{
			Debug.LogError(e.Message);
		}
		
		
		
		textColor = new UnityEngine.Color(1f, 1f, 1f, 1f);
		FadeDownSkipText();
		tutorialCompletedWindow = true;
		inputTextTutorial.gameObject.SetActive (false);
		altPause.SetActive(false);
		UIManager.instant.TutorialCompletedWindow.SetActive(true);
		// After this, TutorialCompleted is 1, which makes later calls to Finish, InitItems and
		// InitObstacles return early.
		Game.instance.Pause ();
		Game.instance.TutorialCompleted = 1;
		
		Logic.main.ResetData();
		Game.instance.logic.cutScene = false;
		
		this.gameObject.SetActive (false);
		tutorialCompleted = 1;
		// Saved immediately so a restart skips the tutorial; OnDestroy stores only the step.
		SPlayerPrefs.SetInt ("Tutorial_Completed", 1);
		SPlayerPrefs.Save ();
		Achivments.main.worked = true;
		Logic.main.batteryLevel = 100;
		Logic.main._money ++;
		SaveManager.SaveCurrentMoneyCount (Logic.main._money);

		InitObstacles ();
	}

	void GetDolar () {
		print ("Get dolar!");
		inputTextTutorial.text = StrFunctions.CreateString("Get \"Dollar\" to save LampHead !");
		FadeUPText();
		InitObstacles ();
	}

	void CollectItems () {
		inputTextTutorial.text = StrFunctions.CreateString("Collect Useful Items !");
		FadeUPText();
		InitItems ();
	}

	void InitItems () {
		if (Game.instance.TutorialCompleted == 1) {
			return;
		}
		print ("CollectItems!");
	
		TutorialItemsInScene = Instantiate (TutorialItems) as GameObject;
		TutorialItemsInScene.transform.parent = PlayDirector.main.GetGround ();
		TutorialItemsInScene.SetActive (true);
	}

	void SlowDown () {
		print ("Get Slow!");
		inputTextTutorial.text = StrFunctions.CreateString("Collect \"Slow item\" for slowdown!");
		FadeUPText();
		InitObstacles ();
	}

	void GetBatery () {
		print ("Get Battery!");

		FadeDownHeadLight ();

		inputTextTutorial.text = StrFunctions.CreateString("Get \"Battery\" to charge headlight!");
		FadeUPText();
		InitObstacles ();
	}

	/// <summary>
	/// Every 0.1 seconds, drains the battery by deltaTime times 50 until it is at most 30. At 60
	/// frames per second that is about 0.83 per tick, so going from 100 to 30 takes roughly 8.4
	/// seconds.
	/// </summary>
	void FadeDownHeadLight () {
		if (Logic.main.batteryLevel > 30 && tutorialCompleted != 1) {
			Logic.main.batteryLevel -= Time.deltaTime * 50;
			Invoke ("FadeDownHeadLight",0.1f);
		}

	}


	/// <summary>
	/// Flips the character once, disables the trigger so taps cannot repeat, and fades the prompt
	/// out half a second later, which moves the tutorial to step 2.
	/// </summary>
	public void TapToFlip() {
		Game.instance.switchCharacter ();
		tapToFlipTrriget.enabled = false;
		Invoke ("FadeDownText", 0.5f); 
	}




	// Update is called once per frame
	void Update () {
		if(stepTwo && Game.instance.TutorialCompleted == 0) {
			// Once two enemies are avoided, shows the final count and schedules the fade-out.
			// Clearing stepTwo stops later frames from scheduling it again.
			if (step == 2 && EnemyCollider.avoidedEnemy >= 2) {
				inputTextTutorial.text = StrFunctions.CreateString("Avoid  obstacles !\n            2 / 2");
				Invoke ("FadeDownText", 2.5f);
				stepTwo = false;
			} else {
				inputTextTutorial.text = StrFunctions.CreateString ("Avoid obstacles !\n            " + EnemyCollider.avoidedEnemy + " / 2");
			}
		}

		if (stepOutrun && Game.instance.TutorialCompleted == 0) {
			if (metersBuf != Logic.main.distanceLenght) {
				metersBuf = Logic.main.distanceLenght;
				meters ++;
				DistanceLabelText.text = meters + " m";
				if (meters > 333) {
					stepOutrun = false;
					FadeDownText();
					DistanceLabelObject.SetActive (false);
				}
			}

		}

		if (Game.instance.TutorialCompleted == 0 && step == 3 && createItems) {
			// Respawns the item set whenever it is missing, including after the destroy below, so
			// items keep coming for as long as step 3 lasts.
			if (TutorialItemsInScene == null) {
			
				InitItems ();
			}
			// Past an x of -1100 the set is destroyed; the null assignment makes the next frame
			// create a fresh one.
			if (TutorialItemsInScene.transform.position.x < -1100.0f) {
				Destroy(TutorialItemsInScene);
				Debug.LogError ("Destroy TutorialItemsInScene");
				TutorialItemsInScene = null;
			}
		}
	}

	public void DisableUI() {
		inputTextTutorial.gameObject.SetActive (false);
		skipTutorialText.gameObject.SetActive (false);
	}

	public void EnableUI() {
		inputTextTutorial.gameObject.SetActive (true);
		skipTutorialText.gameObject.SetActive (true);
	}

	/// <summary>
	/// Step 1 and steps above 5 have no case, so PlayDirector keeps its previous settings for them.
	/// </summary>
	void InitObstacles () {
		if (Game.instance.TutorialCompleted == 1) {
			return;
		}
		// Steps 0 and 2 weight only spikes and saws, step 3 only coins, step 4 only SLOW20 and
		// step 5 only batteries, and each case sets the matching gen flags.
		switch (step) {
		case 0:
			PlayDirector.MIN_OBJECTS = 2;
			PlayDirector.MAX_OBJECTS = 4;
			PlayDirector.W_BATTERY = 0;
			PlayDirector.W_COIN = 0;
			PlayDirector.W_SLOW20 = 0;
			PlayDirector.W_SLOW80 = 0;
			PlayDirector.W_SPIKE = 4;
			PlayDirector.W_SAW = 4;
			break;
		case 2:
			PlayDirector.MIN_OBJECTS = 2;
			PlayDirector.MAX_OBJECTS = 3;
			PlayDirector.W_BATTERY = 0;
			PlayDirector.W_COIN = 0;
			PlayDirector.W_SLOW20 = 0;
			PlayDirector.W_SLOW80 = 0;
			PlayDirector.W_SPIKE = 4;
			PlayDirector.W_SAW = 4;
			PlayDirector.genObstacles = true;
			break;
		case 3:
			PlayDirector.MIN_OBJECTS = 2;
			PlayDirector.MAX_OBJECTS = 3;
			PlayDirector.W_BATTERY = 0;
			PlayDirector.W_COIN = 10;
			PlayDirector.W_SLOW20 = 0;
			PlayDirector.W_SLOW80 = 0;
			PlayDirector.W_SPIKE = 0;
			PlayDirector.W_SAW = 0;
			PlayDirector.genObstacles = false;
			PlayDirector.genCoin = true;
			break;
		case 4:
			PlayDirector.MIN_OBJECTS = 2;
			PlayDirector.MAX_OBJECTS = 3;
			PlayDirector.W_BATTERY = 0;
			PlayDirector.W_COIN = 0;
			PlayDirector.W_SLOW20 = 10;
			PlayDirector.W_SLOW80 = 0;
			PlayDirector.W_SPIKE = 0;
			PlayDirector.W_SAW = 0;
			PlayDirector.genCoin = false;
			PlayDirector.genSlow = true;
			break;
		case 5:
			PlayDirector.MIN_OBJECTS = 2;
			PlayDirector.MAX_OBJECTS = 3;
			PlayDirector.W_BATTERY = 10;
			PlayDirector.W_COIN = 0;
			PlayDirector.W_SLOW20 = 0;
			PlayDirector.W_SLOW80 = 0;
			PlayDirector.W_SPIKE = 0;
			PlayDirector.W_SAW = 0;
			PlayDirector.genSlow = false;
			PlayDirector.genBattery = true;
			break;
		}
	}
}
