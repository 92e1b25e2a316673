/*
 * Drives the game through Play and Host from launch to the menu, the daily gifts, the shop and the
 * missions, then checks game objects, PlayerPrefs and fields such as Logic.main._money. Each test
 * opens a Play in a using block, mostly Play.Veteran, and sets PlayerPrefs before Launch so that
 * the launched game starts from them. Rewards and Relaunch set up a time answer and wait for the
 * splash's canContinue, so the date-dependent gifts are settled before the test acts. Commands go
 * through play.Do as newline-separated lines such as send, show, hide, wait and screen.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Around the run: splash, daily rewards, shop, missions.</summary>
public class AroundTests
{
	[Fact]
	public void TheSplashWaitsForTheTimeThenHandsOverToTheMenuAndTheDate()
	{
		using (Play play = new Play())
		{
			// The time host is served before Launch; the loop then checks on every frame that the
			// logo stays fully transparent until the splash has its answer.
			play.Serve("http://nist.time.gov");
			play.Launch();
			Assert.False(Play.Find("Menu").activeSelf);
			SpriteRenderer logo = Play.Get<SpriteRenderer>("Logo2");
			while (!SplashScreen.instance.canContinue)
			{
				Assert.Equal(0, logo.color.a);
				Host.Step();
			}
			Assert.True(DailyRewards.dateChecked);
			// Only the date is compared, because the time the splash read and DateTime.UtcNow are
			// taken at different moments.
			Assert.Equal(DateTime.UtcNow.Date, DailyRewards.currentDate.Date);
			// Once the answer is in, the logo must fade in within 10 seconds and the splash must
			// close within 20, which leaves the menu active.
			Assert.True(Play.Until(() => logo.color.a >= 1, 10));
			Assert.True(Play.Until(() => !Play.Find("SplashScreen").activeSelf, 20));
			Assert.True(Play.Find("Menu").activeSelf);
		}
	}

	[Fact]
	public void AFailedTimeRequestSwitchesDailyRewardsOff()
	{
		// No time answer is set up here, and the test expects that failure to remove the
		// DailyRewards object and to leave first_day unset, so GetInt falls back to -1 while the
		// menu still opens.
		using (Play play = Play.Veteran())
		{
			Relaunch(play);
			Assert.Null(Play.Find("DailyRewards"));
			Assert.Equal(-1, PlayerPrefs.GetInt("first_day", -1));
			Assert.True(Play.Find("Menu").activeSelf);
		}
	}

	/// <summary>A later launch of a veteran on the given day, the last reward claimed as given.</summary>
	static void Rewards(Play play, DateTime today, DateTime last, int stage, int firstDay = -2)
	{
		// A tick is 100 ns, so dividing by 10 gives microseconds since 1970, the unit the reply
		// carries; 2026-03-01 at midnight gives 1772323200000000.
		long micros = (today - new DateTime(1970, 1, 1)).Ticks / 10;
		// The served body has the same shape as the WebServer program's /actualtime.cgi reply,
		// with a delay of 0.
		play.Serve("http://nist.time.gov/actualtime.cgi=/time.xml").Files["/time.xml"] = System.Text.Encoding.ASCII.GetBytes("<timestamp time=\"" + micros + "\" delay=\"0\"/>");
		// firstDay defaults to -2, the value that ADailyGiftIsOpenedClaimedAndClosed shows
		// first_day taking once the first-day wait is over. Only the day and the month of the last
		// claim are stored, with no year.
		PlayerPrefs.SetInt("first_day", firstDay);
		PlayerPrefs.SetInt("last_reward_day_test", last.Day);
		PlayerPrefs.SetInt("last_reward_month_test", last.Month);
		PlayerPrefs.SetInt("last_reward_stage_test", stage);
		Relaunch(play);
	}

	/// <summary>The app launched (again), once the splash has had the time's answer.</summary>
	static void Relaunch(Play play)
	{
		play.Launch();
		// The date is known once canContinue is true; the game then plays 0.1 seconds more before
		// the test goes on.
		Assert.True(Play.Wait(() => SplashScreen.instance.canContinue));
		play.Do("wait 0.1");
	}

	[Fact]
	public void ADailyGiftIsOpenedClaimedAndClosed()
	{
		using (Play play = Play.Veteran())
		{
			DateTime today = DateTime.UtcNow;
			// The first day keeps the gifts hidden; a later day shows them and ends that wait.
			Rewards(play, today, today.AddDays(-1), 2, -1);
			Assert.Null(Play.Find("DailyRewards"));
			Assert.Equal(today.Day, PlayerPrefs.GetInt("first_day"));
			// Backdating first_day by one day makes the relaunch count as a later day without
			// changing the served time.
			PlayerPrefs.SetInt("first_day", today.AddDays(-1).Day);
			Relaunch(play);
			Assert.Equal(-2, PlayerPrefs.GetInt("first_day"));
			Assert.True(Play.Shown("TapTitle"));
			play.Do("send DailyRewards OpenGift\nwait 0.5");
			Assert.True(Play.Get<Animator>("Gift3").GetBool("Opened"));
			// A claim at stored stage 2 pays 10 coins, moves the stage to 3 and stores today's day
			// as the last claim.
			play.Do("send DailyRewards Claim\nwait 1");
			Assert.Contains("text: you recieved 10 coins", play.Do("screen"));
			Assert.Equal(10, Logic.main._money);
			Assert.Equal(today.Day, PlayerPrefs.GetInt("last_reward_day_test"));
			Assert.Equal(3, PlayerPrefs.GetInt("last_reward_stage_test"));
			play.Do("send DailyRewards CloseCongWindow\nwait 1");
			Assert.Null(Play.Find("DailyRewards"));
			Assert.True(Play.Shown("MainMenu"));
			Assert.True(Play.Shown("MoreGames"));
			// The same day, nothing shows.
			Relaunch(play);
			Assert.Null(Play.Find("DailyRewards"));
		}
	}

	/// <summary>
	/// In each row the last claim falls on the day before today, across a month or year end, so the
	/// streak continues: stage 0 pays 5 and becomes 1, stage 3 pays 15, stage 5 pays 25, and stage
	/// 6 wraps to 0 with 3 coins.
	/// </summary>
	[Theory]
	[InlineData("2026-03-01", "2026-02-28", 0, 1, 5)]
	[InlineData("2026-05-01", "2026-04-30", 3, 4, 15)]
	[InlineData("2027-01-01", "2026-12-31", 5, 6, 25)]
	[InlineData("2026-06-15", "2026-06-14", 6, 0, 3)]
	public void TheStreakGoesOnAcrossMonthEndsAndWraps(string today, string last, int stage, int next, int coins)
	{
		using (Play play = Play.Veteran())
		{
			// The default firstDay of -2 lets the gifts be opened at once, with no first-day wait.
			Rewards(play, DateTime.Parse(today), DateTime.Parse(last), stage);
			play.Do("send DailyRewards OpenGift\nsend DailyRewards Claim\nwait 0.5");
			Assert.Equal(next, PlayerPrefs.GetInt("last_reward_stage_test"));
			Assert.Equal(coins, Logic.main._money);
			// Stages 4 to 6 show on the islands relabelled 4 to 7.
			Assert.Equal(next >= 4 ? "4" : "1", Play.Find("Island0").transform.GetChild(4).GetComponent<TextMesh>().text);
		}
	}

	[Theory]
	[InlineData("SetActiveCoins", "CoinsTab", 0)]
	[InlineData("SetActiveHearts", "HeartsTab", 1)]
	[InlineData("SetActiveFree", "FreeTab", 2)]
	[InlineData("SetActiveSkins", "SkinsTab", 3)]
	[InlineData("SetActiveUpgrades", "UpgradesTab", 4)]
	public void EachShopTabShowsItsOwnObjects(string method, string tab, int underline)
	{
		using (Play play = Play.Veteran())
		{
			play.Launch();
			play.Do("show ShopWindow\nsend ShopManager " + method + "\nwait 0.1");
			string[] tabs = { "CoinsTab", "HeartsTab", "FreeTab", "SkinsTab", "UpgradesTab" };
			// Only the chosen tab is shown, while the underlines work the other way round: every
			// underline except the chosen one is shown.
			foreach (string other in tabs)
				Assert.Equal(other == tab, Play.Shown(other));
			for (int i = 0; i < 5; i++)
				Assert.Equal(i != underline, Play.Shown("Underline" + i));
		}
	}

	/// <summary>
	/// Each row pairs a coin price with the lives it adds: 1 for 1, 4 for 5, 15 for 20 and 60 for
	/// 100. Every run starts with 60 coins and 9 lives, so the 60 row spends every coin.
	/// </summary>
	[Theory]
	[InlineData(1, 1)]
	[InlineData(4, 5)]
	[InlineData(15, 20)]
	[InlineData(60, 100)]
	public void HeartsAreBoughtWithCoins(int price, int lives)
	{
		using (Play play = Play.Veteran())
		{
			PlayerPrefs.SetInt("money", 60);
			play.Launch();
			play.Do("show ShopWindow\nsend ShopManager BuyHearts " + price);
			Assert.Equal(9 + lives, Logic.life);
			Assert.Equal(60 - price, PlayerPrefs.GetInt("money"));
		}
	}

	[Fact]
	public void HeartsShortOfCoinsOpenTheCoinsTab()
	{
		using (Play play = Play.Veteran())
		{
			// With 3 coins the 4-coin pack is refused: lives stay at 9, coins stay at 3, and the
			// shop switches to the coins tab.
			PlayerPrefs.SetInt("money", 3);
			play.Launch();
			play.Do("show ShopWindow\nsend ShopManager BuyHearts 4");
			Assert.Equal(9, Logic.life);
			Assert.Equal(3, Logic.main._money);
			Assert.True(Play.Shown("CoinsTab"));
		}
	}

	[Fact]
	public void TheFirstUpgradeIsFreeThenItsLevelsPriceUpToFive()
	{
		using (Play play = Play.Veteran())
		{
			PlayerPrefs.SetInt("money", 500);
			play.Launch();
			Assert.Equal("free", Play.Get<UnityEngine.UI.Text>("RedBootsPrice").text);
			// The attention icons are forced on, so the first purchase can be seen to clear every
			// one of them.
			foreach (GameObject icon in UIManager.instant.upgradesAttentions)
				icon.SetActive(true);
			play.Do("send ShopManager BuyUpgrade red_boots");
			Assert.Equal(1, UpgradesManager.instance.redBootsCurrent);
			// Level 1 costs nothing and the price label then reads 200; level 2 takes those 200
			// from the 500 coins, leaving 300.
			Assert.Equal(500, Logic.main._money);
			Assert.All(UIManager.instant.upgradesAttentions, icon => Assert.False(icon.activeSelf));
			Assert.Equal("200", Play.Get<UnityEngine.UI.Text>("RedBootsPrice").text);
			play.Do("send ShopManager BuyUpgrade red_boots");
			Assert.Equal(2, UpgradesManager.instance.redBootsCurrent);
			Assert.Equal(300, Logic.main._money);
			Assert.True(Play.Find("RedBootsLevel1").activeSelf);
			// 400 for the next level is more than is left.
			play.Do("show ShopWindow\nsend ShopManager BuyUpgrade red_boots");
			Assert.Equal(2, UpgradesManager.instance.redBootsCurrent);
			Assert.True(SoundManager.main.buyDeny.isPlaying);
			Assert.True(Play.Shown("CoinsTab"));
			// After a relaunch the bought level is still there; at level 5 a further purchase
			// charges nothing.
			play.Launch();
			Assert.Equal(2, UpgradesManager.instance.redBootsCurrent);
			UpgradesManager.instance.redBootsCurrent = 5;
			play.Do("send ShopManager BuyUpgrade red_boots");
			Assert.Equal(300, Logic.main._money);
		}
	}

	[Fact]
	public void SkinsUnlockByLevelItemsFriendsOrCoins()
	{
		using (Play play = Play.Veteran())
		{
			// The setup is level 3, 20 cherries, 20 lighters, three invited friends and 499 coins.
			// That is enough for skin 2 only, while skin 1 needs a higher level and skin 601 turns
			// out to cost 500.
			PlayerPrefs.SetInt("level", 3);
			PlayerPrefs.SetInt("cherries_number", 20);
			PlayerPrefs.SetInt("lighters_number", 20);
			PlayerPrefs.SetInt("invited_friends_count", 3);
			PlayerPrefs.SetInt("money", 499);
			play.Launch();
			// Three invited friends unlock skin 2 at start.
			Assert.Equal(2, ShopManager.main.choosenSkin);
			play.Do("send ShopManager BuySkin 1\nwait 0.05");
			// A refused, level-locked skin enlarges the AmmonLevel object, and choosing the
			// unbought skin 1 leaves skin 2 chosen.
			Assert.True(Play.Find("AmmonLevel").transform.localScale.x > 1);
			play.Do("send ShopManager ChooseSkin 1");
			Assert.Equal(2, ShopManager.main.choosenSkin);
			play.Do("send ShopManager BuySkin 601");
			Assert.Equal(499, Logic.main._money);
			// At level 6 with 500 coins, skins 1 and 7 are taken, and skin 601 spends all 500
			// coins and selects skin 6.
			PlayerPrefs.SetInt("level", 6);
			PlayerPrefs.SetInt("money", 500);
			play.Launch();
			play.Do("send ShopManager BuySkin 1");
			Assert.Equal(1, ShopManager.main.choosenSkin);
			play.Do("send ShopManager BuySkin 7");
			Assert.Equal(7, ShopManager.main.choosenSkin);
			play.Do("send ShopManager BuySkin 601");
			Assert.Equal(6, ShopManager.main.choosenSkin);
			Assert.Equal(0, Logic.main._money);
			// The choice is saved as ChoosenSkinIndex, so the relaunch picks skin 1 again and
			// still shows the UseSkin6 button for the bought skin.
			play.Do("send ShopManager ChooseSkin 1");
			Assert.Equal(1, PlayerPrefs.GetInt("ChoosenSkinIndex"));
			play.Launch();
			Assert.Equal(1, ShopManager.main.choosenSkin);
			Assert.True(Play.Find("UseSkin6").activeSelf);
			Assert.False(Play.Find("BuySkin5").activeSelf);
		}
	}

	[Fact]
	public void SkinPanelsWrapBothWays()
	{
		using (Play play = Play.Veteran())
		{
			play.Launch();
			// PreviousSkin from panel 0 wraps round to panel 2, and NextSkin from panel 2 comes
			// back to panel 0.
			play.Do("show ShopWindow\nsend ShopManager SetActiveSkins\nsend ShopManager PreviousSkin");
			Assert.True(Play.Shown("SkinsPanel2"));
			play.Do("send ShopManager NextSkin");
			Assert.True(Play.Shown("SkinsPanel0"));
			Assert.False(Play.Shown("SkinsPanel2"));
		}
	}

	[Fact]
	public void StoreProductsGoToBillingWhichGivesNothingUnpaid()
	{
		using (Play play = Play.Veteran())
		{
			play.Launch();
			// The coin pack and both paid skins only reach GooglePlayInAppManager.requested as
			// product ids. With no payment, the money and the chosen skin stay at 0 and UseSkin3
			// stays hidden.
			play.Do("send ShopManager BuyProduct 140\nsend ShopManager BuySkin 3\nsend ShopManager BuySkin 602\nwait 1");
			Assert.Equal(new[] { "140coins", "skin.groovy", "skin.space" }, GooglePlayInAppManager.requested.ToArray());
			Assert.Equal(0, Logic.main._money);
			Assert.Equal(0, ShopManager.main.choosenSkin);
			Assert.False(Play.Find("UseSkin3").activeSelf);
		}
	}

	[Fact]
	public void ATaskIsSkippedForCoinsOrTheMissingCoinsAreShown()
	{
		using (Play play = Play.Veteran())
		{
			PlayerPrefs.SetInt("money", 30);
			play.Launch();
			// With 30 coins, a 50-coin skip opens the shortage window showing 50 - 30 = 20. A
			// 25-coin skip then succeeds, closes the skip window and leaves 5 coins.
			play.Do("send UIManager OpenSkipTask 2\nsend ShopManager BuySkipTask 50");
			Assert.True(Play.Shown("SkipTaskWindow") && Play.Shown("EnoughMoneyWindow"));
			Assert.Equal("20", Play.Get<TextMesh>("EnoughMoneyText").text);
			Assert.False(Achivments.main.task_skipped_2);
			play.Do("send ShopManager BuySkipTask 25");
			Assert.True(Achivments.main.task_skipped_2);
			Assert.False(Play.Shown("SkipTaskWindow"));
			Assert.Equal(5, PlayerPrefs.GetInt("money"));
		}
	}

	[Fact]
	public void RateOpensTheGamesStorePage()
	{
		using (Play play = Play.Veteran())
		{
			play.Launch();
			play.Do("send ShopManager RateApp");
			// Single also fails the test if any other URL was opened.
			Assert.Equal("market://details?id=" + Application.bundleIdentifier, Host.OpenedUrls.Single());
		}
	}

	[Fact]
	public void MissionsProgressFromTheRunAndAllThreeLevelUp()
	{
		using (Play play = Play.Veteran())
		{
			play.Launch();
			play.StartRun();
			// The 18 preset taps plus the two onTap calls reach the flip task's 20, which ticks
			// Check1 while the avoid task stays at 0 of 10.
			Achivments.main.taps = 18;
			play.Do("send Game onTap\nsend Game onTap\nsend Game OnMission\nwait 0.1");
			string screen = play.Do("screen");
			Assert.Contains("Task1: Flip 20 times (20/20)", screen);
			Assert.Contains("Task2: Avoid 10 obstacles (0/10)", screen);
			Assert.True(Play.Shown("Check1"));
			Assert.False(Play.Shown("Check2"));
			Assert.True(Play.Until(() => Play.Shown("ProgressStep3"), 2));
			Assert.False(Play.Shown("ProgressStep4"));
			// A skipped task counts as done; the last one done levels up.
			play.Do("hide MissionWindow\nsend UIManager OpenSkipTask 2\nsend ShopManager BuySkipTask 0\nshow MissionWindow\nwait 0.1");
			Assert.True(Play.Shown("Check2"));
			// With the counter at 199 and the run's distance at 200, reopening the window
			// completes the remaining task. With all three done the level rises to 1, which is
			// saved in PlayerPrefs, and the flip task restarts at 0 of 40.
			Achivments.main.distance = 199;
			Logic.main._distance = 200;
			play.Do("wait 0.1\nhide MissionWindow\nshow MissionWindow");
			Assert.True(Play.Until(() => Achivments.main.currentLevel == 1, 3));
			Assert.Contains("Task1: Flip 40 times (0/40)", play.Do("wait 1\nscreen"));
			Assert.Equal(1, PlayerPrefs.GetInt("level"));
			play.Do("show LevelUpWindow");
			Assert.Equal("3", Play.Get<TextMesh>("LevelUpWindow").text);
		}
	}
}
