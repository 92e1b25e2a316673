/*
 * Moves between scenes through a static stack of scene names and a loader scene that shows
 * download and load progress. LoadScene and LoadSceneFromBundle push the current scene and then
 * the target, and open the loader. The loader's Start pops the target and either loads it directly
 * or first downloads the asset bundle encoded in the entry as name~url~version. Back reopens the
 * loader, which pops the previous scene, and quits when the stack is empty. When a bundle has to
 * be downloaded, the download fills the first half of one progress bar and scene loading fills the
 * rest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

namespace Assets.CommonB
{
	public class SceneLoader : MonoBehaviour
	{
	    /// <summary>
	    /// Name of the loader scene; Load opens it whenever it can be loaded.
	    /// </summary>
	    public const string SCENE_LOADER_NAME = "scene_loader";
	    /// <summary>
	    /// PlayerPrefs key storing the cacheVersion the bundle cache was filled under.
	    /// </summary>
	    public const string PREF_CACHED_VERSION = "cached_version";

	    /// <summary>
	    /// Bundle from the last stack-driven download, kept so the next OnEnable can unload it.
	    /// </summary>
	    private static AssetBundle lastLoadedAssetBundle;
		/// <summary>
		/// Set by Back(string) and overwritten by the next Back call.
		/// </summary>
		public static string returnValue;
		
		public string strMb = "Mb";
		
		public TextMesh labelProgress;
		public SpriteRenderer progressSpriteRenderer;
		public Sprite[] spritesForProgress;
		
		public TextMesh labelDownloaded;
		public TextMesh labelDownloadSize;
		
		public GameObject loadProgressPanel;
		public GameObject downloadProgressPanel;
		
		public Lang lang;
		
		public string bundleUrl;
		public string mainSceneNameInBundle;
		public int cacheVersion;
		
		public TextMeshSet labelError;
		
		public bool debugMode;
		
		/// <summary>
		/// Static so it survives scene changes; each entry is a plain scene name or a
		/// name~url~version string.
		/// </summary>
		private static Stack<string> stack = new Stack<string>();
		
		/// <summary>
		/// Highest load progress shown so far, so the bar never moves backwards.
		/// </summary>
		private float prevProgress;
		
		void Start()
		{
            CheckCachedVersion();

			// An empty stack means the loader opened without a pushed target, so it loads
			// mainSceneNameInBundle from bundleUrl, or runs the fake download in debugMode.
			if(stack.Count == 0)
			{
				Debug.Log("stack.Count == 0");
				
				if(debugMode)
				{
					Debug.Log("debugMode");
					StartCoroutine(Test());
				}
				else
					StartCoroutine(LoadBundleAndOpenScene(mainSceneNameInBundle, bundleUrl, cacheVersion, false));
				return;
			}
			
			string sceneName = stack.Pop();
			
			// "Forest~url~3" splits into scene "Forest", bundle url "url" and version 3.
			if(IsBundleUrl(sceneName))
			{	
				string bundleUrl2 = ExtractBundleUrl(sceneName);
				string shortSceneName = ExtractSceneName(sceneName);
				int bundleVersionCode = ExtractBundleVersionCode(sceneName);
				
				Debug.Log(string.Format("bundleUrl = {0}", bundleUrl2));
                StartCoroutine(LoadBundleAndOpenScene(shortSceneName, bundleUrl2, bundleVersionCode, true));
			}
			else
            {
                // TryLoadScene calls Back when the scene cannot be loaded.
                TryLoadScene(sceneName, 0f);
            }
		}

        void CheckCachedVersion()
        {
            // -1 marks a first run; only a change from a stored version clears every cached
            // bundle, and the current version is then stored.
            var cachedVersion = SPlayerPrefs.GetInt(PREF_CACHED_VERSION, -1);
            if (cachedVersion != -1 && cacheVersion != cachedVersion)
            {
                Caching.CleanCache();
                Debug.Log("Cache cleared");
            }

            SPlayerPrefs.SetInt(PREF_CACHED_VERSION, cacheVersion);
            SPlayerPrefs.Save();
        }
		
		void OnEnable()
		{
            if (lastLoadedAssetBundle)
            {
                // Passing true also unloads objects loaded from the bundle; this runs each time
                // the loader scene is enabled, before the next target loads.
                lastLoadedAssetBundle.Unload(true);
                lastLoadedAssetBundle = null;
            }

			Clear();
		}
		
		void OnDisable()
		{
			Clear();
		}

		void Clear()
		{
			// Frees assets no longer referenced after the scene switch, then forces a managed
			// collection.
			Resources.UnloadUnusedAssets();
			GC.Collect();
		}

        IEnumerator<object> LoadBundleAndOpenScene(string sceneName, string bundleUrl, int bundleVersionCode, bool mayBeUnload)
        {
            // A cached bundle opens at once, so scene loading fills the whole bar; otherwise
            // download takes 0 to 0.5 and loading starts at 0.5.
            var startedProgress = SceneBundleIsCached(bundleUrl, bundleVersionCode)

                                ? 0f
                                : .5f;

            // Retries until a download succeeds: each failure shows the error for five seconds,
            // clears it and tries again; Escape can leave through Cancel while inDownload is set.
            while (true)
            {
                yield return StartCoroutine(DownloadBundle(bundleUrl, bundleVersionCode, mayBeUnload));

                if (string.IsNullOrEmpty(error)) break;
				
                Error(error);
				
                yield return new WaitForSeconds(5f);
				
                Error(string.Empty);
            }
            TryLoadScene(sceneName, startedProgress);
        }

		void TryLoadScene(string sceneName, float startedProgress)
		{
			if(CanSceneBeLoaded(sceneName))
			{
				ShowPanelLoad();
				
				AsyncOperation loadLevelAsync = Application.LoadLevelAsync(sceneName);
				// Load progress is scaled into the range from startedProgress to 1.
				StartCoroutine(LoadSceneCoroutine(loadLevelAsync, startedProgress));
			}
			else
			{
				SceneNotFound(sceneName);
				Back();
			}
		}

		IEnumerator<object> DownloadBundle(string bundleUrl, int bundleVersionCode, bool mayBeUnload)
		{
			// Reuses a cached bundle with the same url and version number and downloads it
			// otherwise.
			WWW downloadAsset = WWW.LoadFromCacheOrDownload(bundleUrl, bundleVersionCode);
            StartCoroutine(ShowDownloadProgress(downloadAsset));
            yield return downloadAsset;
            AssetBundle assetBundle = downloadAsset.assetBundle;
            // Only bundles opened from the stack are remembered for unloading; the startup bundle
            // is not.
            if (mayBeUnload)
            {
                lastLoadedAssetBundle = assetBundle;
            }
            // Read by LoadBundleAndOpenScene after this coroutine ends; null or empty means
            // success.
            error = downloadAsset.error;
		}
		
		/// <summary>
		/// Last download error, shared between DownloadBundle and LoadBundleAndOpenScene.
		/// </summary>
		string error;
		
		/// <summary>
		/// True from ShowPanelDownload until ShowPanelLoad; Cancel acts only while it is set.
		/// </summary>
		bool inDownload;
		
		void Error(string error)
		{
            if (!string.IsNullOrEmpty(error))
                Debug.LogError(error);
			
			// The label shows the localized "error" text, while the raw message goes only to the
			// log.
			if(labelError)
				labelError.text = string.IsNullOrEmpty(error)

					? string.Empty
						
					: lang.Get("error");
		}
		
        IEnumerator<object> ShowDownloadProgress(WWW downloadAsset)
		{
			ShowPanelDownload();
			while(!downloadAsset.isDone)
			{
				// Download progress fills 0 to 0.5 of the bar.
				SetLoadProgress(downloadAsset.progress / 2f);
				
				yield return new WaitForEndOfFrame();
			}
		}
		
		/// <summary>
		/// Debug mode only: fakes a ten-second download of 61 MB to preview the download panel, and
		/// never loads a scene.
		/// </summary>
		IEnumerator<object> Test()
		{
			ShowPanelDownload();
			
			float time = 10;
			float timeleft = 0;
			while(timeleft < time)
			{
				timeleft += Time.deltaTime;
				
				if(timeleft > time)
					timeleft = time;
				
				float progress = timeleft / time;
				SetDownloadProgress(progress, 61 * 1024 * 1024);
				yield return null;
			}
		}
		
		IEnumerator LoadSceneCoroutine(AsyncOperation loadLevelAsync, float startedProgress)
		{
			while(!loadLevelAsync.isDone)
			{
				// With startedProgress 0.5 and async progress 0.4, the bar shows 0.5 + 0.5 × 0.4 =
				// 0.7.
				SetLoadProgress(startedProgress + (1 - startedProgress) * loadLevelAsync.progress);
				yield return new WaitForFixedUpdate();
			}
		}

		void SetDownloadProgress(float progress, int size)
		{
			if(labelDownloaded && labelDownloadSize)
			{
				if(size > 0)
				{
					// With a 61 MB size and progress 0.5, the labels read "30.5" of "61.0 Mb".
					labelDownloaded.text = string.Format("{0:0.0}", size * progress / 1024f / 1024);
					labelDownloadSize.text = string.Format("{0:0.0} {1}", size / 1024f / 1024, strMb);
				}
				else
				{
					// Without a size, both labels show percent, for example "50" of "100".
					labelDownloaded.text = string.Format("{0:0}", progress * 100);
					labelDownloadSize.text = string.Format("{0:0}", 100);
				}
			}
			else if(labelProgress)
			{
				labelProgress.text = string.Format("{0:0}%", progress * 100);
			}
			SetProgress(progress);
		}

		public float progress
		{
			get
			{
				return prevProgress;
			}
		}

		void SetLoadProgress(float progress)
		{
			// Only increases are stored, so a smaller value leaves the display unchanged.
			if(progress > prevProgress)
				prevProgress = progress;
				
			float displayProgress = prevProgress;
			if(labelProgress)
				labelProgress.text = string.Format("{0:0}%", displayProgress * 100.0f);
			
			SetProgress(displayProgress);
		}
		
		void SetProgress(float progress)
		{
			if(progressSpriteRenderer)
				if(spritesForProgress != null && spritesForProgress.Length > 0)
				{
					// Maps 0 to 1 onto a frame index: with 11 sprites, 0.46 gives RoundToInt(4.6)
					// = 5.
					int i = Mathf.RoundToInt((spritesForProgress.Length - 1) * progress);
					progressSpriteRenderer.sprite = spritesForProgress[i];
				}
		}
		
		void ShowPanelLoad()
		{
			inDownload = false;
			
			if(downloadProgressPanel)
				downloadProgressPanel.SetActive(false);
			if(loadProgressPanel)
				loadProgressPanel.SetActive(true);
		}
		
		void ShowPanelDownload()
		{
			inDownload = true;
			
			if(downloadProgressPanel)
				downloadProgressPanel.SetActive(true);
			if(loadProgressPanel)
				loadProgressPanel.SetActive(false);
		}
		
		public void Cancel()
		{
			// Escape is ignored outside a download, so scene loading is not interrupted.
			if(inDownload)
			{
				Debug.Log("downloading canceled");
				Back();
			}
		}
		
		void Update()
		{
			if(Input.GetKeyDown(KeyCode.Escape))
				Cancel();
		}

		/// <summary>
		/// The current scene is pushed below the target, so the loader pops the target first and a
		/// later Back pops the caller.
		/// </summary>
		public static void LoadScene(string sceneName, bool addCurrentSceneInStack = true)
		{
			if(CanSceneBeLoaded(sceneName))
			{
				Debug.Log(string.Format("--LoadScene-- scene {0} can be loaded", sceneName));
				
				if(addCurrentSceneInStack)
					AddCurrentSceneToStack();
				
				stack.Push(sceneName);
				
				Load();
			}
			else
			{
				Debug.Log(string.Format("--LoadScene-- scene {0} can NOT be loaded", sceneName));
				// A scene that cannot be loaded is only logged, and nothing is pushed.
				SceneNotFound(sceneName);
			}
		}

		public static void AddCurrentSceneToStack()
		{
			stack.Push(Application.loadedLevelName);
		}
		
		public static void LoadSceneFromBundle(string sceneName, string bundleUrl, int bundleVersionCode)
		{
			LoadSceneFromBundle(sceneName, bundleUrl, bundleVersionCode, true);
		}

		public static void LoadSceneFromBundle(string sceneName, string bundleUrl, int bundleVersionCode, bool addCurrentSceneInStack)
		{
			// A scene that can already be loaded opens directly, with no download.
			if(CanSceneBeLoaded(sceneName))
			{
				Debug.Log(string.Format("CanSceneBeLoaded + sceneName = {0}", sceneName));
				
				LoadScene(sceneName, addCurrentSceneInStack);
				return;
			}
			
			if(addCurrentSceneInStack)
			{	
				Debug.Log(string.Format("addCurrentSceneInStack + sceneName = {0}", sceneName));
				
				stack.Push(Application.loadedLevelName);
			}
			
			// Packed so Start can recover the scene name, url and version from a single stack
			// entry.
			string unionSceneName = UnionSceneNameAndBundleUrl(sceneName, bundleUrl, bundleVersionCode);
			
			Debug.Log(string.Format("unionSceneName = {0}", unionSceneName));
			
			stack.Push(unionSceneName);
			
			Load();
		}
		
		private static string UnionSceneNameAndBundleUrl(string sceneName, string bundleUrl, int bundleVersionCode)
		{
			return string.Format("{0}~{1}~{2}", sceneName, bundleUrl, bundleVersionCode);
		}
		
		private static bool IsBundleUrl(string sceneName)
		{
			return sceneName.Contains("~");
		}
		
		private static string ExtractBundleUrl(string sceneUnionName)
		{
			return sceneUnionName.Split('~')[1];
		}

		private static string ExtractSceneName(string sceneUnionName)
		{
			return sceneUnionName.Split('~')[0];
		}
		
		private static int ExtractBundleVersionCode(string sceneUnionName)
		{
			// int.Parse throws FormatException if the third part is not an integer.
			return int.Parse(sceneUnionName.Split('~')[2]);
		}
		
		public static bool SceneBundleIsCached(string bundleUrl, int bundleVersionCode)
		{
			return Caching.IsVersionCached(bundleUrl, bundleVersionCode);
		}
		
		private static void SceneNotFound(string sceneName)
		{
			Debug.LogError(string.Format("scene {0} not found", sceneName));
		}

		public static bool CanSceneBeLoaded(string sceneName)
		{
			// Also decides in LoadSceneFromBundle whether a download is needed at all.
			return Application.CanStreamedLevelBeLoaded(sceneName);
		}

		public static void Back()
		{
			Back(string.Empty);
		}

		public static void Back(string returnValue)
		{
			// With nothing left to return to, the application quits; Back() passes an empty return
			// value.
			if(stack.Count == 0)
				Quit();
			else
			{	
				SaveReturnValue(returnValue);
				Load();
			}
		}

		private static void SaveReturnValue(string value)
		{
			returnValue = value;
		}

		private static void Load()
		{
			// If the loader scene cannot be loaded, the target is popped and opened directly, with
			// no progress display.
			if(CanSceneBeLoaded(SCENE_LOADER_NAME))
				Application.LoadLevel(SCENE_LOADER_NAME);
			else
			{
				string sceneName = stack.Pop();
				Application.LoadLevel(sceneName);
			}
		}

		private static void Quit()
		{
			Application.Quit();
		}
	}
}
