/*
 * Plays runs through the game's scene frame by frame with the command interpreter and checks their
 * rules: starting, flipping, scrolling, pick-ups, hits, pausing, boots, locations, the tutorial
 * and the lives timer. Most tests start from Play.Veteran, so the tutorial and the first launch's
 * refill are out of the way, and then call StartRun. Lives writes the saved lives and their
 * timestamp before a Launch reads them, and StartOfASecond lines the test up with the wall clock
 * because those timestamps are kept in whole seconds. Relaunching through Launch within a test
 * checks what survives through the saved preferences.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The jobs of a run, played through the example's scene.</summary>
public class RunTests
{
	/// <summary>Saved lives, last changed the given seconds ago today.</summary>
	static void Lives(int count, int secondsAgo)
	{
		// Waiting for a fresh second first keeps the computed timestamp and the game's own reading
		// within the same second.
		StartOfASecond();
		DateTime now = DateTime.Now;
		PlayerPrefs.SetInt("lives_count", count);
		PlayerPrefs.SetInt("lives_date_day", now.Day);
		PlayerPrefs.SetInt("lives_date_hour", now.Hour);
		PlayerPrefs.SetInt("lives_date_minute", now.Minute);
		// The second is stored as the current one minus secondsAgo, so it can go below zero: 450
		// seconds ago at second 10 stores -440, which the 1:29 check below relies on being read as
		// 450 seconds back.
		PlayerPrefs.SetInt("lives_date_second", now.Second - secondsAgo);
	}

	/// <summary>
	/// The lives' times are whole seconds of the real clock: this waits for a new second, so that
	/// what the test does next is counted within it.
	/// </summary>
	static void StartOfASecond()
	{
		// Sleeps the rest of the current second, e.g. 300 ms when the clock reads .700.
		System.Threading.Thread.Sleep(1000 - DateTime.Now.Millisecond);
	}

	[Fact]
	public void PlayGameStartsARunThatAnObstacleEnds()
	{
		using (Play play = new Play())
		{
			play.Launch();
			// A first launch always refills to 9 lives.
			Assert.Equal(9, Logic.life);
			float cameraY = Play.Find("Main Camera").transform.localPosition.y;
			play.Do("wait 1\nsend Game playGame\nwait 5");
			Assert.True(Logic.main.isGameStarted);
			// Starting a run raises the camera by half the camera rig's height, within one
			// decimal.
			Assert.Equal(cameraY + Game.instance.cameraFlex.height / 2, Play.Find("Main Camera").transform.localPosition.y, 1);
			Assert.False(Play.Find("Menu").activeSelf);
			Assert.Equal(GameScene.CEILING, Play.Runner.transform.localPosition.y);
			float distance = Logic.main._distance;
			// Five seconds of running must cover more than 15 metres, and the screen shows the
			// whole number of metres.
			Assert.True(distance > 15, "distance " + distance);
			Assert.Contains("Distance: " + (int)distance + " m", play.Do("screen"));
			// A second tap on play makes no second runner.
			GameObject runner = Play.Runner;
			play.Do("send Game playGame\nwait 0.1");
			Assert.Same(runner, Play.Runner);
			// The runner never flips: the tutorial's obstacles come on its side and one reaches it.
			play.Do("send CutScene TapToFlip");
			Assert.True(Play.Until(() => Play.Shown("SaveMeWindow")));
			Assert.False(Logic.main.isGameStarted);
			Assert.Equal(8, Logic.life);
			Assert.Contains("Hearts: 8", play.Do("screen"));
		}
	}

	[Fact]
	public void AfterTheTutorialTheRunStartsUnderTheBoostsWindowAndFillsOnceItCloses()
	{
		using (Play play = Play.Veteran())
		{
			play.Launch();
			play.Do("wait 1\nsend Game playGame\nwait 1");
			Assert.True(Play.Shown("BoostsWindow"));
			// The boosts window sits at its anchor with no indent while the run has started behind
			// it.
			Assert.Equal(Vector2.zero, Play.Get<Assets.CommonB.UI.Anchor>("BoostsWindow").indent);
			Assert.True(Logic.main.isGameStarted);
			play.Do("wait 5");
			// While the boosts window is open no obstacles are spawned, even after five seconds.
			Assert.DoesNotContain(Host.SceneObjects(), go => go.GetComponent<EnemyCollider>() != null);
			play.Do("hide BoostsWindow\nsend Game DropCameraAfterBoosts\nwait 5");
			Assert.Contains(Host.SceneObjects(), go => go.GetComponent<EnemyCollider>() != null);
		}
	}

	[Fact]
	public void PlayDoesNotStartWithTheShopOpenOrWithoutLives()
	{
		using (Play play = Play.Veteran())
		{
			play.Launch();
			// With the shop open playGame starts no run.
			play.Do("show ShopWindow\nsend Game playGame\nwait 1");
			Assert.Null(Play.Runner);
			// With zero lives saved the relaunch offers the hearts tab instead of a run.
			Lives(0, 0);
			play.Launch();
			play.Do("send Game playGame\nwait 1");
			Assert.Null(Play.Runner);
			Assert.True(Play.Shown("HeartsTab"));
		}
	}

	[Fact]
	public void ATapFlipsTheRunnerOnlyDuringAnUnpausedRun()
	{
		using (Play play = Play.Veteran())
		{
			play.Launch();
			// A tap in the menu makes no runner.
			play.Do("send Game onTap\nwait 0.1");
			Assert.Null(Play.Runner);
			play.StartRun();
			int taps = Achivments.main.taps;
			play.Do("send Game onTap\nwait 0.1");
			// Each tap moves the runner between ceiling and floor and flips gravity's sign, and
			// each counts for the tap achievement.
			Assert.Equal(GameScene.FLOOR, Play.Runner.transform.localPosition.y);
			Assert.Equal(Logic.GRAVITY, Physics2D.gravity.y);
			play.Do("send Game onTap\nwait 0.1");
			Assert.Equal(GameScene.CEILING, Play.Runner.transform.localPosition.y);
			Assert.Equal(-Logic.GRAVITY, Physics2D.gravity.y);
			Assert.Equal(taps + 2, Achivments.main.taps);
			// While paused a tap leaves the runner on the ceiling.
			play.Do("send Game onPauseTap\nsend Game onTap\nwait 0.1");
			Assert.Equal(GameScene.CEILING, Play.Runner.transform.localPosition.y);
		}
	}

	[Fact]
	public void TheGroundScrollsAtTheRunsSpeedAndNewFieldsGetItemsTheRipAndTeleports()
	{
		using (Play play = Play.Veteran())
		{
			PlayerPrefs.SetInt("best_distance", 60);
			play.Launch();
			// A teleport delta of 40 makes a teleport field come within the 20 seconds waited for
			// below.
			PlayDirector.main.teleportDelta = 40;
			play.StartRun();
			FieldMover ground = Play.Get<FieldMover>("Ground");
			// The ground moves at five times the run's speed, so one second shifts the first field
			// by that many units.
			Assert.Equal(Logic.main._currentSpeed * 5, ground.speed);
			float x = ground.fields[0].transform.localPosition.x, distance = Logic.main._distance;
			play.Do("wait 1");
			Assert.Equal(ground.speed, x - ground.fields[0].transform.localPosition.x, 1);
			// Distance grows by speed × 5 × 0.018 per second, e.g. speed 10 gives 0.9 m.
			Assert.Equal(Logic.main._currentSpeed * 5 * 0.018f, Logic.main._distance - distance, 1);
			Assert.True(Play.Until(() => Host.SceneObjects().Any(go => go.name.StartsWith("teleport_")), 20));
			GameObject rip = Host.SceneObjects().FirstOrDefault(go => go.name.StartsWith("rip_"));
			Assert.NotNull(rip);
			// The grave marker shows the saved best distance of 60 on its third child.
			Assert.Equal("60", rip.transform.GetChild(2).GetComponent<TextMesh>().text);
		}
	}

	[Fact]
	public void DifficultyRisesWithDistance()
	{
		using (Play play = Play.Veteran())
		{
			play.Launch();
			play.StartRun();
			// At the start at most 2 objects are the minimum; 501 m gives difficulty 1 and a
			// minimum of 3, and 2000 m difficulty 3 and a maximum of 11.
			Assert.Equal(2, PlayDirector.MIN_OBJECTS);
			Logic.main._distance = 501;
			play.Do("wait 0.1");
			Assert.Equal(1, ObstaclesController.main.difficult);
			Assert.Equal(3, PlayDirector.MIN_OBJECTS);
			Logic.main._distance = 2000;
			play.Do("wait 0.1");
			Assert.Equal(3, ObstaclesController.main.difficult);
			Assert.Equal(11, PlayDirector.MAX_OBJECTS);
		}
	}

	[Fact]
	public void EachPickUpHasItsEffect()
	{
		using (Play play = Play.Veteran())
		{
			play.Launch();
			play.StartRun();
			PlayDirector director = PlayDirector.main;
			int money = Logic.main._money;
			// Touch places each item on the runner and steps a frame, so its effect is already
			// applied when it returns.
			GameObject coin = Play.Touch(director.p_b_coin, "coin_90");
			Assert.Equal(money + 1, Logic.main._money);
			// A coin adds one to the money and saves it at once, and is removed by the next frame.
			Assert.Equal(money + 1, PlayerPrefs.GetInt("money"));
			play.Do("wait 0.1");
			Assert.True(coin == null);
			Logic.main.batteryLevel = 10;
			Play.Touch(director.p_b_battery_One, "battery_91");
			Assert.Equal(100, Logic.main.batteryLevel);
			float speed = Logic.main._currentSpeed;
			Play.Touch(director.p_b_slow50, "slow_92");
			// The slow pick-up takes the speed down to 80% of what it was.
			Assert.Equal(speed * 0.8f, Logic.main._currentSpeed, 3);
			Play.Touch(director.p_b_def, "def_93");
			Assert.True(Logic.hasDefence);
			Play.Touch(director.p_b_cherry, "cherry_94");
			Play.Touch(director.p_b_lighter, "lighter_95");
			Assert.Equal(1, ShopManager.main.cherriesNumber);
			Assert.Equal(1, ShopManager.main.lightersNumber);
			int needed = PlayerPrefs.GetInt("wordRequiredLetters");
			GameObject letter = (GameObject)UnityEngine.Object.Instantiate(director.p_o_letter);
			// The letter is left in place for a frame so that it picks its character before being
			// moved onto the runner.
			letter.name = "letter_96";
			play.Do("wait 0.1");
			char taken = letter.GetComponent<Letter>().letter;
			letter.transform.position = Play.Runner.transform.position;
			play.Do("wait 0.1");
			// Taking a letter lowers the letters still required by one and shows it in the word.
			Assert.Equal(needed - 1, PlayerPrefs.GetInt("wordRequiredLetters"));
			Assert.Contains(taken, Play.Get<TextMesh>("word").text);
			Play.Touch(director.p_o_teleport, "teleport_97");
			Assert.Equal(LocationsController.LocationType.CAVE, LocationsController.instance.currentLocation);
		}
	}

	[Fact]
	public void AHitEndsTheRunAndKeepsTheBestUnlessAShieldOrBootsTakeIt()
	{
		using (Play play = Play.Veteran())
		{
			play.Launch();
			play.StartRun();
			// A shield takes the first hit and is used up; invulnerability takes the second; only
			// the spike ends the run.
			Logic.hasDefence = true;
			Play.Touch(PlayDirector.main.p_e_saw, "saw_90");
			Assert.True(Logic.main.isGameStarted);
			Assert.False(Logic.hasDefence);
			Logic.main.isInvulnerable = true;
			Play.Touch(PlayDirector.main.p_e_saw, "saw_91");
			Assert.True(Logic.main.isGameStarted);
			Logic.main.isInvulnerable = false;
			int distance = Logic.main.distanceLenght;
			Play.Touch(PlayDirector.main.p_e_spike, "spike_92");
			Assert.False(Logic.main.isGameStarted);
			Assert.True(Play.Shown("SaveMeWindow"));
			Assert.Equal(8, Logic.life);
			// The death saves the distance as the new best and charges one of the 9 lives; a
			// relaunch reads both back.
			Assert.Equal(distance, PlayerPrefs.GetInt("best_distance"));
			play.Launch();
			Assert.Equal(distance, (int)Logic._bestDistance);
			Assert.Equal(8, Logic.life);
		}
	}

	[Fact]
	public void RestartBringsANewRunnerFromTheLeftInTheForest()
	{
		using (Play play = Play.Veteran())
		{
			play.Launch();
			play.StartRun();
			// Switching location before the death shows that a restart always comes back to the
			// forest.
			play.Do("key Alpha3");
			Play.Touch(PlayDirector.main.p_e_spike, "spike_90");
			GameObject old = Play.Runner;
			play.Do("hide SaveMeWindow\nsend Game RestartAll\nwait 0.1");
			Assert.True(Play.Until(() => Play.Runner != old, 2));
			// The new runner enters from the left of -350 and settles at exactly -350 within five
			// seconds.
			Assert.True(Play.Runner.transform.position.x < -350);
			Assert.True(Play.Until(() => Play.Runner.transform.position.x == -350, 5));
			Assert.Equal(LocationsController.LocationType.FOREST, LocationsController.instance.currentLocation);
			Assert.True(Logic.main.isGameStarted);
			Assert.True(Play.Shown("BoostsWindow"));
			// The fade is fully clear again and the restart charges no extra life.
			Assert.Equal(0, Play.Get<SpriteRenderer>("RestartFade").color.a);
			Assert.Equal(8, Logic.life);
		}
	}

	[Fact]
	public void WithoutLivesRestartGoesToTheMenuAndBackToTheMenuChargesALife()
	{
		using (Play play = Play.Veteran())
		{
			// One life: the death spends it, so RestartAll reloads the level into the menu with no
			// runner.
			Lives(1, 0);
			play.Launch();
			play.StartRun();
			Game game = Game.instance;
			Play.Touch(PlayDirector.main.p_e_spike, "spike_90");
			play.Do("send Game RestartAll\nwait 0.2");
			Assert.NotSame(game, Game.instance);
			Assert.Equal(0, Logic.life);
			Assert.Null(Play.Runner);
			// With 5 lives restored, going back to the menu mid-run charges one, leaving 4.
			PlayerPrefs.SetInt("lives_count", 5);
			play.Launch();
			play.StartRun();
			game = Game.instance;
			play.Do("send Game onRestart\nwait 0.2");
			Assert.NotSame(game, Game.instance);
			Assert.Equal(4, Logic.life);
		}
	}

	[Fact]
	public void PauseStopsTheRunAndItsAnimationsAndResumeGoesOn()
	{
		using (Play play = Play.Veteran())
		{
			play.Launch();
			play.StartRun();
			Assert.True(Play.Until(() => Host.SceneObjects().Any(go => go.GetComponent<EnemyCollider>()), 10));
			Animator[] animators = Host.SceneObjects().Where(go => go.GetComponent<EnemyCollider>()).Select(go => go.transform.GetChild(0).GetComponent<Animator>()).ToArray();
			// One animator is set to half speed to check that resuming gives each animator back
			// its own speed, not 1.
			animators[0].speed = 0.5f;
			play.Do("wait 0.1\nsend Game onPauseTap\nwait 0.1");
			float distance = Logic.main._distance;
			float x = Play.Get<FieldMover>("Ground").fields[0].transform.position.x;
			play.Do("wait 2");
			// While paused neither the distance nor the ground moves, and every obstacle animator
			// is stopped.
			Assert.Equal(distance, Logic.main._distance);
			Assert.Equal(x, Play.Get<FieldMover>("Ground").fields[0].transform.position.x);
			Assert.All(animators, animator => Assert.Equal(0, animator.speed));
			play.Do("send Game onUnPause\nwait 1");
			Assert.True(Logic.main._distance > distance);
			Assert.True(Play.Get<FieldMover>("Ground").fields[0].transform.position.x < x);
			Assert.Equal(0.5f, animators[0].speed);
			Assert.All(animators.Skip(1), animator => Assert.Equal(1, animator.speed));
			// Opening settings during a run pauses it.
			play.Do("send Game onSettingsTap\nwait 0.1");
			Assert.True(Game.instance.isPaused);
			Assert.True(Play.Shown("SettingsWindow"));
		}
	}

	[Fact]
	public void SpeedBootsRampUpAndDownAndProtectMeanwhile()
	{
		using (Play play = Play.Veteran())
		{
			play.Launch();
			play.StartRun();
			play.Do("send Game StartBoots\nwait 0.1");
			// Boots make the runner invulnerable and hide the pause button while they last.
			Assert.True(Logic.main.isInvulnerable);
			Assert.False(Play.Shown("PauseButton"));
			// The speed ramps up to 500; a spike then leaves the run going.
			Assert.True(Play.Until(() => Logic.main._currentSpeed == 500, 10));
			Play.Touch(PlayDirector.main.p_e_spike, "spike_90");
			Assert.True(Logic.main.isGameStarted);
			Assert.True(Play.Until(() => !Game.instance.bootsUsing, 20));
			// By the time the boots end the run has covered at least 200 m and the speed is back
			// to 50 or less.
			Assert.True(Logic.main._distance >= 200);
			Assert.True(Logic.main._currentSpeed <= 50);
			Assert.False(Logic.main.isInvulnerable);
			Assert.True(Play.Shown("PauseButton"));
		}
	}

	[Fact]
	public void LocationKeysSwitchObjectsLightMusicTeleportAndAchievements()
	{
		using (Play play = Play.Veteran())
		{
			play.Launch();
			play.StartRun();
			// Each number key switches location: the objects, the light mask, the teleport type
			// and the music change, and entering a location can unlock an achievement.
			play.Do("key Alpha2");
			Assert.True(Play.Shown("Cave"));
			Assert.False(Play.Shown("Forest"));
			Assert.False(Play.Shown("LightMask"));
			Assert.True(Play.Shown("TeleportType1"));
			Assert.Contains("YOUR_ACHIEVEMENT_ID_ADVENTURER_HERO", GooglePlayManager.instance.unlocked);
			// The cave's music fades as the runner nears the spot it is tied to.
			AudioSource music = Play.Get<AudioSource>("BGSound_Gameplay");
			// The cave's music fades below half as the runner nears its spot.
			Assert.True(Play.Until(() => music.volume < 0.5f, 20));
			play.Do("key Alpha4");
			Assert.True(Play.Shown("BGSound_Gameplay2"));
			Assert.False(Play.Shown("BGSound_Gameplay"));
			Assert.True(Play.Shown("LightMask"));
			play.Do("key Alpha1");
			Assert.Contains("YOUR_ACHIEVEMENT_ID_FROM_DEATH_TO_NEWBIE", GooglePlayManager.instance.unlocked);
			Assert.True(Play.Shown("TeleportType0"));
		}
	}

	[Fact]
	public void TheOutrunMarkerShowsHowFarTheBestIs()
	{
		using (Play play = Play.Veteran())
		{
			PlayerPrefs.SetInt("best_distance", 300);
			play.Launch();
			play.StartRun();
			// The marker shows the gap to the best as a whole number of metres, e.g. 250 m run
			// against a best of 300 shows "50 m".
			Assert.Equal(Math.Abs((int)Logic.main._distance - 300) + " m", Play.Get<TextMesh>("OutrunText").text);
		}
	}

	/// <summary>
	/// The tutorial's player: flips away from an obstacle coming on its side while the other side is
	/// clear, and otherwise keeps to the ceiling when asked to.
	/// </summary>
	static bool Dodge(Play play, Func<bool> done, float seconds, bool ceiling = false)
	{
		// Advances simulated time one host step at a time and gives up with false after seconds.
		for (float t = 0; t < seconds; t += Host.StepSeconds)
		{
			if (done())
				return true;
			bool up = Game.instance.position == Game.CharacterPosition.UP;
			// An obstacle counts as near when it is on the given side (its parent named "Top" for
			// the ceiling) and between -470 and -100 on x.
			Func<bool, bool> near = top => Host.SceneObjects().Any(go => go.GetComponent<EnemyCollider>() != null
				&& (go.transform.parent.name == "Top") == top && go.transform.position.x > -470 && go.transform.position.x < -100);
			// Taps only when the runner's side is threatened, or the ceiling is wanted and it is
			// on the floor, and the other side is clear, so a flip never lands on another
			// obstacle.
			if ((near(up) || (ceiling && !up)) && !near(!up))
				play.Do("send Game onTap");
			Host.Step();
		}
		return false;
	}

	[Fact]
	public void TheTutorialGoesFromFlipToAvoidToCollectToFinish()
	{
		using (Play play = new Play())
		{
			play.Launch();
			play.Do("wait 1\nsend Game playGame\nwait 1.5");
			Assert.Contains("TutorialText: Tap To Flip !", play.Do("screen"));
			play.Do("send CutScene TapToFlip\nwait 0.1");
			Assert.Equal(GameScene.FLOOR, Play.Runner.transform.localPosition.y);
			// After the first flip the tutorial moves on to avoiding; dodging at least two
			// obstacles brings step 3.
			Assert.True(Play.Until(() => cutSceneController.main.step == 2, 5));
			Assert.True(Dodge(play, () => cutSceneController.main.step == 3, 90));
			Assert.True(EnemyCollider.avoidedEnemy >= 2);
			Assert.Contains("Collect Useful Items !", play.Do("wait 1\nscreen"));
			// The items hang from the ceiling.
			int money = Logic.main._money;
			// Collecting needs the ceiling, where the items hang, until the tutorial is marked
			// complete.
			Assert.True(Dodge(play, () => Game.instance.TutorialCompleted == 1, 30, true));
			Assert.True(Play.Shown("TutorialCompletedWindow"));
			Assert.True(Game.instance.isPaused);
			Assert.True(Logic.main._money > money);
			Assert.Equal(Logic.main._money, PlayerPrefs.GetInt("money"));
			// Finishing the tutorial sets the spike weight to 33 and hides the cut scene, which
			// stays hidden after a relaunch.
			Assert.Equal(33, PlayDirector.W_SPIKE);
			Assert.False(Play.Find("CutScene").activeSelf);
			play.Launch();
			play.Do("wait 1\nsend Game playGame\nwait 1");
			Assert.False(Play.Find("CutScene").activeSelf);
			Assert.True(Play.Shown("BoostsWindow"));
		}
	}

	[Fact]
	public void TheTutorialStepSurvivesARelaunchAndSkipFinishesIt()
	{
		using (Play play = new Play())
		{
			play.Launch();
			play.Do("wait 1\nsend Game playGame\nwait 1.5\nsend CutScene TapToFlip\nwait 2");
			// Step 2 is saved and a relaunch resumes it instead of restarting the tutorial.
			Assert.Equal(2, cutSceneController.main.step);
			play.Launch();
			play.Do("wait 1\nsend Game playGame\nwait 1");
			Assert.Equal(2, cutSceneController.main.step);
			Assert.Contains("Avoid obstacles !", play.Do("screen"));
			// The skip text fades in fully within three seconds before Finish is sent.
			Assert.True(Play.Until(() => Play.Get<TextMesh>("SkipTutorialText").color.a >= 0.99f, 3));
			play.Do("send CutScene Finish\nwait 0.1");
			Assert.Equal(1, Game.instance.TutorialCompleted);
			Assert.True(Play.Shown("TutorialCompletedWindow"));
		}
	}

	[Fact]
	public void LivesComeBackEveryThreeMinutesCountedFromTheSavedTime()
	{
		using (Play play = Play.Veteran())
		{
			// Lives come back one every 180 s: 450 s is two refills and 90 s into the third, so 6
			// becomes 8 with 1:29 left, and 90 more seconds give 9.
			Lives(6, 450);
			play.Launch();
			play.Do("wait 0.1");
			Assert.Equal(8, Logic.life);
			Assert.Equal("1:29", Play.Get<TextMesh>("LivesTimerMenu").text);
			play.Do("wait 90");
			Assert.Equal(9, Logic.life);
			Assert.Equal(9, PlayerPrefs.GetInt("lives_count"));
			// The same when the lives meter starts before the lives manager.
			Lives(6, 450);
			// The same timestamp is read when the lives manager is enabled a frame after the rest
			// of the scene.
			play.Fresh();
			Host.RegisterLevel(GameScene.LEVEL, () => { GameScene.Build(); Play.Get<LivesManager>("LivesManager").enabled = false; });
			Host.LoadLevelNow(GameScene.LEVEL);
			Host.Step();
			Play.Get<LivesManager>("LivesManager").enabled = true;
			play.Do("wait 0.1");
			Assert.Equal(8, Logic.life);
			Assert.Equal("1:29", Play.Get<TextMesh>("LivesTimerMenu").text);
		}
	}

	[Fact]
	public void TheFirstLaunchRefillsOnceAndANewDayRefillsAll()
	{
		using (Play play = new Play())
		{
			// The first launch refills to 9 whatever is saved, a second keeps the saved 3, and a
			// changed day refills again.
			Lives(3, 0);
			play.Launch();
			Assert.Equal(9, Logic.life);
			Lives(3, 0);
			play.Launch();
			Assert.Equal(3, Logic.life);
			Lives(3, 0);
			// Day % 28 + 1 always differs from today: 27 becomes 28, 28 becomes 1 and 31 becomes
			// 4.
			PlayerPrefs.SetInt("lives_date_day", DateTime.Now.Day % 28 + 1);
			play.Launch();
			Assert.Equal(9, Logic.life);
		}
	}

	[Fact]
	public void ADeathChargesALifeAndStartsTheTimerExceptForSkinThree()
	{
		using (Play play = Play.Veteran())
		{
			play.Launch();
			play.StartRun();
			// Dying at the start of a second makes the timer read 2:58 after 1.1 s of the three
			// minutes.
			StartOfASecond();
			Play.Touch(PlayDirector.main.p_e_spike, "spike_90");
			Assert.Equal(8, Logic.life);
			play.Do("wait 1.1");
			Assert.Equal("2:58", Play.Get<TextMesh>("LivesTimerMenu").text);
			// With skin 3 chosen a death ends the run but charges no life, so 8 stays.
			PlayerPrefs.SetInt("ChoosenSkinIndex", 3);
			play.Launch();
			play.StartRun();
			Play.Touch(PlayDirector.main.p_e_spike, "spike_91");
			Assert.False(Logic.main.isGameStarted);
			Assert.Equal(8, Logic.life);
		}
	}
}
