/*
 * Builds each library component on its own, either in a level named "a" through Level or straight
 * inside a fresh Play, and checks what it does to the screen, transforms, texts and settings.
 * Level registers the build action, loads the level at once and steps one frame, so the
 * components' first frame has already run when the test asserts. Pure helpers such as BGeom,
 * KeyValueReader and the interpolations are called without any level. The aliases Device, Keep and
 * Screens shorten the orientation enums in the FixedOrientation rows.
 */
using System;
using System.Collections.Generic;
using Assets.CommonB;
using Assets.Scripts;
using UnityEngine;
using Xunit;
using Device = UnityEngine.DeviceOrientation;
using Keep = Assets.CommonB.FixedOrientation.Orientation;
using Screens = UnityEngine.ScreenOrientation;

/// <summary>The library parts that the game scene does not hold, each on a minimal level "a".</summary>
public class LibraryTests
{
	static Play Level(Action build)
	{
		Play play = new Play().Fresh();
		Host.RegisterLevel("a", build);
		Host.LoadLevelNow("a");
		Host.Step();
		return play;
	}

	static T Make<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}

	/// <summary>
	/// A test-only subclass that records the unit LocalizationBase hands to Execute, so the chosen
	/// sprite, or null, can be read back.
	/// </summary>
	public class LocalizedSprite : LocalizationBase<Sprite>
	{
		public Sprite shown;

		public override void Execute(Sprite unit)
		{
			shown = unit;
		}
	}

	[Fact]
	public void LocalizeBShowsTheTextOfItsKey()
	{
		TextMesh text = null, shadow = null;
		using (Level(() =>
		{
			TextMeshSet set = Make<TextMeshSet>("Title");
			set.meshes = new[] { text = Make<TextMesh>("Text"), shadow = Make<TextMesh>("Shadow") };
			LocalizeB localize = set.gameObject.AddComponent<LocalizeB>();
			localize.key = "title";
			localize.lang = Make<Lang>("Lang");
			// The TextMeshSet is expected to pass the localized text to every mesh it holds, so
			// the shadow shows it as well as the main text.
			localize.lang.textAsset = new TextAsset("title=Flip runner");
		}))
		{
			Assert.Equal("Flip runner", text.text);
			Assert.Equal("Flip runner", shadow.text);
		}
	}

	[Theory]
	[InlineData("title", "First")]
	[InlineData("lines", "One\nTwo")]
	[InlineData("bare", "bare")]
	[InlineData("missing", "%missing%")]
	public void LangTakesTheFirstValueAndMarksAMissingKey(string key, string value)
	{
		using (new Play().Fresh())
		{
			Lang lang = Make<Lang>("Lang");
			// In C#, "\\n" puts a backslash and an n into the text, and Lang is expected to turn
			// them into a line break. Of the two title lines the first wins, with its spaces
			// trimmed; a line without '=' answers with its own name, and an unknown key comes back
			// wrapped in percent signs.
			lang.textAsset = new TextAsset("title = First \ntitle=Second\nlines=One\\nTwo\nbare\n=no key");
			Assert.Equal(value, lang.Get(key));
		}
	}

	static Sprite Unit(string name)
	{
		Sprite sprite = Sprite.Create(null, new Rect(), Vector2.zero);
		sprite.name = name;
		return sprite;
	}

	[Fact]
	public void LocalizationProxyHandsTheLanguageToEachChild()
	{
		LocalizationProxy proxy = null;
		LocalizedSprite flag = null, none = null;
		Sprite flagEn = Unit("flag_en"), flagRu = Unit("flag_RU");
		using (Level(() =>
		{
			proxy = Make<LocalizationProxy>("Proxy");
			(flag = Make<LocalizedSprite>("Flag")).units = new[] { flagEn, flagRu };
			(none = Make<LocalizedSprite>("None")).units = new[] { flagEn };
			none.shown = flagEn;
			// Both children sit under the proxy. "ru" picks flag_RU despite the difference in
			// case, and a child with no matching unit is set to null rather than keeping its old
			// sprite.
			flag.transform.parent = none.transform.parent = proxy.transform;
		}))
		{
			proxy.Execute("ru");
			Assert.Same(flagRu, flag.shown);
			Assert.Null(none.shown);
		}
	}

	[Fact]
	public void KeyValueReaderSkipsCommentsAndFindsKeysInAnyCase()
	{
		KeyValueReader reader = new KeyValueReader();
		// The commented line, the blank line, the line without '=' and the empty key are all
		// dropped. Keys are stored lower-cased in the order they were first parsed, a second Parse
		// adds to them, and a missing key throws with the key as its message.
		reader.Parse("# Name=comment\nName = Bob\n\nno pair\n=empty key");
		reader.Parse("AGE=3");
		Assert.Equal(new[] { "name", "age" }, reader.Keys);
		Assert.Equal("Bob", reader["NAME"]);
		Assert.Equal("missing", Assert.Throws<KeyNotFoundException>(() => reader["missing"]).Message);
	}

	/// <summary>
	/// On a screen 1024 wide, a height of 768 limits textures by 1, a height of 4096 by 0, and a
	/// height of 100 by 3.
	/// </summary>
	[Theory]
	[InlineData(768, 1)]
	[InlineData(4096, 0)]
	[InlineData(100, 3)]
	public void AcceptQualityLimitsTexturesByTheScreenHeight(int height, int limit)
	{
		using (Level(() =>
		{
			Host.SetScreen(1024, height);
			Make<AcceptQuality>("Quality");
		}))
			Assert.Equal(limit, QualitySettings.masterTextureLimit);
	}

	/// <summary>
	/// 1920x1080 has a ratio of 1.78, above 1.34, so x and y scale by 1.34 / 1.78 ≈ 0.754.
	/// 1024x768, at a ratio of 1.33, keeps a scale of 1, and z stays at 3 in both cases.
	/// </summary>
	[Theory]
	[InlineData(1920, 1080, 1.34f / (1920f / 1080f))]
	[InlineData(1024, 768, 1f)]
	public void RatioScalerShrinksOnWideScreens(int width, int height, float scale)
	{
		RatioScaler scaler = null;
		using (Level(() =>
		{
			Host.SetScreen(width, height);
			scaler = Make<RatioScaler>("Scaled");
			scaler.transform.localScale = new Vector3(2, 2, 3);
		}))
			Assert.True((scaler.transform.localScale - new Vector3(2 * scale, 2 * scale, 3)).magnitude < 1e-4f);
	}

	/// <summary>
	/// Keeping Landscape turns a portrait screen to LandscapeRight and follows a landscape device,
	/// but with a portrait device it leaves a landscape screen alone. Keeping Portrait overrides a
	/// face-up device. Keeping Both follows an upside-down device but ignores a face-down one and
	/// keeps the screen as it was.
	/// </summary>
	[Theory]
	[InlineData(Keep.Landscape, Device.Portrait, Screens.Portrait, Screens.LandscapeRight)]
	[InlineData(Keep.Landscape, Device.LandscapeLeft, Screens.LandscapeRight, Screens.LandscapeLeft)]
	[InlineData(Keep.Landscape, Device.Portrait, Screens.LandscapeLeft, Screens.LandscapeLeft)]
	[InlineData(Keep.Portrait, Device.FaceUp, Screens.LandscapeLeft, Screens.Portrait)]
	[InlineData(Keep.Both, Device.PortraitUpsideDown, Screens.LandscapeLeft, Screens.PortraitUpsideDown)]
	[InlineData(Keep.Both, Device.FaceDown, Screens.LandscapeRight, Screens.LandscapeRight)]
	public void FixedOrientationKeepsTheScreenToItsOrientation(Keep orientation, Device device, Screens before, Screens after)
	{
		using (Level(() =>
		{
			Screen.orientation = before;
			Input.deviceOrientation = device;
			FixedOrientation fixer = Make<FixedOrientation>("Orientation");
			fixer.orientation = orientation;
			fixer.fixOrientationOnStart = true;
		}))
			Assert.Equal(after, Screen.orientation);
	}

	[Fact]
	public void FixedOrientationFollowsTheDeviceAndRestoresTheScreenWhenDisabled()
	{
		FixedOrientation fixer = null;
		using (Level(() => (fixer = Make<FixedOrientation>("Orientation")).orientation = Keep.Both))
		{
			// With Both kept, a portrait device turns the screen on the next frame, and disabling
			// the component sets the screen to LandscapeLeft at once, before any further step.
			Input.deviceOrientation = Device.Portrait;
			Host.Step();
			Assert.Equal(Screens.Portrait, Screen.orientation);
			fixer.enabled = false;
			Assert.Equal(Screens.LandscapeLeft, Screen.orientation);
		}
	}

	[Fact]
	public void FPSMeterShowsTheFramesPerSecondEachInterval()
	{
		TextMesh text = null;
		using (Level(() => Make<FPSMeter>("FPS").textMesh = text = Make<TextMesh>("FPSText")))
		{
			// Making the meter sets a target of 30 frames a second; no reading shows by 0.4
			// seconds, and by 0.6 seconds one shows 30.
			Assert.Equal(30, Application.targetFrameRate);
			Host.Run(0.4f);
			Assert.Equal("", text.text);
			Host.Run(0.2f);
			Assert.Equal("FPS: 30", text.text);
		}
	}

	[Fact]
	public void DontDestroyOnLoadAndOneInstanceKeepOneCopyAcrossLevelLoads()
	{
		using (Level(() =>
		{
			Make<DontDestroyOnLoad>("Music").uniqueName = "music";
			Make<OneInstance>("Ads");
		}))
		{
			GameObject music = Host.Find("Music"), ads = Host.Find("Ads");
			// Each reload loads level "a" again, which builds fresh Music and Ads copies, and then
			// runs 0.1 seconds; the count of 2 shows that the new copies were removed and the
			// first ones kept.
			Action reload = () => { Host.LoadLevelNow("a"); Host.Run(0.1f); };
			reload();
			Assert.Same(music, Host.SceneObjects().Find(go => go.name == "Music"));
			Assert.Same(ads, Host.SceneObjects().Find(go => go.name == "Ads"));
			Assert.Equal(2, Host.SceneObjects().Count);
			// Once the kept copy is gone, the next level's copy is kept in its place.
			UnityEngine.Object.DestroyImmediate(music);
			reload();
			music = Host.Find("Music");
			reload();
			Assert.Same(music, Host.SceneObjects().Find(go => go.name == "Music"));
			Assert.Equal(2, Host.SceneObjects().Count);
		}
	}

	[Fact]
	public void RemoverDestroysItsObjectsAtOnce()
	{
		Remover remover = null;
		using (Level(() => (remover = Make<Remover>("Remover")).gameObjects = new[] { new GameObject("First"), new GameObject("Second") }))
		{
			remover.Execute();
			// Both entries compare equal to null right away, with no frame stepped, so the
			// destruction happens at once.
			Assert.True(remover.gameObjects[0] == null && remover.gameObjects[1] == null);
		}
	}

	[Theory]
	[InlineData(0, false)]
	[InlineData(1, true)]
	public void EnableOnTutorialCompleteHidesTillTheTutorialIsDone(int completed, bool shown)
	{
		// Tutorial_Completed is set through SPlayerPrefs before the component is made; a value of
		// 0 hides the object and 1 leaves it shown.
		using (Level(() =>
		{
			SPlayerPrefs.SetInt("Tutorial_Completed", completed);
			Make<EnableOnTutorialComplete>("Boosts");
		}))
			Assert.Equal(shown, Host.Find("Boosts").activeSelf);
	}

	[Fact]
	public void UIDeactiveWindowHidesTheWindowWhereItIs()
	{
		UIWindow window = null;
		using (Level(() =>
		{
			window = Make<UIWindow>("Window");
			window.transform.localPosition = new Vector3(5, 100, 0);
			Make<UIDeactiveWindow>("Close").window = window;
		}))
		{
			// Besides the window becoming inactive, the local position is checked to be unchanged.
			Host.Find("Close").SendMessage("DeactiveWindow");
			Assert.False(window.gameObject.activeSelf);
			Assert.Equal(new Vector3(5, 100, 0), window.transform.localPosition);
		}
	}

	/// <summary>
	/// The distance is measured to the infinite line: (20, -4) lies past the segment's end yet
	/// measures 4, not √116 ≈ 10.8. A zero-length line from (1,1) to (1,1) measures to its point,
	/// so (4,5) gives 5.
	/// </summary>
	[Theory]
	[InlineData(0, 0, 10, 0, 5, 3, 3)]
	[InlineData(0, 0, 10, 0, 20, -4, 4)]
	[InlineData(1, 1, 1, 1, 4, 5, 5)]
	public void BGeomMeasuresToTheLine(float x1, float y1, float x2, float y2, float x, float y, float distance)
	{
		Assert.Equal(distance, BGeom.DistanceToPoint(new Vector2(x1, y1), new Vector2(x2, y2), new Vector2(x, y)), 4);
	}

	/// <summary>
	/// Only proper crossings count. The X crosses; parallel segments do not, nor does a segment
	/// that would meet the other's line beyond its end; and touching at an endpoint, (1,0) in the
	/// last row, gives false.
	/// </summary>
	[Theory]
	[InlineData(0, 0, 2, 2, 0, 2, 2, 0, true)]
	[InlineData(0, 0, 1, 1, 2, 0, 3, 1, false)]
	[InlineData(0, 0, 1, 0, 2, -1, 2, 1, false)]
	[InlineData(0, 0, 2, 0, 1, 0, 1, 1, false)]
	public void BGeomIntersectsSegments(float ax, float ay, float bx, float by, float cx, float cy, float dx, float dy, bool crossing)
	{
		Assert.Equal(crossing, BGeom.Intersect(new Vector2(ax, ay), new Vector2(bx, by), new Vector2(cx, cy), new Vector2(dx, dy)));
	}

	/// <summary>
	/// The sine row matches (1 - cos(πf)) / 2, so 0.25 gives 0.14645. SineIn matches 1 - cos(πf/2)
	/// and sineOut matches sin(πf/2), both giving their values from π/4 at f = 0.5. Parabola(2) at
	/// 0.5 gives 3, and the linear-to-sineOut mix gives 0.5 at both 0.125 and 0.5.
	/// </summary>
	[Theory]
	[InlineData("linear", 0.25f, 0.25f)]
	[InlineData("sine", 0.25f, 0.14645f)]
	[InlineData("sineIn", 0.5f, 0.29289f)]
	[InlineData("sineOut", 0.5f, 0.70711f)]
	[InlineData("parabola", 0.5f, 3f)]
	[InlineData("mix", 0.125f, 0.5f)]
	[InlineData("mix", 0.5f, 0.5f)]
	public void InterpolationsEase(string name, float f, float value)
	{
		Dictionary<string, Interpolation> all = new Dictionary<string, Interpolation>
		{
			{ "linear", Interpolations.linear }, { "sine", Interpolations.sine },
			{ "sineIn", Interpolations.sineIn }, { "sineOut", Interpolations.sineOut },
			{ "parabola", new Parabola(2) }, { "mix", new Mix(Interpolations.linear, Interpolations.sineOut, 0.25f) }
		};
		Assert.Equal(value, all[name].apply(f), 4);
	}

	[Fact]
	public void FlyingCoinFliesToTheCornerFadesAndIsDestroyed()
	{
		FlyingCoin coin = null, faint = null;
		using (Level(() =>
		{
			Make<Camera>("Main Camera").tag = "MainCamera";
			coin = Make<SpriteRenderer>("Coin").gameObject.AddComponent<FlyingCoin>();
			coin.transform.position = new Vector3(200, -100, 5);
			faint = Make<SpriteRenderer>("Faint").gameObject.AddComponent<FlyingCoin>();
			faint.startTransp = true;
		}))
		{
			Vector3 end = coin.endPosition;
			// The 1024x768 screen puts the end 4% from the left and 95% up, measured from a
			// centred origin: (40.96 - 512, 729.6 - 384) = (-471.04, 345.6), with the start's z of
			// 5 kept.
			Assert.True((end - new Vector3(1024 * 0.04f - 512, 768 * 0.95f - 384, 5)).magnitude < 0.01f);
			Assert.True(faint.GetComponent<SpriteRenderer>().color.a < 0.5f);
			float alpha = 1, distance = float.MaxValue;
			// The coin converts to false once it is destroyed. Until then every frame must bring
			// it strictly closer, it must be gone within 60 frames, and on the last frame seen its
			// alpha must be under 0.5 and its distance under 80 units.
			for (int frame = 0; coin; frame++)
			{
				float left = (end - coin.transform.position).magnitude;
				Assert.True(left < distance && frame < 60);
				distance = left;
				alpha = coin.GetComponent<SpriteRenderer>().color.a;
				Host.Step();
			}
			Assert.True(alpha < 0.5f && distance < 80, alpha + " " + distance);
			// The coin that started transparent must also be destroyed within a second.
			Assert.True(Host.RunUntil(() => !faint, 1));
		}
	}

	[Fact]
	public void LetterAnimationPaintsItsAlphaEachFrame()
	{
		LetterAnimation letter = null;
		using (Level(() => letter = Make<SpriteRenderer>("Letter").gameObject.AddComponent<LetterAnimation>()))
		{
			// Setting alpha shows nothing until the next frame copies it into the material colour.
			letter.alpha = 0.3f;
			Host.Step();
			Assert.Equal(0.3f, letter.GetComponent<SpriteRenderer>().material.color.a);
		}
	}

	[Fact]
	public void AnimanionTaskFlyPlaysItsClip()
	{
		Animation animation = null;
		using (Level(() => animation = Make<Animation>("TaskFly")))
		{
			// The component is added after the level's own step, so the next step is its first
			// frame, which starts the taskComplidet clip and keeps that state in TaskFlu.
			AnimanionTaskFly fly = animation.gameObject.AddComponent<AnimanionTaskFly>();
			Host.Step();
			Assert.True(animation.isPlaying);
			Assert.Same(animation["taskComplidet"], fly.TaskFlu);
		}
	}

	/// <summary>
	/// Each market builds its link from the id; FullUrl opens the id itself, and the undefined
	/// value 9 opens nothing.
	/// </summary>
	[Theory]
	[InlineData(AppMarket.MarketType.GooglePlay, "market://details?id=com.game")]
	[InlineData(AppMarket.MarketType.IOS, "http://itunes.apple.com/app/com.game")]
	[InlineData(AppMarket.MarketType.Samsung, "samsungapps://ProductDetail/com.game")]
	[InlineData(AppMarket.MarketType.FullUrl, "com.game")]
	[InlineData((AppMarket.MarketType)9, null)]
	public void AppMarketOpensTheMarketsLink(AppMarket.MarketType market, string url)
	{
		using (new Play().Fresh())
		{
			AppMarket.Open("com.game", market);
			Assert.Equal(url, Host.OpenedUrls.Count > 0 ? Host.OpenedUrls[0] : null);
		}
	}
}
