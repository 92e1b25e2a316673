/*
 * Builds leaderboard pages from Parse user records for three tabs (all players, players in the
 * player's country, and Facebook friends), fetching a window of up to 80 rows around a requested
 * rank, numbering them consecutively and serving them to callers four at a time. Task
 * continuations hand their results back to Unity's Update through shared flags (downloadPic,
 * _getMe, _loggedOut), a locked action queue and the locked _getResults list. After a fetch, an
 * Internal method replaces its tab's cache, sets tabState and lastAction and raises downloadPic.
 * Update then starts one picture download per cached row, and once every row has finished,
 * lastAction calls the public Get method again with the computed page so the answer comes from the
 * cache. Facebook login changes link the Parse user to Facebook and copy profile fields, logout
 * signs back in as a temporary user, and the best score is kept in SPlayerPrefs and pushed to the
 * user's "score" field only when it is higher.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Parse;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Unity component reached through the static Instance property; every cache and flag below belongs
/// to this one object and is shared between Update and the task continuations.
/// </summary>
public class LeaderBoardManager : MonoBehaviour
{
	private const int kParseQuerySize = 200;

	/// <summary>
	/// Actions queued by a continuation run in Update, one per frame; all access goes through
	/// lock(queue) because the continuation and Update both touch it.
	/// </summary>
	Queue<System.Action> queue = new Queue<System.Action>();
	/// <summary>
	/// UI texts that show "0"/"1" progress and elapsed milliseconds for the global query and for
	/// the picture batch.
	/// </summary>
	public Text loadingProgress, loadingTimer, timePicProgress, timePicInterval;
	/// <summary>
	/// time marks when the global query started and timePic when the current picture batch started;
	/// both are used for the millisecond readouts.
	/// </summary>
	DateTime time, timePic; 

	public EventHandler FacebookMeLogin;
	/// <summary>
	/// Invoked directly once the Parse user has been refreshed after a login or logout, so it must
	/// be assigned before the Facebook login state changes.
	/// </summary>
	public System.Action whenUpdatedWithFB;

	private static string appKey = "YOUR_PARSE_APPLICATION_ID";
	private static string javaKey = "YOUR_PARSE_CLIENT_KEY";

	#region Private fields

	/// <summary>
	/// Volatile because task continuations replace it while Update and the main-thread methods read
	/// it.
	/// </summary>
	private volatile ParseUser _parseUser;
	/// <summary>
	/// Highest score known to be pending a push. It starts at -1 in Awake, so the first SendRankOf
	/// with any non-negative score passes the check.
	/// </summary>
	private int _rankToPush;
	/// <summary>
	/// Tells ProcessPushingRank to copy _rankToPush into local storage on its next run.
	/// </summary>
	private bool _isLocalSave;
	/// <summary>
	/// Set by the Facebook login continuation; Update clears it and requests the Facebook profile.
	/// </summary>
	private bool _getMe;
	/// <summary>
	/// Set when Facebook reports a logout; Update clears it and starts LoggedOutHandler.
	/// </summary>
	private bool _loggedOut;

	private readonly System.TimeSpan kPushRankInterval = new System.TimeSpan(0, 15, 0);

	private int _myGlobalIndex = -1;
	private int _myLocalIndex = -1;

	/// <summary>
	/// Each *UsersCache holds the current fetched window for one tab, in rank order; a fetch
	/// replaces the whole list instead of merging into it.
	/// </summary>
	private List<UserRank> _friendsCache = new List<UserRank>();
	private List<UserRank> _globalsCache = new List<UserRank>();
	private List<UserRank> _globalUsersCache = new List<UserRank>();
	private List<UserRank> _localUsersCache = new List<UserRank>();
	private List<UserRank> _friendsUsersCache = new List<UserRank>();

	/// <summary>
	/// first/last ranks are the Rank values of the first and last cached rows and decide whether a
	/// requested start is already cached; the max values keep the largest count passed in.
	/// </summary>
	private int firstGlobalRank = 0, lastGlobalRank = 0, maxGlobalRank = 0, maxLocalRank = 0;
	private int firstLocalRank = 0, lastLocalRank = 0, firstFriendsRank, lastFriendsRank;
	private int maxFriendsRank;
	
	private int _myGlobalRankPos = -1;
	private int _myLocalRankPos = -1;

	/// <summary>
	/// Index of the player's own row inside each cache, used to choose the page to show when showMe
	/// is set.
	/// </summary>
	private int _myPoseInGlobalCache = -1;
	private int _myPoseInLocalCache = -1;
	private int _myPoseInFriendsCache = -1;

	private DateTime _lastPushRankTime;
	private int _globalsCacheOffset;
	private int _globalsCacheSize;

	/// <summary>
	/// The player's own row, built in Start. Its Score is the fallback for GetStorageScore and is
	/// inserted into result lists while Facebook is logged out.
	/// </summary>
	private UserRank _myRank;
	/// <summary>
	/// The tab fetched last; it decides which cache Update downloads pictures for and which count
	/// DownloadPicture compares against.
	/// </summary>
	private TabState tabState;

	/// <summary>
	/// Pending callbacks paired with their result list and code, filled by continuations through
	/// AddToGetResults and drained by ProcessGetResults in Update.
	/// </summary>
	private readonly List<KeyValuePair<System.Action<List<UserRank>, LeaderBoardManager.ResponseCode>,
		KeyValuePair<List<UserRank>, LeaderBoardManager.ResponseCode>>> _getResults =
			new List<KeyValuePair<System.Action<List<UserRank>, LeaderBoardManager.ResponseCode>, KeyValuePair<List<UserRank>, LeaderBoardManager.ResponseCode>>>();
	#endregion

	#region Initializations

	/// <summary>
	/// Main-thread pump: runs one queued job, delivers pending results, starts picture downloads
	/// after a fetch, then handles login and logout follow-ups in that order.
	/// </summary>
	void Update()
	{
		// The lock covers the whole if, so the dequeue and the job both run while the queue is
		// held.
		lock (queue)
		if (queue.Count > 0)
		{
			var job = queue.Dequeue();
			job();
		}
		ProcessGetResults();
		// downloadPic is raised at the end of a fetch. imgDone is reset before the coroutines
		// start because each one counts its own completion against the cache size.
		if (downloadPic)
		{
			timePicProgress.text = "0";
			timePic = DateTime.Now;
			
			if (tabState == TabState.GLOBAL)
			{
				imgDone = 0;
				foreach (var user in _globalUsersCache)
				{
					StartCoroutine(DownloadPicture(user));
				}
				downloadPic = false;
			}
			else if (tabState == TabState.LOCAL)
			{
				imgDone = 0;
				foreach (var user in _localUsersCache)
				{
					StartCoroutine(DownloadPicture(user));
				}
				downloadPic = false;
			}
			else if (tabState == TabState.FRIENDS)
			{
				imgDone = 0;
				foreach (var user in _friendsUsersCache)
				{
					StartCoroutine(DownloadPicture(user));
				}
				downloadPic = false;
			}
		}
		// The profile request is made here and not in the login continuation;
		// UpdateUserWithFacebookInfo receives the result.
		if (_getMe)
		{
			_getMe = false;
			FacebookManager.Instance.GetMe(UpdateUserWithFacebookInfo, null);
		}
		if (_loggedOut)
		{
			_loggedOut = false;
			StartCoroutine(LoggedOutHandler());
		}
	}
	
	/// <summary>
	/// Runs after a Facebook logout. It signs out of Parse, signs in as the temporary account,
	/// raises that account's score if the local score is higher, saves it if anything changed, and
	/// then clears the caches and avatar so the next request fetches again.
	/// </summary>
	IEnumerator LoggedOutHandler()
	{
		Debug.Log("Before Pars Logout, name: " + _parseUser["name"]);
		ParseUser.LogOut();
		Debug.Log("After Pars Logout, name: " + _parseUser["name"]);
		
		// The temporary username is passed as both the username and the password.
		Task<ParseUser> t = ParseUser.LogInAsync(SaveManager.Instance.TempUsername, SaveManager.Instance.TempUsername);
		while (!t.IsCompleted) yield return null;
		
		// On failure the errors are logged and the coroutine stops, so the caches and avatar stay
		// as they were.
		if (t.IsFaulted || t.IsCanceled)
		{
			foreach (var ex in t.Exception.InnerExceptions)
			{
				Debug.LogError(ex.Message);
			}
			yield break;
		}

		Debug.Log("logged in with temp user");
		_parseUser = ParseUser.CurrentUser;

		try
		{
			// The score only ever goes up here. If "score" is missing or cannot be converted, the
			// exception is logged and the method still goes on to the save check.
			if (Convert.ToInt32(_parseUser["score"]) < SaveManager.Instance.Score)
			{
				_parseUser["score"] = SaveManager.Instance.Score;
				_parseUser["fbLogged"] = true;
			}
		}
		catch (Exception ex)
		{
			Debug.LogError(ex.Message);
		}

		
		// IsDirty is false when the score was not raised; either way the caches are cleared
		// because their isMe flags refer to the account that logged out.
		if (_parseUser.IsDirty)
		{
			Task t1 = _parseUser.SaveAsync();
			while (!t1.IsCompleted) yield return null;
			
			if (t1.IsFaulted || t1.IsCanceled)
			{
				if (t1.Exception != null)
				{
					foreach (var ex in t1.Exception.InnerExceptions)
					{
						Debug.LogError(ex.Message);
					}
				}
				yield break;
			}

			Debug.Log("temp user has been updated");
			_globalUsersCache.Clear();
			_localUsersCache.Clear();
			_friendsUsersCache.Clear();
			SaveManager.UserAvatar = null;
			whenUpdatedWithFB();
		}
		else
		{
			_globalUsersCache.Clear();
			_localUsersCache.Clear();
			_friendsUsersCache.Clear();
			SaveManager.UserAvatar = null;
			whenUpdatedWithFB();
		}
	}
	#endregion

	#region Instance
	public static LeaderBoardManager Instance
	{
		get; private set;
	}

	/// <summary>
	/// _rankToPush and _isLocalSave are reset before any Start runs; Instance points to the last
	/// component to awaken.
	/// </summary>
	void Awake()
	{
		_rankToPush = -1;
		_isLocalSave = false;
		Instance = this;
	}

	/// <summary>
	/// Sets up the placeholder "Me" row with FacebookId -1 and the stored score, takes the cached
	/// Parse user, and reacts to Facebook login changes.
	/// </summary>
	void Start()
	{
		_myRank = new UserRank();
		_myRank.FacebookId = -1;
		_myRank.Name = "Me";
		_myRank.Score = GetStorageScore();
		_parseUser = ParseUser.CurrentUser;

		var fbInstance = FacebookManager.Instance;
		fbInstance.LoginStateChanged += (sender, args) =>
		{
			if (fbInstance.IsLoggedIn)
			{
				// When the current Parse user is the temporary account, it is marked fbLogged and
				// saved before linking. The filtered global and local queries used while Facebook
				// is logged in leave out fbLogged records, so this account drops out of those
				// lists.
				if (_parseUser.Username == SaveManager.Instance.TempUsername)
				{
					_parseUser["fbLogged"] = true;
					_parseUser.SaveAsync().ContinueWith(t =>
						{
							if (t.IsCanceled || t.IsFaulted)
							{
								foreach (var ex in t.Exception.InnerExceptions)
								{
									Debug.LogError("Error: " + ex.Message);
								}
							}
							else
							{
								LoginParseWithFB(fbInstance);
							}
						});
				}
				else
				{
					LoginParseWithFB(fbInstance);
				}
			}
			else
			{
				Debug.Log("Logged out");
				_loggedOut = true;
			}
		};
	}

	/// <summary>
	/// Signs into Parse with the Facebook id and token. On success it stores the user and raises
	/// _getMe so that Update fetches the profile; a faulted login leaves _parseUser unchanged.
	/// </summary>
	private void LoginParseWithFB(FacebookManager fbInstance)
	{
		Debug.Log("trying to login into parse using facebook");
		Task<ParseUser> t = ParseFacebookUtils.LogInAsync(fbInstance.UserId, fbInstance.AccessToken,
			DateTime.Now);
		t.ContinueWith(tPFLogin =>
		{
			if (tPFLogin.IsFaulted)
				return;
			_parseUser = tPFLogin.Result;
			Debug.Log("GetMe in Start LBM");
			_getMe = true;
		});
	}

	/// <summary>
	/// Copies Facebook data into the Parse user: the name, the picture only when it is non-empty,
	/// the Facebook id, the country, and the score only if the local one is higher. It saves only
	/// when a field changed, and RankingWindow.loginProcess is cleared on both paths.
	/// </summary>
	private void UpdateUserWithFacebookInfo(FacebookUser user)
	{
		Debug.Log("UpdateUser with FB info START");
		var p = _parseUser;
		if (p == null)
			return;
		Debug.Log("User name: " + user.Name);
		if (!p.ContainsKey("name") || p["name"] as string != user.Name)
		{
			p["name"] = user.Name;
			Debug.Log("new name: " + user.Name);
		}
		if (!p.ContainsKey("picture") || p["picture"] as string != user.Picture)
		{
			if (user.Picture != string.Empty)
			{
				p["picture"] = user.Picture;
			}
		}
		// The cast unboxes, so it needs the stored value to be a boxed long.
		if (!p.ContainsKey("facebookId") || (long)(p["facebookId"]) != user.FacebookId)
		{
			p["facebookId"] = user.FacebookId;
		}
		if (!p.ContainsKey("country") || p["country"] as string != user.Name)
		{
			p["country"] = SaveManager.Instance.Country;
		}
		if (!p.ContainsKey("score") || Convert.ToInt32(p["score"]) < SaveManager.Instance.Score)
		{
			p["score"] = SaveManager.Instance.Score;
		}

		if (p.IsDirty)
		{
			// The continuation does not look at the task's status before updating the caches and
			// calling whenUpdatedWithFB.
			p.SaveAsync().ContinueWith(t =>
			{
				RankingWindow.loginProcess = false;
				Debug.Log("current user updated with fb info");

				whenUpdatedWithFB();
				_globalUsersCache.Clear();
				_localUsersCache.Clear();
				// The local "me" row in the friends cache takes the Facebook name.
				var myRank = _friendsUsersCache.Find(ur => ur.isMe);
				if (myRank != null)
				{
					myRank.Name = user.Name;
				}
				// Removes the friend row carrying this user's Facebook id so the player appears
				// once; when Find returns null, Remove does nothing.
				_friendsUsersCache.Remove(_friendsUsersCache.Find(ur => user.FacebookId == ur.FacebookId));
			});
		}
		else
		{
			RankingWindow.loginProcess = false;
		}
	}
	#endregion

	#region Friends
	/// <summary>
	/// Serves four friend rows from the cache or starts a fetch. A single cached row (the player
	/// alone) is returned at once with the saved avatar. With showMe, the player's page is served
	/// when start lies within the cached ranks. A page inside the cache is sliced, page -1 fetches
	/// from start, and a page past the end fetches from the next rank. Example: 10 cached rows give
	/// 2.5 pages, so page 2 returns rows 8–9 and page 3 starts a fetch.
	/// </summary>
	public void GetFriendsUsers(int start, List<long> friendsID, int page = -1, bool showMe = false, Action<List<UserRank>, int> action = null)
	{
		Debug.Log(string.Format("GetGlobalUsers: start = {0}  page = {1}  showMe = {2}", start, page, showMe));
		Debug.Log("Current page: " + page + "  all pages: " + (_globalUsersCache.Count/4));
		Debug.Log("max rank: " + lastGlobalRank);

		// Keeps the largest friend-list size seen.
		maxFriendsRank = friendsID.Count > maxFriendsRank ? friendsID.Count : maxFriendsRank;
		
		Debug.Log("friendsID: " + friendsID);

		if (_friendsUsersCache.Count == 1)
		{
			// Then we have only one me record
			_friendsUsersCache[0].Image = SaveManager.UserAvatar;
			action(_friendsUsersCache, 0);
		}
		else
		{
			if (showMe)
			{
				if (_friendsUsersCache.Count > 0)
				{
					Debug.Log("first score: " + firstFriendsRank + "  last score: " + lastFriendsRank);
					// Equivalent to firstFriendsRank <= start <= lastFriendsRank.
					if ((start > firstFriendsRank && start < lastFriendsRank) || ((start == firstFriendsRank) || (start == lastFriendsRank)))
					{
						// Integer division picks the page that holds the player: position 9 gives
						// page 2, which is rows 8–11.
						int tempPage = _myPoseInFriendsCache / 4;
						Debug.Log("temp page " + tempPage);
						action(_friendsUsersCache.Skip(tempPage * 4).Take(4).ToList(), tempPage);
						return;
					}
				}
				InternalGetFriendsUsers(start, showMe, friendsID, action);
				return;
			}

			// The float division counts a partial last page, so 10 rows accept pages 0, 1 and 2.
			if (page >= 0 && page < (float)_friendsUsersCache.Count / 4)
			{
				Debug.Log("page>=0");
				if (_friendsUsersCache.Count > 0)
				{
					Debug.Log("_friendsUsersCache.Count > 0");
					if ((float)_friendsUsersCache.Count / 4 > page)
					{
						Debug.Log("friends users count: " + _friendsUsersCache.Count + " page: " +
						          page);
						action(
							_friendsUsersCache.Skip(page*4).Take(4)
								.ToList(), page);
						return;
					}
				}
			}
			if (page == -1)
			{
				InternalGetFriendsUsers(start, showMe, friendsID, action);
			}
			if (page >= (float)_friendsUsersCache.Count / 4)
			{
				// Continues one rank past the cached window, capped at the number of friends.
				int nextStart = Math.Min(friendsID.Count, lastFriendsRank + 1);
				Debug.Log("new start: " + nextStart + "  count: " + friendsID.Count);
				InternalGetFriendsUsers(nextStart, showMe, friendsID, action);
			}
		}
	}

	/// <summary>
	/// Fetches up to 80 records by ORing a facebookId match per friend, skipping to 40 before
	/// start, then sorts by score. It places the player's own row among them and numbers the rows.
	/// The result replaces the friends cache, and lastAction is set so the page is served once
	/// pictures arrive. With no friend ids, only the player's row is cached, with rank 1.
	/// </summary>
	public void InternalGetFriendsUsers(int start, bool showMe = false, List<long> friendsID = null, Action<List<UserRank>, int> action = null)
	{
		ParseQuery<ParseUser> firstQuery = ParseUser.Query;

		Debug.Log("friendsId count: " + friendsID.Count);
		if (friendsID.Count > 0)
		{
			foreach (var fid in friendsID)
			{
				var tempQuery = ParseUser.Query.OrderByDescending("score").WhereEqualTo("facebookId", fid);
				firstQuery = firstQuery.Or(tempQuery);
			}
			const int kCount = 80;
			firstQuery.Skip(Math.Max(0, start - 40)).Limit(kCount)
				.FindAsync()
				.ContinueWith(t =>
				{
					if (t.IsCanceled || t.IsFaulted)
					{
						foreach (var ex in t.Exception.InnerExceptions)
						{
							Debug.LogError("Error: " + ex.Message);
						}
						return;
					}
					else
					{
						Debug.Log("first query count: " + t.Result.ToList().Count);

						var firstList = t.Result.ToList();
						var ranks = new List<UserRank>();
						firstList.ForEach(info =>
						{
							ranks.Add(RetrieveUserRankData(info));
						});
						ranks = ranks.OrderByDescending(ur => ur.Score).ToList();

						// First and Last throw on an empty result, which ends the continuation
						// before downloadPic is raised.
						var firstUser = ranks.First();
						var lastUser = ranks.Last();

						Debug.Log("my score: " + SaveManager.Instance.Score);
						Debug.Log("first name and score: " + firstUser.Name + " " + firstUser.Score);
						Debug.Log("last name and score: " + lastUser.Name + " " + lastUser.Score);

						// checking and setting my values
						UserRank myRank = new UserRank();

						if (_parseUser != null)
						{
							myRank.Name = _parseUser["name"] as string;
							myRank.Score = SaveManager.Instance.Score;
							myRank.Country = SaveManager.Instance.Country;
							// Drops any earlier "me" row; the cache is replaced below in any case.
							_friendsUsersCache.Remove(_friendsUsersCache.Find(ur => ur.isMe));
							myRank.isMe = true;
						}
						else
						{
							myRank.Name = SaveManager.Instance.Name;
							myRank.Score = SaveManager.Instance.Score;
							myRank.Country = SaveManager.Instance.Country;
							_friendsUsersCache.Remove(_friendsUsersCache.Find(ur => ur.isMe));
							myRank.isMe = true;
						}

						int myPose = -1;
						int myScore = SaveManager.Instance.Score;
						// The player is inserted only when their score lies within the fetched
						// range, just before the first lower score, so ties rank the player after
						// equal scores. Example: scores 50, 40, 30 with mine 40 give index 2,
						// producing 50, 40, me, 30.
						if (myScore <= firstUser.Score && myScore >= lastUser.Score)
						{
							myPose =
								ranks.FindIndex(
									rank => rank.Score < myRank.Score);
							Debug.Log("my index: " + myPose);
							if (myPose < 0)
							{
								_myPoseInFriendsCache = ranks.Count;
								ranks.Insert(ranks.Count, myRank);
							}
							else
							{
								_myPoseInFriendsCache = myPose;
								ranks.Insert(myPose, myRank);
							}
						}

						// Rows are numbered upward from max(1, start - 40); start 45 numbers them
						// from 5, and start 10 numbers them from 1.
						int tempRank = Math.Max(1, start - 40);
						foreach (var rank in ranks)
						{
							rank.Rank = tempRank;
							tempRank++;
						}
						firstFriendsRank = ranks.First().Rank;
						lastFriendsRank = ranks.Last().Rank;
		
						// Finds the row ranked start. If it is absent the index is -1, and -1/4
						// truncates to page 0.
						int index = ranks.FindLastIndex(r1 => r1.Rank == start);
						int nextPage = index/4;
						if (showMe)
						{
							// With showMe, the position used later to choose the page becomes the
							// row ranked start, not the inserted player row.
							_myPoseInFriendsCache = index;
						}

						Debug.Log("next page: " + nextPage + " index1: " + index);

						ranks.Last().isLast = true;
						_friendsUsersCache = ranks;
						tabState = TabState.FRIENDS;
						// Called by DownloadPicture once every picture in this cache has finished;
						// it re-enters GetFriendsUsers with the computed page so the answer comes
						// from the cache.
						lastAction = () =>
						{
							GetFriendsUsers(start, friendsID, nextPage, showMe, action);
						};
					}
					downloadPic = true;
				});
		}
		else
		{
			// No friends: the player's own row is appended as rank 1, and the replay asks for page
			// 0, which GetFriendsUsers returns directly when it is the only cached row.
			firstFriendsRank = 1;
			lastFriendsRank = 1;
			UserRank myRank = new UserRank();
			if (_parseUser != null)
			{
				myRank.Name = _parseUser["name"] as string;
			}
			else
			{
				myRank.Name = SaveManager.Instance.Name;
			}
			Debug.Log("My name is: " + myRank.Name);
			myRank.Score = SaveManager.Instance.Score;
			myRank.Country = SaveManager.Instance.Country;
			myRank.Rank = 1;
			_friendsUsersCache.Remove(_friendsUsersCache.Find(ur => ur.isMe));
			myRank.isMe = true;
			myRank.isLast = true;
			_friendsUsersCache.Add(myRank);
			tabState = TabState.FRIENDS;
			lastAction = () =>
			{
				GetFriendsUsers(start, friendsID, 0, showMe, action);
			};

			downloadPic = true;
		}
	}

	#endregion

	#region Good methods

	/// <summary>
	/// Looks up records by Facebook id. While Facebook is logged out, the local "me" row is added,
	/// and the callback is handed to Update through AddToGetResults.
	/// </summary>
	public void GetUserRanks(List<long> userFBIndexes, Action<List<UserRank>, ResponseCode> getItemsCallback)
	{
		InternalGetUserRanks(userFBIndexes, (list, code) =>
		{
			if (!FacebookManager.Instance.IsLoggedIn)
			{
				UpdateRanksCacheWithLocalMe(ref list);
			}
			AddToGetResults(list, code, getItemsCallback);
		});
	}

	private static string ParseRequest(string request)
	{
		return string.Empty;
	}

	/// <summary>
	/// ORs one facebookId query per id and sorts the rows by ascending score, with more recently
	/// updated rows first among ties. On a fault the callback gets an empty list and Fail; it is
	/// called from the continuation.
	/// </summary>
	private void InternalGetUserRanks(IEnumerable<long> userFBIndexes, Action<List<UserRank>, ResponseCode> getItemsCallback)
	{
		ParseQuery<ParseUser> firstQuery = new ParseQuery<ParseUser>();

		List<UserRank> response = new List<UserRank>();

		foreach (var fbIndex in userFBIndexes)
		{
			var tempQuery = ParseUser.Query.WhereEqualTo("facebookId", fbIndex);
			firstQuery = firstQuery.Or(tempQuery);
		}

		firstQuery.FindAsync().ContinueWith(t =>
		{
			if (t.IsFaulted)
			{
				getItemsCallback(response, ResponseCode.Fail);
				return;
			}

			var rankInfo = t.Result;
			rankInfo.ToList().ForEach(parseUser => response.Add(RetrieveUserRankData(parseUser)));

			response = response.OrderBy(r => r.Score)
				.ThenByDescending(r => r.UpdatedTime.Ticks)
				.ToList();

			getItemsCallback(response, ResponseCode.Success);
		});
	}

	public void ClearTabs()
	{
	}

	#endregion

	#region Memory Score Caching/Paging
	/// <summary>
	/// Same paging rules as GetFriendsUsers, for the global cache. ParseUser.CurrentUser must be
	/// non-null because the first log line reads its fields.
	/// </summary>
	public void GetGlobalUsers(int start, int count, int page = -1, bool showMe = false, Action<List<UserRank>, int> action = null)
	{
		Debug.Log("Start get GLOBAL users");

		Debug.Log("current username: " + ParseUser.CurrentUser.Username + "  current name: " + ParseUser.CurrentUser["name"]);
		Debug.Log(string.Format("GetGlobalUsers: start = {0}  page = {1}  showMe = {2}", start, page, showMe));
		Debug.Log("Current page: " + page + "  all pages: " + (_globalUsersCache.Count/4));
		Debug.Log("max rank: " + lastGlobalRank);

		// Keeps the largest count passed in.
		maxGlobalRank = count > maxGlobalRank ? count : maxGlobalRank;
		if (showMe)
		{
			if (_globalUsersCache.Count > 0)
			{
				Debug.Log("first score: " + firstGlobalRank + "  last score: " + lastGlobalRank);
				// Equivalent to firstGlobalRank <= start <= lastGlobalRank.
				if ((start > firstGlobalRank && start < lastGlobalRank) || ((start == firstGlobalRank) || (start == lastGlobalRank)))
				{
					int tempPage = _myPoseInGlobalCache / 4;
					Debug.Log("temp page " + tempPage);
					action(_globalUsersCache.Skip(tempPage * 4).Take(4).ToList(), tempPage);
					return;
				}
			}
			InternalGetGlobalUsers(start, count, page, showMe, action);
			return;
		}

		if (page >= 0 && page < (float)_globalUsersCache.Count / 4)
		{
			Debug.Log("page>=0");
			if (_globalUsersCache.Count > 0)
			{
				Debug.Log("_globalUsersCache.Count > 0");
				if ((float)_globalUsersCache.Count / 4 > page)
				{
					Debug.Log("global users count: " + _globalUsersCache.Count + " page: " + page);
					action(_globalUsersCache.Skip(page * 4).Take(4).ToList(), page);
					return;
				}
			}
		}
		if (page == -1)
		{
			// A first-time request ignores the given start and fetches from four ranks above the
			// cached window, clamped at 0; firstGlobalRank 41 gives start 37, and an empty window
			// (0) gives 0.
			start = Math.Max(0, firstGlobalRank - 4);
			InternalGetGlobalUsers(start, count, page, showMe, action);
		}
		if (page >= (float)_globalUsersCache.Count / 4)
		{
			// The next window begins one rank past the current one and never beyond count.
			int nextStart = Math.Min(count, lastGlobalRank + 1);
			Debug.Log("new start: " + nextStart + "  count: " + count);
			InternalGetGlobalUsers(nextStart, count, page, showMe, action);
		}
	}

	/// <summary>
	/// Same paging rules as GetGlobalUsers, applied to the country cache and its own first/last
	/// ranks.
	/// </summary>
	public void GetLocalUsers(int start, int count, int page = -1, bool showMe = false, Action<List<UserRank>, int> action = null)
	{
		Debug.Log("Start get LOCAL users");

		Debug.Log(string.Format("GetLocalUsers: start = {0}  page = {1}  showMe = {2}", start, page, showMe));
		Debug.Log("Current page: " + page + "  all pages: " + (_localUsersCache.Count/4));
		Debug.Log("max rank: " + lastLocalRank);

		maxLocalRank = count > maxLocalRank ? count : maxLocalRank;
		if (showMe)
		{
			if (_localUsersCache.Count > 0)
			{
				Debug.Log("first rank: " + firstLocalRank + "  last rank: " + lastLocalRank);
				if ((start > firstLocalRank && start < lastLocalRank) || ((start == firstLocalRank) || (start == lastLocalRank)))
				{
					int tempPage = _myPoseInLocalCache / 4;
					Debug.Log("temp page " + tempPage);
					action(_localUsersCache.Skip(tempPage * 4).Take(4).ToList(), tempPage);
					return;
				}
			}
			InternalGetLocalUsers(start, count, page, showMe, action);
			return;
		}
		
		if (page >= 0 && page < (float)_localUsersCache.Count / 4)
		{
			Debug.Log("page>=0");
			if (_localUsersCache.Count > 0)
			{
				Debug.Log("_localUsersCache.Count > 0");
				if ((float)_localUsersCache.Count / 4 > page)
				{
					Debug.Log("local users count: " + _localUsersCache.Count + " page: " + page);
					action(_localUsersCache.Skip(page * 4).Take(4).ToList(), page);
					return;
				}
			}
		}
		if (page == -1)
		{
			// As in the global tab, page -1 fetches from four ranks above the cached local window,
			// clamped at 0.
			start = Math.Max(0, firstLocalRank - 4);
			InternalGetLocalUsers(start, count, page, showMe, action);
		}
		if (page >= (float)_localUsersCache.Count / 4)
		{
			int nextStart = Math.Min(count, lastLocalRank + 1);
			Debug.Log("new start: " + nextStart + "  count: " + count);
			InternalGetLocalUsers(nextStart, count, page, showMe, action);
		}
	}

	/// <summary>
	/// Fetches up to 80 records ordered by score, starting 40 before start. While Facebook is
	/// logged in, records flagged fbLogged are excluded. The rows are numbered, the global cache is
	/// replaced, the player's position is noted, and lastAction is set to serve the page after the
	/// pictures download.
	/// </summary>
	private void InternalGetGlobalUsers(int start, int count, int page = -1, bool showMe = false, Action<List<UserRank>, int> action = null)
	{
		Debug.Log("Start INTERNAL get GLOBAL users");
		try
		{
			string name = string.Empty;
			if (ParseUser.CurrentUser != null)
			{
				name = ParseUser.CurrentUser.Username;
			}
			else
			{
				name = SaveManager.Instance.TempUsername;
			}

			const int kCount = 80;
			Debug.Log("Going to call 'getUsers', start = " + start);
			Debug.Log("username: " + name + "  score: " + SaveManager.Instance.Score);

			ParseQuery<ParseUser> users = ParseUser.Query;
			var filteredUsers = users.OrderByDescending("score").WhereNotEqualTo("fbLogged", true);
			// When Facebook is logged out, t is replaced below by an unfiltered query, so that
			// task is the one awaited.
			var t = filteredUsers.Skip(Math.Max(0, start - 40)).Limit(kCount).FindAsync();

			if (!FB.IsLoggedIn)
			{
				t = users.OrderByDescending("score").Skip(Math.Max(0, start - 40)).Limit(kCount).FindAsync();
			}

			// Progress text and timer are reset before waiting; the elapsed time is shown when the
			// continuation's job runs in Update.
			loadingProgress.text = "0";
			time = DateTime.Now;
			t.ContinueWith(tWhole =>
			{
				if (tWhole.IsCanceled || tWhole.IsFaulted)
				{
					foreach (var ex in tWhole.Exception.InnerExceptions)
					{
						Debug.LogError("Error: " + ex.Message);
					}
					return;
				}
				else
				{
					var tPWhole = System.DateTime.Now;
					var milis = (int)(tPWhole - time).TotalMilliseconds;
					// The UI update is queued for Update instead of being run in the continuation.
					lock (queue)
					queue.Enqueue(() =>
					{
						loadingProgress.text = "1";
						loadingTimer.text = milis.ToString();
					});
					Debug.Log("first query count: " + tWhole.Result.ToList().Count);

					var firstList = tWhole.Result.ToList();
					var ranks = new List<UserRank>();

					firstList.ForEach(info =>
					{
						ranks.Add(RetrieveUserRankData(info));
					});

					ranks = ranks.OrderByDescending(ur => ur.Score).ToList();

					var firstUser = ranks.First();
					var lastUser = ranks.Last();

					Debug.Log("my score: " + SaveManager.Instance.Score);
					Debug.Log("first name and score: " + firstUser.Name + " " + firstUser.Score);
					Debug.Log("last name and score: " + lastUser.Name + " " + lastUser.Score);

					// The player's row is the one RetrieveUserRankData marked isMe; -1 if the
					// player is not in this window.
					int index = ranks.FindLastIndex(r1 => r1.isMe);
					int nextPage = index / 4;

					int tempRank = Math.Max(1, start - 40);
					foreach (var rank in ranks)
					{
						rank.Rank = tempRank;
						tempRank++;
					}
					firstGlobalRank = ranks.First().Rank;
					lastGlobalRank = ranks.Last().Rank;

					// The stored position changes when the player was found, or when showMe is set
					// even if the index is -1.
					if (showMe || index >= 0)
					{
						_myPoseInGlobalCache = index;
					}
					
					// The page handed to lastAction is the one holding the row ranked start; a
					// missing row gives index -1, which truncates to page 0.
					int index1 = ranks.FindIndex(ur => ur.Rank == start);
					nextPage = index1 / 4;

					Debug.Log("next page: " + nextPage + " index1: " + index);

					ranks.Last().isLast = true;
					_globalUsersCache = ranks;
					tabState = TabState.GLOBAL;
					lastAction = () =>
					{
						GetGlobalUsers(start, count, nextPage, showMe, action);
					};
				}
				downloadPic = true;
			});
		}
		catch (Exception ex)
		{
			Debug.LogError(ex.Message);
		}
	}

	/// <summary>
	/// Country version of InternalGetGlobalUsers, filtered on the saved country. With showMe, it
	/// also moves the player's row below any rows with the same score.
	/// </summary>
	private void InternalGetLocalUsers(int start, int count, int page = -1, bool showMe = false, Action<List<UserRank>, int> action = null)
	{
		Debug.Log("Start INTERNAL get LOCAL users");

		const int kCount = 80;

		Debug.Log("Going to call 'getUsers', start = " + start);
		Debug.Log("username: " + SaveManager.Instance.TempUsername + "  score: " + SaveManager.Instance.Score);

		ParseQuery<ParseUser> users = ParseUser.Query;

		//local
		var filteredUsers = users.OrderByDescending("score").WhereNotEqualTo("fbLogged", true)
			.WhereEqualTo("country", SaveManager.Instance.Country);

		var t = filteredUsers.Skip(Math.Max(0, start - 40)).Limit(kCount).FindAsync();

		if (!FB.IsLoggedIn)
		{
			t = users.OrderByDescending("score").WhereEqualTo("country", SaveManager.Instance.Country)
				.Skip(Math.Max(0, start - 40)).Limit(kCount).FindAsync();
		}
		t.ContinueWith(tWhole =>
		{
			if (tWhole.IsCanceled || tWhole.IsFaulted)
			{
				foreach (var ex in tWhole.Exception.InnerExceptions)
				{
					Debug.LogError("Error: " + ex.Message);
				}
				return;
			}
			else
			{
				Debug.Log("first query count: " + tWhole.Result.ToList().Count);

				var firstList = tWhole.Result.ToList();
				var ranks = new List<UserRank>();

				firstList.ForEach(info =>
				{
					ranks.Add(RetrieveUserRankData(info));
				});

				ranks = ranks.OrderByDescending(ur => ur.Score).ToList();

				var firstUser = ranks.First();
				var lastUser = ranks.Last();

				Debug.Log("my score: " + SaveManager.Instance.Score);
				Debug.Log("first name and score: " + firstUser.Name + " " + firstUser.Score);
				Debug.Log("last name and score: " + lastUser.Name + " " + lastUser.Score);

				// checking and setting my values
				var myRank = ranks.Find(ur => ur.isMe);
				Debug.Log("my pose in local cache: " + _myPoseInLocalCache);

				var index = ranks.FindLastIndex(r1 =>  r1.isMe);
				var nextPage = index/4;
				// Swaps the player's row down past following rows with equal scores, making it the
				// last of the tie. Example: 50, me(40), 40, 30 becomes 50, 40, me, 30 with index
				// 2.
				if (index >= 0 && index < ranks.Count - 1 && showMe)
				{
					while (index < ranks.Count - 1 && ranks.ElementAt(index + 1).Score == myRank.Score)
					{
						Debug.Log("moving on top");
						var temp = ranks.ElementAt(index + 1);
						ranks[index + 1] = myRank;
						ranks[index] = temp;
						index += 1;
					}
				}

				int tempRank = Math.Max(1, start - 40);
				foreach (var rank in ranks)
				{
					rank.Rank = tempRank;
					tempRank++;
				}
				firstLocalRank = ranks.First().Rank;
				lastLocalRank = ranks.Last().Rank;

				// Unlike the global tab, the position is stored only with showMe and when the
				// player was found.
				if ((showMe && index >= 0))
				{
					_myPoseInLocalCache = index;
				}
		
				int index1 = ranks.FindIndex(ur => ur.Rank == start);
				nextPage = index1/4;

				Debug.Log("next page: " + nextPage + " index1: " + index);

				ranks.Last().isLast = true;
				_localUsersCache = ranks;
				
				tabState = TabState.LOCAL;
				// Ranks start at 1, so a start of 0 is raised to 1. Otherwise the replayed showMe
				// check in GetLocalUsers would find start below firstLocalRank and fetch again.
				if (start == 0) start++;
				lastAction = () =>
				{
					GetLocalUsers(start, count, nextPage, showMe, action);
				};
			}
			downloadPic = true;
		});
	}

	/// <summary>
	/// Fetches the top 80 records (filtered as in InternalGetGlobalUsers), numbers them from 1,
	/// replaces the global cache, and serves page 0 from it directly. No picture download starts
	/// and lastAction stays unchanged.
	/// </summary>
	public void GoToGlobalTop(Action<List<UserRank>, int> action = null)
	{
		const int kCount = 80;

		ParseQuery<ParseUser> users = ParseUser.Query;

		var filteredUsers = users.OrderByDescending("score").WhereNotEqualTo("fbLogged", true);
		var t = filteredUsers.Skip(0).Limit(kCount).FindAsync();

		if (!FB.IsLoggedIn)
		{
			t = users.OrderByDescending("score").Skip(0).Limit(kCount).FindAsync();
		}

		t.ContinueWith(tWhole =>
		{
			if (tWhole.IsCanceled || tWhole.IsFaulted)
			{
				foreach (var ex in tWhole.Exception.InnerExceptions)
				{
					Debug.LogError("Error: " + ex.Message);
				}
			}
			else
			{
				var firstList = tWhole.Result.ToList();
				var ranks = new List<UserRank>();

				firstList.ForEach(info =>
				{
					ranks.Add(RetrieveUserRankData(info));
				});

				ranks = ranks.OrderByDescending(ur => ur.Score).ToList();

				var firstUser = ranks.First();
				var lastUser = ranks.Last();
				Debug.Log("count: " + ranks.Count);
				Debug.Log("my score: " + SaveManager.Instance.Score);
				Debug.Log("first name and score: " + firstUser.Name + " " + firstUser.Score);
				Debug.Log("last name and score: " + lastUser.Name + " " + lastUser.Score);

				int tempRank = 1;
				foreach (var rank in ranks)
				{
					rank.Rank = tempRank;
					tempRank++;
				}
				firstGlobalRank = ranks.First().Rank;
				lastGlobalRank = ranks.Last().Rank;

				var nextPage = 0;

				Debug.Log("next page: " + nextPage);

				_globalUsersCache = ranks;

				// Page 0 is below cache size / 4 whenever the cache has rows, so this call answers
				// from the new cache without another query.
				GetGlobalUsers(0, 0, 0, false, action);
			}
		});
	}

	/// <summary>
	/// Country version of GoToGlobalTop; it replaces the local cache and serves its page 0.
	/// </summary>
	public void GoToLocalTop(Action<List<UserRank>, int> action = null)
	{
		const int kCount = 80;

		ParseQuery<ParseUser> users = ParseUser.Query;

		//local
		var filteredUsers = users.OrderByDescending("score").WhereNotEqualTo("fbLogged", true)
			.WhereEqualTo("country", SaveManager.Instance.Country);

		var t = filteredUsers.Skip(0).Limit(kCount).FindAsync();

		if (!FB.IsLoggedIn)
		{
			t = users.OrderByDescending("score").WhereEqualTo("country", SaveManager.Instance.Country)
				.Skip(0).Limit(kCount).FindAsync();
		}
		t.ContinueWith(tWhole =>
		{
			if (tWhole.IsCanceled || tWhole.IsFaulted)
			{
				foreach (var ex in tWhole.Exception.InnerExceptions)
				{
					Debug.LogError("Error: " + ex.Message);
				}
			}
			else
			{
				var firstList = tWhole.Result.ToList();
				var ranks = new List<UserRank>();

				firstList.ForEach(info =>
				{
					ranks.Add(RetrieveUserRankData(info));
				});

				ranks = ranks.OrderByDescending(ur => ur.Score).ToList();

				var firstUser = ranks.First();
				var lastUser = ranks.Last();
				Debug.Log("count: " + ranks.Count);
				Debug.Log("my score: " + SaveManager.Instance.Score);
				Debug.Log("first name and score: " + firstUser.Name + " " + firstUser.Score);
				Debug.Log("last name and score: " + lastUser.Name + " " + lastUser.Score);

				int tempRank = 1;
				foreach (var rank in ranks)
				{
					rank.Rank = tempRank;
					tempRank++;
				}
				firstLocalRank = ranks.First().Rank;
				lastLocalRank = ranks.Last().Rank;

				var nextPage = 0;

				Debug.Log("next page: " + nextPage);

				_localUsersCache = ranks;
				GetLocalUsers(0, 0, 0, false, action);
			}
		});
	}

	/// <summary>
	/// downloadPic asks Update to start a picture batch, imgDone counts finished downloads in that
	/// batch, and lastAction replays the request that filled the cache.
	/// </summary>
	private bool downloadPic = false;
	private int imgDone = 0;
	private System.Action lastAction;

	/// <summary>
	/// Downloads one row's picture and counts the download as done whether or not it failed. On
	/// success it builds a 50×50 sprite from the texture's lower-left corner, and the player's own
	/// sprite becomes the saved avatar. When the count reaches the current tab's cache size (the
	/// 80th of 80 rows, for example), it records the batch time and calls lastAction.
	/// </summary>
	IEnumerator DownloadPicture(UserRank ur)
	{
		Debug.Log("DownloadPicture has started");

		WWW www = new WWW(ur.Picture);

		yield return www;
		// The cache size is read after the download finishes, so a tab change during the batch
		// changes the count being compared.
		var maxPics = 0;
		if (tabState == TabState.GLOBAL)
		{
			maxPics = _globalUsersCache.Count;
		}
		else if (tabState == TabState.LOCAL)
		{
			maxPics = _localUsersCache.Count;
		}
		else if (tabState == TabState.FRIENDS)
		{
			maxPics = _friendsUsersCache.Count;
		}
		imgDone++;
		var existErrors = !(string.IsNullOrEmpty(www.error));

		if (!existErrors)
		{
			ur.Image = Sprite.Create(www.texture, new Rect(0.0f, 0.0f, 50.0f, 50.0f), new Vector2(0.5f, 0.5f));
			if (ur.isMe)
			{
				SaveManager.UserAvatar = ur.Image;
			}

			if (imgDone == maxPics)
			{
				timePicProgress.text = "1";
				timePicInterval.text = ((int)(DateTime.Now - timePic).TotalMilliseconds).ToString();
				Debug.Log("calling lastAction");
				lastAction();
				yield break;
			}
		}
		else
		{			
			if (imgDone == maxPics)
			{
				timePicProgress.text = "1";
				timePicInterval.text = ((int)(DateTime.Now - timePic).TotalMilliseconds).ToString();
				Debug.Log("calling lastAction");
				lastAction();
			}
			Debug.LogWarning(string.Format("Error was occured during file downloading: {0}", www.error));
		}
	}

	#endregion

	#region GlobalTop

	/// <summary>
	/// Finds the player's approximate global position by counting records whose score is at least
	/// the stored score and adding 1, then asks for 100 rows either side. Example: 250 such records
	/// give position 251, so rows 151 to 351 are requested. Without a Parse user the callback is
	/// called at once with Fail.
	/// </summary>
	public void GetGlobalUserRanks(System.Action<List<UserRank>, ResponseCode> getItemsCallback)
	{
		List<UserRank> response = new List<UserRank>();
		ParseUser parseUser = _parseUser;
		if (parseUser == null)
		{
			getItemsCallback(response, ResponseCode.Fail);
			return;
		}

		int storageScore = GetStorageScore();

		ParseQuery<ParseUser> queryUsersCached = ParseUser.Query.WhereGreaterThanOrEqualTo("score", storageScore);
		queryUsersCached.CountAsync().ContinueWith(t =>
		{
			if (t.IsFaulted || t.IsCanceled)
			{
				AddToGetResults(response, ResponseCode.Fail, getItemsCallback);
				return;
			}
			int myRankPos = t.Result + 1;
			GetGlobalUserRanks(Math.Max(0, myRankPos - 100), myRankPos + 100, getItemsCallback);
		});
	}

	/// <summary>
	/// Fetches the rows ranked between start and end, optionally for one country, adds the local
	/// "me" row while Facebook is logged out, and delivers a copy of the list through
	/// AddToGetResults.
	/// </summary>
	public void GetGlobalUserRanks(int start, int end, System.Action<List<UserRank>, ResponseCode> getItemsCallback, string country = null)
	{
		InternalGetGlobalUserRanks(start, end, (list, code) =>
			{
				if (!FacebookManager.Instance.IsLoggedIn)
				{
					UpdateRanksCacheWithLocalMe(ref list);
				}
				AddToGetResults(list.ToList(), code, getItemsCallback);
			}, country);
	}

	/// <summary>
	/// Inserts _myRank into a list ordered by descending score: at the top if higher than the first
	/// score, before the first row with a score not above it if within range, or at the end if
	/// lower than the last. Example: 50, 40, 30 with mine 40 gives index 1, producing 50, me, 40,
	/// 30. An empty list becomes just the "me" row.
	/// </summary>
	private void UpdateRanksCacheWithLocalMe(ref List<UserRank> ranks)
	{
		if (ranks.Count == 0)
		{
			_myRank.FacebookId = -1;
			_myRank.Name = "Me";
			_myRank.Picture = string.Empty;
			ranks.Insert(0, _myRank);
		}
		else
		{
			int myRankPos = -1;
			int firstScore = ranks.First().Score;
			int lastScore = ranks.Last().Score;
			if (_myRank.Score > firstScore)
			{
				myRankPos = 0;
			}
			else if (_myRank.Score <= firstScore && _myRank.Score >= lastScore)
			{
				myRankPos =
					ranks.IndexOf(
						ranks.First(e => e.Score <= _myRank.Score));
			}
			else if (_myRank.Score < lastScore)
			{
				myRankPos = ranks.Count;
			}

			if (myRankPos >= 0)
			{
				_myRank.FacebookId = -1;
				_myRank.Name = "Me";
				_myRank.Picture = string.Empty;

				ranks.Insert(myRankPos, _myRank);
			}
		}
	}

	/// <summary>
	/// Queries by descending score, skipping start rows and taking end - start of them, with an
	/// optional country filter. The callback is called from the continuation with Fail and an empty
	/// list on a fault.
	/// </summary>
	private void InternalGetGlobalUserRanks(int start, int end, System.Action<List<UserRank>, ResponseCode> getItemsCallback, string country)
	{
		var response = new List<UserRank>();
		ParseQuery<ParseUser> query = ParseUser.Query.OrderByDescending("score");
		if (country != null)
			query = query.WhereEqualTo("country", country);

		query.Skip(start).Limit(end - start)
			.FindAsync()
			.ContinueWith(t =>
			{
				if (t.IsFaulted)
				{
					getItemsCallback(response, ResponseCode.Fail);
					return;
				}

				var rankInfo = t.Result;
				rankInfo.ToList().ForEach(parseUser => response.Add(RetrieveUserRankData(parseUser)));

				getItemsCallback(response, ResponseCode.Success);
			});
	}
	#endregion

	#region Optimization

	/// <summary>
	/// Locks the list because continuations add to it while ProcessGetResults drains it in Update.
	/// </summary>
	private void AddToGetResults(List<UserRank> response, ResponseCode code, System.Action<List<UserRank>, ResponseCode> cb)
	{
		lock (_getResults)
		{
			_getResults.Add(new KeyValuePair<System.Action<List<UserRank>, LeaderBoardManager.ResponseCode>, KeyValuePair<List<UserRank>, LeaderBoardManager.ResponseCode>>(cb, new KeyValuePair<List<UserRank>, LeaderBoardManager.ResponseCode>(response, code)));
		}
	}

	/// <summary>
	/// Converts a Parse user into a UserRank, copying only the fields that exist; missing ones keep
	/// the UserRank defaults. A null UpdatedAt becomes DateTime.MinValue, which puts the row last
	/// among ties in InternalGetUserRanks. The row is flagged isMe when its username matches the
	/// current user.
	/// </summary>
	private UserRank RetrieveUserRankData(ParseUser parseUser)
	{
		UserRank ur = new UserRank();
		if (parseUser.ContainsKey("name"))
		{
			ur.Name = parseUser["name"] as string;
		}
		if (parseUser.ContainsKey("score"))
		{
			ur.Score = Convert.ToInt32(parseUser["score"]);
		}
		if (parseUser.ContainsKey("picture"))
		{
			ur.Picture = parseUser["picture"] as string;
		}
		if (parseUser.ContainsKey("facebookId"))
		{
			ur.FacebookId = Convert.ToInt64(parseUser["facebookId"]);
		}
		if (parseUser.ContainsKey("country"))
		{
			ur.Country = parseUser["country"] as string;
		}
		if (parseUser.ContainsKey("rank"))
		{
			ur.Rank = Convert.ToInt32(parseUser["rank"]);
		}
		ur.UpdatedTime = parseUser.UpdatedAt ?? DateTime.MinValue;

		if (ParseUser.CurrentUser != null)
		{
			try
			{
				if (ParseUser.CurrentUser.Username == parseUser.Username)
				{
					// isMe is set before the log line, so an exception from that line is caught
					// and the flag still stands.
					ur.isMe = true;
					Debug.Log("<color=#007777>set username " + _parseUser["name"] +
						" username: " + _parseUser.Username + "</color>");
				}
			}
			catch (Exception ex)
			{
				Debug.LogError("Error: " + ex.Message);
			}
			
		}
		else
		{
			Debug.LogError("ParseUser.CurrentUser is null");
		}

		return ur;
	}
	#endregion

	#region Caching
	/// <summary>
	/// Ignores a score below the pending one (with 120 pending, 100 returns early); an equal or
	/// higher score is saved locally and pushed.
	/// </summary>
	public void SendRankOf(int score)
	{
		if (_rankToPush > score)
			return;

		_rankToPush = score;
		_isLocalSave = true;
		ProcessPushingRank(true);
	}

	/// <summary>
	/// Reads the stored best score, falling back to _myRank.Score when nothing is stored.
	/// </summary>
	private int GetStorageScore()
	{
		return SPlayerPrefs.GetInt("storage_score", _myRank.Score);
	}

	/// <summary>
	/// Writes and flushes the stored score and keeps _myRank in step with it.
	/// </summary>
	private void SetStorageScore(int score)
	{
		SPlayerPrefs.SetInt("storage_score", score);
		SPlayerPrefs.Save();
		_myRank.Score = score;
	}
	#endregion
	
	#region Async stuff
	/// <summary>
	/// First writes _rankToPush to local storage if it is higher than the stored value. It then
	/// compares the score held in the Parse user object with _rankToPush. A higher server score
	/// becomes the new target and is flagged for local saving on the next call. A lower one is
	/// overwritten and saved, and an equal one needs nothing.
	/// </summary>
	private void ProcessPushingRank(bool asyncPush = true)
	{
		if (_isLocalSave)
		{
			if (GetStorageScore() < _rankToPush)
			{
				SetStorageScore(_rankToPush);
			}
			_isLocalSave = false;
		}

		ParseUser parseUser = _parseUser;
		if (parseUser == null)
		{
			return;
		}

		DateTime prevPushRankTime = _lastPushRankTime;
		// The push time is set before saving. An asynchronous save that faults puts the previous
		// time back, and a successful one sets the time again when it finishes.
		_lastPushRankTime = DateTime.Now;
		int score = RetrieveUserRankData(parseUser).Score;

		if (score > _rankToPush)
		{
			_rankToPush = score;
			_isLocalSave = true;
		}
		else if (score < _rankToPush)
		{
			parseUser["score"] = _rankToPush;
			var t = parseUser.SaveAsync();
			if (asyncPush)
			{
				t.ContinueWith(task => _lastPushRankTime = task.IsFaulted ? prevPushRankTime : System.DateTime.Now);
			}
			else
			{
				// With asyncPush false the caller blocks until the save ends.
				t.Wait();
			}
	    }
	}

	/// <summary>
	/// Runs only while _getMe is set and clears it. It reloads _myRank from the Parse user, raises
	/// FacebookMeLogin, and reconciles scores: a lower server score is replaced by the local one as
	/// the push target, and a higher one becomes the target and is flagged for local saving. It
	/// then requests the Facebook profile.
	/// </summary>
	private void ProcessParseUserLogin()
	{
		if (!_getMe)
			return;
		_getMe = false;

		ParseUser parseUser = _parseUser;
		if (parseUser == null)
			return;
		_myRank = RetrieveUserRankData(parseUser);
		if (FacebookMeLogin != null)
		{
			FacebookMeLogin(this, EventArgs.Empty);
		}
		int serverValue = _myRank.Score;
		int localValue = GetStorageScore();
		if (serverValue < localValue)
		{
			_myRank.Score = localValue;
			_rankToPush = localValue;
		}
		else if (serverValue > localValue)
		{
			_rankToPush = serverValue;
			_isLocalSave = true;
		}
		FacebookManager.Instance.GetMe(UpdateUserWithFacebookInfo, null);
	}

	/// <summary>
	/// Invokes every pending callback in arrival order while holding the lock, then empties the
	/// list.
	/// </summary>
	private void ProcessGetResults()
	{
		lock (_getResults)
		{
			if (!_getResults.Any())
				return;
			foreach (var keyValue in _getResults)
			{
				keyValue.Key(keyValue.Value.Key, keyValue.Value.Value);
			}
			_getResults.Clear();
		}
	}
	#endregion

	/// <summary>
	/// Status delivered with each rank list. Fail lists hold no server rows, though the local "me"
	/// row may still be added while Facebook is logged out.
	/// </summary>
	public enum ResponseCode
	{
		Success,
		Fail
	}
}
