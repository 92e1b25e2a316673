// Stand-in for the Unity engine (not the real engine; no rendering/audio/physics): WWW downloads (real HTTP GET) and Caching.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };

        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        internal readonly Task task;
        readonly int cacheVersion;
        // Written by the download's thread; the scripts see them as Publish left them between frames.
        volatile bool finished;
        long received, total = -1;
        bool done;
        float shownProgress;
        byte[] data;
        string failure;
        AssetBundle bundle;

        public WWW(string url) : this(url, -1) { }

        public static string EscapeURL(string s) => Uri.EscapeDataString(s);

        WWW(string url, int cacheVersion)
        {
            this.url = url;
            this.cacheVersion = cacheVersion;
            task = Task.Run(Download);
            Engine.downloads.Add(this);
        }

        // Called by the engine between frames, as Unity updates a download: nothing the scripts read changes within a frame.
        internal void Publish()
        {
            if (done) return;
            shownProgress = total > 0 ? (float)Interlocked.Read(ref received) / total : 0f;
            done = finished;
            if (done && failure == null && cacheVersion >= 0) Caching.Record(url, cacheVersion);
        }

        readonly string url;
        public bool isDone => done;
        public float progress => done ? 1f : shownProgress;
        public string error => done ? failure : null;
        byte[] bytes => done ? data ?? new byte[0] : new byte[0];
        public string text => done && data != null ? new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF') : "";

        public Texture2D texture
        {
            get
            {
                byte[] b = bytes;
                bool png = b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G';
                // This stub reads only the width and height, from the big-endian fields at bytes
                // 16 and 20 of a PNG header, and decodes no pixels. Any other data, JPEG included,
                // gives a blank 8 by 8 texture, whereas Unity decodes PNG and JPEG data into the
                // texture.
                return png ? new Texture2D(BigEndian(b, 16), BigEndian(b, 20)) : new Texture2D(8, 8);
            }
        }

        // The bundle's bytes are plain text, one level name a line; while it is loaded those levels can be loaded.
        public AssetBundle assetBundle
        {
            get
            {
                if (!done || failure != null || data == null) return null;
                if (bundle is null)
                {
                    bundle = new AssetBundle { name = url };
                    foreach (string line in text.Split('\n'))
                        if (line.Trim().Length > 0) bundle.levels.Add(line.Trim());
                }
                if (!bundle.destroyed && !Engine.bundles.Exists(b => ReferenceEquals(b, bundle))) Engine.bundles.Add(bundle);
                return bundle;
            }
        }

        public static WWW LoadFromCacheOrDownload(string url, int version) => new WWW(url, version);

        public void Dispose() => cancel.Cancel();

        static int BigEndian(byte[] b, int i) => (b[i] << 24) | (b[i + 1] << 16) | (b[i + 2] << 8) | b[i + 3];

        static string Redirect(string url)
        {
            // Before requesting, the address is rewritten by comma-separated from=to prefix rules
            // taken from UNITY_WWW_REDIRECT, so a rule a=b turns aX into bX; Unity requests the
            // given URL as it is.
            string rules = Environment.GetEnvironmentVariable("UNITY_WWW_REDIRECT");
            if (string.IsNullOrEmpty(rules)) return url;
            foreach (string rule in rules.Split(','))
            {
                int eq = rule.IndexOf('=');
                if (eq <= 0) continue;
                string from = rule.Substring(0, eq).Trim();
                if (url.StartsWith(from, StringComparison.Ordinal)) return rule.Substring(eq + 1).Trim() + url.Substring(from.Length);
            }
            return url;
        }

        async Task Download()
        {
            try
            {
                using (HttpResponseMessage response = await client.GetAsync(Redirect(url), HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                {
                    total = response.Content.Headers.ContentLength ?? -1;
                    var buffer = new MemoryStream();
                    using (Stream stream = await response.Content.ReadAsStreamAsync(cancel.Token))
                    {
                        var chunk = new byte[16384];
                        int n;
                        while ((n = await stream.ReadAsync(chunk, 0, chunk.Length, cancel.Token)) > 0)
                        {
                            buffer.Write(chunk, 0, n);
                            Interlocked.Add(ref received, n);
                        }
                    }
                    data = buffer.ToArray();
                    if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                failure = e.Message;
            }
            finally
            {
                finished = true;
            }
        }
    }

    public static class Caching
    {
        /// <summary>
        /// This cache lives in memory only, so IsVersionCached forgets everything when the process
        /// ends, unlike Unity's cache, which persists on the device.
        /// </summary>
        static readonly HashSet<string> cached = new HashSet<string>();

        internal static void Record(string url, int version)
        {
            cached.Add(version + " " + url);
        }

        public static bool IsVersionCached(string url, int version)
        {
            return cached.Contains(version + " " + url);
        }

        public static bool CleanCache()
        {
            cached.Clear();
            return true;
        }
    }
}
