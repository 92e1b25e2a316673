/*
 * Wraps the FB calls in callbacks the game can use. Login and Logout raise LoginStateChanged so
 * listeners can re-read IsLoggedIn. GetMe, GetAppFriends and InviteFriends each send one request
 * and decode the reply text with MiniJSONCustom before handing results on. InviteFriends also adds
 * to the stored invite count and refreshes ShopManager.main.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SyreVex.UnitySDK;

/// <summary>
/// The game's side of Facebook: login state, the player's account, friends and invites.
/// </summary>
public class FacebookManager : MonoBehaviour {

	public static FacebookManager Instance;

	/// <summary>
	/// The empty starting handler lets the event be raised without a null check while no one has
	/// subscribed.
	/// </summary>
	public event EventHandler LoginStateChanged = ((sender, args) =>
	{
		/*do nothing*/
	});

	public bool IsLoggedIn { get { return FB.IsLoggedIn; } }
	public string UserId { get { return FB.UserId; } }
	public string AccessToken { get { return FB.AccessToken; } }

	void Awake() {
		Instance = this;
	}

	public void Login() {
		Login(null, null);
	}

	public void Login(Action onSuccess, Action onFail) {
		FB.Login("public_profile,user_friends", result =>
		{
			// Success is judged by FB.IsLoggedIn after the dialog, not by the result, and onFail
			// runs only when a caller passed one.
			if (FB.IsLoggedIn) {
				LoginStateChanged(this, EventArgs.Empty);
				if (onSuccess != null) onSuccess();
			}
			else if (onFail != null) {
				onFail();
			}
		});
	}

	public void Logout() {
		FB.Logout();
		LoginStateChanged(this, EventArgs.Empty);
	}

	public void GetMe(Action<FacebookUser> onSuccess, Action onFail) {
		FB.API("/me?fields=id,name,picture", HttpMethod.GET, result =>
		{
			if (!string.IsNullOrEmpty(result.Error)) {
				if (onFail != null) onFail();
				return;
			}
			// Convert.ToInt64 turns the id into a long whether the decoder returned it as a string
			// or as a double.
			Dictionary<string, object> me = (Dictionary<string, object>)MiniJSONCustom.JsonDecode(result.Text);
			FacebookUser user = new FacebookUser();
			user.FacebookId = Convert.ToInt64(me["id"]);
			user.Name = (string)me["name"];
			user.Picture = string.Empty;
			// Picture stays empty unless the reply has picture.data.url.
			if (me.ContainsKey("picture"))
				user.Picture = (string)((Dictionary<string, object>)((Dictionary<string, object>)me["picture"])["data"])["url"];
			onSuccess(user);
		});
	}

	/// <summary>
	/// The ids of the player's friends who play the game.
	/// </summary>
	public void GetAppFriends(Action<List<long>> callback) {
		FB.API("/me/friends", HttpMethod.GET, result =>
		{
			List<long> ids = new List<long>();
			if (string.IsNullOrEmpty(result.Error)) {
				Dictionary<string, object> answer = (Dictionary<string, object>)MiniJSONCustom.JsonDecode(result.Text);
				foreach (object friend in (List<object>)answer["data"])
					ids.Add(Convert.ToInt64(((Dictionary<string, object>)friend)["id"]));
			}
			// The callback runs on error too, then with an empty list.
			callback(ids);
		});
	}

	/// <summary>
	/// The invite dialog; the friends it was sent to add to "invited_friends_count".
	/// </summary>
	public void InviteFriends(Action callback = null) {
		FB.AppRequest("Come and play with me!", result =>
		{
			if (string.IsNullOrEmpty(result.Error)) {
				Dictionary<string, object> answer = (Dictionary<string, object>)MiniJSONCustom.JsonDecode(result.Text);
				// Each invited friend adds one to the stored count, so 3 saved plus 2 sent gives
				// 5.
				int sent = ((List<object>)answer["to"]).Count;
				SPlayerPrefs.SetInt("invited_friends_count", SPlayerPrefs.GetInt("invited_friends_count") + sent);
				SPlayerPrefs.Save();
				ShopManager.main.UpdateFriendsCount();
			}
			if (callback != null) callback();
		});
	}
}
