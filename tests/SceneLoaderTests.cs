using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Assets.CommonB;
using UnityEngine;
using Xunit;

/// <summary>Levels "a", "b", "c" (in a bundle) and the loader level, as SceneLoader's callers have them.</summary>
public class SceneLoaderTests
{
	static int cacheVersion;
	static string bundleUrl;

	static Play Start(string level)
	{
		Play play = new Play("UNITY_WWW_REDIRECT=").Fresh();
		cacheVersion = 1;
		foreach (string name in new[] { "a", "b", "c" })
			Host.RegisterLevel(name, () => new GameObject("in " + name), name == "c");
		Host.RegisterLevel(SceneLoader.SCENE_LOADER_NAME, () =>
		{
			SceneLoader loader = new GameObject("Loader").AddComponent<SceneLoader>();
			loader.cacheVersion = cacheVersion;
			loader.bundleUrl = bundleUrl;
			loader.mainSceneNameInBundle = "c";
			loader.labelProgress = new GameObject("Progress").AddComponent<TextMesh>();
			loader.lang = loader.gameObject.AddComponent<Lang>();
			loader.lang.textAsset = new TextAsset("error=No connection");
			loader.labelError = loader.gameObject.AddComponent<TextMeshSet>();
			loader.labelError.meshes = new[] { new GameObject("Error").AddComponent<TextMesh>() };
		});
		Host.LoadLevelNow(level);
		Host.Step();
		return play;
	}

	static string Shown(string name)
	{
		GameObject label = Host.Find(name);
		return label ? label.GetComponent<TextMesh>().text : null;
	}

	static bool Opened(string level)
	{
		return Host.RunUntil(() => Application.loadedLevelName == level && Host.Find("in " + level) != null, 2);
	}

	[Fact]
	public void LoadSceneOpensTheLevelAndBackReturnsThenQuits()
	{
		using (Start("a"))
		{
			SceneLoader.LoadScene("b");
			Host.Step();
			Assert.Equal(SceneLoader.SCENE_LOADER_NAME, Application.loadedLevelName);
			Assert.True(Opened("b"));
			SceneLoader.Back();
			Assert.True(Opened("a"));
			Assert.False(Host.QuitRequested);
			SceneLoader.Back();
			Assert.True(Host.QuitRequested);
		}
	}

	[Fact]
	public void ABundleLevelRetriesAfterAnErrorFillsHalfTheBarThenOpens()
	{
		using (BundleServer server = new BundleServer())
		using (Start("a"))
		{
			server.fail = true;
			SceneLoader.LoadSceneFromBundle("c", server.url, 1);
			Assert.True(Host.RunUntil(() => Shown("Error") == "No connection", 2));
			server.fail = false;
			server.hold.Reset();
			Host.Run(4.5f);
			Assert.Equal(1, server.requests);
			Assert.True(Host.RunUntil(() => Shown("Progress") == "25%", 2));
			Assert.Equal("", Shown("Error"));
			server.hold.Set();
			Assert.True(Opened("c"));
			Assert.True(SceneLoader.SceneBundleIsCached(server.url, 1));
		}
	}

	[Fact]
	public void EscapeCancelsADownload()
	{
		using (BundleServer server = new BundleServer())
		using (Start("a"))
		{
			server.hold.Reset();
			SceneLoader.LoadSceneFromBundle("c", server.url, 1);
			Assert.True(Host.RunUntil(() => Shown("Progress") == "25%", 2));
			Host.PressKey(KeyCode.Escape);
			Assert.True(Opened("a"));
		}
	}

	[Fact]
	public void FirstLaunchOpensTheMainLevelOfTheBundleAndANewCacheVersionClearsTheCache()
	{
		using (BundleServer server = new BundleServer())
		{
			bundleUrl = server.url;
			using (Start(SceneLoader.SCENE_LOADER_NAME))
			{
				Assert.True(Opened("c"));
				Assert.True(SceneLoader.SceneBundleIsCached(server.url, 1));
				SceneLoader.LoadScene("a");
				Assert.True(Opened("a"));
				Assert.True(SceneLoader.SceneBundleIsCached(server.url, 1));
				cacheVersion = 2;
				SceneLoader.LoadScene("b");
				Assert.True(Opened("b"));
				Assert.False(SceneLoader.SceneBundleIsCached(server.url, 1));
			}
		}
	}

	/// <summary>Serves the bundle of level "c"; answers 503 while failing, holds its second half while held.</summary>
	sealed class BundleServer : IDisposable
	{
		readonly HttpListener listener = new HttpListener();
		public readonly string url;
		public readonly ManualResetEventSlim hold = new ManualResetEventSlim(true);
		public volatile bool fail;
		public int requests;

		public BundleServer()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			string root = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			url = root + "c.unity3d";
			listener.Prefixes.Add(root);
			listener.Start();
			Task.Run(Serve);
		}

		void Serve()
		{
			byte[] bundle = Encoding.UTF8.GetBytes("c\nc\n");
			while (true)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { return; }
				requests++;
				try
				{
					if (fail)
						context.Response.StatusCode = 503;
					else
					{
						context.Response.ContentLength64 = bundle.Length;
						context.Response.OutputStream.Write(bundle, 0, 2);
						context.Response.OutputStream.Flush();
						hold.Wait();
						context.Response.OutputStream.Write(bundle, 2, 2);
					}
					context.Response.Close();
				}
				catch (Exception) { }
			}
		}

		public void Dispose()
		{
			hold.Set();
			listener.Close();
		}
	}
}
