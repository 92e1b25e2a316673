/*
 * Drives a level-progress window. UpdateData fills the task texts and buttons and starts a
 * progress bar that lights one child of progressParent every 0.1 s through Invoke. When the
 * eleventh segment lights, ShowLevelUp counts a level up, enlarges the level numbers and shrinks
 * them back over repeated Invokes. OnEnable clears the bar, hides the fade background so FadeUp
 * can raise it again, and asks Achivments to refresh its UI data. LevelUpWindow shows three times
 * the static level-up count.
 */
using UnityEngine;

public class LevelUpWindow: MonoBehaviour
{
	public TextMesh text;
	
	void OnEnable ()
	{
		// The shown value comes from the static count, so two counted level ups show 6.
		text.text = ((3*LevelWindow.LevelUpCount)).ToString();
	}
}
public class LevelWindow : MonoBehaviour {
	
	public bool fadeUp;
	public bool updateLevel;
	public static bool LevelIsUpNow = false;
	
	public TextMesh currentDistance;
	public TextMesh coinsStatus;
	public TextMesh currentLv;
	
	public TextMesh textOutput_1;
	public TextMesh textOutput_2;
	public TextMesh textOutput_3;
	
	
	public GameObject button_1;
	public GameObject button_2;
	public GameObject button_3;
	
	public GameObject completedChekBox_1;
	public GameObject completedChekBox_2;
	public GameObject completedChekBox_3;
	
	public GameObject progressParent;
	
	public TextMesh nextLv;
	
	public SpriteRenderer fadeBack;
	
	public GameObject enabledButton_1;
	public GameObject enabledButton_2;
	public GameObject enabledButton_3;
	
	public GameObject doneButton_1;
	public GameObject doneButton_2;
	public GameObject doneButton_3;
	
	float alpha;
	/// <summary>
	/// pogress is the index of the last lit progress segment, or -1 when none is lit;
	/// currentProgress is the segment count the bar climbs to.
	/// </summary>
	int pogress;
	int currentProgress;
	int level;
	
	/// <summary>
	/// Static and shared by every LevelWindow; Awake takes it from the first instance that runs
	/// while it is still zero, and ResizeLevelEff shrinks the level texts back to it.
	/// </summary>
	static Vector3 originalLevelMeshSize;
	public static int LevelUpCount;
	
	public static bool somethingCompleded;
	
	PlayAudioClip playAudio;
	
	Vector3 velocity = Vector3.zero;
	
	void Awake()
	{
		if(originalLevelMeshSize==Vector3.zero)
		{
			originalLevelMeshSize = currentLv.transform.localScale;
		}
	}
	
	void DisableCheckboxes()
	{
		completedChekBox_1.SetActive(false);
		completedChekBox_2.SetActive(false);
		completedChekBox_3.SetActive(false);
		
		enabledButton_1.SetActive(true);
		enabledButton_2.SetActive(true);
		enabledButton_3.SetActive(true);
		
		doneButton_1.SetActive(false);
		doneButton_2.SetActive(false);
		doneButton_3.SetActive(false);
		
		button_1.collider2D.enabled = true;
		button_2.collider2D.enabled = true;
		button_3.collider2D.enabled = true;
		
	}
	
	void OnEnable () {
		
		DisableProgres();
			
		if(fadeBack)
		{
			// Saves the background's designed alpha as the FadeUp target before hiding it.
			alpha = fadeBack.color.a;
			fadeBack.color = new Color(fadeBack.color.r,fadeBack.color.g,fadeBack.color.b,0.0f);
		}
		
		if(updateLevel && Game.instance.characterIsDied)
		{
			print("Check is level up");
		}
		
		UpdateNow();
	}
	
	void UpdateProgressAfterSkip()
	{
		pogress = -1;
		EnableProgresPercent();
	}
	
	void UpdateProgress(int num)
	{
		// Nonzero progress gets one extra segment, so progress 3 becomes 4 and lights children 0
		// to 3, while 0 lights none.
		if(num!=0)num++;
		if(playAudio)playAudio.Play();
		if(gameObject.activeInHierarchy)
		{
			pogress = -1;
			currentProgress = num;
			EnableProgresPercent();
		}
		else if(Achivments.main.taskSkiped)
		{
			// On an inactive window only a skipped task restarts the bar, half a second later,
			// from the stored target.
			currentProgress = num;
			Invoke("UpdateProgressAfterSkip",0.5f);
		}
	}
	
	void EnableProgresPercent()
	{
		// Lights one segment per call until pogress reaches currentProgress-1; reaching index 10
		// needs progress of at least 10 and at least 11 children under progressParent.
		if(currentProgress-1>pogress)
		{
			pogress += 1;
			progressParent.transform.GetChild(pogress).gameObject.SetActive(true);
			// Past index 9 the chain stops and the level up runs instead, and ShowLevelUp resets
			// the bar.
			if(pogress<10)Invoke("EnableProgresPercent",0.1f);
			else
			{
				print("SHOW LEVEL UP");
				LevelIsUpNow = true;
				LevelUpCount++;
				ShowLevelUp();
			}
		}
	}
	
	void ShowLevelUp()
	{
		Achivments.main.taskSkiped = false;
		Achivments.main.LevelIsUp = false;
		currentLv.text = (level+1).ToString();
		nextLv.text = (level+2).ToString();
		
		// The doubled scale is what ResizeLevelEff then damps back to originalLevelMeshSize.
		currentLv.transform.localScale = currentLv.transform.localScale*2.0f;
		nextLv.transform.localScale = nextLv.transform.localScale*2.0f;
		
		Achivments.main.LevelUp();
		Achivments.main.SetUIData();
		ResizeLevelEff();
		DisableProgres();
	}
	
	void ResizeLevelEff()
	{
		// Keeps damping while both texts are more than 0.01 wider than the original; both calls
		// share one velocity vector, and the step repeats every 0.01 s by Invoke rather than per
		// frame.
		if(originalLevelMeshSize.x<currentLv.transform.localScale.x-0.01f && originalLevelMeshSize.x<nextLv.transform.localScale.x-0.01f)
		{
			
			float smooth = 10.0f;
			currentLv.transform.localScale = Vector3.SmoothDamp(currentLv.transform.localScale, originalLevelMeshSize, ref velocity, smooth * Time.deltaTime);
			nextLv.transform.localScale = Vector3.SmoothDamp(nextLv.transform.localScale, originalLevelMeshSize, ref velocity, smooth * Time.deltaTime);
			Invoke("ResizeLevelEff",0.01f);
		}
		else
		{
			// Once either text is near the original, both snap to it exactly.
			currentLv.transform.localScale = originalLevelMeshSize;
			nextLv.transform.localScale = originalLevelMeshSize;
			print("ShowLevelUp");
		}
	}
	
	public void DisableProgres()
	{
		for(int i=0; i<progressParent.transform.childCount; i++)
		{
			progressParent.transform.GetChild(i).gameObject.SetActive(false);
		}
	}
	
	void FadeUp()
	{
		// Raises the background alpha by 0.05 per frame until it reaches the value saved in
		// OnEnable, then clears fadeUp; the last step can pass that value by up to 0.05.
		if(fadeBack.color.a<alpha)fadeBack.color = new Color(fadeBack.color.r,fadeBack.color.g,fadeBack.color.b,fadeBack.color.a + 0.05f);
		else fadeUp = false;
	}
	
	void Update () {
		if(fadeUp)FadeUp();
		
	}
	
	
	void UpdateNow()
	{
		Achivments.main.SetUIData();
	}
	
	public void UpdateData(string distance, string coins, int level, string outputText_1, string outputText_2, string outputText_3, bool completed_1, bool completed_2, bool completed_3, int progress)
	{
		this.level = level;
		UpdateProgress(progress);
		// All three tasks are reset to open before the completed or skipped ones are marked below.
		DisableCheckboxes();
		// The distance and coin texts come from Logic, and the coins are set only when a Game
		// instance exists.
		currentDistance.text = string.Empty + (int)Logic._bestDistance + "m";
		
		if(Game.instance)
		coinsStatus.text = string.Empty + Logic.main._money;
		
		currentLv.text = level.ToString();
		nextLv.text = (level+1).ToString();
		
		textOutput_1.text = outputText_1;
		textOutput_2.text = outputText_2;
		textOutput_3.text = outputText_3;
		
		if(completed_1 || Achivments.main.task_skipped_1)
		{
			button_1.collider2D.enabled = false;
			enabledButton_1.SetActive(false);
			doneButton_1.SetActive(true);
			completedChekBox_1.SetActive(true);
		}
		if(completed_2 || Achivments.main.task_skipped_2)
		{
			button_2.collider2D.enabled = false;
			enabledButton_2.SetActive(false);
			doneButton_2.SetActive(true);
			completedChekBox_2.SetActive(true);
		}
		if(completed_3 || Achivments.main.task_skipped_3)
		{
			button_3.collider2D.enabled = false;
			enabledButton_3.SetActive(false);
			doneButton_3.SetActive(true);
			completedChekBox_3.SetActive(true);
		}
		
		// At level 10 or above every task button is made unclickable and its enabled sprite is
		// hidden.
		if(Achivments.main.currentLevel>=10)
		{
			button_1.collider2D.enabled = false;
			button_2.collider2D.enabled = false;
			button_3.collider2D.enabled = false;
			
			enabledButton_1.SetActive(false);
			enabledButton_2.SetActive(false);
			enabledButton_3.SetActive(false);
		}
	}
}
