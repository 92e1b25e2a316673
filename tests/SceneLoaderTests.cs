/*
 * Tests of SceneLoader covering several cases: plain level changes through the loader level, Back
 * navigation that ends by requesting quit, bundle downloads from a local server with failure,
 * retry and Escape, and a first launch straight into the loader level. Start registers levels "a",
 * "b" and "c", with "c" flagged by the third argument. It also registers the loader level, whose
 * factory builds and configures a SceneLoader each time that level loads. The factory reads the
 * static cacheVersion and bundleUrl, so tests steer the next loader by changing them between
 * loads.
 */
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
	/// <summary>A server of the bundle of level "c".</summary>
	static LocalServer Bundle()
	{
		LocalServer server = new LocalServer();
		server.Files["/c.unity3d"] = Encoding.UTF8.GetBytes("c\nc\n");
		return server;
	}

	/// <summary>
	/// Start resets cacheVersion to 1 but leaves bundleUrl at the last value a test set.
	/// </summary>
	static int cacheVersion;
	static string bundleUrl;

	static Play Start(string level)
	{
		Play play = new Play("UNITY_WWW_REDIRECT=").Fresh();
		cacheVersion = 1;
		foreach (string name in new[] { "a", "b", "c" })
			Host.RegisterLevel(name, () => new GameObject("in " + name), name == "c");
		// This factory runs on each load of the loader level, so it picks up the current static
		// values.
		Host.RegisterLevel(SceneLoader.SCENE_LOADER_NAME, () =>
		{
			SceneLoader loader = new GameObject("Loader").AddComponent<SceneLoader>();
			loader.cacheVersion = cacheVersion;
			loader.bundleUrl = bundleUrl;
			loader.mainSceneNameInBundle = "c";
			loader.labelProgress = new GameObject("Progress").AddComponent<TextMesh>();
			loader.lang = loader.gameObject.AddComponent<Lang>();
			// The "error" entry supplies "No connection", the text the failure test waits for in
			// the Error label.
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
		// Returns null when no object with that name exists.
		return label ? label.GetComponent<TextMesh>().text : null;
	}

	static bool Opened(string level)
	{
		// Requires both the level name and that level's "in" object, so a level still being built
		// does not count.
		return Play.Wait(() => Application.loadedLevelName == level && Host.Find("in " + level) != null);
	}

	[Fact]
	public void LoadSceneOpensTheLevelAndBackReturnsThenQuits()
	{
		using (Start("a"))
		{
			SceneLoader.LoadScene("b");
			Host.Step();
			// One step after LoadScene, the loader level is active, so the change passes through
			// it.
			Assert.Equal(SceneLoader.SCENE_LOADER_NAME, Application.loadedLevelName);
			Assert.True(Opened("b"));
			SceneLoader.Back();
			Assert.True(Opened("a"));
			Assert.False(Host.QuitRequested);
			// Back from the first level opened requests quit instead of loading a level.
			SceneLoader.Back();
			Assert.True(Host.QuitRequested);
		}
	}

	[Fact]
	public void ABundleLevelRetriesAfterAnErrorFillsHalfTheBarThenOpens()
	{
		using (LocalServer server = Bundle())
		using (Start("a"))
		{
			server.Fail = true;
			SceneLoader.LoadSceneFromBundle("c", server.Url + "c.unity3d", 1);
			Assert.True(Play.Wait(() => Shown("Error") == "No connection"));
			server.Fail = false;
			// Hold is reset, so the retried download stalls and progress stays visible.
			server.Hold.Reset();
			Host.Run(4.5f);
			// After 4.5 seconds of host time only one request is on record.
			Assert.Single(server.Requests);
			Assert.True(Play.Wait(() => Shown("Progress") == "25%"));
			Assert.Equal("", Shown("Error"));
			server.Hold.Set();
			Assert.True(Opened("c"));
			// The cache is checked for version 1, the version passed to LoadSceneFromBundle.
			Assert.True(SceneLoader.SceneBundleIsCached(server.Url + "c.unity3d", 1));
		}
	}

	[Fact]
	public void EscapeCancelsADownload()
	{
		using (LocalServer server = Bundle())
		using (Start("a"))
		{
			// Holding first keeps the download at 25% while Escape is pressed, and then the loader
			// returns to "a".
			server.Hold.Reset();
			SceneLoader.LoadSceneFromBundle("c", server.Url + "c.unity3d", 1);
			Assert.True(Play.Wait(() => Shown("Progress") == "25%"));
			Host.PressKey(KeyCode.Escape);
			Assert.True(Opened("a"));
		}
	}

	[Fact]
	public void FirstLaunchOpensTheMainLevelOfTheBundleAndANewCacheVersionClearsTheCache()
	{
		using (LocalServer server = Bundle())
		{
			// Set before Start so the loader level built at launch downloads this bundle and opens
			// its "c" level.
			bundleUrl = server.Url + "c.unity3d";
			using (Start(SceneLoader.SCENE_LOADER_NAME))
			{
				Assert.True(Opened("c"));
				Assert.True(SceneLoader.SceneBundleIsCached(server.Url + "c.unity3d", 1));
				SceneLoader.LoadScene("a");
				Assert.True(Opened("a"));
				Assert.True(SceneLoader.SceneBundleIsCached(server.Url + "c.unity3d", 1));
				// The next loader level is built with version 2, after which the version 1 bundle
				// no longer counts as cached.
				cacheVersion = 2;
				SceneLoader.LoadScene("b");
				Assert.True(Opened("b"));
				Assert.False(SceneLoader.SceneBundleIsCached(server.Url + "c.unity3d", 1));
			}
		}
	}
}
