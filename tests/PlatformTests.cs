/*
 * Covers the platform services the game uses: the ad server's campaigns and wall, rewarded video,
 * analytics forwarding, Google Play achievements, the main-thread dispatcher, the App42 push
 * callback and the parseTest behaviour. Tests that need a network point the game's URL prefixes at
 * a LocalServer and read its request log, and those that read or set global state put it back in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using com.shephertz.app42.paas.sdk.csharp.pushNotification;
using RenriLin;
using UnityEngine;
using Xunit;

/// <summary>Ads, analytics, Google Play, UIHelper, App42 and parseTest.</summary>
public class PlatformTests
{
	[Fact]
	public void AdsAreRegisteredPolledShownClickedAndHidden()
	{
		using (LocalServer server = new LocalServer())
		{
			const string campaigns = "/syrevex/rest/v2/campaigns/openapi";
			// The campaign lists one image, whose URL the redirect sends back to this server's
			// "/ad.png".
			server.Files[campaigns] = Encoding.ASCII.GetBytes("[{\"adimageurl\":\"http://img.example/ad.png\",\"adimagewidth\":200}]");
			// A PNG's signature and header: 200 x 120.
			server.Files["/ad.png"] = new byte[] { 0x89, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82, 0, 0, 0, 200, 0, 0, 0, 120 };
			server.Files["/actualtime.cgi"] = Encoding.ASCII.GetBytes("<timestamp time=\"1700000000000000\"/>");
			CultureInfo culture = CultureInfo.CurrentCulture;
			// The culture is switched so the campaign request must carry its language and country,
			// fr and CA; the cache is cleared so the change is read at once.
			CultureInfo.CurrentCulture = new CultureInfo("fr-CA");
			CultureInfo.CurrentCulture.ClearCachedData();
			try
			{
				using (Play play = OnlineTests.Player(0, new string[0], "UNITY_WWW_REDIRECT=https://api.adserver.example/=" + server.Url
					+ ",http://img.example/=" + server.Url + ",http://nist.time.gov/=" + server.Url + "," + OnlineTests.Refused))
				{
					string shared = null, wall = null;
					// Both hooks are static events, so they only record what this run raises.
					PluginsManager.OnShare += text => shared = text;
					ZenrefenHolder.OnZenrefenClick += url => wall = url;
					play.Do("send DailyRewards Share\nwait 35");
					Assert.Equal("I recieved 3 coins", shared);
					// Asked at 1, 11, 21 and 31 s; the last request reaches the server on its own thread.
					Assert.True(SpinWait.SpinUntil(() => server.Count(campaigns) == 4, 10000));
					// The ad is reported as shown exactly once, however many times the campaigns
					// were polled.
					Assert.Equal(1, server.Count("/syrevex/tracking/add"));
					Assert.Contains("&lang=fr&country=CA&", server.Requests.Last(r => r.StartsWith(campaigns)));

					play.Do("send Game playGame\nwait 1\nsend Game onPauseTap\nshow PauseWindow");
					// The icon is shown once the image is downloaded, and its height must match
					// the 120 given in the served header.
					Assert.True(Play.Wait(() => Play.Get<SpriteRenderer>("AdIcon").sprite?.texture.height == 120));
					play.Do("send AdIcon OnZenreFenClick");
					Assert.StartsWith("https://web.adserver.example/wall?a=YOUR_APP_ID&k=YOUR_APP_KEY&advuid=", wall);

					// After a restart the icon is hidden until ShowSmallAD asks for it again.
					play.Do("send Game onUnPause\nhide PauseWindow\nsend Game RestartAll");
					Assert.False(Play.Find("AdIcon").activeSelf);
					PluginsManager.instant.ShowSmallAD(true);
					Assert.True(Play.Find("AdIcon").activeSelf);
				}
			}
			finally
			{
				// The culture is restored even when an assertion fails, so later tests see the
				// usual one.
				CultureInfo.CurrentCulture = culture;
				culture.ClearCachedData();
			}
		}
	}

	[Fact]
	public void ReviveByAdIsOfferedOnceAVideoIsReadyAtRestart()
	{
		using (Play play = OnlineTests.Player(0, new string[0]))
		{
			((HashSet<string>)typeof(HZVideoAd).GetField("fetched", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
			string die = "send Game onEnemyCollide\nwait 1";
			// After the first death and restart the save-me window comes without the ad offer;
			// only at the next restart is a video ready and the offer shown.
			play.Do("wait 1\nsend Game playGame\nwait 1\n" + die + "\nsend Game RestartAll\nwait 2\n" + die);
			Assert.True(Play.Shown("SaveMeWindow"));
			Assert.False(Play.Shown("ReviveByAd"));
			play.Do("send Game RestartAll\nwait 2\n" + die);
			Assert.True(Play.Shown("ReviveByAd"));
		}
	}

	/// <summary>
	/// Records each analytics call as one string: the event id, a marker for timed or end, and the
	/// key-value pairs joined by spaces, e.g. "b k v".
	/// </summary>
	class Recorder : AnalyticsBase
	{
		public readonly List<string> Calls = new List<string>();
		public override void LogEvent(string eventId) { Calls.Add(eventId); }
		public override void LogEvent(string eventId, string[] keyVals) { Calls.Add(eventId + " " + string.Join(" ", keyVals)); }
		public override void LogTimedEvent(string eventId) { Calls.Add(eventId + " timed"); }
		public override void EndTimedEvent(string eventId) { Calls.Add(eventId + " end"); }
		public override void EndTimedEvent(string eventId, string[] keyVals) { Calls.Add(eventId + " end " + string.Join(" ", keyVals)); }
	}

	[Fact]
	public void InfinarioTracksTheSessionShopAndRankingAndAnalyticsForwardsOnlyWhileSet()
	{
		using (Play play = new Play())
		{
			play.Launch();
			play.Do("send ShopManager BuySkin 3\nsend Game OnRankingWindow\nwait 1\nsend RankingWindow Login");
			// Buying, opening the ranking window and tapping login are each tracked once, after
			// the session start.
			Assert.Equal(new[] { "session_start", "buy_button_clicked", "facebook_login_clicked" }, Infinario.Infinario.tracked);

			Recorder recorder = new GameObject("Analytics").AddComponent<Recorder>();
			// Calls made while no analytics object is set, or after it is destroyed, must not
			// reach the recorder; only the five in between are kept.
			Analytics.LogEvent("dropped");
			Analytics.analytics = recorder;
			Analytics.LogEvent("a");
			Analytics.LogEvent("b", new[] { "k", "v" });
			Analytics.LogTimedEvent("c");
			Analytics.EndTimedEvent("c");
			Analytics.EndTimedEvent("d", new[] { "k" });
			UnityEngine.Object.DestroyImmediate(recorder.gameObject);
			Analytics.LogEvent("dropped");
			Assert.Equal(new[] { "a", "b k v", "c timed", "c end", "d end k" }, recorder.Calls);
		}
	}

	[Fact]
	public void GooglePlayConnectsAfterTheSplashLoadsAchievementsAndCountsTaps()
	{
		using (Play play = new Play())
		{
			play.Launch();
			// Google Play is only connected after the splash can continue; the two taps then raise
			// the tap achievement's count to 2.
			Assert.True(Play.Wait(() => SplashScreen.instance.canContinue));
			play.Do("wait 1\nsend Game onTap\nsend Game onTap");
			Assert.Equal(GPConnectionState.STATE_CONNECTED, GooglePlayConnection.state);
			Assert.True(GooglePlayManager.instance.achievementsLoaded);
			Assert.Equal(2, GooglePlayManager.instance.achievements["YOUR_TAP_UP_TAP_DOWN_ACHIEVEMENT_ID"]);
		}
	}

	[Fact]
	public void UIHelperRunsActionsOnTheMainThreadNextFrameAndRaisesTheBackButton()
	{
		Host.Reset();
		// The test thread is taken as the main thread; each queued action records whether it ran
		// there.
		int main = Environment.CurrentManagedThreadId, backs = 0;
		List<string> done = new List<string>();
		Action back = () => backs++;
		UIHelper.onBackButtonPressedEvent += back;
		Thread worker = new Thread(() =>
		{
			UIHelper.runOnUnityThread(() => done.Add("unity " + (Environment.CurrentManagedThreadId == main)));
			UIHelper.runOnUiThread(() => done.Add("ui " + (Environment.CurrentManagedThreadId == main)));
		});
		try
		{
			worker.Start();
			worker.Join();
			// Actions queued from another thread do not run until the main thread steps a frame.
			Assert.Empty(done);
			Host.Step();
			Assert.Equal(new[] { "unity True", "ui True" }, done);
			// Escape counts as the back button; two steps let it be read and the event raised
			// once.
			Host.PressKey(KeyCode.Escape);
			Host.Step();
			Host.Step();
			Assert.Equal(1, backs);
		}
		finally
		{
			// The handler is removed and the host reset even if an assertion fails, so later tests
			// see no extra back handler.
			UIHelper.onBackButtonPressedEvent -= back;
			Host.Reset();
		}
	}

	[Fact]
	public void App42CallbackKeepsTheExpiryOrTheExceptionText()
	{
		Callback callback = new Callback();
		// A success keeps the expiry text in the static response and logs it.
		callback.OnSuccess(new PushNotification("2027-01-01"));
		Assert.Equal("2027-01-01", Callback.response);
		Assert.Contains("Log: 2027-01-01", Host.Logged);
		Exception failure = new InvalidOperationException("no device");
		// A failure replaces the response with the exception's full ToString text.
		callback.OnException(failure);
		Assert.Equal(failure.ToString(), Callback.response);
	}

	[Fact]
	public void ParseTestLogsTheFieldsOfTheFirstUserThatGetUsersReturns()
	{
		using (Play play = new Play())
		{
			File.WriteAllText(Path.Combine(play.Folder, "parse.json"), "{\"classes\":{\"_User\":["
				+ string.Join(",", Enumerable.Range(1, 301).Select(k => OnlineTests.User("n" + k, k))) + "]}}");
			Host.Reset();
			// Both resets are needed so the new component reads this folder's store and a clean
			// log.
			Parse.ParseStore.Reset();
			new GameObject("parseTest").AddComponent<parseTest>();
			// getUsers skips the best 300.
			Assert.True(Play.Wait(() => Host.Logged.Contains("Log: name = n1")));
			Assert.Contains("Log: score = 1", Host.Logged);
			Assert.DoesNotContain("Log: name = n2", Host.Logged);
		}
	}
}
