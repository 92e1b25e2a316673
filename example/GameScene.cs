// The game scene "main", built in code as the Unity scene holds it: the objects, their scripts
// with the inspector's values and references, and the prefabs. Engine scenes are not written and
// the art is missing, so every sprite is a blank placeholder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Assets.CommonB;
using Assets.CommonB.UI;
using UnityEngine;
using UnityEngine.UI;

public static class GameScene
{
	/// <summary>
	/// Program.Start registers the scene and then loads it by this name, so Register has to run
	/// before any load that uses it.
	/// </summary>
	public const string LEVEL = "main";

	/// <summary>World heights of the runner on the ceiling and on the floor.</summary>
	public const float CEILING = 390, FLOOR = 165;

	public static void Register()
	{
		// Only hands Build to Host under LEVEL; no object exists until Host loads that level and
		// calls Build.
		Host.RegisterLevel(LEVEL, Build);
	}

	static GameObject Make(string name, GameObject parent = null, bool active = true, float x = 0, float y = 0)
	{
		// The object is created active; callers add their components after Make returns, so a
		// script on an object passed active = false gets its Awake only when the object is first
		// shown.
		GameObject go = new GameObject(name);
		// The parent is attached before the position is set, so x and y are local to the parent;
		// with no parent they are world coordinates of a root object.
		if (parent != null)
			go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(x, y, 0);
		go.SetActive(active);
		return go;
	}

	static T Add<T>(GameObject go) where T : Component
	{
		// Goes through the Type overload and casts back, so T must be a concrete component type
		// that AddComponent can create.
		return (T)go.AddComponent(typeof(T));
	}

	static TextMesh Label(string name, GameObject parent, string text = "", bool active = true)
	{
		// The text mesh gets its own child object, so callers that need the object itself reach it
		// through the mesh's gameObject.
		TextMesh mesh = Add<TextMesh>(Make(name, parent, active));
		mesh.text = text;
		return mesh;
	}

	static Text UIText(string name, GameObject parent, bool active = true)
	{
		return Add<Text>(Make(name, parent, active));
	}

	/// <summary>
	/// Names get the index appended, so Many("Underline", shopWindow, 5) gives Underline0 to
	/// Underline4, all at the parent's origin; a count of zero gives an empty array.
	/// </summary>
	static GameObject[] Many(string name, GameObject parent, int count, bool active = true)
	{
		GameObject[] objects = new GameObject[count];
		for (int i = 0; i < count; i++)
			objects[i] = Make(name + i, parent, active);
		return objects;
	}

	static Sprite Blank(string name)
	{
		// Resources.Load returns null when no sprite of that name exists, and the null is passed
		// straight on to the field that receives it.
		Sprite sprite = Resources.Load<Sprite>(name);
		return sprite;
	}

	static BoxCollider2D Box(GameObject go, float w, float h)
	{
		BoxCollider2D box = Add<BoxCollider2D>(go);
		box.size = new Vector2(w, h);
		// Every box made here is a trigger, so these objects report overlaps and do not push one
		// another.
		box.isTrigger = true;
		return box;
	}

	/// <summary>A pick-up or marker prefab: a blank sprite with a trigger box.</summary>
	static GameObject Item(string name)
	{
		GameObject prefab = Host.NewPrefab(name);
		Add<SpriteRenderer>(prefab);
		// All pick-ups and enemies share this 80 by 200 trigger; Enemy builds on Item, so changing
		// it changes both.
		Box(prefab, 80, 200);
		return prefab;
	}

	/// <summary>An enemy prefab: a trigger box, the collider script, an animated child.</summary>
	static GameObject Enemy(string name)
	{
		GameObject prefab = Item(name);
		// The Animator sits on the child "anim" while the collider script sits on the root beside
		// the trigger box.
		Add<Animator>(Make("anim", prefab));
		Add<EnemyCollider>(prefab);
		return prefab;
	}

	static GameObject CharacterPrefab(string name)
	{
		GameObject prefab = Host.NewPrefab(name);
		// The tag is set on the prefab, so every character spawned from it carries it.
		prefab.tag = "Character";
		Add<SpriteRenderer>(prefab);
		Box(prefab, 120, 60);
		Character character = Add<Character>(prefab);
		// The Animator is on the root beside the sprite, unlike enemies, whose Animator is on a
		// child.
		character.animator = Add<Animator>(prefab);
		character.speedDefence = Add<SpriteRenderer>(Make("speedDefence", prefab));
		// Alpha 0 keeps the speedDefence sprite invisible until some script raises it.
		character.speedDefence.color = new Color(1, 1, 1, 0);
		// MoveTo starts disabled, so the character does not move by it until some script enables
		// it.
		Add<MoveTo>(prefab).enabled = false;
		return prefab;
	}

	static FieldMover Mover(string name, GameObject parent, int count, float width, float speed, float koeff)
	{
		// The holder object carries the FieldMover, and the fields are its children.
		GameObject holder = Make(name, parent);
		FieldMover mover = Add<FieldMover>(holder);
		mover.fieldWidth = width;
		mover.speed = speed;
		mover.koeff = koeff;
		mover.fields = new GameObject[count];
		for (int i = 0; i < count; i++)
		{
			// Fields are laid end to end by width: three fields of 2048 sit at local x 0, 2048 and
			// 4096.
			mover.fields[i] = Make(name + "Field" + i, holder, true, i * width);
			Add<SpriteRenderer>(mover.fields[i]);
		}
		return mover;
	}

	static AudioSource Sound(string name, GameObject parent, bool active = true)
	{
		// Each sound gets its own object, so hiding that object stops only that source.
		return Add<AudioSource>(Make(name, parent, active));
	}

	public static void Build()
	{
		// Engine-side services first, so that their Awake comes before their users'.
		GameObject services = Make("Services");
		// Services is an active root made first, so these scripts wake as they are added, before
		// the scripts built further down.
		Add<FacebookManager>(Make("FacebookManager", services));
		SyreVex.UnitySDK.AdManager adManager = Add<SyreVex.UnitySDK.AdManager>(Make("AdManager", services));
		// These four UI texts start inactive; the ad manager only holds references to them.
		adManager.textAdId = UIText("AdId", services, false);
		adManager.textUserAgent = UIText("UserAgent", services, false);
		adManager.textDeviceUniqueId = UIText("DeviceUniqueId", services, false);
		adManager.textOther = UIText("AdOther", services, false);
		Add<PluginsManager>(Make("PluginsManager", services));
		Add<GoogleServices>(Make("GoogleServices", services));
		Add<TestNetworckConnetion>(Make("TestNetworckConnetion", services));
		Add<LeaderBoardManager>(Make("LeaderBoardManager", services));
		Add<LivesManager>(Make("LivesManager", services));
		Add<LifesMeter>(Make("LifesMeter", services));
		Add<UpgradesManager>(Make("UpgradesManager", services));
		Add<BoostsController>(Make("BoostsController", services));
		Add<ObstaclesController>(Make("ObstaclesController", services));

		// Camera with the HUD anchored to it.
		GameObject cameraObject = Make("Main Camera", null, true, 0, FLOOR + (CEILING - FLOOR) / 2 - 384);
		cameraObject.tag = "MainCamera";
		Add<Camera>(cameraObject);
		FlexibleCamera cameraFlex = Add<FlexibleCamera>(cameraObject);
		// GUI is a child of the camera, so everything under it follows the camera.
		GameObject gui = Make("GUI", cameraObject);
		TextMesh distanceText = Label("Distance", gui, "0 m");
		TextMesh moneyText = Label("Money", gui, "0");
		GameObject pauseButton = Make("PauseButton", gui, false);
		GameObject speedLabel = Make("SpeedLabel", gui, false);
		GameObject livesCounter = Make("LivesCounter", gui, false);
		// Only the lives counter sets a corner, (1, 1); the anchor on the boosts window keeps its
		// default.
		Add<Anchor>(livesCounter).corner = new Vector2(1, 1);
		TextMesh livesTimer = Label("LivesTimer", livesCounter, "0:00");
		GameObject hearts = Make("Hearts", gui);
		HeartsController heartsController = Add<HeartsController>(hearts);
		// The hearts text mesh sits on the same object as its controller rather than on a child.
		heartsController.text = Add<TextMesh>(hearts);
		GameObject boostsWindow = Make("BoostsWindow", cameraObject, false);
		Add<Anchor>(boostsWindow);
		Label("BoostsText", boostsWindow, "Boosts");
		GameObject altPause = Make("AltPause", gui, false);
		GameObject tapCatcher = Make("TapCatcher", gui, false);
		GameObject loadingWindow = Make("LoadingWindow", gui, false);
		SpriteRenderer restartFade = Add<SpriteRenderer>(Make("RestartFade", cameraObject));
		// Black at alpha 0: the fade is in place but invisible until its alpha is raised.
		restartFade.color = new Color(0, 0, 0, 0);

		// Menu below the play area.
		GameObject menu = Make("Menu", null, true, 0, -300);
		GameObject mainMenu = Make("MainMenu", menu);
		Add<MainMenuController>(mainMenu);
		Label("PlayButton", mainMenu, "Play");
		TextMesh livesTimerMenu = Label("LivesTimerMenu", mainMenu, "0:00");
		GameObject moreGames = Make("MoreGames", menu);
		GameObject achivmentsWindow = Make("AchivmentsWindow", null, true, 0, 800);
		GameObject lightPart = Make("Light", null);
		// The light's Animator starts disabled; the splash screen later gets this same object as
		// its light.
		Add<Animator>(lightPart).enabled = false;
		Add<SpriteRenderer>(lightPart);

		// Windows.
		GameObject windows = Make("Windows");
		GameObject shopWindow = Make("ShopWindow", windows, false);
		GameObject pauseWindow = Make("PauseWindow", windows, false);
		Label("PauseText", pauseWindow, "Paused");
		GameObject moreGamesPause = Make("MoreGamesPause", pauseWindow);
		GameObject saveMeWindow = Make("SaveMeWindow", windows, false);
		Label("SaveMeText", saveMeWindow, "Save me?");
		GameObject reviveWindow = Make("ReviveWindow", windows, false);
		GameObject settingsWindow = Make("SettingsWindow", windows, false);
		Label("SettingsText", settingsWindow, "Settings");
		GameObject missionsPopup = Make("MissionsPopup", windows, false);
		GameObject skipTaskWindow = Make("SkipTaskWindow", windows, false);
		GameObject enoughMoneyWindow = Make("EnoughMoneyWindow", windows, false);
		TextMesh enoughMoneyText = Label("EnoughMoneyText", enoughMoneyWindow);
		GameObject tutorialCompletedWindow = Make("TutorialCompletedWindow", windows, false);
		Label("TutorialCompletedText", tutorialCompletedWindow, "Tutorial completed!");

		// The button holder goes under the save-me window, so the buttons show only with that
		// window.
		GameObject saveMeButtons = Make("SaveMeWindowController", saveMeWindow);
		// The controller itself goes under the active Services root while its buttons sit under
		// the hidden window; both objects carry the same name.
		SaveMeWindowController saveMe = Add<SaveMeWindowController>(Make("SaveMeWindowController", services));
		saveMe.adsButton = Label("ReviveByAd", saveMeButtons, "Watch a video").gameObject;
		saveMe.installGameButton = Make("InstallGame", saveMeButtons);
		saveMe.inviteFriendsButton = Make("InviteFriends", saveMeButtons);

		// Missions and levels.
		GameObject missionWindow = Make("MissionWindow", windows, false);
		LevelWindow levelWindow = Add<LevelWindow>(missionWindow);
		levelWindow.currentDistance = Label("BestDistance", missionWindow);
		levelWindow.coinsStatus = Label("Coins", missionWindow);
		levelWindow.currentLv = Label("Level", missionWindow);
		levelWindow.nextLv = Label("NextLevel", missionWindow);
		levelWindow.textOutput_1 = Label("Task1", missionWindow);
		levelWindow.textOutput_2 = Label("Task2", missionWindow);
		levelWindow.textOutput_3 = Label("Task3", missionWindow);
		GameObject[] taskObjects = new GameObject[12];
		string[] taskParts = { "Button", "Check", "Enabled", "Done" };
		for (int i = 0; i < 12; i++)
		{
			// taskParts[i / 3] picks the group and i % 3 + 1 the number: i 0 to 2 give Button1 to
			// Button3 (active), 3 to 5 Check1 to Check3 (hidden), 6 to 8 Enabled1 to Enabled3
			// (active), 9 to 11 Done1 to Done3 (hidden).
			taskObjects[i] = Make(taskParts[i / 3] + (i % 3 + 1), missionWindow, i / 3 != 1 && i / 3 != 3);
			// Only the three Button objects get a 100 by 50 trigger box to take taps.
			if (i < 3)
				Box(taskObjects[i], 100, 50);
		}
		// These assignments follow the groups of three above, so reordering taskParts or the loop
		// would hand the window the wrong objects.
		levelWindow.button_1 = taskObjects[0]; levelWindow.button_2 = taskObjects[1]; levelWindow.button_3 = taskObjects[2];
		levelWindow.completedChekBox_1 = taskObjects[3]; levelWindow.completedChekBox_2 = taskObjects[4]; levelWindow.completedChekBox_3 = taskObjects[5];
		levelWindow.enabledButton_1 = taskObjects[6]; levelWindow.enabledButton_2 = taskObjects[7]; levelWindow.enabledButton_3 = taskObjects[8];
		levelWindow.doneButton_1 = taskObjects[9]; levelWindow.doneButton_2 = taskObjects[10]; levelWindow.doneButton_3 = taskObjects[11];
		levelWindow.progressParent = Make("Progress", missionWindow);
		// Eleven hidden steps, one for each value from 0 to 10 that Achivments.Progress can span;
		// it yields 0, 3, 6 or 10.
		Many("ProgressStep", levelWindow.progressParent, 11, false);
		levelWindow.fadeBack = Add<SpriteRenderer>(Make("FadeBack", missionWindow));
		GameObject levelUpWindow = Make("LevelUpWindow", windows, false);
		Add<LevelUpWindow>(levelUpWindow).text = Add<TextMesh>(levelUpWindow);
		Achivments achivments = Add<Achivments>(Make("Achivments", services));
		// Achivments.SetUIData calls levelWindow.UpdateData, so this link must be set before any
		// call to SetUIData or SkipTask.
		achivments.levelWindow = levelWindow;

		// Ranking window.
		GameObject rankingWindowObject = Make("RankingWindow", windows, false);
		RankingWindow ranking = Add<RankingWindow>(rankingWindowObject);
		ranking.loginButton = Make("LoginButton", rankingWindowObject);
		ranking.logoutButton = Make("LogoutButton", rankingWindowObject);
		ranking.globalActiveText = Make("GlobalActive", rankingWindowObject);
		ranking.friendsActiveText = Make("FriendsActive", rankingWindowObject);
		ranking.localActiveText = Make("LocalActive", rankingWindowObject);
		// These list contents are made with a RectTransform, which Make cannot give, and so they
		// are parented in the loop below instead.
		ranking.friendsScrollListContent = new GameObject("FriendsList", typeof(RectTransform));
		ranking.globalScrollListContent = new GameObject("GlobalList", typeof(RectTransform));
		ranking.localScrollListContent = new GameObject("LocalList", typeof(RectTransform));
		foreach (GameObject list in new[] { ranking.friendsScrollListContent, ranking.globalScrollListContent, ranking.localScrollListContent })
			list.transform.parent = rankingWindowObject.transform;
		ranking.fades = Make("Fades", rankingWindowObject);
		ranking.text1 = Label("RankingText1", rankingWindowObject, "Log in to see your friends").gameObject;
		ranking.text2 = Label("RankingText2", rankingWindowObject, "Beat your friends!").gameObject;
		ranking.text3 = Label("RankingText3", rankingWindowObject, "Invite friends").gameObject;
		ranking.loadingText = Label("Loading", rankingWindowObject, "loading...", false).gameObject;
		ranking.networkText = Label("NoNetwork", rankingWindowObject, "No network", false).gameObject;
		// Full white and half grey, the two colours the ranking window holds for its tabs.
		ranking.activeColor = new Color(1, 1, 1, 1);
		ranking.passiveColor = new Color(0.5f, 0.5f, 0.5f, 1);
		// One ranking row: a hidden highlight, avatar, place, name, score and flag, with the
		// hidden Last, Button and InputField parts.
		GameObject userPrefab = Host.NewPrefab("User");
		Make("Highlight", userPrefab, false);
		Add<Image>(Make("Avatar", userPrefab));
		UIText("Place", userPrefab);
		UIText("Name", userPrefab);
		UIText("Score", userPrefab);
		Add<Image>(Make("Flag", userPrefab));
		Make("Last", userPrefab, false);
		Make("Button", userPrefab, false);
		Add<InputField>(Make("InputField", userPrefab, false));
		ranking.userPrefab = userPrefab;

		// Shop.
		ShopManager shop = Add<ShopManager>(Make("ShopManager", services));
		shop.coinsText = UIText("ShopCoins", shopWindow);
		// Each tab is an array of one label object, the label's text listing the amounts it
		// offers.
		shop.coinsObjects = new[] { Label("CoinsTab", shopWindow, "Coins: 140 800 1700 4500").gameObject };
		shop.heartsObjects = new[] { Label("HeartsTab", shopWindow, "Hearts: 1 4 15 60").gameObject };
		shop.freeObjects = new[] { Label("FreeTab", shopWindow, "Free coins").gameObject };
		shop.skinsObjects = new[] { Label("SkinsTab", shopWindow, "Skins").gameObject };
		shop.upgradeObjects = new[] { Label("UpgradesTab", shopWindow, "Upgrades").gameObject };
		// Eight skin states, buy buttons and use buttons, matching the eight character prefabs
		// given to Game below.
		shop.skinsPanels = Many("SkinsPanel", shopWindow, 3, false);
		shop.underlines = Many("Underline", shopWindow, 5);
		shop.lockedSkinSprite = Blank("locked");
		shop.availableSkinSprite = Blank("available");
		shop.choosenSkinSprite = Blank("choosen");
		shop.skinsState = new Image[8];
		for (int i = 0; i < 8; i++)
			shop.skinsState[i] = Add<Image>(Make("SkinState" + i, shopWindow));
		shop.buttons = Many("BuySkin", shopWindow, 8);
		shop.useButtons = Many("UseSkin", shopWindow, 8, false);
		// Each upgrade has five prices, one for each of its five progress objects; every price
		// doubles the one before, 100 → 200 → 400 → 800 → 1600.
		shop.redBootsPrices = new[] { 100, 200, 400, 800, 1600 };
		shop.blueBootsPrices = new[] { 100, 200, 400, 800, 1600 };
		shop.coinsPrices = new[] { 150, 300, 600, 1200, 2400 };
		shop.shieldPrices = new[] { 150, 300, 600, 1200, 2400 };
		shop.redBootsProgress = Many("RedBootsLevel", shopWindow, 5, false);
		shop.redBootsProgressExtra = Many("RedBootsExtra", shopWindow, 5, false);
		shop.blueBootsProgress = Many("BlueBootsLevel", shopWindow, 5, false);
		shop.blueBootsProgressExtra = Many("BlueBootsExtra", shopWindow, 5, false);
		shop.coinsProgress = Many("CoinsLevel", shopWindow, 5, false);
		shop.shieldProgress = Many("ShieldLevel", shopWindow, 5, false);
		shop.redBootsPricesText = UIText("RedBootsPrice", shopWindow);
		shop.blueBootsPricesText = UIText("BlueBootsPrice", shopWindow);
		shop.coinsPricesText = UIText("CoinsPrice", shopWindow);
		shop.shieldPricesText = UIText("ShieldPrice", shopWindow);
		shop.cherriesText = UIText("Cherries", shopWindow);
		shop.lightersText = UIText("Lighters", shopWindow);
		shop.invitedFriendsText = UIText("InvitedFriends", shopWindow);
		shop.ammonLevelText = Label("AmmonLevel", shopWindow, "Level 4").gameObject;
		shop.funnyLevelText = Label("FunnyLevel", shopWindow, "Level 6").gameObject;

		// Sounds.
		GameObject sounds = Make("Sounds");
		SoundManager soundManager = Add<SoundManager>(sounds);
		soundManager.music = Sound("Music", sounds);
		soundManager.flips = new[] { Sound("Flip0", sounds), Sound("Flip1", sounds), Sound("Flip2", sounds) };
		soundManager.startGame = Sound("StartGame", sounds);
		soundManager.lose = Sound("Lose", sounds);
		soundManager.buyUpgrade = Sound("BuyUpgrade", sounds);
		soundManager.buyDeny = Sound("BuyDeny", sounds);
		GameObject gameplaySound = Sound("BGSound_Gameplay", sounds).gameObject;
		// The second gameplay sound starts inactive, so only BGSound_Gameplay is active at load;
		// UIManager holds both objects.
		GameObject gameplaySound2 = Sound("BGSound_Gameplay2", sounds, false).gameObject;

		UIManager ui = Add<UIManager>(Make("UIManager", services));
		ui.shopWindow = shopWindow;
		ui.livesCounter = livesCounter;
		ui.pauseWindow = pauseWindow;
		ui.moreGamesPause = moreGamesPause;
		ui.PauseButton = pauseButton;
		ui.GameplaySound = gameplaySound;
		ui.GameplaySound2 = gameplaySound2;
		ui.TutorialCompletedWindow = tutorialCompletedWindow;
		ui.upgradesAttention = Make("UpgradesAttention", gui, false);
		ui.shopAttentions = Many("ShopAttention", gui, 2, false);
		ui.upgradesAttentions = Many("UpgradeAttention", shopWindow, 4, false);
		ui.boostsWindow = boostsWindow;
		ui.missionsWindow = missionsPopup;
		ui.saveMeWindow = saveMeWindow;
		ui.skipTaskWindow = skipTaskWindow;
		ui.enoughMoneyWindow = enoughMoneyWindow;
		ui.enoughMoneyText = enoughMoneyText;
		ui.speedLabel = speedLabel;
		ui.teleportTypes = Many("TeleportType", gui, 3, false);

		// The play area: the Game object with the run's logic, the ground and the backgrounds.
		GameObject gameObject = Make("Game");
		// Game, Logic, GuiController, ParallaxController and AnimationController all share the one
		// Game object.
		Game game = Add<Game>(gameObject);
		Logic logic = Add<Logic>(gameObject);
		logic.distanceText = distanceText;
		logic.moneyText = moneyText;
		GuiController guiController = Add<GuiController>(gameObject);
		ParallaxController parallax = Add<ParallaxController>(gameObject);
		AnimationController animationController = Add<AnimationController>(gameObject);

		// Three ground fields 2048 wide, with speed 0 and koeff 5; the same mover goes to
		// ParallaxController, Game and PlayDirector.
		FieldMover ground = Mover("Ground", gameObject, 3, 2048, 0, 5);
		foreach (GameObject field in ground.fields)
		{
			// Each ground field holds its own spawn container with top and bottom holders, so
			// items scroll with the field they belong to.
			SpawnContainer container = Add<SpawnContainer>(field);
			// Items hang from the ceiling and stand on the floor: both holders mirror and shorten the
			// hanging heights so that an item on a side meets the runner on that side.
			container.top = Make("Top", field, true, 0, CEILING);
			container.bottom = Make("Bottom", field, true, 0, FLOOR);
			container.top.transform.localScale = new Vector3(1, -0.3f, 1);
			// With a y scale of −0.3, a child at local y 100 ends 30 below its holder: at 360
			// under Top (390) and at 135 under Bottom (165).
			container.bottom.transform.localScale = new Vector3(1, -0.3f, 1);
		}
		parallax._ground = ground;
		parallax._topBackgrounds = new List<FieldMover> { Mover("Background", gameObject, 2, 2048, 0, 2) };
		// The clouds mover is the only one given a non-zero speed, 20; the backgrounds have two
		// fields with koeff 2, the clouds two with koeff 0.5.
		parallax._clouds = new List<FieldMover> { Mover("Clouds", gameObject, 2, 2048, 20, 0.5f) };

		game.gameUI = gui;
		game._characterPrefab = CharacterPrefab("character_standard");
		game._characterAmmonPrefab = CharacterPrefab("character_ammon");
		game._characterFurerPrefab = CharacterPrefab("character_furer");
		game._characterGroovyPrefab = CharacterPrefab("character_groovy");
		game._characterSpeedyPrefab = CharacterPrefab("character_speedy");
		game._characterSigmundPrefab = CharacterPrefab("character_sigmund");
		game._characterSpacePrefab = CharacterPrefab("character_space");
		game._characterFunnyPrefab = CharacterPrefab("character_funny");
		game.menu = menu;
		game.achivmentsWindow = achivmentsWindow;
		game.boostsWindow = boostsWindow;
		game.lightPart = lightPart;
		game.cameraFlex = cameraFlex;
		// This is the transform of the Clouds holder object, the same object that owns that
		// FieldMover.
		game.cloudHolder = parallax._clouds[0].transform;
		game._ground = ground;
		game.tapCatcher = tapCatcher;
		game.animationController = animationController;
		game.altPauseBtn = altPause;
		game.speedEffect = Make("SpeedEffect", cameraObject);
		Add<ParticleSystem>(game.speedEffect);
		game.restartFade = restartFade;
		game.loadingWindow = loadingWindow;

		guiController.gui = gui;
		guiController.MainMenu = mainMenu;
		guiController.HeartsController = heartsController;
		guiController.missionWindow = missionWindow;
		guiController.reviveWindow = reviveWindow;
		guiController.rankingWindow = rankingWindowObject;
		guiController.settingsWindow = settingsWindow;
		guiController.saveMeWindow = saveMeWindow;
		guiController.bonusLifeText = livesTimer;
		guiController.bonusLifeTextInMenu = livesTimerMenu;

		// Tutorial.
		GameObject cutScene = Make("CutScene", null, false);
		guiController.cutSceneWindow = cutScene;
		cutSceneController tutorial = Add<cutSceneController>(cutScene);
		GameObject tapToFlip = Make("TapToFlip", cutScene);
		// The tap trigger covers 1024 by 768 and is disabled at first, so it catches nothing until
		// it is enabled.
		tutorial.tapToFlipTrriget = Box(tapToFlip, 1024, 768);
		tutorial.tapToFlipTrriget.enabled = false;
		tutorial.MissionWindow = missionWindow;
		tutorial.inputTextTutorial = Label("TutorialText", cutScene);
		tutorial.altPause = altPause;
		tutorial.skipTutorial = Make("SkipTutorial", cutScene, false);
		tutorial.skipTutorialText = Label("SkipTutorialText", tutorial.skipTutorial, "Skip tutorial");
		// Clear until the skip is offered, when it fades in.
		tutorial.skipTutorialText.color = new Color(1, 1, 1, 0);
		tutorial.DistanceLabelObject = Make("TutorialDistance", cutScene, false);
		tutorial.DistanceLabelText = Label("TutorialDistanceText", tutorial.DistanceLabelObject);
		GameObject tutorialItems = Host.NewPrefab("TutorialItems");
		// Items sit at local x 0, 400 and 800 from this prefab, which is placed at x 1500 on the
		// ceiling height.
		tutorialItems.transform.position = new Vector3(1500, CEILING, 0);
		string[] tutorialKinds = { "coin_t1", "battery_t2", "slow_t3" };
		for (int i = 0; i < tutorialKinds.Length; i++)
		{
			GameObject item = Make(tutorialKinds[i], tutorialItems, true, i * 400);
			Add<SpriteRenderer>(item);
			Box(item, 80, 200);
		}
		tutorial.TutorialItems = tutorialItems;

		// Spawning.
		PlayDirector director = Add<PlayDirector>(Make("PlayDirector"));
		director.groungFieldMover = ground;
		director.p_e_spike = Enemy("spike");
		director.p_e_saw = Enemy("saw");
		director.p_e_stalactite = Enemy("stalactite");
		director.p_e_crow = Enemy("crow");
		director.p_e_bee = Enemy("bee");
		director.p_e_bat = Enemy("bat");
		director.p_e_spider = Enemy("spider");
		director.p_e_stone = Enemy("stone");
		director.p_e_pipe = Enemy("pipe");
		director.p_e_mine = Enemy("mine");
		director.p_e_dog = Enemy("dog");
		director.p_e_ghost = Enemy("ghost");
		director.p_e_hand = Enemy("hand");
		director.p_e_boar = Enemy("boar");
		director.p_e_zombie = Enemy("zombie");
		director.p_e_boar_walking = Enemy("boar_walking");
		// Each Item call builds its own prefab, so the eight slow fields, and the three battery
		// fields further down, get separate objects built alike.
		director.p_b_slow20 = Item("slow");
		director.p_b_slow30 = Item("slow");
		director.p_b_slow40 = Item("slow");
		director.p_b_slow50 = Item("slow");
		director.p_b_slow60 = Item("slow");
		director.p_b_slow70 = Item("slow");
		director.p_b_slow80 = Item("slow");
		director.p_b_slow90 = Item("slow");
		director.p_b_coin = Item("coin");
		director.p_b_battery = Item("battery");
		director.p_b_battery_One = Item("battery");
		director.p_b_battery_Two = Item("battery");
		director.p_b_def = Item("def");
		director.p_b_cherry = Item("cherry");
		director.p_b_lighter = Item("lighter");
		director.p_o_letter = Item("letter");
		Add<TextMesh>(director.p_o_letter);
		Add<Letter>(director.p_o_letter);
		// The grave marker is a bare prefab with two plain children and a label, with no sprite or
		// trigger.
		director.p_o_rip = Host.NewPrefab("rip");
		Make("stone", director.p_o_rip);
		Make("flowers", director.p_o_rip);
		Label("best", director.p_o_rip);
		director.p_o_teleport = Item("teleport");
		// Each min and max pair sets a range for its kind; only teleportDelta is a single value.
		director.slowAfterMin = 30;
		director.slowAfterMax = 50;
		director.defAfterMin = 80;
		director.defAfterMax = 120;
		director.letterAfterMin = 20;
		director.letterAfterMax = 40;
		director.teleportDelta = 500;

		GameObject word = Make("word", gui);
		// The word's text mesh is on the same object as its script, under the GUI.
		Add<Word>(word).text = Add<TextMesh>(word);

		// Locations: forest is shown, the others wait.
		LocationsController locations = Add<LocationsController>(Make("LocationsController"));
		string[] locationNames = { "Forest", "Cave", "City", "Cemetery" };
		locations.locationsObjects = new LocationsController.MultiDimensionalGameObject[4];
		for (int i = 0; i < 4; i++)
		{
			// Each location gets its label first in its object array; only Forest (index 0) is
			// active at load.
			List<GameObject> objects = new List<GameObject> { Label(locationNames[i], locations.gameObject, locationNames[i], i == 0).gameObject };
			// Only Cave and Cemetery get a sound fader, placed on the third ground field and
			// hidden at first.
			if (i == 1 || i == 3)
			{
				// The music fades towards a spot of the ground, which scrolls with it.
				GameObject fader = Make(locationNames[i] + "SoundFader", ground.fields[2], false);
				Add<GameplaySoundVolumeController>(fader);
				objects.Add(fader);
			}
			locations.locationsObjects[i] = new LocationsController.MultiDimensionalGameObject();
			locations.locationsObjects[i].locationObjects = objects.ToArray();
		}
		CharacterLightController light = Add<CharacterLightController>(Make("CharacterLightController", services));
		// The mask lives under the Game object, not under the Services object that holds its
		// controller.
		light.mask = Make("LightMask", gameObject);

		// The friend's record marker.
		GameObject outrun = Make("OutrunFriend", gui);
		OutrunFriend outrunFriend = Add<OutrunFriend>(outrun);
		// The window it toggles is its own object.
		outrunFriend.window = outrun;
		outrunFriend.textMesh = Label("OutrunText", outrun);
		outrunFriend.picture = Add<SpriteRenderer>(Make("OutrunPicture", outrun));
		outrunFriend.defaultPicture = Blank("default_picture");

		// Daily rewards, over the menu.
		GameObject rewards = Make("DailyRewards");
		DailyRewards daily = Add<DailyRewards>(rewards);
		daily.cameraFlex = cameraFlex;
		// Four islands, each holding its gift as a child, so a gift is shown or hidden with its
		// island.
		daily.islands = new GameObject[4];
		daily.giftObjects = new GameObject[4];
		for (int i = 0; i < 4; i++)
		{
			daily.islands[i] = Make("Island" + i, rewards);
			Make("rock", daily.islands[i]);
			Add<SpriteRenderer>(Make("glow", daily.islands[i]));
			Make("grass", daily.islands[i]);
			Make("shadow", daily.islands[i]);
			Label("day", daily.islands[i], (i + 1).ToString());
			daily.giftObjects[i] = Make("Gift" + i, daily.islands[i]);
			Add<Animator>(daily.giftObjects[i]);
			Add<SpriteRenderer>(Make("image", daily.giftObjects[i]));
		}
		daily.rewardsImages = new Sprite[7];
		daily.rewardsTexts = new string[7];
		// Seven rewards against four islands; entry 3, for example, reads "10 coins", and its
		// image is the sprite named reward3.
		int[] rewardCoins = { 3, 5, 7, 10, 15, 20, 25 };
		for (int i = 0; i < 7; i++)
		{
			daily.rewardsImages[i] = Blank("reward" + i);
			daily.rewardsTexts[i] = rewardCoins[i] + " coins";
		}
		daily.textTitle = Label("RewardsTitle", rewards, "Daily reward").gameObject;
		daily.tapTitle = Label("TapTitle", rewards, "Tap the gift").gameObject;
		daily.light = Make("RewardsLight", rewards);
		Add<SpriteRenderer>(daily.light);
		daily.tapCatcher = Make("RewardsTapCatcher", rewards);
		daily.claimButton = Make("ClaimButton", rewards);
		Add<Animator>(daily.claimButton);
		daily.congratulationsWindow = Make("CongratulationsWindow", rewards, false);
		Add<SpriteRenderer>(Make("image", daily.congratulationsWindow));
		Label("text", daily.congratulationsWindow);
		daily.fade = Add<SpriteRenderer>(Make("RewardsFade", rewards));
		daily.moreGames = moreGames;
		// Daily rewards and the splash get the Menu root here, while GuiController got the
		// MainMenu child.
		daily.mainMenu = menu;

		// The splash, over everything at start.
		GameObject splashObject = Make("SplashScreen");
		SplashScreen splash = Add<SplashScreen>(splashObject);
		splash.sprite1 = Add<SpriteRenderer>(Make("Logo1", splashObject));
		splash.sprite2 = Add<SpriteRenderer>(Make("Logo2", splashObject));
		splash.UI = menu;
		// The splash points at the same menu, light and more-games objects that the daily rewards
		// use.
		splash.enableLoader = false;
		splash.dailyRewards = rewards;
		splash.mainMenu = menu;
		splash.light = lightPart;
		splash.moreGames = moreGames;

		// The ad icon of the pause window: it wakes when the window first shows, after the first
		// campaign has come, and loads the campaign's picture then.
		ZenrefenHandler adIcon = Add<ZenrefenHandler>(Make("AdIcon", moreGamesPause));
		// The sprite renderer goes on the icon's own object, under the pause window's more-games
		// holder.
		Add<SpriteRenderer>(adIcon.gameObject);

		// Runs last, so every field set above is non-null and left alone; only what Build did not
		// assign is filled.
		FillPlaceholders();
	}

	/// <summary>
	/// What the scene leaves unset, as Unity serializes it: empty arrays, lists and strings, and a
	/// blank placeholder for every engine object or component field.
	/// </summary>
	static void FillPlaceholders()
	{
		foreach (GameObject go in Host.SceneObjects())
		{
			foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
			{
				// Walks from the script's own class up to MonoBehaviour, excluded; with
				// DeclaredOnly each field is read once, at the class that declares it, private
				// inherited ones included.
				for (Type type = script.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
				{
					foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						// A field counts when it is public or marked SerializeField; static fields
						// never come back, since only Instance is asked for.
						bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField), false);
						// Readonly fields are skipped, and so are value-type fields, since their
						// boxed value is never null; only null references get a placeholder.
						if (!serialized || field.IsInitOnly || field.GetValue(script) != null)
							continue;
						object value = Placeholder(field.FieldType, field.Name, go);
						// A null placeholder, such as a sprite that Resources has no asset for,
						// leaves the field unset.
						if (value != null)
							field.SetValue(script, value);
					}
				}
			}
		}
	}

	static object Placeholder(Type type, string name, GameObject owner)
	{
		// The checks run in order: a string field gets "", an array of any element type gets a new
		// empty array, and only List<> among generics gets a new empty list.
		if (type == typeof(string))
			return string.Empty;
		if (type.IsArray)
			return Array.CreateInstance(type.GetElementType(), 0);
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			return Activator.CreateInstance(type);
		if (type == typeof(Sprite))
			return Blank(name);
		// A GameObject field gets a new inactive child of the script's object, named after the
		// field.
		if (type == typeof(GameObject))
			return Make(name, owner, false);
		// Only non-abstract component types from the same assembly as Component get an inactive
		// child carrying that component; other types, the game's own scripts among them, return
		// null and stay unset.
		if (typeof(Component).IsAssignableFrom(type) && type.Assembly == typeof(Component).Assembly && !type.IsAbstract)
			return Make(name, owner, false).AddComponent(type);
		return null;
	}
}
