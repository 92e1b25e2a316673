/*
 * Shows a three-tab leaderboard (friends, global and same-country) as a scroll list that creates
 * and destroys rows around the visible position. CreateScrollList resets a tab: it waits for
 * friend ids or a login to finish, gets the player's place and the entry count, positions the
 * content, and loads a cache of ranks from LeaderBoardManager around that place. Each frame,
 * Update calls CheckNewUsers, which adds and removes rows near the center of the view and
 * refetches the cache when the view nears its edges, and UpdateUserUI fills each row from the
 * matching cache. The flags creatingScrollList, gettingFriends and loginProcess act as a shared
 * lock: tab buttons, login, logout and rebuilds do nothing while any of them is set. Counts and
 * places come from Parse count queries whose continuations write fields that the coroutine polls.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using Parse;
using System.Linq;
using UnityEngine.UI;

public class RankingWindow : MonoBehaviour {
	/// <summary>
	/// Set in Awake to the most recently awakened window.
	/// </summary>
	public static RankingWindow instance;
	public FacebookManager FBManager;
	public GameObject loginButton, logoutButton, globalActiveText, friendsActiveText, localActiveText, friendsScrollListContent, globalScrollListContent, localScrollListContent, fades, userPrefab;
	public GameObject text1, text2, text3, loadingText, networkText;
	public Color activeColor, passiveColor;
	public List<GameObject> createdUsers = new List<GameObject> ();
	/// <summary>
	/// Height of one row in content units. Row positions (-place * userHeight) and the central
	/// place (content y / userHeight) both use it, so place 20 sits 1600 units down.
	/// </summary>
	private float userHeight = 80f;
	/// <summary>
	/// Number of entries in the open tab. It is -1 while unknown, and CreateScrollList polls until
	/// a count replaces it.
	/// </summary>
	private int usersCount = -1;
	/// <summary>
	/// Zero-based place of the player in the open tab, or -1 while unknown. For global and local it
	/// is the count of entries with a higher score.
	/// </summary>
	private int userPlace = -1;
	/// <summary>
	/// Places covered by globalCache: globalCache[k] holds place topGlobalCache + k. A bottom equal
	/// to usersCount marks that the cache reaches the end of the list.
	/// </summary>
	private int topGlobalCache = -1, bottomGlobalCache = -1;
	/// <summary>
	/// Same window bookkeeping as above, for localsCache.
	/// </summary>
	private int topLocalCache = -1, bottomLocalCache = -1;
	/// <summary>
	/// Last seen screen size. Starting at -1 makes the first Update reapply the row UI.
	/// </summary>
	private int oldScreenWidth = -1, oldScreenHeight = -1;
	private float oldScale = -1.0f;
	/// <summary>
	/// Ranks as delivered by LeaderBoardManager. UpdateUserUI reverses any list it finds in
	/// ascending score order, so index 0 holds the highest score.
	/// </summary>
	public List<UserRank> globalCache = new List<UserRank>  ();
	public List<UserRank> friendsCache = new List<UserRank>  ();
	public List<UserRank> localsCache = new List<UserRank>  ();
	/// <summary>
	/// Facebook ids of app friends plus the player's own id. Its count is the size of the friends
	/// tab, and the list is passed to GetUserRanks.
	/// </summary>
	private List<long> friendsIdList = new List<long> ();
	/// <summary>
	/// Places of the first and last row currently created. CreateScrollList sets top one above
	/// bottom, an empty range, so CheckNewUsers grows rows outward from userPlace.
	/// </summary>
	private int topUserPlace, bottomUserPlace;
	/// <summary>
	/// Set while a list is built or a cache refetch is pending, and blocks user actions. Response
	/// callbacks in CreateScrollList drop their items once it has been cleared, for example by
	/// OnDisable.
	/// </summary>
	private bool creatingScrollList = false;
	/// <summary>
	/// Set until GetAppFriends returns the id list; CreateScrollList waits on it.
	/// </summary>
	private bool gettingFriends = false;
	/// <summary>
	/// Static; set during a Facebook login and cleared by either login callback.
	/// </summary>
	public static bool loginProcess;
	/// <summary>
	/// volatile because the callback set in Awake may write it off the main thread, while Update
	/// reads it.
	/// </summary>
	private volatile bool updatedWithFB;
	/// <summary>
	/// Written from Parse task continuations, which may run off the main thread, when a count query
	/// faults or is cancelled.
	/// </summary>
	private volatile bool countFailed;
	/// <summary>
	/// 0 is friends, 1 is global, 2 is same-country. It selects the cache, the content object and
	/// the queries throughout.
	/// </summary>
	private static int rankingType;
	LeaderBoardManager leaderBoardManager;

	void Awake() {
		instance = this;
		leaderBoardManager = LeaderBoardManager.Instance;
		rankingType = 0;

		loginProcess = false;
		// The leaderboard calls this, on any thread, once the server user has changed with a
		// Facebook login or logout. The list of the open tab is built again in Update.
		leaderBoardManager.whenUpdatedWithFB = () => updatedWithFB = true;
	}

	/// <summary>
	/// Reapplies row UI when the screen size changes and shows the loading text only while a build
	/// has no rows yet. It keeps rows in step with scrolling, and starts a rebuild on the A key or
	/// after a Facebook change, but only when no build, friend fetch or login is running.
	/// </summary>
	void Update () {
		if (Screen.width != oldScreenWidth || Screen.height != oldScreenHeight) {
			oldScreenWidth = Screen.width;
			oldScreenHeight = Screen.height;

			UpdateUISizes();
		}
		if (creatingScrollList && createdUsers.Count == 0)
			loadingText.SetActive (true);
		else
			loadingText.SetActive (false);



		CheckNewUsers ();


		if (Input.GetKeyDown (KeyCode.A) && !creatingScrollList && !gettingFriends && !loginProcess) {
			creatingScrollList = true;
			StartCoroutine (CreateScrollList ());
		}

		// The flag is cleared only when a rebuild can start, so a change signalled during a login
		// or a build is handled afterwards.
		if (updatedWithFB && !creatingScrollList && !gettingFriends && !loginProcess) {
			updatedWithFB = false;
			creatingScrollList = true;
			StartCoroutine (CreateScrollList ());
		}
	}

	/// <summary>
	/// Resets the guards, because OnDisable may have interrupted a build, and always opens on the
	/// friends tab.
	/// </summary>
	void OnEnable() {
		creatingScrollList = false;
		gettingFriends = false;
		rankingType = 0;
		ActiveFriends ();

		FBManager = FacebookManager.Instance;
		// When already logged in, friend ids are fetched first; the build started below waits on
		// gettingFriends.
		if (FBManager.IsLoggedIn) {
			gettingFriends = true;
			GetFriendsId ();
			ActiveLogout ();
		} else
			ActiveLogin ();

		networkText.SetActive (false);
		if (!creatingScrollList && !loginProcess) {
			creatingScrollList = true;
			StartCoroutine (CreateScrollList ());
		}
	}

	public IEnumerator CreateScrollList() {
		// Old rows go first, then the coroutine waits until neither a friend fetch nor a login is
		// running before it resets the counts.
		foreach (GameObject createdUser in createdUsers)
			Destroy (createdUser);
		createdUsers.Clear ();

		while(gettingFriends || loginProcess)
			yield return null;

		usersCount = -1;
		userPlace = -1;
		countFailed = false;
		if (rankingType == 0) {
			// Without Facebook the friends tab holds only the player: one entry with FacebookId
			// -1, which UpdateUserUI treats as the player's own row.
			if (!FBManager.IsLoggedIn) {
				usersCount = 1;
				userPlace = 0;
				// Top 1 and bottom 0 form an empty range. On the next frame CheckNewUsers sees
				// topUserPlace > 0 and calls AddUser(0), which becomes the single row.
				topUserPlace = userPlace + 1;
				bottomUserPlace = userPlace;
				friendsCache.Clear ();
				friendsCache.Add (new UserRank ());
				friendsCache [0].Score = (int)Logic._bestDistance;
				friendsCache [0].FacebookId = -1;
				friendsCache [0].Name = SaveManager.Instance.Name;
				friendsCache [0].Picture = string.Empty;
				friendsCache [0].Country = SaveManager.Instance.Country;
				friendsCache [0].isMe = true;


				text1.SetActive (true);
				// text2 appears only after the character died outside the menu.
				if (!Game.instance.inMenu && Game.instance.characterIsDied)
					text2.SetActive (true);
				else
					text2.SetActive (false);
				text3.SetActive (true);
				networkText.SetActive (false);

				UpdateUISizes ();

				creatingScrollList = false;
			} else {
				text1.SetActive (false);
				text2.SetActive (false);
				text3.SetActive (false);
				networkText.SetActive (false);
				// Without a finished, successful network check the tab shows networkText and ends
				// the build.
				if (!TestNetworckConnetion.isChecked || !TestNetworckConnetion.isConnected) {
					creatingScrollList = false;
					networkText.SetActive (true);
					yield break;
				}
				// For this tab GetUserCount sets usersCount synchronously from the friend ids, so
				// the wait ends at once.
				GetUserCount ();
				while(usersCount == -1)
					yield return null;

				leaderBoardManager.GetUserRanks (friendsIdList, new Action<List<UserRank>, LeaderBoardManager.ResponseCode>
					((items, responseCode) => {
					// Skipped if OnDisable cleared the flag while the request was pending.
					// GetUserPlace then searches the fresh friendsCache for the player's id.
					if (creatingScrollList) {
						friendsCache = items;
						GetUserPlace ();
						topUserPlace = userPlace + 1;
						bottomUserPlace = userPlace;
						UpdateUISizes ();
						creatingScrollList = false;
					}
				}));
			}
		} else if (rankingType == 1) {
			text1.SetActive (false);
			text2.SetActive (false);
			text3.SetActive (false);
			networkText.SetActive (false);
			if (!TestNetworckConnetion.isChecked || !TestNetworckConnetion.isConnected) {
				creatingScrollList = false;
				networkText.SetActive (true);
				yield break;
			}
			GetUserCount ();
			GetUserPlace ();
			// Both values come from chained Parse count queries. The coroutine polls until each
			// has left its -1 starting value, or a query has failed.
			while((userPlace == -1 || usersCount == -1) && !countFailed)
				yield return null;
			if (countFailed) {
				creatingScrollList = false;
				networkText.SetActive (true);
				yield break;
			}

			// Shifts the content up by userPlace rows. Each row sits at -place * userHeight, so
			// the player's row lands at the content origin, and CheckNewUsers reads the same y
			// back as the central place.
			globalScrollListContent.GetComponent<RectTransform> ().localPosition = new Vector3 (0, userPlace * userHeight, 0);
			topUserPlace = userPlace + 1;
			bottomUserPlace = userPlace;
				
			// Requests up to 100 places on each side of the player, clamped to 0 and usersCount.
			// For example, userPlace 30 with usersCount 500 gives 0 to 130.
			leaderBoardManager.GetGlobalUserRanks (Mathf.Max(userPlace - 100, 0), Mathf.Min(userPlace + 100, usersCount), new Action<List<UserRank>, LeaderBoardManager.ResponseCode>
				((items, responseCode) => {
				if (creatingScrollList) {
					topGlobalCache = Mathf.Max(userPlace - 100, 0);
					bottomGlobalCache = Mathf.Min(userPlace + 100, usersCount);
					globalCache = items;
					UpdateUISizes ();
					creatingScrollList = false;
				}
			}));
		} else if (rankingType == 2) {
			text1.SetActive (false);
			text2.SetActive (false);
			text3.SetActive (false);
			networkText.SetActive (false);
			if (!TestNetworckConnetion.isChecked || !TestNetworckConnetion.isConnected) {
				creatingScrollList = false;
				networkText.SetActive (true);
				yield break;
			}
			GetUserCount ();
			GetUserPlace ();
			while((userPlace == -1 || usersCount == -1) && !countFailed)
				yield return null;
			if (countFailed) {
				creatingScrollList = false;
				networkText.SetActive (true);
				yield break;
			}

			localScrollListContent.GetComponent<RectTransform> ().localPosition = new Vector3 (0, userPlace * userHeight, 0);
			topUserPlace = userPlace + 1;
			bottomUserPlace = userPlace;

			// Same window as the global tab, with the player's country passed to restrict the
			// results.
			leaderBoardManager.GetGlobalUserRanks (Mathf.Max(userPlace - 100, 0), Mathf.Min(userPlace + 100, usersCount), new Action<List<UserRank>, LeaderBoardManager.ResponseCode>
				((items, responseCode) => {
				if (creatingScrollList) {
					topLocalCache = Mathf.Max(userPlace - 100, 0);
					bottomLocalCache = Mathf.Min(userPlace + 100, usersCount);
					localsCache = items;
					UpdateUISizes ();
					creatingScrollList = false;
				}
			}), SaveManager.Instance.Country);
		}
	}

	private void CheckNewUsers() {
		// Does nothing while a build, friend fetch or login runs, or, for the global and local
		// tabs, while the network check has not succeeded.
		if (creatingScrollList || gettingFriends || loginProcess) {
			return;
		}

		if (rankingType == 1 || rankingType == 2) {
			if (!TestNetworckConnetion.isChecked || !TestNetworckConnetion.isConnected) {
				return;
			}
		}
		// Converts the scroll offset into a place: content y 1600 with 80-unit rows gives central
		// place 20.
		int centralUserPlace;
		if (rankingType == 0)
			centralUserPlace = (int)(friendsScrollListContent.transform.localPosition.y / userHeight);
		else if (rankingType == 1)
			centralUserPlace = (int)(globalScrollListContent.transform.localPosition.y / userHeight);
		else
			centralUserPlace = (int)(localScrollListContent.transform.localPosition.y / userHeight);

		// Rows grow upward and downward one place at a time until 20 places separate each end from
		// the center, or the list reaches place 0 or usersCount - 1.
		while (centralUserPlace - topUserPlace <= 19 && topUserPlace > 0)
			AddUser (topUserPlace - 1);
		while (bottomUserPlace - centralUserPlace <= 19 && bottomUserPlace < usersCount-1)
			AddUser (bottomUserPlace + 1);

		// Trims rows at either end that lie more than 19 places from the center. DeleteUser moves
		// the bound even when no row is left to destroy.
		while (centralUserPlace - topUserPlace > 19)
			DeleteUser (true);
		while (bottomUserPlace - centralUserPlace > 19)
			DeleteUser (false);

		if (rankingType == 1) {
			// Refetches when the center comes within 50 places of a cache edge that is not already
			// the end of the list. With cache 150 to 350 and center 190: 190 - 150 = 40 < 50, so
			// places 90 to 290 are requested.
			if ((topGlobalCache != 0 && centralUserPlace - topGlobalCache < 50) || (bottomGlobalCache != usersCount && bottomGlobalCache - centralUserPlace < 50)) {
				// Blocks other actions and further refetches until the response arrives.
				creatingScrollList = true;
				leaderBoardManager.GetGlobalUserRanks (Mathf.Max(centralUserPlace - 100, 0), Mathf.Min(centralUserPlace + 100, usersCount), new Action<List<UserRank>, LeaderBoardManager.ResponseCode>
					((items, responseCode) => {
						// The lambda captures centralUserPlace, so the new bounds match the window
						// that was requested even if scrolling continued.
						topGlobalCache = Mathf.Max(centralUserPlace - 100, 0);
						bottomGlobalCache = Mathf.Min(centralUserPlace + 100, usersCount);
						globalCache = items;
						creatingScrollList = false;
				}));
			}
		} else if (rankingType == 2) {
			if ((topLocalCache != 0 && centralUserPlace - topLocalCache < 50) || (bottomLocalCache != usersCount && bottomLocalCache - centralUserPlace < 50)) {
				creatingScrollList = true;
				leaderBoardManager.GetGlobalUserRanks (Mathf.Max(centralUserPlace - 100, 0), Mathf.Min(centralUserPlace + 100, usersCount), new Action<List<UserRank>, LeaderBoardManager.ResponseCode>
					((items, responseCode) => {
						topLocalCache = Mathf.Max(centralUserPlace - 100, 0);
						bottomLocalCache = Mathf.Min(centralUserPlace + 100, usersCount);
						localsCache = items;
						creatingScrollList = false;
				}), SaveManager.Instance.Country);
			}
		}
	}

	private void AddUser (int place) {
		GameObject createdUser = Instantiate (userPrefab) as GameObject;
		// The name encodes the one-based place, so place 0 becomes User1; UpdateUserUI parses it
		// back.
		createdUser.name = "User" + (place + 1);
		if (rankingType == 0)
			createdUser.transform.SetParent (friendsScrollListContent.transform, false);
		else if (rankingType == 1)
			createdUser.transform.SetParent (globalScrollListContent.transform, false);
		else
			createdUser.transform.SetParent (localScrollListContent.transform, false);

		// Keeps createdUsers ordered from the top place to the bottom place, which DeleteUser
		// relies on when it removes the first or last entry.
		if (place < topUserPlace) {
			createdUsers.Insert (0, createdUser);
			topUserPlace = place;
		} else {
			createdUsers.Add (createdUser);
			bottomUserPlace = place;
		}

		// Child 6 is visible only on the first-place row.
		if (place == 0)
			createdUser.transform.GetChild (6).gameObject.SetActive (true);
		else
			createdUser.transform.GetChild (6).gameObject.SetActive (false);

		UpdateUserUI (createdUser);
	}

	/// <summary>
	/// Removes the top or bottom row and narrows the matching bound by one place.
	/// </summary>
	private void DeleteUser (bool top) {
		if (top) {
			if(createdUsers.Count != 0) {
				if (createdUsers [0] != null)
					Destroy (createdUsers [0]);
				createdUsers.RemoveAt (0);
			}
			topUserPlace++;
		}
		else {
			if(createdUsers.Count != 0) {
				if (createdUsers [createdUsers.Count - 1] != null)
					Destroy (createdUsers [createdUsers.Count - 1]);
				createdUsers.RemoveAt (createdUsers.Count - 1);
			}
			bottomUserPlace--;
		}
	}

	/// <summary>
	/// Refills every existing row from the caches; with fewer than five entries userPlace is forced
	/// to 0.
	/// </summary>
	public void UpdateUISizes() {
		if (usersCount < 5)
			userPlace = 0;

		foreach (GameObject createdUser in createdUsers)
			UpdateUserUI (createdUser);
	}

	private void UpdateUserUI(GameObject createdUser) {
		bool isInUserScore = false;
		// Recovers the zero-based place from the name given by AddUser: User12 yields 11.
		int i = int.Parse (createdUser.name.Substring (4)) - 1;

		Debug.Log ("i = " + i);
		Debug.Log ("rankedType = " + rankingType);

		if (rankingType == 1) {
			// Keeps the highest score first; a list already in descending order is left as is.
			if (globalCache.Count != 0 && globalCache [0].Score < globalCache [globalCache.Count - 1].Score)
				globalCache.Reverse ();
			
			// Maps the place into the cache window: with topGlobalCache 150, place 250 reads
			// globalCache[100]. An empty cache leaves item null, and only the position, highlight
			// and place text are set.
			UserRank item = globalCache.Count > 0 ? globalCache [i - topGlobalCache] : null;
			if (item != null) {
				// A row is highlighted when its id matches the logged-in user, or is -1 as in the
				// offline entry built in CreateScrollList.
				if (item.FacebookId.ToString () == FacebookManager.Instance.UserId || item.FacebookId.ToString () == "-1")
					isInUserScore = true;
			}

			// Rows stack downward: place i sits i rows below the content origin.
			createdUser.transform.localPosition = new Vector3 (0, -i * userHeight, 0);
			if (isInUserScore)
				createdUser.transform.GetChild (0).gameObject.SetActive (true);
			else
				createdUser.transform.GetChild (0).gameObject.SetActive (false);
			Text userPlaceText = createdUser.transform.GetChild (2).GetComponent<Text> ();
			userPlaceText.text = (i + 1).ToString ();
			if (!isInUserScore)
				userPlaceText.color = passiveColor;
			else
				userPlaceText.color = activeColor;

			// Pictures load asynchronously. The callback checks createdUser because scrolling may
			// destroy the row before the download ends.
			if (item != null && item.Picture != null && item.Picture != string.Empty) {
				StartCoroutine (DownloadPicture (item.Picture, (Texture2D tex) => {
					if (createdUser != null)
						createdUser.transform.GetChild (1).GetComponent<Image> ().sprite = Sprite.Create (tex, new Rect (0.0f, 0.0f, 50.0f, 50.0f), new Vector2 (0.5f, 0.5f));
				}));
			}

			Text userNameText = createdUser.transform.GetChild (3).GetComponent<Text> ();
			if (!isInUserScore)
				userNameText.color = passiveColor;
			else
				userNameText.color = activeColor;
			if (item != null) {
				userNameText.text = item.Name;
				createdUser.transform.FindChild ("InputField").GetComponent<InputField> ().text = item.Name;
			}
				
			Text scoreText = createdUser.transform.GetChild (4).GetComponent<Text> ();
			if (!isInUserScore)
				scoreText.color = passiveColor;
			else
				scoreText.color = activeColor;
			if (item != null)
				scoreText.text = item.Score.ToString () + " m";

			Image flag = createdUser.transform.FindChild ("Flag").GetComponent<Image>();
			if (item != null) {
				// An empty country falls back to the us flag; the local tab below has no such
				// fallback.
				string enableFlag = String.IsNullOrEmpty (item.Country) ? "us" : item.Country;
				flag.sprite = Resources.Load<Sprite>(@"Flags/" + enableFlag);
			}

			// Only the player's own row shows the Button and InputField children.
			if (item != null && item.isMe) {
				createdUser.transform.FindChild ("Button").active = true;
				createdUser.transform.FindChild ("InputField").active = true;
			}
		} else if (rankingType == 2) {
			if (localsCache.Count != 0 && localsCache [0].Score < localsCache [localsCache.Count - 1].Score)
				localsCache.Reverse ();
			Debug.Log ("i-topLocalCache = " + (i - topLocalCache) + " localsCache count = " + localsCache.Count);

			// Same window mapping as the global tab, using topLocalCache.
			UserRank item = localsCache.Count > 0 ? localsCache [i - topLocalCache] : null;
			if (item != null) {
				if (item.FacebookId.ToString () == FacebookManager.Instance.UserId || item.FacebookId.ToString () == "-1")
					isInUserScore = true;
			}

			createdUser.transform.localPosition = new Vector3 (0, -i * userHeight, 0);
			if (isInUserScore)
				createdUser.transform.GetChild (0).gameObject.SetActive (true);
			else
				createdUser.transform.GetChild (0).gameObject.SetActive (false);
			Text userPlaceText = createdUser.transform.GetChild (2).GetComponent<Text> ();
			userPlaceText.text = (i + 1).ToString ();
			if (!isInUserScore)
				userPlaceText.color = passiveColor;
			else
				userPlaceText.color = activeColor;
			
			if (item != null && item.Picture != null && item.Picture != string.Empty) {
				StartCoroutine (DownloadPicture (item.Picture, (Texture2D tex) => {
					if (createdUser != null)
						createdUser.transform.GetChild (1).GetComponent<Image> ().sprite = Sprite.Create (tex, new Rect (0.0f, 0.0f, 50.0f, 50.0f), new Vector2 (0.5f, 0.5f));
				}));
			}

			Text userNameText = createdUser.transform.GetChild (3).GetComponent<Text> ();
			if (!isInUserScore)
				userNameText.color = passiveColor;
			else
				userNameText.color = activeColor;
			if (item != null) {
				userNameText.text = item.Name;
				createdUser.transform.FindChild ("InputField").GetComponent<InputField> ().text = item.Name;
			}

			Text scoreText = createdUser.transform.GetChild (4).GetComponent<Text> ();
			if (!isInUserScore)
				scoreText.color = passiveColor;
			else
				scoreText.color = activeColor;
			if (item != null)
				scoreText.text = item.Score.ToString () + " m";

			Image flag = createdUser.transform.FindChild ("Flag").GetComponent<Image>();
			if (item != null)
				flag.sprite = Resources.Load<Sprite>(@"Flags/" + item.Country);

			if (item != null && item.isMe) {
				createdUser.transform.FindChild ("Button").active = true;
				createdUser.transform.FindChild ("InputField").active = true;
			}
		} else if (rankingType == 0) {
			// The friends tab starts at place 0, so friendsCache is indexed by place directly.
			if (friendsCache [0].Score < friendsCache [friendsCache.Count - 1].Score)
				friendsCache.Reverse ();
			if (friendsCache [i].FacebookId.ToString () == FacebookManager.Instance.UserId || friendsCache [i].FacebookId.ToString () == "-1")
				isInUserScore = true;
			createdUser.transform.localPosition = new Vector3 (0, -i * userHeight, 0);
			if (isInUserScore)
				createdUser.transform.GetChild (0).gameObject.SetActive (true);
			else
				createdUser.transform.GetChild (0).gameObject.SetActive (false);
			Text userPlaceText = createdUser.transform.GetChild (2).GetComponent<Text> ();
			userPlaceText.text = (i + 1).ToString ();
			if (!isInUserScore)
				userPlaceText.color = passiveColor;
			else
				userPlaceText.color = activeColor;
			if (friendsCache [i].Picture != null && friendsCache [i].Picture != string.Empty) {
				StartCoroutine (DownloadPicture (friendsCache [i].Picture, (Texture2D tex) => {
					if (createdUser != null)
						createdUser.transform.GetChild (1).GetComponent<Image> ().sprite = Sprite.Create (tex, new Rect (0.0f, 0.0f, 50.0f, 50.0f), new Vector2 (0.5f, 0.5f));
				}));
			}

			Text userNameText = createdUser.transform.GetChild (3).GetComponent<Text> ();
			if (!isInUserScore)
				userNameText.color = passiveColor;
			else
				userNameText.color = activeColor;
			userNameText.text = friendsCache [i].Name;
			createdUser.transform.FindChild ("InputField").GetComponent<InputField> ().text = friendsCache [i].Name;

			Text scoreText = createdUser.transform.GetChild (4).GetComponent<Text> ();
			if (!isInUserScore)
				scoreText.color = passiveColor;
			else
				scoreText.color = activeColor;
			scoreText.text = friendsCache [i].Score.ToString () + " m";

			Image flag = createdUser.transform.FindChild ("Flag").GetComponent<Image>();
			if (friendsCache [i] != null)
				flag.sprite = Resources.Load<Sprite>(@"Flags/" + friendsCache [i].Country);
			
			if (friendsCache [i].isMe) {
				createdUser.transform.FindChild ("Button").active = true;
				createdUser.transform.FindChild ("InputField").active = true;
			}
		}
	}

	/// <summary>
	/// Downloads with WWW and hands the texture to cb. On error cb is never called, so the row
	/// keeps its prefab image.
	/// </summary>
	private IEnumerator DownloadPicture (string fileUri, Action<Texture2D> cb)
	{
		WWW www = new WWW (fileUri);
		yield return www;

		bool existErrors = !String.IsNullOrEmpty (www.error);
		if (existErrors) {
			yield break;
		}
		cb.Invoke (www.texture);
	}

	/// <summary>
	/// Clearing creatingScrollList makes CreateScrollList callbacks still in flight discard their
	/// results, and lets OnEnable start afresh.
	/// </summary>
	void OnDisable() {
		rankingType = 0;

		creatingScrollList = false;
	}

	/// <summary>
	/// Sets loginProcess before calling FacebookManager. This blocks the other actions and holds
	/// any pending build until a login callback clears it.
	/// </summary>
	public void Login() {
		if (!creatingScrollList && !gettingFriends && !loginProcess) {
			loginProcess = true;
			FBManager.Login (SuccessfulLogin, FailedLogin);

			Analitics.infinario.Track ("facebook_login_clicked");
		}
	}

	/// <summary>
	/// Records the login in SPlayerPrefs and starts the friend fetch before clearing loginProcess.
	/// The rebuild started below then waits in CreateScrollList until the friend ids arrive.
	/// </summary>
	private void SuccessfulLogin() {
		SPlayerPrefs.SetInt ("facebook_loggined", 1);
		SPlayerPrefs.Save ();

		gettingFriends = true;
		GetFriendsId();
		ActiveLogout();
		loginProcess = false;
		if (!creatingScrollList) {
			creatingScrollList = true;
			StartCoroutine (CreateScrollList ());
		}

		Analitics.infinario.Track ("facebook_login_successful");
	}

	private void FailedLogin() {
		loginProcess = false;
	}

	/// <summary>
	/// Swaps the buttons and rebuilds the current tab straight after logging out.
	/// </summary>
	public void Logout() {
		if (!creatingScrollList && !gettingFriends && !loginProcess) {
			FBManager.Logout();
			ActiveLogin();
			creatingScrollList = true;
			StartCoroutine (CreateScrollList ());

			Analitics.infinario.Track ("facebook_logout");
		}
	}

	/// <summary>
	/// Without a login, the invite button starts a login instead.
	/// </summary>
	public void InviteFriends() {
		if (!creatingScrollList && !gettingFriends && !loginProcess) {
			if(!FBManager.IsLoggedIn)
				Login();
			else
				FBManager.InviteFriends ();
		}
	}

	private void ActiveLogout() {
		loginButton.SetActive(false);
		logoutButton.SetActive(true);
	}

	private void ActiveLogin() {
		loginButton.SetActive(true);
		logoutButton.SetActive(false);
	}

	public void SetActiveLocal() {
		if (!creatingScrollList && !gettingFriends && !loginProcess) {
			rankingType = 2;
			ActiveLocal ();
			creatingScrollList = true;
			StartCoroutine (CreateScrollList ());
		}
	}

	private void ActiveLocal() {
		localActiveText.SetActive (true);
		localScrollListContent.SetActive (true);
		globalActiveText.SetActive (false);
		friendsActiveText.SetActive (false);
		globalScrollListContent.SetActive (false);
		friendsScrollListContent.SetActive (false);
	}

	public void SetActiveGlobal() {
		if (!creatingScrollList && !gettingFriends && !loginProcess) {
			rankingType = 1;
			ActiveGlobal ();
			creatingScrollList = true;
			StartCoroutine (CreateScrollList ());
		}
	}

	private void ActiveGlobal() {
		globalActiveText.SetActive (true);
		friendsActiveText.SetActive (false);
		globalScrollListContent.SetActive (true);
		friendsScrollListContent.SetActive (false);
		localActiveText.SetActive (false);
		localScrollListContent.SetActive (false);
	}

	public void SetActiveFriends() {
		if (!creatingScrollList && !gettingFriends && !loginProcess) {
			rankingType = 0;
			ActiveFriends ();
			creatingScrollList = true;
			StartCoroutine (CreateScrollList ());
		}
	}

	private void ActiveFriends() {
		globalActiveText.SetActive (false);
		friendsActiveText.SetActive (true);
		globalScrollListContent.SetActive (false);
		friendsScrollListContent.SetActive (true);
		localActiveText.SetActive (false);
		localScrollListContent.SetActive (false);
	}

	/// <summary>
	/// Adds the player's own id, so the friends tab count includes the player. Clearing
	/// gettingFriends releases a waiting CreateScrollList.
	/// </summary>
	private void GetFriendsId() {
		FBManager.GetAppFriends ((List<long> list) => {
			friendsIdList = list;
			friendsIdList.Add(long.Parse(FBManager.UserId));
			gettingFriends = false;
		});
	}

	/// <summary>
	/// The friends count is immediate; global and local counts are asynchronous. The global total
	/// is players with a score plus TempUserInfo entries with a score and fbLogged false, for
	/// example 1200 + 300 = 1500.
	/// </summary>
	private void GetUserCount() {
		if (rankingType == 0)
			usersCount = friendsIdList.Count;
		else if (rankingType == 1) {
			ParseQuery<ParseUser> query = ParseUser.Query.WhereExists ("score");
			query.CountAsync ().ContinueWith (t => {
				ParseQuery<ParseObject> query1 = ParseObject.GetQuery ("TempUserInfo").WhereExists ("score").WhereEqualTo ("fbLogged", false);
				// The second query starts only after the first completes, and both results are
				// checked together in its continuation.
				query1.CountAsync ().ContinueWith (t1 => {
					if (t.IsFaulted || t.IsCanceled || t1.IsFaulted || t1.IsCanceled)
						countFailed = true;
					else
						usersCount = t.Result + t1.Result;
				});
			});
		}
		else if (rankingType == 2) {
			// Same pair of counts, both restricted to the player's country.
			ParseQuery<ParseUser> query = ParseUser.Query.WhereExists ("score").WhereEqualTo ("country", SaveManager.Instance.Country);
			query.CountAsync ().ContinueWith (t => {
				ParseQuery<ParseObject> query1 = ParseObject.GetQuery ("TempUserInfo").WhereExists ("score").WhereEqualTo ("fbLogged", false).WhereEqualTo ("country", SaveManager.Instance.Country);
				query1.CountAsync ().ContinueWith (t1 => {
					if (t.IsFaulted || t.IsCanceled || t1.IsFaulted || t1.IsCanceled)
						countFailed = true;
					else
						usersCount = t.Result + t1.Result;
				});
			});
		}
	}

	/// <summary>
	/// For friends, the place is the index of the player's id in friendsCache, or
	/// friendsCache.Count if the id is absent.
	/// </summary>
	private void GetUserPlace() {
		if (rankingType == 0) {
			int i = 0;
			for (; i < friendsCache.Count; i++) {
				if (friendsCache [i].FacebookId.ToString () == FBManager.UserId)
					break;
			}
			userPlace = i;
		} else if (rankingType == 1) {
			// The place is the number of entries scoring strictly above the player's best
			// distance. Three players and two temp entries above give userPlace 5, shown as place
			// 6; equal scores are not counted.
			ParseQuery<ParseUser> query = ParseUser.Query.WhereGreaterThan ("score", Logic._bestDistance);
			query.CountAsync ().ContinueWith (t => {
				// This branch checks each query at its own step, so query1 is never sent after the
				// first count fails.
				if (t.IsFaulted || t.IsCanceled) {
					// error
					foreach (var e in t.Exception.InnerExceptions)
						Debug.LogError ("GetUserPlace error: " + e.Message);
					countFailed = true;
					return;
				}
				ParseQuery<ParseObject> query1 = ParseObject.GetQuery("TempUserInfo").WhereGreaterThan("score", Logic._bestDistance).WhereEqualTo("fbLogged", false);
				query1.CountAsync().ContinueWith(t1 => {
					if (t1.IsFaulted || t1.IsCanceled) {
						// error
						foreach (var e in t1.Exception.InnerExceptions)
							Debug.LogError ("SaveParseFB error: " + e.Message);
						countFailed = true;
						return;
					}
					int item1 = t.Result;
					int item2 = t1.Result;
               		userPlace = item1 + item2;
					Debug.Log ("p1: " + item1 + "  p2: " + item2 + "  userPlace: " + userPlace);
				});
			});
		} else if (rankingType == 2) {
			ParseQuery<ParseUser> query = ParseUser.Query.WhereGreaterThan ("score", Logic._bestDistance).WhereEqualTo("country", SaveManager.Instance.Country);
			query.CountAsync ().ContinueWith (t => {
				ParseQuery<ParseObject> query1 = ParseObject.GetQuery("TempUserInfo").WhereGreaterThan("score", Logic._bestDistance).WhereEqualTo("fbLogged", false).WhereEqualTo("country", SaveManager.Instance.Country);
				query1.CountAsync().ContinueWith(t1 => {
					if (t.IsFaulted || t.IsCanceled || t1.IsFaulted || t1.IsCanceled)
						countFailed = true;
					else
						userPlace = t.Result + t1.Result;
				});
			});
		}
	}
}
