/*
 * Gathers the Android advertising ID, the http.agent user agent and the Settings.Secure android_id
 * through JNI calls, then sends one tracking request and polls a campaign endpoint every ten
 * seconds, keeping the latest parsed reply in lastResponse. Start waits one second, fills the
 * three fields synchronously, then starts WaitInfo and UpdateAD in that order. UpdateAD stays idle
 * until WaitInfo sets isPossibleUpdate. Both send their URLs through the shared Request coroutine,
 * which hands the body to a callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System.Globalization;

namespace SyreVex.UnitySDK
{
    public class AdManager : MonoBehaviour
    {

        /// <summary>
        /// Replaced by OnResponseAD after each successful campaign reply; it stays null until the
        /// first one arrives.
        /// </summary>
        internal ResponseZenreFenData lastResponse;

        public Text textAdId;
        public Text textUserAgent;
        public Text textDeviceUniqueId;
        public Text textOther;

        string advertisingId = string.Empty;
        string userAgent = string.Empty;
        string deviceUniqueId = string.Empty;

        /// <summary>
        /// Sent as aid/akey or a/k in every URL, so they must be set before Start's one-second
        /// delay ends.
        /// </summary>
        [HideInInspector]
        public string APP_ID ="YOUR_APP_ID";
        [HideInInspector]
        public string APP_KEY = "YOUR_APP_KEY";

        /// <summary>
        /// Set only by WaitInfo; UpdateAD checks it on every ten-second pass.
        /// </summary>
        bool isPossibleUpdate;

        /// <summary>
        /// Defaults to a no-op lambda so it can be invoked without a null check.
        /// </summary>
        internal static Action<Action<string>> OnGetAdID = (a) => { };

        internal static AdManager Instance = null;

        void Awake()
        {
            // The last AdManager to run Awake is the one reachable through Instance.
            Instance = this;
            ResponseZenreFenData.Create(null);
        }

        internal ResponseZenreFenData GetData()
        {
            return null;
        }

        /// <summary>
        /// The callback runs only when the download has no error, so a failed request leaves
        /// earlier state, such as lastResponse, unchanged.
        /// </summary>
        IEnumerator Request(string url, Action<string> callback)
        {
            var w = new WWW(url);
            yield return w;

            if (w.error == null)
                callback(w.text);
            w.Dispose();
            yield return 0;
        }

        IEnumerator Start()
        {
            yield return new WaitForSeconds(1);
            GetAdvertisingId();
            GetUserAgent();
            GetDeviceUniqueId();
            StartCoroutine(WaitInfo());
            StartCoroutine(UpdateAD());
        }

        internal string GetWallUrl()
        {
            return string.Format("https://web.adserver.example/wall?a={0}&k={1}&advuid={2}&oapiver=2", APP_ID, APP_KEY, advertisingId);
        }



        /// <summary>
        /// Each pass starts a new Request without waiting for the previous one, so replies can
        /// overlap and whichever finishes last sets lastResponse.
        /// </summary>
        IEnumerator UpdateAD()
        {
            while (true)
            {
                if (isPossibleUpdate)
                {
                    // Only the user agent is URL-escaped. Language and country come from the
                    // current culture and region, for example "en" and "US".
                    var url = string.Format("https://api.adserver.example/syrevex/rest/v2/campaigns/openapi?format=json&aid={0}&akey={1}&advuid={2}&usragent={3}&ctypeid=3&adsize={4}&lang={5}&country={6}&testing=1",
                     APP_ID,
                    APP_KEY,
                    advertisingId,
                    WWW.EscapeURL(userAgent),
                      "200x200",
                     CultureInfo.CurrentCulture.TwoLetterISOLanguageName,
                     RegionInfo.CurrentRegion.TwoLetterISORegionName
                     );
                    StartCoroutine(Request(url, OnResponseAD));
                }
                yield return new WaitForSeconds(10f);
            }
        }

        /// <summary>
        /// The three getters run before this coroutine starts and nothing sets these fields later.
        /// If both are empty here, the loop never ends and neither the tracking request nor any
        /// campaign poll is sent.
        /// </summary>
        IEnumerator WaitInfo()
        {
            // This waits only while both values are empty, so it ends once either is set. A failed
            // user agent lookup also ends it, because its catch block stores the exception message.
            while (advertisingId == string.Empty && userAgent == string.Empty)
            {
                yield return new WaitForSeconds(0.5f);
            }
            isPossibleUpdate = true;
            var url = string.Format("https://api.adserver.example/syrevex/tracking/add?advuid={0}&aid={1}&akey={2}&usragent={3}&oapiver=2",

                     advertisingId,
                    APP_ID,
                    APP_KEY,
                     WWW.EscapeURL(userAgent)
                    );

            // The tracking request is sent once per Start.
            StartCoroutine(Request(url, OnResult));
            yield return 0;
        }

        void OnResult(string str)
        {
        }

        void OnResponseAD(string text)
        {
            lastResponse = ResponseZenreFenData.Create(text);
        }

        /// <summary>
        /// Reads the ID through Google Play services' AdvertisingIdClient, leaving advertisingId
        /// empty when the user has limited ad tracking.
        /// </summary>
        void GetAdvertisingId()
        {
            try
            {
                AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

                AndroidJavaClass client = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
                AndroidJavaObject adInfo = client.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", currentActivity);
                if (!adInfo.Call<bool>("isLimitAdTrackingEnabled"))
                {
                    advertisingId = adInfo.Call<string>("getId");
                }
            }
            catch (Exception e)
            {
                Debug.LogError("Exception" + e.Message);
                // As when ad tracking is limited, every request then sends an empty advuid.
                advertisingId = string.Empty;
            }
        }

        void GetUserAgent()
        {
            try
            {
                AndroidJavaClass system = new AndroidJavaClass("java.lang.System");
                userAgent = system.CallStatic<string>("getProperty", "http.agent");
            }
            catch (Exception e)
            {
                // This message is then sent, escaped, as usragent in both request URLs.
                userAgent = e.Message;
            }
        }

        void GetDeviceUniqueId()
        {
            try
            {
                AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");

                AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
                // Reads android_id from Settings.Secure using the activity's content resolver; on
                // failure the exception message is stored instead.
                deviceUniqueId = secure.CallStatic<string>("getString", contentResolver, "android_id");
            }
            catch (Exception e)
            {
                deviceUniqueId = e.Message;
            }
        }

    }
}
