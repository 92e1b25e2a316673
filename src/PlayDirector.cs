/*
 * Spawns enemies, bonuses and markers onto ground segments as they are recycled. Start stores the
 * instance in main and subscribes FillGround to the field mover's onSwap, so each swapped segment
 * is cleared and refilled with evenly spaced slots on its top or bottom container. Once the
 * tutorial is complete, each slot is filled by GenerateNext, which keeps countdown counters across
 * calls and lets the first eligible bonus win over enemies; during the tutorial, static gen flags
 * and ObstaclesController counts decide instead. The first fill sets startSession, after which
 * Update runs Timers to clear the timed battery flag every twenty seconds.
 */
using System;
using UnityEngine;

public class PlayDirector : MonoBehaviour
{
  #region Enemies
  public GameObject p_e_spike;
  public GameObject p_e_saw;
  public GameObject p_e_stalactite;
  public GameObject p_e_crow;
  public GameObject p_e_bee;
  public GameObject p_e_bat;
  public GameObject p_e_spider;
  public GameObject p_e_stone;
  public GameObject p_e_pipe;
  public GameObject p_e_mine;
  public GameObject p_e_dog;
  public GameObject p_e_ghost;
  public GameObject p_e_hand;
  public GameObject p_e_boar;
  public GameObject p_e_zombie;
  public GameObject p_e_boar_walking;
  #endregion

  #region Bonuses
  public GameObject p_b_slow20;
  public GameObject p_b_slow30;
  public GameObject p_b_slow40;
  public GameObject p_b_slow50;
  public GameObject p_b_slow60;
  public GameObject p_b_slow70;
  public GameObject p_b_slow80;
  public GameObject p_b_slow90;

  public GameObject p_b_coin;
  public GameObject p_b_battery;
  public GameObject p_b_battery_One;
  public GameObject p_b_battery_Two;
  public GameObject p_b_def;

  public GameObject p_b_cherry;
  public GameObject p_b_lighter;
  #endregion

  #region Objects
  public GameObject p_o_letter;
  public GameObject p_o_rip;
  public GameObject p_o_teleport;
  #endregion

  #region Ground
  /// <summary>
  /// Supplies the recycled segments (fields), their width (fieldWidth) and the onSwap event; every
  /// field is expected to carry a SpawnContainer component.
  /// </summary>
  public FieldMover groungFieldMover;
  #endregion

  /// <summary>
  /// One shared generator for slot count and side choice; the other random choices use
  /// UnityEngine.Random.
  /// </summary>
  private static System.Random random = new System.Random();
  /// <summary>
  /// Slot count bounds used only before the tutorial is complete; after it, MAX_OBJECTS is
  /// overwritten from distance by GetMaxObstaclesCount.
  /// </summary>
  public static int MIN_OBJECTS = 0;
  public static int MAX_OBJECTS = 0;
  private bool ripGenerated = false;

  /// <summary>
  /// Summed as the bound of a System.Random draw for each slot in FillGround, so the sum must not
  /// be negative.
  /// </summary>
  public static int W_BATTERY = 0;
  public static int W_COIN = 0;
  public static int W_SLOW20 = 0;
  public static int W_SLOW80 = 0;
  public static int W_SPIKE = 0;
  public static int W_SAW = 0;

  /// <summary>
  /// Set in Start; other code reaches the single active instance through it.
  /// </summary>
  public static PlayDirector main;

  void Start()
  {
    main = this;

    // Each swapped segment is refilled in full through the one-argument FillGround.
    groungFieldMover.onSwap += FillGround;
  }

  /// <summary>
  /// Clears every segment, teleports included, and rewinds the teleport distance, the rip marker
  /// and the 800 battery for a new run; the coin, def, letter and slow countdowns carry over.
  /// </summary>
  public void Reset()
  {
    for (int i = 0; i < groungFieldMover.fields.Length; i++)
    {
      GameObject field = groungFieldMover.fields[i];
      cleanContainers(field.GetComponent<SpawnContainer>());
    }

    teleportAfter = -1;
    ripGenerated = false;
    batteryOn800 = false;
  }

  /// <summary>
  /// Clears like Reset but keeps teleport objects, which are lifted rather than destroyed, and
  /// leaves every counter untouched.
  /// </summary>
  public void CleanContainersForTeleport()
  {
    for (int i = 0; i < groungFieldMover.fields.Length; i++)
    {
      GameObject field = groungFieldMover.fields[i];
      cleanContainers(field.GetComponent<SpawnContainer>(), false);
    }
  }

  void FillGround(GameObject gameObject)
  {
    FillGround(gameObject, 1);
  }

  void OnDestroy()
  {
    // Stops Timers from running once this object is gone.
    startSession = false;
  }

  /// <summary>
  /// Both grow by one on each GenerateNext call; objectsCounter also makes spawned names unique.
  /// </summary>
  public int obstaclesCounterCoin;
  public int objectsCounter;

  /// <summary>
  /// When false, spawned enemies still appear but their 2D collider is disabled.
  /// </summary>
  public bool obstacles = true;
  /// <summary>
  /// Countdown ranges; the upper bound is exclusive in UnityEngine.Random.Range, so 50..75 gives 50
  /// to 74 calls.
  /// </summary>
  public int slowAfterMin;
  public int slowAfterMax;
  public int coinAfterMin = 50;
  public int coinAfterMax = 75;
  public int defAfterMin;
  public int defAfterMax;
  public int letterAfterMin;
  public int letterAfterMax;
  public int teleportDelta;

  /// <summary>
  /// -1 means unset; GenerateNext then seeds it with 22.
  /// </summary>
  public int coinAfter = -1;
  public int batteryAfterMin = 10;
  public int batteryAfterMax = 20;

  private int slowAfter = -1;
  private int defAfter = -1;
  private int letterAfter = -1;
  private int teleportAfter = -1;

  /// <summary>
  /// Starting true means no timed battery appears before Timers first clears the flag.
  /// </summary>
  private bool slowGenerated = true;
  private bool batteryGenerated = true;

  public int saw;
  public int spike;

  /// <summary>
  /// Fills every segment at once, the first only from half its width onward (startKoeff 0.5) and
  /// the rest in full; FillGround's early return still applies to each.
  /// </summary>
  public void initialFilling()
  {
    for (int i = 0; i < groungFieldMover.fields.Length; i++)
    {
      GameObject field = groungFieldMover.fields[i];
      FillGround(field, i == 0 ? 0.5f : 1);
    }
  }

  /// <summary>
  /// Tutorial switches, read only while TutorialCompleted is not 1.
  /// </summary>
  public static bool genObstacles { get; set; }
  public static bool genSlow { get; set; }
  public static bool genCoin { get; set; }
  public static bool genBattery { get; set; }

  /// <summary>
  /// Seconds between clears of the timed battery flag.
  /// </summary>
  private int timeToNextBattery = 20;

  private float minTime;
  private float sessionTime;
  public bool startSession = false;
  private bool batteryOn800;

  /// <summary>
  /// minTime counts up and restarts once it passes timeToNextBattery; with 20 it clears
  /// batteryGenerated just after 20 s, letting GenerateNext place one more timed battery.
  /// </summary>
  void Timers()
  {
    if (startSession)
    {
      sessionTime += Time.deltaTime;
      minTime += Time.deltaTime;

      if (minTime > timeToNextBattery)
      {
        Debug.LogError("RESET !!!!!!!!!!!");

        minTime = 0;

        slowGenerated = false;
        batteryGenerated = false;
      }
    }
  }

  void Update()
  {
    // Paused time does not count toward the battery timer.
    if (startSession && !Game.instance.isPaused)
    {
      Timers();
    }
  }

  /// <summary>
  /// Maps upgrade levels 0 to 5 to countdown ranges: level n gives 80-10n to 120-10n calls, so
  /// level 2 gives 60..100. Any other level keeps the previous range. FillGround calls this on
  /// every fill, so upgrade or skin changes apply from the next segment.
  /// </summary>
  public void UpdateBonusesFrequency()
  {
    if (UpgradesManager.instance.coinsCurrent == 0)
    {
      coinAfterMin = 80;
      coinAfterMax = 120;
    } else if (UpgradesManager.instance.coinsCurrent == 1)
    {
      coinAfterMin = 70;
      coinAfterMax = 110;
    } else if (UpgradesManager.instance.coinsCurrent == 2)
    {
      coinAfterMin = 60;
      coinAfterMax = 100;
    } else if (UpgradesManager.instance.coinsCurrent == 3)
    {
      coinAfterMin = 50;
      coinAfterMax = 90;
    } else if (UpgradesManager.instance.coinsCurrent == 4)
    {
      coinAfterMin = 40;
      coinAfterMax = 80;
    } else if (UpgradesManager.instance.coinsCurrent == 5)
    {
      coinAfterMin = 30;
      coinAfterMax = 70;
    }

    if (ShopManager.main.choosenSkin == (int)SkinsManager.Skins.furer)
    {
      // The furer skin halves the coin interval with integer division: 80..120 becomes 40..60.
      coinAfterMin /= 2;
      coinAfterMax /= 2;
    }

    if (UpgradesManager.instance.shieldCurrent == 0)
    {
      defAfterMin = 80;
      defAfterMax = 120;
    } else if (UpgradesManager.instance.shieldCurrent == 1)
    {
      defAfterMin = 70;
      defAfterMax = 110;
    } else if (UpgradesManager.instance.shieldCurrent == 2)
    {
      defAfterMin = 60;
      defAfterMax = 100;
    } else if (UpgradesManager.instance.shieldCurrent == 3)
    {
      defAfterMin = 50;
      defAfterMax = 90;
    } else if (UpgradesManager.instance.shieldCurrent == 4)
    {
      defAfterMin = 40;
      defAfterMax = 80;
    } else if (UpgradesManager.instance.shieldCurrent == 5)
    {
      defAfterMin = 30;
      defAfterMax = 70;
    }
  }

  /// <summary>
  /// Chooses one object for a slot. Checks run in order: cherry, lighter, coin, battery, def,
  /// letter, slow, teleport; each creates only while item is still null, so the first match wins
  /// and a due bonus that lost stays due. With no bonus, an enemy comes from the location's pool.
  /// The four countdowns and both counters then advance on every call.
  /// </summary>
  GameObject GenerateNext()
  {
    GameObject item = null;

    // One chance in 2000, and only while the player holds fewer than 20.
    if (UnityEngine.Random.Range(0, 2000) == 0)
    {
      if (ShopManager.main.cherriesNumber < 20)
      {
        if (item == null)
        {
          item = (GameObject)Instantiate(p_b_cherry);
          item.name = "cherry";
        }
      }
    }

    if (UnityEngine.Random.Range(0, 2000) == 0)
    {
      if (ShopManager.main.lightersNumber < 20)
      {
        if (item == null)
        {
          item = (GameObject)Instantiate(p_b_lighter);
          item.name = "lighter";
        }
      }
    }

    if (coinAfter == -1) coinAfter = 22;
    // A coin that is due but blocked by an earlier item keeps coinAfter at or below zero, so it
    // arrives on a later call.
    if (coinAfter <= 0)
    {
      if (item == null)
      {
        item = (GameObject)Instantiate(p_b_coin);
        item.name = "coin";
        coinAfter = UnityEngine.Random.Range(coinAfterMin, coinAfterMax);
      }
    }

    // The space skin gets no timed batteries. Both it and an already-used timed battery fall back to
    // a single battery between distances 800 and 900, once per run through batteryOn800.
    if (ShopManager.main.choosenSkin != (int)SkinsManager.Skins.space && !batteryGenerated)
    {
      // Half of the calls with a free slot spawn it; the plain battery gets 3 of 5 picks and each
      // variant 1 of 5.
      if (UnityEngine.Random.Range(0, 2) == 1 && item == null)
      {
        int rand = UnityEngine.Random.Range(0, 5);
        switch(rand)
        {
          case 0: item = (GameObject)Instantiate(p_b_battery); break;
          case 1: item = (GameObject)Instantiate(p_b_battery_One); break;
          case 2: item = (GameObject)Instantiate(p_b_battery_Two); break;
          case 3: item = (GameObject)Instantiate(p_b_battery); break;
          case 4: item = (GameObject)Instantiate(p_b_battery); break;
        }
        // Set only when a battery was created; Timers clears it again.
        batteryGenerated = true;
        item.name = "battery";
      }
    } else
    {
      // Both bounds are exclusive, so a distance of exactly 800 gets nothing.
      if ((Logic.main._distance > 800) && (Logic.main._distance < 900) && !batteryOn800)
      {
        if (item == null)
        {
          int rand = UnityEngine.Random.Range(0, 3);
          switch (rand)
          {
            case 0: item = (GameObject)Instantiate(p_b_battery); break;
            case 1: item = (GameObject)Instantiate(p_b_battery_One); break;
            case 2: item = (GameObject)Instantiate(p_b_battery_Two); break;
          }
          batteryGenerated = true;
          item.name = "battery";
          batteryOn800 = true;
        }
      }
    }

    if (defAfter == -1) defAfter = 17;
    if (defAfter <= 0)
    {
      if (item == null)
      {
        // With a defence active the def is skipped, yet the countdown still restarts, so the next
        // chance waits a full interval.
        if (!Logic.hasDefence)
        {
          item = (GameObject)Instantiate(p_b_def);
          item.name = "def";
        }
        defAfter = UnityEngine.Random.Range(defAfterMin, defAfterMax);
      }
    }

    if (letterAfter == -1) letterAfter = 11;
    if (letterAfter <= 0)
    {
      if (item == null)
      {
        // A letter needs a "word" object in the scene and at least one required letter stored;
        // otherwise letterAfter is not restarted and keeps falling.
        if (GameObject.Find("word") != null)
        {
          if (SPlayerPrefs.GetInt("wordRequiredLetters") > 0)
          {
            item = (GameObject)Instantiate(p_o_letter);
            item.name = "letter";
            letterAfter = UnityEngine.Random.Range(letterAfterMin, letterAfterMax);
          }
        }
      }
    }

    if (slowAfter == -1)
    {
      slowAfter = UnityEngine.Random.Range(slowAfterMin, slowAfterMax);
    }

    if (slowAfter <= 0)
    {
      if (item == null)
      {
        item = GetCurrentSlow();
        item.name = "slow";
        slowAfter = UnityEngine.Random.Range(slowAfterMin, slowAfterMax);
      }
    }

    // teleportDelta is both the first distance and the step: with 500, teleports come at 500,
    // 1000, 1500. A teleport blocked by boots or another item stays due.
    if (teleportAfter == -1) teleportAfter = teleportDelta;
    if (Logic.main._distance >= teleportAfter)
    {
      if (!Game.instance.bootsUsing)
      {
        if (item == null)
        {
          item = (GameObject)Instantiate(p_o_teleport);
          item.name = "teleport";
          teleportAfter += teleportDelta;
        }
      }
    }

    if (item == null)
    {
      // The enemy pool widens as level or distance grows. In FOREST, red boots or boots in use leave
      // spikes only.
      var stalactitesAppear = (Achivments.main.currentLevel > 0.0f || Logic.main._distance > 300.0f);
      var crowsAppear = (Achivments.main.currentLevel > 1.0f || Logic.main._distance > 800.0f);
      var beesAppear = (Achivments.main.currentLevel > 1.0f || Logic.main._distance > 700.0f);

      // Codes match the switch cases below and the pick is uniform over the list; a forest with
      // every gate open holds 5 codes, 1/5 each.
      var listOfEnemies = new System.Collections.Generic.List<int>();

      if (LocationsController.instance.currentLocation == LocationsController.LocationType.FOREST)
      {
        listOfEnemies.Add(1); // spike

        if (!BoostsController.instance.redBootsUsed && !Game.instance.bootsUsing)
        {
          listOfEnemies.Add(0); // saw
          if (stalactitesAppear) listOfEnemies.Add(2); // stalactite
          if (beesAppear) listOfEnemies.Add(3); // bee
          if (crowsAppear) listOfEnemies.Add(4); // crow
        }
      }
      else if (LocationsController.instance.currentLocation == LocationsController.LocationType.CAVE)
      {
        listOfEnemies.Add(2); // stalactite
        listOfEnemies.Add(5); // bat
        listOfEnemies.Add(6); // spider
        listOfEnemies.Add(7); // stone
      }
      else if (LocationsController.instance.currentLocation == LocationsController.LocationType.CITY)
      {
        listOfEnemies.Add(4); // crow
        listOfEnemies.Add(8); // pipe
        listOfEnemies.Add(9); // mine
        listOfEnemies.Add(10); // dog
      }
      else
      {
        listOfEnemies.Add(11); // ghost
        listOfEnemies.Add(12); // hand
        listOfEnemies.Add(13); // boar
        listOfEnemies.Add(14); // zombie
        listOfEnemies.Add(15); // boar_walking
      }

      var rand = UnityEngine.Random.Range(0, listOfEnemies.Count);
      switch (listOfEnemies[rand])
      {
        case 0: item = (GameObject)Instantiate(p_e_saw); 
          item.name = "saw";
          break;
        case 1: item = (GameObject)Instantiate(p_e_spike); 
          item.name = "spike";
          break;
        case 2: item = (GameObject)Instantiate(p_e_stalactite); 
          item.name = "stalactite";
          break;
        case 3: item = (GameObject)Instantiate(p_e_bee); 
          item.name = "bee";
          break;
        case 4: item = (GameObject)Instantiate(p_e_crow); 
          item.name = "crow";
          break;
        case 5: item = (GameObject)Instantiate(p_e_bat); 
          item.name = "bat";
          break;
        case 6: item = (GameObject)Instantiate(p_e_spider); 
          item.name = "spider";
          break;
        case 7: item = (GameObject)Instantiate(p_e_stone); 
          item.name = "stone";
          break;
        case 8: item = (GameObject)Instantiate(p_e_pipe); 
          item.name = "pipe";
          break;
        case 9: item = (GameObject)Instantiate(p_e_mine); 
          item.name = "mine";
          break;
        case 10: item = (GameObject)Instantiate(p_e_dog); 
          item.name = "dog";
          break;
        case 11: item = (GameObject)Instantiate(p_e_ghost); 
          item.name = "ghost";
          break;
        case 12: item = (GameObject)Instantiate(p_e_hand); 
          item.name = "hand";
          break;
        case 13: item = (GameObject)Instantiate(p_e_boar); 
          item.name = "boar";
          break;
        case 14: item = (GameObject)Instantiate(p_e_zombie); 
          item.name = "zombie";
          break;
        case 15: item = (GameObject)Instantiate(p_e_boar_walking); 
          item.name = "boar_walking";
          break;
      }

      if (!obstacles)
      {
        item.collider2D.enabled = false;
      }
    }

    // Runs on every call, including one that just reset a counter, so a counter reset to 60 fires
    // again 60 calls later.
    defAfter--;
    letterAfter--;
    slowAfter--;
    coinAfter--;

    obstaclesCounterCoin++;
    objectsCounter++;

    return item;
  }

  /// <summary>
  /// Each of seven prefabs, slow80 down to slow20, has chance 1/7.
  /// </summary>
  GameObject GetCurrentSlow()
  {
    GameObject result = null;
    int rand = UnityEngine.Random.Range(0, 7);
    if (rand == 0) result = (GameObject)Instantiate(p_b_slow80);
    else if (rand == 1) result = (GameObject)Instantiate(p_b_slow70);
    else if (rand == 2) result = (GameObject)Instantiate(p_b_slow60);
    else if (rand == 3) result = (GameObject)Instantiate(p_b_slow50);
    else if (rand == 4) result = (GameObject)Instantiate(p_b_slow40);
    else if (rand == 5) result = (GameObject)Instantiate(p_b_slow30);
    else result = (GameObject)Instantiate(p_b_slow20);
    return result;
  }

  /// <summary>
  /// Top container of the most recently filled segment, set in FillGround and returned by
  /// GetGround.
  /// </summary>
  public Transform ground;

  /// <summary>
  /// Slot count grows with distance: 1500 gives 5 and 4001 gives 7; thresholds are strict, so
  /// exactly 500 gives 3.
  /// </summary>
  void GetMaxObstaclesCount()
  {
    if (Logic.main._distance > 4000) MAX_OBJECTS = 7;
    else if (Logic.main._distance > 2000) MAX_OBJECTS = 6;
    else if (Logic.main._distance > 1000) MAX_OBJECTS = 5;
    else if (Logic.main._distance > 500) MAX_OBJECTS = 4;
    else MAX_OBJECTS = 3;
  }

  public Transform GetGround()
  {
    return ground;
  }

  void FillGround(GameObject field, float startKoeff)
  {
    // Nothing spawns while the boosts window is open or while the segment lies left of x 2000; its
    // old contents are then kept.
    if ((Game.instance.boostsWindow.activeSelf)
      || (field.transform.position.x < 2000.0f))
    {
      return;
    }

    UpdateBonusesFrequency();

    if (!startSession)
    {
      startSession = true;
    }

    float groundWidth = groungFieldMover.fieldWidth;
    // startKoeff is the share of the segment to fill, counted from its far end: width 1000, count
    // 4 and 0.5 give slots at 0, 250, 500 and 750, of which only 500 and 750 are filled.
    float startSpawn = groundWidth * (1.0f - startKoeff);

    var container = field.GetComponent<SpawnContainer>();

    var groundUpSide = container.top;
    var groundBottomSide = container.bottom;

    ground = groundUpSide.transform;

    // Previous occupants, teleports included, are destroyed before new items are parented.
    cleanContainers(container);

    int count;
    if (Game.instance.TutorialCompleted == 1)
    {
      GetMaxObstaclesCount();
      count = MAX_OBJECTS;
    }
    else
    {
      // MAX_OBJECTS must not be below MIN_OBJECTS, as System.Random.Next throws on a negative
      // bound; when the two are equal the count is MIN_OBJECTS.
      count = MIN_OBJECTS + random.Next(MAX_OBJECTS - MIN_OBJECTS);
    }

    for (int i = 0; i < count; ++i)
    {
      // Slots are evenly spaced from the segment's start; the last sits one slot short of the far
      // end.
      float circlerate = (float)i / count;

      float posX = groundWidth * circlerate;

      if (posX < startSpawn) continue;

      int randomInt = random.Next(2);
      // 1 picks the top container and a positive local y, 0 picks the bottom one and a negated
      // hangingPos.
      GameObject hangingPlace = randomInt > 0 ? groundUpSide : groundBottomSide;

      if (cutSceneController.main && (Game.instance.TutorialCompleted != 1) && cutSceneController.main.step == 2)
      {
        // In cutscene step 2 the side follows the negated CharUp and the slot moves 512 units
        // back; only a positive result picks the top.
        randomInt = -Game.instance.CharUp;
        hangingPlace = randomInt > 0 ? groundUpSide : groundBottomSide;
        posX -= 512.0f;
      }

      int obstacle = random.Next(W_BATTERY + W_COIN + W_SAW + W_SLOW20 + W_SLOW80 + W_SPIKE);
      GameObject item = null;
      float hangingPos = 0;
      float scale = 1;

      if (Game.instance.TutorialCompleted == 1)
      {
        // The rip marker goes in the first slot whose converted position plus current distance
        // passes the best distance. posX is then pulled back by the overshoot: best 1000, distance
        // 950 and converted 60 give an overshoot of 10, so posX drops by 10/0.018, about 556,
        // bringing the sum to 1000.
        float ground_real_pos = (hangingPlace.transform.position.x + posX) * 0.018f + 7;
        if (!ripGenerated)
        {
          // A best distance of 0 means no marker is placed.
          if (Logic._bestDistance != 0)
          {
            if (ground_real_pos + Logic.main._distance > Logic._bestDistance)
            {
              posX -= (ground_real_pos + Logic.main._distance - Logic._bestDistance) / 0.018f;
              item = (GameObject)Instantiate(p_o_rip);
              item.name = "rip";
              ripGenerated = true;
              // The third child's TextMesh shows the best distance truncated to an integer.
              item.transform.GetChild(2).GetComponent<TextMesh>().text = ((int)(Logic._bestDistance)).ToString();
            } else
            {
              item = GenerateNext();
            }
          } else
          {
            item = GenerateNext();
          }
        }
        else
        {
          item = GenerateNext();
        }

        if (Achivments.main.currentLevel == 0)
        {
          int probability = UnityEngine.Random.Range(0, 6);
          if ((probability == 0) && (Logic.main._currentSpeed < 100) && item.name != "rip")
          {
            Destroy(item);
            // At level 0 and speed under 100, about one slot in six is left empty. The rip marker
            // is never dropped here, as it is placed once per run.
            continue;
          }
        }

        // Mines always hang on the top container with randomInt 0, so a hangingPos of -350 becomes
        // local y +350.
        if (item.name == "mine")
        {
          randomInt = 0;
          hangingPlace = groundUpSide;
        }

        // By default the prefab's vertical scale is kept; branches below flip its sign by side,
        // saw uses a fixed ±1, and stalactite flips the opposite way to the others.
        scale = item.transform.localScale.y;

        if (item.name == "saw")
        {
          hangingPos = 10;
          scale = randomInt > 0 ? -1 : 1;
        }
        if (item.name == "spike")
        {
          hangingPos = 20;
          scale = randomInt > 0 ? item.transform.localScale.y : -item.transform.localScale.y;
        }
        if (item.name == "stalactite")
        {
          hangingPos = 65;
          scale = randomInt > 0 ? -item.transform.localScale.y : item.transform.localScale.y;
        }

        if (item.name == "crow") hangingPos = 100;
        if (item.name == "bee") hangingPos = 85;
        if (item.name == "bat") hangingPos = 120;

        if (item.name == "spider")
        {
          hangingPos = 40;
          scale = randomInt > 0 ? item.transform.localScale.y : -item.transform.localScale.y;
        }

        if (item.name == "stone")
        {
          hangingPos = 80;
          // Bottom-side stones start their child animator in the Back state.
          if (randomInt == 0) item.transform.GetChild(0).GetComponent<Animator>().SetBool("Back", true);
        }
        if (item.name == "pipe")
        {
          hangingPos = 120;
          scale = randomInt > 0 ? item.transform.localScale.y : -item.transform.localScale.y;
        }
        if (item.name == "mine") hangingPos = -350;

        if (item.name == "dog")
        {
          hangingPos = 65;
          scale = randomInt > 0 ? item.transform.localScale.y : -item.transform.localScale.y;
        }

        if (item.name == "ghost") hangingPos = 80;

        if (item.name == "hand")
        {
          hangingPos = 54;
          scale = randomInt > 0 ? item.transform.localScale.y : -item.transform.localScale.y;
        }

        if (item.name == "boar")
        {
          hangingPos = 55;
          scale = randomInt > 0 ? item.transform.localScale.y : -item.transform.localScale.y;
        }

        if (item.name == "zombie")
        {
          hangingPos = 83;
          scale = randomInt > 0 ? item.transform.localScale.y : -item.transform.localScale.y;
        }

        if (item.name == "boar_walking")
        {
          hangingPos = 55;
          scale = randomInt > 0 ? item.transform.localScale.y : -item.transform.localScale.y;
        }

        if (item.name == "coin")
        {
          // Sets the shared coin count to 1, a count the tutorial branch also reads.
          ObstaclesController.main.coinsCount = 1;
          hangingPos = 60;
        }

        if (item.name == "slow") hangingPos = 80;
        if (item.name == "battery") hangingPos = 65;
        if (item.name == "def") hangingPos = 75;
        if (item.name == "letter") hangingPos = 80;
        if (item.name == "cherry") hangingPos = 70;
        if (item.name == "lighter") hangingPos = 70;
        // Teleports sit at 115 on top and 125 below.
        if (item.name == "teleport") hangingPos = randomInt > 0 ? 115 : 125;
        if (item.name == "rip") {
          hangingPos = 70;
          // The rip always hangs on top, at local y 70.
          randomInt = 1;
          hangingPlace = groundUpSide;
        }
      }

      // Tutorial spawns follow a priority: battery, then saw or spike with equal chance, then
      // slow20, then coin. Battery, slow and coin wait until their ObstaclesController count is
      // zero and then set it to 1, so at most one of each is placed until that count returns to
      // zero.
      if (Game.instance.TutorialCompleted != 1)
      {
        if (genBattery && (ObstaclesController.main.batteryCount == 0))
        {
          item = (GameObject)Instantiate(p_b_battery);
          ObstaclesController.main.batteryCount = 1;
          hangingPos = 65;
        }
        else
          if (genObstacles)
          {
            int r = UnityEngine.Random.Range(0, 2);
            if (r == 0)
            {
              item = (GameObject)Instantiate(p_e_saw);
              item.name = "saw";
              hangingPos = 15;
              scale = randomInt > 0 ? -1 : 1;
            }
            else
            {
              item = (GameObject)Instantiate(p_e_spike);
              item.name = "spike";
              hangingPos = 20;
              scale = randomInt > 0 ? -1 : 1;
            }
          }
          else
            if (genSlow && (ObstaclesController.main.slowCount == 0))
            {
              item = (GameObject)Instantiate(p_b_slow20);
              hangingPos = 80;
              ObstaclesController.main.slowCount = 1;
            }
            else
              if (genCoin && (ObstaclesController.main.coinsCount == 0))
              {
                item = (GameObject)Instantiate(p_b_coin);
                hangingPos = 60;
                ObstaclesController.main.coinsCount = 1;
              }
      }

      if (item)
      {
        // Names get their suffix only here, after the exact-name checks above; the suffix keeps
        // the "teleport" substring that cleanContainers matches.
        item.name = item.name + "_" + objectsCounter.ToString();

        // Parenting to the container makes posX and hangingPos local offsets, so the item moves
        // with its segment.
        item.transform.parent = hangingPlace.transform;
        item.transform.localPosition = new Vector3(posX, randomInt > 0 ? hangingPos : -hangingPos, 0);
        // The x scale is kept and z is forced to 1.
        item.transform.localScale = new Vector3(item.transform.localScale.x, scale, 1);
      }
    }
  }

  /// <summary>
  /// Empties both containers of one segment. Object.Destroy takes effect after the current update,
  /// so destroying children while iterating the transform skips none.
  /// </summary>
  private static void cleanContainers(SpawnContainer spawnContainer, bool cleanTeleport = true)
  {
    var topContainer = spawnContainer.top;
    var bottomContainer = spawnContainer.bottom;

    foreach (Transform child in topContainer.transform)
    {
      if (!cleanTeleport && child.gameObject.name.Contains("teleport"))
      {
        // With cleanTeleport false, teleports are lifted 10000 units and kept instead of being
        // destroyed.
        child.position += Vector3.up * 10000.0f;
      }
      else
      {
        Destroy(child.gameObject);
      }
    }

    foreach (Transform child in bottomContainer.transform)
    {
      if (!cleanTeleport && child.gameObject.name.Contains("teleport"))
      {
        child.position += Vector3.up * 10000.0f;
      }
      else
      {
        Destroy(child.gameObject);
      }
    }
  }
}
