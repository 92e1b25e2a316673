// Stand-in for the Google Play plugin (Stan's Assets "Android Native"-style API; not the real plugin):
// SA_Singleton<T>, the Play Games connection, achievements, Google Analytics and in-app billing.
// Nothing reaches Google: every call is logged with Debug.Log, and remembered where it is read back.
using System.Collections.Generic;
using UnityEngine;

public class SA_Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    /// <summary>The one T, created on first use on a GameObject named after T and kept across scene loads.</summary>
    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                var go = new GameObject(typeof(T).Name);
                _instance = go.AddComponent<T>();
                DontDestroyOnLoad(go);
            }
            return _instance;
        }
    }
}

public enum GPConnectionState { STATE_DISCONNECTED, STATE_CONNECTED }

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
    public static GPConnectionState state { get; private set; } = GPConnectionState.STATE_DISCONNECTED;

    public void connect()
    {
        state = GPConnectionState.STATE_CONNECTED;
        Debug.Log("GooglePlayConnection: " + state);
    }
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
    public bool achievementsLoaded;
    /// <summary>Steps added to each incremental achievement.</summary>
    public Dictionary<string, int> achievements = new Dictionary<string, int>();
    /// <summary>Achievements unlocked.</summary>
    public HashSet<string> unlocked = new HashSet<string>();

    public void LoadAchievements()
    {
        achievementsLoaded = true;
        Debug.Log("GooglePlayManager: achievements loaded");
    }

    public void UnlockAchievementById(string id)
    {
        unlocked.Add(id);
        Debug.Log("GooglePlayManager: achievement unlocked " + id);
    }

    public void IncrementAchievementById(string id, int steps)
    {
        achievements.TryGetValue(id, out int done);
        achievements[id] = done + steps;
        Debug.Log("GooglePlayManager: achievement " + id + " incremented by " + steps + " to " + achievements[id]);
    }
}

public class AndroidGoogleAnalytics : SA_Singleton<AndroidGoogleAnalytics>
{
    public void StartTracking()
    {
        Debug.Log("AndroidGoogleAnalytics: tracking started");
    }
}

/// <summary>In-app billing that answers unpaid: a purchase is requested and logged, and never completes.</summary>
public static class GooglePlayInAppManager
{
    public static bool isInited;
    /// <summary>The skus whose purchase was requested, in order.</summary>
    public static readonly List<string> requested = new List<string>();

    public static void init()
    {
        isInited = true;
        Debug.Log("GooglePlayInAppManager: billing inited");
    }

    public static void purchase(string sku)
    {
        requested.Add(sku);
        Debug.Log("GooglePlayInAppManager: purchase of " + sku + " requested; it is not paid and never completes");
    }
}
