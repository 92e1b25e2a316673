// Stand-in for the Facebook Unity SDK 6.x (not the real SDK): FB and its result types in the global namespace,
// answering from env vars read at each call:
//   FB_USER    = "id:Name" of the account that logs in (absent: a login is cancelled)
//   FB_FRIENDS = comma-separated "id" or "id:Name" of that account's friends (a friend without a name is "Friend <id>")
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace Facebook
{
    // The game imports this namespace (Game.cs: using Facebook;) and uses nothing from it. A namespace
    // without any type does not reach other assemblies, so it holds this one internal type.
    internal static class NamespaceMarker { }
}

public delegate void FacebookDelegate(FBResult result);

public class FBResult
{
    public string Text;
    public string Error;
}

public enum HttpMethod { GET }

public sealed class FB
{
    private static readonly Random random = new Random();

    private FB() { }

    public static bool IsLoggedIn { get; private set; }
    public static string UserId { get; private set; } = "";
    public static string AccessToken { get; private set; } = "";

    public static void Login(string scope, FacebookDelegate callback)
    {
        string[] user = Account(Environment.GetEnvironmentVariable("FB_USER"));
        if (user == null)
        {
            Logout();
            Answer(callback, null, "cancelled");
            return;
        }
        IsLoggedIn = true;
        UserId = user[0];
        AccessToken = "stub-access-token-" + user[0];
        Answer(callback, JsonSerializer.Serialize(new { is_logged_in = true, user_id = UserId, access_token = AccessToken }), null);
    }

    public static void Logout()
    {
        IsLoggedIn = false;
        UserId = "";
        AccessToken = "";
    }

    public static void API(string query, HttpMethod method, FacebookDelegate callback)
    {
        if (!IsLoggedIn)
        {
            Answer(callback, null, "not logged in");
            return;
        }
        query = query ?? "";
        if (query.StartsWith("/me/friends", StringComparison.Ordinal))
        {
            var data = Friends().Select(f => new { id = f[0], name = f[1] }).ToList();
            Answer(callback, JsonSerializer.Serialize(new { data }), null);
        }
        else if (query == "/me" || query.StartsWith("/me?", StringComparison.Ordinal))
        {
            string[] user = Account(Environment.GetEnvironmentVariable("FB_USER"));
            string name = user != null && user[0] == UserId ? user[1] : "User " + UserId;
            var picture = new { data = new { url = "http://graph.facebook.com/" + UserId + "/picture" } };
            Answer(callback, JsonSerializer.Serialize(new { id = UserId, name, picture }), null);
        }
        else
        {
            Answer(callback, null, "unknown query: " + query);
        }
    }

    public static void AppRequest(string message, FacebookDelegate callback)
    {
        List<string[]> friends = Friends();
        if (!IsLoggedIn || friends.Count == 0)
        {
            Answer(callback, null, "cancelled");
            return;
        }
        string request;
        lock (random)
            request = random.Next(100000000, int.MaxValue).ToString();
        string[] to = friends.Select(f => f[0]).ToArray();
        Answer(callback, JsonSerializer.Serialize(new { request, to }), null);
    }

    private static void Answer(FacebookDelegate callback, string text, string error)
    {
        if (callback != null)
            callback(new FBResult { Text = text, Error = error });
    }

    // "id:Name" or "id" -> { id, name }, null when empty.
    private static string[] Account(string value, string unnamedPrefix = "User ")
    {
        value = value == null ? "" : value.Trim();
        if (value.Length == 0)
            return null;
        int colon = value.IndexOf(':');
        string id = colon < 0 ? value : value.Substring(0, colon).Trim();
        string name = colon < 0 ? "" : value.Substring(colon + 1).Trim();
        return new[] { id, name.Length > 0 ? name : unnamedPrefix + id };
    }

    private static List<string[]> Friends()
    {
        string value = Environment.GetEnvironmentVariable("FB_FRIENDS") ?? "";
        return value.Split(',').Select(f => Account(f, "Friend ")).Where(f => f != null).ToList();
    }
}
