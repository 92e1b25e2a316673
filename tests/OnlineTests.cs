/*
 * Drives the ranking window, the leaderboard manager and the Facebook login from start to finish,
 * against a Parse store read from a JSON file in each test's folder. Player writes the saved
 * preferences and the server's user table before launching, so each test starts with the temp user
 * tmp1 as the current server user; User builds the rows of that table. Tests that need the online
 * tabs also start a LocalServer and pass Network's redirect, so the game's connectivity check
 * passes; the others leave it failing. Row reads a displayed ranking row back as text, and Server
 * queries the store directly to check what the game wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Parse;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The leaderboard, the ranking window and Facebook, over the Parse and FB stand-ins.</summary>
public class OnlineTests
{
	/// <summary>
	/// The same catch-all redirect the Play constructor sets; callers that replace
	/// UNITY_WWW_REDIRECT append it so that prefixes they do not name still go where the default
	/// sends them.
	/// </summary>
	public const string Refused = "http://=http://127.0.0.1:9/,https://=http://127.0.0.1:9/";

	/// <summary>A player whose temp user "tmp1" is the current server user, with the given best distance.</summary>
	public static Play Player(int best, IEnumerable<string> users, params string[] environment)
	{
		Play play = new Play(environment);
		// Both files must be written before Launch, which reads them through the UNITY_PREFS and
		// PARSE_STORE paths set by the Play constructor; the completed-tutorial flag keeps the cut
		// scene out of the way.
		File.WriteAllText(Path.Combine(play.Folder, "prefs.json"), "{\"ints\":{\"best_distance\":" + best
			+ ",\"Tutorial_Completed\":1},\"floats\":{},\"strings\":{\"temp_username\":\"tmp1\"}}");
		// users are already JSON objects from User, so joining them with commas gives the _User
		// array; an empty sequence gives an empty table.
		File.WriteAllText(Path.Combine(play.Folder, "parse.json"), "{\"currentUser\":\"tmp1\",\"classes\":{\"_User\":["
			+ string.Join(",", users) + "]}}");
		play.Launch();
		return play;
	}

	public static string User(string name, int score, string country = "xx", string more = "")
	{
		// The name fills objectId, username, password and display name alike. more is spliced in
		// before the closing brace, so it must start with a comma, as in ",\"facebookId\":1001".
		return "{\"objectId\":\"" + name + "\",\"username\":\"" + name + "\",\"password\":\"" + name + "\",\"score\":" + score
			+ ",\"country\":\"" + country + "\",\"name\":\"" + name + "\"" + more + "}";
	}

	/// <summary>The redirect that lets the network check (TestNetworckConnetion) reach a local server.</summary>
	static string Network(LocalServer server)
	{
		server.Files["/ok"] = Encoding.ASCII.GetBytes("ok");
		// Only requests for the connectivity check's address are sent to the local "/ok" file;
		// everything else falls through to the default catch-all.
		return "UNITY_WWW_REDIRECT=http://www.google.com=" + server.Url + "ok," + Refused;
	}

	static ParseUser Server(string key, object value)
	{
		// Blocks on the query's task and returns null when no user matches, so callers can poll it
		// inside Play.Wait.
		return ParseUser.Query.WhereEqualTo(key, value).FindAsync().Result.FirstOrDefault();
	}

	/// <summary>A ranking row as shown: name, score, and "*" when highlighted as the player's.</summary>
	static string Row(int place)
	{
		// Rows are named by place, User1 being the top; a place the window has not built, or has
		// freed, gives null.
		GameObject row = Host.Find("User" + place);
		if (row == null)
			return null;
		Transform t = row.transform;
		return t.FindChild("Name").GetComponent<Text>().text + " " + t.FindChild("Score").GetComponent<Text>().text
			+ (t.FindChild("Highlight").gameObject.activeSelf ? " *" : "");
	}

	/// <summary>
	/// Server 100 is below the local best of 500, so the run raises it to 500; server 900 is above,
	/// so it stays 900 and the local storage_score keeps 500.
	/// </summary>
	[Theory]
	[InlineData(100, 500)]
	[InlineData(900, 900)]
	public void PlayingSendsTheBestDistanceToTheServerUserWhenHigher(int serverScore, int expected)
	{
		using (Play play = Player(500, new[] { User("tmp1", serverScore) }))
		{
			play.Do("wait 1\nsend Game playGame\nwait 1");
			Assert.True(Play.Wait(() => Convert.ToInt32(Server("username", "tmp1")["score"]) == expected));
			// The short sleep and second read make sure no later write overwrites the score once
			// the wait has seen it.
			Thread.Sleep(100);
			Assert.Equal(expected, Convert.ToInt32(Server("username", "tmp1")["score"]));
			Assert.Equal(500, PlayerPrefs.GetInt("storage_score"));
		}
	}

	/// <summary>
	/// Logged out, the friends tab holds only the local player, labelled "Player" and highlighted;
	/// ann's 900 on the server is not listed.
	/// </summary>
	[Fact]
	public void FriendsTabLoggedOutShowsOnlyMeWithItsTexts()
	{
		using (Play play = Player(500, new[] { User("tmp1", 500), User("ann", 900) }))
		{
			play.Do("wait 1\nsend Game OnRankingWindow\nwait 1");
			Assert.Equal("Player 500 m *", Row(1));
			Assert.Null(Row(2));
			Assert.True(Play.Shown("RankingText1") && Play.Shown("RankingText3") && Play.Shown("LoginButton"));
			Assert.False(Play.Shown("RankingText2") || Play.Shown("Loading"));
		}
	}

	/// <summary>
	/// Runs the same scroll check on the global and local lists; all users share the device's
	/// country so both lists rank the same 301 players.
	/// </summary>
	[Theory]
	[InlineData("SetActiveGlobal", "GlobalList")]
	[InlineData("SetActiveLocal", "LocalList")]
	public void OnlineTabsShowTheRowsAroundMyPlaceAndLoadMoreWhileScrolling(string tab, string list)
	{
		using (LocalServer server = new LocalServer())
		{
			// 300 players here scoring 10 to 3000: 150 score more than my 1505, so my place is 151.
			string here = SaveManager.Instance.Country;
			// Place k holds u(301-k) scoring 10·(301-k), so place 150 is u151 with 1510 and place
			// 12 is u289 with 2890.
			IEnumerable<string> users = Enumerable.Range(1, 300).Select(k => User("u" + k, 10 * k, here)).Append(User("tmp1", 1505, here));
			using (Play play = Player(1505, users, Network(server)))
			{
				// The tabs only query the server once the connectivity check has seen the
				// redirected answer.
				Assert.True(Play.Wait(() => TestNetworckConnetion.isConnected));
				play.Do("wait 1\nsend Game playGame\nsend Game OnRankingWindow\nwait 1\nsend RankingWindow " + tab);
				Assert.True(Play.Wait(() => Row(151) == "Me 1505 m *"));
				Assert.Equal("u151 1510 m", Row(150));
				// Only rows 132 to 170 exist at first: 19 places above and 19 below my 151.
				Assert.True(Row(132) != null && Row(170) != null && Row(131) == null && Row(171) == null);
				// Scrolling up to place 100 asks for the block above; place 12 is read from it.
				Host.Find(list).transform.localPosition = new Vector3(0, 99 * 80, 0);
				// A frame at the intermediate position lets the list react to the scroll before it
				// jumps further up.
				Host.Step();
				Host.Find(list).transform.localPosition = new Vector3(0, 30 * 80, 0);
				// Row 12 only appears once the block above has been fetched, and row 170 is gone,
				// so blocks far from view are dropped.
				Assert.True(Play.Wait(() => Row(12) == "u289 2890 m"));
				Assert.Null(Row(170));
			}
		}
	}

	/// <summary>
	/// Only b to f share the device's country; abroad keeps the default "xx" and must appear only
	/// in the global tab.
	/// </summary>
	[Fact]
	public void LocalTabShowsMyCountryAroundMyPlaceAndFreesTheOtherTabs()
	{
		using (LocalServer server = new LocalServer())
		{
			string here = SaveManager.Instance.Country;
			string[] users = { User("tmp1", 100), User("abroad", 900), User("b", 700, here), User("c", 600, here),
				User("d", 300, here), User("e", 200, here), User("f", 100, here) };
			using (Play play = Player(500, users, Network(server)))
			{
				Assert.True(Play.Wait(() => TestNetworckConnetion.isConnected));
				play.Do("wait 1\nsend Game playGame\nsend Game OnRankingWindow\nwait 1\nsend RankingWindow SetActiveLocal");
				// My place is 3: only b (700) and c (600) score more than my 500 among my
				// country's players.
				Assert.True(Play.Wait(() => Row(3) == "Me 500 m *"));
				// The list is expected to end at row 5, so f at 100 is not shown.
				Assert.Equal(new[] { "b 700 m", "c 600 m", "Me 500 m *", "d 300 m", "e 200 m", null },
					Enumerable.Range(1, 6).Select(Row));
				play.Do("send RankingWindow SetActiveGlobal");
				// Switching to the global tab after the local one still loads, with abroad's 900
				// on top.
				Assert.True(Play.Wait(() => Row(1) == "abroad 900 m"));
			}
		}
	}

	/// <summary>
	/// Without Network's redirect the connectivity check fails, so neither online tab shows rows,
	/// and the friends tab must still work afterwards.
	/// </summary>
	[Theory]
	[InlineData("SetActiveGlobal")]
	[InlineData("SetActiveLocal")]
	public void OnlineTabsWithoutNetworkSayNoNetwork(string tab)
	{
		using (Play play = Player(500, new[] { User("tmp1", 500), User("ann", 900) }))
		{
			play.Do("wait 1\nsend Game OnRankingWindow\nwait 1\nsend RankingWindow " + tab + "\nwait 1");
			Assert.True(Play.Shown("NoNetwork"));
			Assert.Null(Row(1));
			play.Do("send RankingWindow SetActiveFriends\nwait 1");
			Assert.Equal("Player 500 m *", Row(1));
		}
	}

	/// <summary>
	/// Here the network check passes but the server fails once the tab asks for its counts.
	/// </summary>
	[Theory]
	[InlineData("SetActiveGlobal")]
	[InlineData("SetActiveLocal")]
	public void OnlineTabsWhoseCountsFailSayNoNetworkAndStayFree(string tab)
	{
		using (LocalServer server = new LocalServer())
		using (Play play = Player(500, new[] { User("tmp1", 500), User("ann", 900) }, Network(server)))
		{
			Assert.True(Play.Wait(() => TestNetworckConnetion.isConnected));
			play.Do("wait 1\nsend Game OnRankingWindow\nwait 1");
			// The server breaks down: every query fails.
			File.WriteAllText(Path.Combine(play.Folder, "parse.json"), "down");
			// The store is reset so that it rereads the broken file; from then on every query
			// fails.
			ParseStore.Reset();
			play.Do("send RankingWindow " + tab);
			Assert.True(Play.Wait(() => Play.Shown("NoNetwork")));
			// Coming back to the friends tab proves the failed tab did not leave the window stuck
			// loading.
			play.Do("send RankingWindow SetActiveFriends\nwait 1");
			Assert.Equal("Player 500 m *", Row(1));
		}
	}

	/// <summary>
	/// Each callback fires only after the page's pictures are finished, so waiting for the list
	/// being set covers that whole path.
	/// </summary>
	[Fact]
	public void LeaderboardPagesComeOnceAllTheirPicturesAreDone()
	{
		string[] users = { User("tmp1", 500), User("ann", 900, "xx", ",\"facebookId\":1001"),
			User("bob", 300, "xx", ",\"facebookId\":1002"), User("cid", 700, "xx", ",\"facebookId\":1003") };
		using (Play play = Player(500, users))
		{
			List<UserRank> friends = null;
			// Only the given Facebook ids count as friends, so cid (1003) is left out and tmp1
			// sits between ann 900 and bob 300.
			LeaderBoardManager.Instance.GetFriendsUsers(0, new List<long> { 1001, 1002 }, -1, false, (list, page) => friends = list);
			Assert.True(Play.Wait(() => friends != null));
			Assert.Equal(new[] { "ann", "tmp1", "bob" }, friends.Select(r => r.Name));
		}
		using (Play play = Player(500, new[] { User("tmp1", 500) }))
		{
			List<UserRank> global = null;
			// A page asked for one user from the start gets tmp1, the only user in this store.
			LeaderBoardManager.Instance.GetGlobalUsers(0, 1, -1, false, (list, page) => global = list);
			Assert.True(Play.Wait(() => global != null));
			Assert.Equal("tmp1", global.Single().Name);
		}
	}

	/// <summary>
	/// tmp1 with 500 is second behind ann's 900, so the rows around it start at place 1 and not
	/// above it.
	/// </summary>
	[Fact]
	public void RanksAroundATopPlayerStartAtTheTop()
	{
		using (Play play = Player(500, new[] { User("tmp1", 500), User("ann", 900) }))
		{
			List<UserRank> ranks = null;
			LeaderBoardManager.ResponseCode code = LeaderBoardManager.ResponseCode.Fail;
			LeaderBoardManager.Instance.GetGlobalUserRanks((list, c) => { ranks = list; code = c; });
			Assert.True(Play.Wait(() => ranks != null));
			Assert.Equal(LeaderBoardManager.ResponseCode.Success, code);
			// The player's own row is labelled "Me", so it is filtered out before comparing the
			// server users' order.
			Assert.Equal(new[] { "ann", "tmp1" }, ranks.Where(r => r.Name != "Me").Select(r => r.Name));
		}
	}

	/// <summary>
	/// FB_USER logs in as id 2000 named Zed with friends 1001 and 1002; cid (1003) is no friend and
	/// must not be listed.
	/// </summary>
	[Fact]
	public void FacebookLoginShowsFriendsByScoreAndLinksTheServerUserUntilLogout()
	{
		string[] users = { User("tmp1", 100), User("ann", 900, "xx", ",\"facebookId\":1001"),
			User("bob", 300, "xx", ",\"facebookId\":1002"), User("cid", 700, "xx", ",\"facebookId\":1003") };
		using (LocalServer server = new LocalServer())
		using (Play play = Player(500, users, Network(server), "FB_USER=2000:Zed", "FB_FRIENDS=1001,1002"))
		{
			Assert.True(Play.Wait(() => TestNetworckConnetion.isConnected));
			play.Do("wait 1\nsend Game OnRankingWindow\nwait 1\nsend RankingWindow Login");
			// Zed's 500 lands second between ann 900 and bob 300, and row 4 stays empty.
			Assert.True(Play.Wait(() => Row(2) == "Zed 500 m *"));
			Assert.Equal(new[] { "ann 900 m", "bob 300 m", null }, new[] { 1, 3, 4 }.Select(Row));
			// Logging in creates or finds a server user by Facebook id; the id is stored as a
			// long, hence 2000L.
			ParseUser me = Server("facebookId", 2000L);
			Assert.Equal(me.ObjectId, ParseUser.CurrentUser.ObjectId);
			// The new user carries the Facebook name, the Graph picture URL, the device's country
			// and the local best of 500.
			Assert.Equal(new object[] { "Zed", "http://graph.facebook.com/2000/picture", SaveManager.Instance.Country, 500L },
				new[] { "name", "picture", "country", "score" }.Select(key => me[key]));
			// The temp user is kept and flagged, so logging out can return to it.
			Assert.Equal(true, Server("username", "tmp1")["fbLogged"]);

			play.Do("send RankingWindow Logout");
			// After logout the current user is tmp1 again and the friends tab shows the logged-out
			// "Player" row.
			Assert.True(Play.Wait(() => ParseUser.CurrentUser != null && ParseUser.CurrentUser.Username == "tmp1" && Row(1) == "Player 500 m *"));
			// tmp1's server score started at 100 and must reach the local 500 by the end.
			Assert.True(Play.Wait(() => Convert.ToInt32(Server("username", "tmp1")["score"]) == 500));
			Assert.True(Play.Shown("LoginButton") && !Play.Shown("LogoutButton"));
		}
	}

	/// <summary>
	/// No FB_USER is set here, so the login does not complete and the window must drop back to
	/// logged out.
	/// </summary>
	[Fact]
	public void CancelledLoginLeavesTheWindowLoggedOutAndFree()
	{
		using (Play play = Player(500, new[] { User("tmp1", 500) }))
		{
			play.Do("wait 1\nsend Game OnRankingWindow\nwait 1\nsend RankingWindow Login\nwait 1");
			Assert.False(FB.IsLoggedIn || RankingWindow.loginProcess);
			Assert.True(Play.Shown("LoginButton"));
			Assert.Equal("Player 500 m *", Row(1));
		}
	}

	/// <summary>
	/// The first BuySkin 2 only logs in; each later one invites the two friends, giving "2 / 3" and
	/// then a total of 4, which passes 3, selects skin 2 and unlocks its achievement.
	/// </summary>
	[Fact]
	public void ShopLogsInAndItsInvitesAddUpUntilThreeUnlockSkin2()
	{
		using (Play play = Player(500, new[] { User("tmp1", 100) }, "FB_USER=2000:Zed", "FB_FRIENDS=1001,1002"))
		{
			play.Do("wait 1\nshow ShopWindow\nsend ShopManager BuySkin 2");
			Assert.True(FB.IsLoggedIn);
			// Waits until the server user for id 2000 has been created and given its name.
			Assert.True(Play.Wait(() => Server("facebookId", 2000L) != null && Server("facebookId", 2000L).ContainsKey("name")));
			play.Do("send ShopManager BuySkin 2\nwait 1");
			Assert.Equal("2 / 3", Play.Get<Text>("InvitedFriends").text);
			Assert.Equal(0, ShopManager.main.choosenSkin);
			play.Do("send ShopManager BuySkin 2\nwait 1");
			Assert.Equal(4, PlayerPrefs.GetInt("invited_friends_count"));
			Assert.Equal(2, ShopManager.main.choosenSkin);
			Assert.Contains("ACHIEVEMENT_ID_PLACEHOLDER", GooglePlayManager.instance.unlocked);
		}
	}
}
