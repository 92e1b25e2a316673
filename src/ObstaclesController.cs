/*
 * Sets how obstacles are spawned by copying object counts and W_ values into static fields of
 * PlayDirector, and keeps its own copy of each value. InitStartObstacles applies the current
 * difficult level after a short delay. Each frame, Update first raises difficult as
 * Logic.main._distance passes 500, 1350 and 1800, then adjusts PlayDirector.W_COIN from coinsCount
 * and the tutorial state. SetObstaclesAfterTutorial writes a fixed set of values outside the level
 * table, and OnDestroy zeroes every PlayDirector value this class writes.
 */
using UnityEngine;


public class ObstaclesController : MonoBehaviour
{
    /// <summary>
    /// Set in Start, so it is still null for anything that reads it before this component's Start
    /// has run.
    /// </summary>
    public static ObstaclesController main = null;
    [HideInInspector]
    public int coinsCount { get; set; }
    [HideInInspector]
    public int batteryCount { get; set; }
    [HideInInspector]
    public int slowCount { get; set; }
  

    /// <summary>
    /// The distance checks raise it one step per threshold, from 0 up to 3, and it picks the case
    /// used in SetDifficult.
    /// </summary>
    public int difficult = 0;

	/// <summary>
	/// These hold copies of the values last pushed to PlayDirector. W_COIN is what
	/// CoinsCountController restores, and it stays 0 until SetDifficult or
	/// SetObstaclesAfterTutorial has run.
	/// </summary>
	int W_BATTERY;
	int W_COIN;
	int W_SLOW20;
	int W_SLOW80;
	int W_SPIKE;
	int W_SAW;
	int MIN_OBJECTS = 2;
	int MAX_OBJECTS = 6;

	void Start () 
    {
        main = this;
	}

    void ChangeObstaclesCountOnDistance()
    {
        // Difficulty does not change while the tutorial is incomplete.
        if (Game.instance.TutorialCompleted == 0)
        {
            return;
        }

        // The cast truncates, and the strict comparisons below mean a distance of exactly 500 does
        // not yet raise the level.
        int currentDist = (int)Logic.main._distance;
        
        // The checks run in order within one call, so one frame can climb several levels. At
        // distance 1400 with difficult 0, the first check raises it to 1, and the second check
        // then sees 1 and raises it to 2.
        if (currentDist > 500 && difficult == 0)
        {
            difficult++;
            SetDifficult(difficult);
            print("difficult 1");
        }
        if (currentDist > 1350 && difficult == 1)
        {
            difficult++;
            SetDifficult(difficult);
            print("difficult 2");
        }
        if (currentDist > 1800 && difficult == 2)
        {
            difficult++;
            SetDifficult(difficult);
            print("difficult 3");
        }

    }

    void SlowItemController()
    {
    }

    void CoinsCountController()
    {
        // During the tutorial, and only at cut-scene step 3, coins are switched off while
        // coinsCount is positive and W_COIN is above 0, and W_COIN is set to a fixed 5 when it is
        // 0.
        if (cutSceneController.main && Game.instance.TutorialCompleted == 0 && cutSceneController.main.step == 3)
        {
            if (coinsCount > 0 && PlayDirector.W_COIN > 0)
            {
                PlayDirector.W_COIN = 0;
            }
            else if (PlayDirector.W_COIN == 0)
            {
                PlayDirector.W_COIN = 5;
            }
        }

        // After the tutorial the same rule applies, but it restores the level's own W_COIN instead
        // of 5.
        if (Game.instance.TutorialCompleted == 1)
        {
            if (coinsCount > 0 && PlayDirector.W_COIN > 0)
            {
                PlayDirector.W_COIN = 0;
            }
            else if (PlayDirector.W_COIN == 0)
            {
                PlayDirector.W_COIN = W_COIN;
            }

        }
    }

    void Update () 
    {
        ChangeObstaclesCountOnDistance();
        CoinsCountController();
	}

    public void InitStartObstacles()
    {
        // Invoke finds the method by its string name, so renaming onStartObstacles silently stops
        // this call. The 0.1 second delay runs it on a later frame.
        Invoke("onStartObstacles", 0.1f);
    }

    void OnDestroy()
    {
        // Zeroing these statics stops this instance's values from staying in PlayDirector after it
        // is destroyed.
        PlayDirector.MIN_OBJECTS = 0;
        PlayDirector.MAX_OBJECTS = 0;
        PlayDirector.W_BATTERY = 0;
        PlayDirector.W_COIN = 0;
        PlayDirector.W_SLOW20 = 0;
        PlayDirector.W_SLOW80 = 0;
        PlayDirector.W_SPIKE = 0;
        PlayDirector.W_SAW = 0;
    }

	void onStartObstacles () 
    {
        SetDifficult(difficult);
	}

    public void SetObstaclesAfterTutorial()
    {
        // Same values as level 0, except that W_SPIKE and W_SAW are 33 rather than 45. The
        // difficult field itself is left unchanged.
        PlayDirector.MIN_OBJECTS = MIN_OBJECTS = 2;
        PlayDirector.MAX_OBJECTS = MAX_OBJECTS = 6;
        PlayDirector.W_BATTERY = W_BATTERY = 4;
        PlayDirector.W_COIN = W_COIN = 1;
        PlayDirector.W_SLOW20 = W_SLOW20 = 4;
        PlayDirector.W_SLOW80 = W_SLOW80 = 2;
        PlayDirector.W_SPIKE = W_SPIKE = 33;
        PlayDirector.W_SAW = W_SAW = 33;
    }

    void SetDifficult(int difficult)
    {
        // Each case sets PlayDirector and the local copy in one chained assignment. Only
        // MIN_OBJECTS and MAX_OBJECTS differ between levels, going from 2 and 6 at level 0 to 6
        // and 13 at level 4.
        switch (difficult)
        {
            case 0:
                PlayDirector.MIN_OBJECTS = MIN_OBJECTS = 2;
                PlayDirector.MAX_OBJECTS = MAX_OBJECTS = 6;
                PlayDirector.W_BATTERY = W_BATTERY = 4;
                PlayDirector.W_COIN = W_COIN = 1;
                PlayDirector.W_SLOW20 = W_SLOW20 = 4;
                PlayDirector.W_SLOW80 = W_SLOW80 = 2;
                PlayDirector.W_SPIKE = W_SPIKE = 45;
                PlayDirector.W_SAW = W_SAW = 45;
                break;
            case 1:
                 PlayDirector.MIN_OBJECTS = MIN_OBJECTS = 3;
                 PlayDirector.MAX_OBJECTS = MAX_OBJECTS = 9;
                PlayDirector.W_BATTERY = W_BATTERY = 4;
                PlayDirector.W_COIN = W_COIN = 1;
                PlayDirector.W_SLOW20 = W_SLOW20 = 4;
                PlayDirector.W_SLOW80 = W_SLOW80 = 2;
                PlayDirector.W_SPIKE = W_SPIKE = 45;
                PlayDirector.W_SAW = W_SAW = 45;
                break;
            case 2:
                 PlayDirector.MIN_OBJECTS = MIN_OBJECTS = 4;
                 PlayDirector.MAX_OBJECTS = MAX_OBJECTS = 10;
                PlayDirector.W_BATTERY = W_BATTERY = 4;
                PlayDirector.W_COIN = W_COIN = 1;
                PlayDirector.W_SLOW20 = W_SLOW20 = 4;
                PlayDirector.W_SLOW80 = W_SLOW80 = 2;
                PlayDirector.W_SPIKE = W_SPIKE = 45;
                PlayDirector.W_SAW = W_SAW = 45;
                break;
            case 3:
                PlayDirector.MIN_OBJECTS = MIN_OBJECTS = 5;
                PlayDirector.MAX_OBJECTS = MAX_OBJECTS = 11;
                PlayDirector.W_BATTERY = W_BATTERY = 4;
                PlayDirector.W_COIN = W_COIN = 1;
                PlayDirector.W_SLOW20 = W_SLOW20 = 4;
                PlayDirector.W_SLOW80 = W_SLOW80 = 2;
                PlayDirector.W_SPIKE = W_SPIKE = 45;
                PlayDirector.W_SAW = W_SAW = 45;
                break;
            case 4:
                PlayDirector.MIN_OBJECTS = MIN_OBJECTS = 6;
                PlayDirector.MAX_OBJECTS = MAX_OBJECTS = 13;
                   PlayDirector.W_BATTERY = W_BATTERY = 4;
                PlayDirector.W_COIN = W_COIN = 1;
                PlayDirector.W_SLOW20 = W_SLOW20 = 4;
                PlayDirector.W_SLOW80 = W_SLOW80 = 2;
                PlayDirector.W_SPIKE = W_SPIKE = 45;
                PlayDirector.W_SAW = W_SAW = 45;
                break;
            // Levels outside 0 to 4 leave every value as it was.
            default:
                break;
        }
    }
}
