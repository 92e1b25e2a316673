/*
 * Runs a session from the main menu through play, death and restart, as a MonoBehaviour that other
 * components reach through Game.instance. playGame slides the camera and menu with MoveWorld,
 * DropMenu and related coroutines, builds the chosen skin's character in MakeCharacter and starts
 * Logic. Taps flip the character between two lanes by reversing 2D gravity. Death goes through
 * onFinallyDied and the save-me window, and a restart goes through RestartCoroutine, which fades
 * to black, rebuilds the character and fades back. StartBoots and EndBootsCoroutine raise and
 * lower Logic.main's speed while the character is invulnerable, and ShakeCamera jitters the camera
 * above speed 200.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

using Assets.CommonB.UI;

using Facebook;

public class Game : MonoBehaviour {

    public static string version = "1.0.2.6";
    public static string versionWS = "1.1.0.0";
    public static string versionAndroid = "1.1.0.0";

    /// <summary>
    /// Assigned in Awake, so the most recently woken Game is the one every Game.instance call
    /// reaches.
    /// </summary>
    static public Game instance {get;  private set; }
    public GameObject gameUI;

    public GameObject _characterPrefab;
    public GameObject _characterAmmonPrefab;
    public GameObject _characterFurerPrefab;
    public GameObject _characterGroovyPrefab;
    public GameObject _characterSpeedyPrefab;
    public GameObject _characterSigmundPrefab;
    public GameObject _characterSpacePrefab;
    public GameObject _characterFunnyPrefab;

    public GameObject menu;
    public GameObject achivmentsWindow;
    public GameObject boostsWindow;
    public GameObject lightPart;
    
    public FlexibleCamera cameraFlex;

    public Transform cloudHolder;
    bool menuDropped = false;

    public FieldMover _ground;

    /// <summary>
    /// Assigned only in MakeCharacter; Reset and ReInitCharacter destroy the current object before
    /// rebuilding it.
    /// </summary>
    public GameObject character { get; private set; }
    public GameObject tapCatcher;

    /// <summary>
    /// Current lane. MakeCharacter sets DOWN and then flips once, so a new character always begins
    /// in UP.
    /// </summary>
    public CharacterPosition position;

    public bool characterIsDied = false;
    public AnimationController animationController;
    /// <summary>
    /// Incremented on every flip, including the automatic flip MakeCharacter makes; it is zeroed
    /// only in Awake.
    /// </summary>
    public int characterSwitchCount = 0;
   
    public bool isPaused = false;
    public bool inMenu = true;

    public GameObject altPauseBtn;

    /// <summary>
    /// Loaded once in Awake from the saved "Tutorial_Completed" value; 1 means done. RestartAll
    /// does nothing while it is 0.
    /// </summary>
    public int TutorialCompleted = 0;
    /// <summary>
    /// Toggles between 1 and -1 on each switchCharacter call. It is never reset when a character is
    /// rebuilt.
    /// </summary>
    public int CharUp = 1;
    /// <summary>
    /// Guards playGame against a second call. Only Awake clears it, so playGame proceeds once per
    /// scene load.
    /// </summary>
    bool start = false;

    public bool autoAnimRun = true;
    /// <summary>
    /// Starts far in the past so that the first RestartAll call passes the half-second check.
    /// </summary>
    static public float lastTimeRestart =- 1000;

    public enum CharacterPosition{
        UP,
        DOWN
    }

    /// <summary>
    /// MoveTo component of the current character, refreshed in MakeCharacter. It is enabled when
    /// play actually begins.
    /// </summary>
    MoveTo moveChar;
    /// <summary>
    /// True for as long as either boots coroutine runs; ShakeCamera stops once it turns false.
    /// </summary>
    public bool bootsUsing = false;
    public bool startBootsUsing = false;
    public bool finalBootsUsing = false;
    public GameObject speedEffect;
    public SpriteRenderer restartFade;
    public GameObject loadingWindow;

    void Awake(){
        // Static flag read here, so it has to be set before this component wakes for gameUI to be
        // shown.
        if(enableUI) {
            gameUI.SetActive(true);
        }                    
        start = false;
        characterIsDied = false;
        instance = this;
        TutorialCompleted = SPlayerPrefs.GetInt("Tutorial_Completed", 0);
        inMenu = true;
        characterSwitchCount = 0;
        // These three components are looked up on this same GameObject and cached for the rest of
        // the session.
        parallaxController = GetComponent<ParallaxController>();
        logic = GetComponent<Logic>();
        guiController = GetComponent<GuiController>();
        Analitics.StartSession();
        tapCatcher.SetActive(false);
        // Delayed by half a second rather than called directly.
        Invoke("CheckHeartsCount", 0.5f);
    }
    void Start() {
        // One-time gift: if lives are below the maximum and the saved "lives_gave" flag is 0, a
        // full heart is added and the flag is saved as 1, so later launches skip it.
        if (LifesMeter.main.livesCount < LifesMeter.MAX_COUNT && SPlayerPrefs.GetInt("lives_gave", 0) == 0) {
            LifesMeter.main.AddFullHeart();
            SPlayerPrefs.SetInt("lives_gave", 1);
            SPlayerPrefs.Save();
        }
        AndroidGoogleAnalytics.instance.StartTracking();
    }

    /// <summary>
    /// Opens the more-hearts window only when the loading window is not active in the hierarchy and
    /// no lives are left.
    /// </summary>
    void CheckHeartsCount() {
        print("CheckHeartsCount " + loadingWindow.name);

        if (!loadingWindow.activeInHierarchy) {
            print("CheckHeartsCount 1");
            if (Logic.life <= 0) {
                print("CheckHeartsCount 2");

                UIManager.instant.OpenMoreHeart();
            }
        }
    }

    public ParallaxController parallaxController {get;  private set; }
    public Logic logic {get;  private set; }
    public GuiController guiController {get;  private set; }

    /// <summary>
    /// Guards run in order: an open shop window ignores the call, zero lives opens the more-hearts
    /// window, and an earlier start is logged as a double tap. Only after these checks does it
    /// commit by setting start.
    /// </summary>
    public void playGame(){
        if(UIManager.instant.shopWindow.activeSelf){
            return;
        }
        if (Logic.life <= 0)
        {
            UIManager.instant.OpenMoreHeart();
            return;
        }

        if(start){
            print ("Double Tap");
            return;
        }
        start = true;

        // The lives counter is shown only when lives are below the maximum.
        if (Logic.life < LifesMeter.MAX_COUNT)
            UIManager.instant.livesCounter.SetActive(true);
        

        SoundManager.main.PlayStartGame();
        inMenu = false;
        // Reads the saved tutorial flag again. Only when it is not 1 is the alternate pause button
        // shown.
        int tutor = SPlayerPrefs.GetInt("Tutorial_Completed", 0);
        
        if (tutor == 1) {
        }
        else{
            if(altPauseBtn){
                altPauseBtn.SetActive(true);
            }
        }
        guiController.MainMenu.GetComponent<MainMenuController>().Hide();
        // MoveWorld is started in the same frame as MakeCharacter, so the character exists by the
        // time the coroutine reaches its first game start.
        StartCoroutine(MoveWorld());
        MakeCharacter();
        
        if(TutorialCompleted == 1){
            animationController.StopAll();
        }

        // The best distance is truncated to an int before it is sent.
        LeaderBoardManager.Instance.SendRankOf((int)Logic._bestDistance);
    }



    public void onTap(){
        // The achievement is counted before the pause and started checks, so taps that are then
        // ignored still count toward it.
        GooglePlayManager.instance.IncrementAchievementById("YOUR_TAP_UP_TAP_DOWN_ACHIEVEMENT_ID", 1);

        if (isPaused || UIManager.instant.pauseWindow.activeSelf)
        {
            return;
        }

        if (!logic.isGameStarted) {
            return;
        }
        switchCharacter();
    }

    /// <summary>
    /// The ground is always reset. The character is rebuilt, and logic and GUI are reset, only
    /// while the pause window is closed; onRestart calls this after MinusLife.
    /// </summary>
    void Reset(){
        Destroy(character);
        _ground.Reset();
        if (!UIManager.instant.pauseWindow.activeSelf)
        {
            MakeCharacter();

            logic.reset(true);
            guiController.Reset();
        }
    }

    /// <summary>
    /// Each call flips the lane, the gravity sign, the local y and the vertical scale together.
    /// DOWN uses +Logic.GRAVITY and UP uses -Logic.GRAVITY.
    /// </summary>
    public void switchCharacter(){
        if(position == CharacterPosition.UP){
            // up to down
            SoundManager.main.PlayFlip(2);
            position = CharacterPosition.DOWN;
            Physics2D.gravity = new Vector2 (0, Logic.GRAVITY);
        }
        else{
            // down to up 
            SoundManager.main.PlayFlip(2);
            position = CharacterPosition.UP;
            Physics2D.gravity = new Vector2 (0, -Logic.GRAVITY);
        }

        // Example: a flip from UP to DOWN gives y = 165 and h = -1, so the sprite sits lower and
        // is mirrored vertically. A flip back gives y = 390 and h = 1.
        int y = position == CharacterPosition.UP ? 390 : 165 ;
        int h = position == CharacterPosition.UP ? 1 : -1 ;
        // Both branches set the same position, so autoAnimRun has no effect on placement here.
        if (!autoAnimRun) {
            character.transform.localPosition = new Vector3(character.transform.localPosition.x , y , -25);
        }
        else {
            character.transform.localPosition = new Vector3(character.transform.localPosition.x , y , -25);
        }
        character.transform.localScale = new Vector3(1 , h , 1);
        characterSwitchCount++;

        if(Achivments.main)
        Achivments.main.taps++;

        if (CharUp == 1)
            CharUp = -1;
        else
            CharUp = 1;

    }


    void MakeCharacter(bool fromOutside = false)
    {
        
        // The prefab is chosen by comparing ShopManager.main.choosenSkin with each
        // SkinsManager.Skins value in turn.
        if (ShopManager.main.choosenSkin == (int)SkinsManager.Skins.standard)
            character = Instantiate(_characterPrefab) as GameObject;
        else
        if (ShopManager.main.choosenSkin == (int)SkinsManager.Skins.ammon)
            character = Instantiate(_characterAmmonPrefab) as GameObject;
        else
        if (ShopManager.main.choosenSkin == (int)SkinsManager.Skins.furer)
            character = Instantiate(_characterFurerPrefab) as GameObject;
        else
        if (ShopManager.main.choosenSkin == (int)SkinsManager.Skins.groovy)
            character = Instantiate(_characterGroovyPrefab) as GameObject;
        else
        if (ShopManager.main.choosenSkin == (int)SkinsManager.Skins.speedy)
            character = Instantiate(_characterSpeedyPrefab) as GameObject;
        else
        if (ShopManager.main.choosenSkin == (int)SkinsManager.Skins.sigmund)
            character = Instantiate(_characterSigmundPrefab) as GameObject;
        else
        if (ShopManager.main.choosenSkin == (int)SkinsManager.Skins.space)
            character = Instantiate(_characterSpacePrefab) as GameObject;
        else
        if (ShopManager.main.choosenSkin == (int)SkinsManager.Skins.funny)
            character = Instantiate(_characterFunnyPrefab) as GameObject;

        character.transform.parent = transform;
        // ReInitCharacter passes true, which spawns the character far to the left at (-1000, 400)
        // and turns autoAnimRun on. The default places it at (-350, 0).
        if(fromOutside)
        {
            character.transform.position = new Vector3(-1000, 400, -25);
            instance.autoAnimRun = true;
        }
        else
        {
            character.transform.position = new Vector3(-350, 0, 0);
        }
        // Logic gets the new Character before the lane is set, so the flip below already acts on
        // the character that Logic knows.
        logic.SetCharacter(character.GetComponent<Character>());
        // Setting DOWN before switchCharacter means the flip always lands in UP at y 390 with
        // gravity -Logic.GRAVITY. The flip also counts as a tap for Achivments and
        // characterSwitchCount.
        position = CharacterPosition.DOWN;
        guiController.CutSceneWindow();
        switchCharacter();
        characterIsDied = false;

       
            moveChar = character.GetComponent<MoveTo>();
    }

    public void OnMission() {
        guiController.showMissionWindow();
    }

    public void OnReviveWindow() {
        guiController.showReviveWindow();
    }

    public void OnRankingWindow() {
        guiController.showRankingWindow();
    }


    /// <summary>
    /// Slides the camera up at 1500 units/s. On the last frame dy shrinks so that the total move
    /// equals delta exactly. Example: a height of 1000 gives delta 500; at a deltaTime of 0.1 the
    /// steps are 150, 150 and 150, then dy = 50 / 0.1 = 500 for a final move of 50.
    /// </summary>
    IEnumerator MoveWorld(){
        int tutor = SPlayerPrefs.GetInt("Tutorial_Completed", 0);
        if(tutor == 0){
            float delta = cameraFlex.height / 2;
            float dy = 1500;    
            while (delta > 0){
                if(delta >= dy * Time.deltaTime){
                    delta -= dy * Time.deltaTime;
                }
                else{
                    dy = delta/Time.deltaTime;
                    delta = 0;
                }       

                Vector3 pastPosition = cameraFlex.transform.localPosition;
                cameraFlex.transform.localPosition = new Vector3(pastPosition.x, pastPosition.y + dy * Time.deltaTime, pastPosition.z);   

                yield return null;
            }
            
            // menuDropped keeps DropMenu and FadeLight from starting a second time.
            if(menuDropped == false){
                StartCoroutine(DropMenu());
                
               
                if (tutor == 1)
                {
                    StartCoroutine(DropWindow());
                }
                    
                    StartCoroutine(FadeLight());
            }

            // On the tutorial path the game starts here, straight after the slide. On the other
            // path DropBoostsWindow starts it.
            if(tutor == 0){
                tapCatcher.SetActive(true);
                logic.startGame();   
            }
        }
        else{   
            // With the tutorial done, the camera rises 150 units less. The boosts window drops at
            // the same time and starts the game itself.
            float delta = cameraFlex.height / 2 - 150;
            float dy = 1500;    
            StartCoroutine(DropBoostsWindow());
            while (delta > 0){
              
                if(delta >= dy * Time.deltaTime){
                    delta -= dy * Time.deltaTime;
                }
                else{
                    dy = delta/Time.deltaTime;
                    delta = 0;
                }       

                Vector3 pastPosition = cameraFlex.transform.localPosition;
                cameraFlex.transform.localPosition = new Vector3(pastPosition.x, pastPosition.y + dy * Time.deltaTime, pastPosition.z);   

                yield return null;
            }


            if(menuDropped == false){
                StartCoroutine(DropMenu());
                StartCoroutine(FadeLight());
            }
        }
        
        
       

    }

    /// <summary>
    /// Moves the achievements window down by half the camera height plus 40, using the same clamped
    /// 1500 units/s step.
    /// </summary>
    IEnumerator DropWindow(){
        float delta = cameraFlex.height / 2 + 40;
        float dy = 1500;
        while (delta > 0){
            if(delta >= dy * Time.deltaTime){
                delta -= dy * Time.deltaTime;
            }
            else{
                dy = delta/Time.deltaTime;
                delta = 0;
            }  

            Vector3 pastPosition = achivmentsWindow.transform.localPosition;
            achivmentsWindow.transform.localPosition = new Vector3(pastPosition.x, pastPosition.y - dy * Time.deltaTime, pastPosition.z);  
            yield return null;
        }
    }

    IEnumerator DropBoostsWindow(){
        // The Anchor indent is set to 800 and lowered at 2000 units/s, which takes about 0.4 s.
        // The loop exits when the next step would go below zero, and the indent is then snapped to
        // 0.
        boostsWindow.GetComponent<Anchor>().indent = new Vector2(0, 800);
        UIManager.instant.ShowBoostsWindow();
        while(boostsWindow.GetComponent<Anchor>().indent.y > 0){
            if(boostsWindow.GetComponent<Anchor>().indent.y - Time.deltaTime * 2000 < 0){
                break;
            }
            boostsWindow.GetComponent<Anchor>().indent -= Vector2.up * Time.deltaTime * 2000;
            yield return null;
        }
        boostsWindow.GetComponent<Anchor>().indent = new Vector2(0, 0);
        if(moveChar)
        moveChar.enabled = true;
        // One frame passes between enabling the MoveTo component and starting Logic.
        yield return null;
        logic.startGame();
        animationController.UnpauseAll();

    }

    /// <summary>
    /// Same slide as DropBoostsWindow without starting the game. RestartCoroutine starts the game
    /// on its own before calling this.
    /// </summary>
    IEnumerator DropBoostsWindowAfterRestart(){
        boostsWindow.GetComponent<Anchor>().indent = new Vector2(0, 800);
        UIManager.instant.ShowBoostsWindow();
        while(boostsWindow.GetComponent<Anchor>().indent.y > 0){
            if(boostsWindow.GetComponent<Anchor>().indent.y - Time.deltaTime * 2000 < 0){
                break;
            }
            boostsWindow.GetComponent<Anchor>().indent -= Vector2.up * Time.deltaTime * 2000;
            yield return null;
        }
        boostsWindow.GetComponent<Anchor>().indent = new Vector2(0, 0);
    }

    IEnumerator DropMenuOnButtonDown(){
         yield return null;
    }

    /// <summary>
    /// menuDropped is set first, so a MoveWorld running at the same time will not start another
    /// drop. The menu slides down by half the camera height and is then deactivated.
    /// </summary>
    IEnumerator DropMenu(){
        menuDropped = true;
        float delta = cameraFlex.height / 2;
        float dy = 1500;    
        while (delta > 0){
            if(delta >= dy * Time.deltaTime){
                delta -= dy * Time.deltaTime;
            }
            else{
                dy = delta/Time.deltaTime;
                delta = 0;
            }       

            Vector3 pastPosition = menu.transform.localPosition;
            menu.transform.localPosition = new Vector3(pastPosition.x, pastPosition.y - dy * Time.deltaTime, pastPosition.z);   

            yield return null;
        }
        menu.active = false;

    }

    public void DropAfterStart(){
        StartCoroutine(DropMenuDown());
    }

    /// <summary>
    /// UIManager starts the game UI, one frame passes, and then play begins through
    /// StartGameAfterWindow.
    /// </summary>
    IEnumerator DropMenuDown(){
        UIManager.instant.StartGame();

        yield return null;


        StartGameAfterWindow();
    }

    public void DropCameraAfterBoosts(){
        StartCoroutine(DropCameraAfterBoostsCoroutine());
    }

    /// <summary>
    /// Raises the camera 150 units at 500 units/s, about 0.3 s, with the same exact-landing clamp
    /// as MoveWorld.
    /// </summary>
    public IEnumerator DropCameraAfterBoostsCoroutine(){
        float delta = 150;
        float dy =  500;    
        while (delta > 0){
            if(delta >= dy * Time.deltaTime){
                delta -= dy * Time.deltaTime;
            }
            else{
                dy = delta/Time.deltaTime;
                delta = 0;
            }       

            Vector3 pastPosition = cameraFlex.transform.localPosition;
            cameraFlex.transform.localPosition = new Vector3(pastPosition.x, pastPosition.y + dy * Time.deltaTime, pastPosition.z);

            yield return null;
        }
    }

    /// <summary>
    /// The same start sequence that ends DropBoostsWindow, with the tap catcher and the in-game GUI
    /// also switched on.
    /// </summary>
    public void StartGameAfterWindow() {
        if(moveChar)
        moveChar.enabled = true;
        tapCatcher.SetActive(true);
        logic.startGame();
        animationController.UnpauseAll();
        instance.guiController.gui.SetActive(true);
    }

    /// <summary>
    /// Turns on the light's Animator and deactivates the light object 0.9 s later.
    /// </summary>
    IEnumerator FadeLight(){
        lightPart.GetComponent<Animator>().enabled = true;
        yield return new WaitForSeconds(0.9f);
        lightPart.active = false;
    }

    /// <summary>
    /// Does nothing while a buy-back is under way. No life is taken here; MinusLife runs later
    /// through onRestart.
    /// </summary>
    public void die()
    {
        if (logic.buyBackNow)
            return;

        SoundManager.main.PlayLose();
        onFinallyDied();
        
        print("Script: Game, Hero die");
        print("best distance: " + Logic._bestDistance);
    }


    public void MinusLife() {
        // The groovy skin never loses a life. There is no lower bound here; RestartCoroutine sends
        // zero or fewer lives to the main menu.
        if (ShopManager.main.choosenSkin == (int)SkinsManager.Skins.groovy)
            return;
        
        
        Logic.life--;
        guiController.HeartsController.setHealth(Logic.life);
        print("life--;");

        //lives_date
        SaveManager.SaveLivesCount(Logic.life);

        // Only when the decrement lands exactly on 8 does it record the lives date and
        // reinitialise LifesMeter.
        if (Logic.life == 8) {
            SaveManager.SetLifesDate();
            LifesMeter.main.Init();
        }
        
    }

    /// <summary>
    /// characterIsDied set here is what RestartCoroutine checks before it looks at the remaining
    /// lives.
    /// </summary>
    public void onFinallyDied() {
        print("Character is Died ");

        SaveManager.SaveLivesCount(Logic.life);

        UIManager.instant.HideSpeedLaybel();

        characterIsDied = true;
        UIManager.instant.HidePauseButton();
        guiController.showSaveMe();
        
    }

    public void onPauseTap() {
        if (isPaused)
            onTap();
        else
            Pause();
    }

    /// <summary>
    /// During a run the settings tap first goes through onPauseTap, then the settings window is
    /// shown.
    /// </summary>
    public void onSettingsTap() {
        if(logic.isGameStarted)
            onPauseTap();
        
        guiController.showSettings();
    }

    public void Pause() {
        isPaused = true;
        logic.pause(true);
        SoundManager.main.PauseMusic(true);
        animationController.StopAll();
    }

    public void UnPause() {
        isPaused = false;
        logic.pause(false);
        SoundManager.main.PauseMusic(false);
        animationController.StartAll();

        // A red-boots use recorded while paused is cleared here and StartBoots runs only now,
        // after the game resumes.
        if(BoostsController.instance.redBootsUsed)
        {
            BoostsController.instance.redBootsUsed = false;
            StartCoroutine(StartBoots());
        }
        
    }

    public void onRestart() {
        // Order: the ad is hidden and the main menu loaded, then a life is taken, the death price
        // is zeroed and Reset runs.
        PluginsManager.instant.ShowSmallAD(false);
        UIManager.instant.moreGamesPause.SetActive(false);
        UIManager.instant.LoadMainMenu();
        MinusLife();
        logic.deathPrice = 0;
        Reset();
        
    }

    public void onUnPause() {
        UnPause();
    }


    /// <summary>
    /// Rebuilds the character off-screen through MakeCharacter(true), resets logic and GUI, and
    /// refreshes the friend marker.
    /// </summary>
    void ReInitCharacter(){
        Destroy(character);
        _ground.Reset();
        MakeCharacter(true);
        logic.reset(true);
        guiController.Reset();
        OutrunFriend.main.SetFriend();
    }

    //Start New Game
    public void RestartAll() {
        // Restarting is blocked until the tutorial has been completed.
        if (TutorialCompleted == 0)
            return;

        BoostsController.instance.ResetUsingItems();
        PluginsManager.instant.ShowSmallAD(false);
        UIManager.instant.moreGamesPause.SetActive(false);
        //Если это повторяется чаще чем раз в полсекунды, то это не будет действовать
        if (Time.time - lastTimeRestart < 0.5f)
            return;
        lastTimeRestart = Time.time;
        StartCoroutine(RestartCoroutine());
    }

    public IEnumerator RestartCoroutine()
    {
        // Lives are checked only after a death. With none left, the main menu loads and the
        // coroutine ends before any fade.
        if (characterIsDied)
        {
            if (Logic.life < LifesMeter.MAX_COUNT)
                UIManager.instant.livesCounter.SetActive(true);

            if (Logic.life <= 0)
            {
                UIManager.instant.LoadMainMenu();
                yield break;
            }
        }
            

         GooglePlayManager.instance.IncrementAchievementById("YOUR_RESTART_THE_GAME_ACHIEVEMENT_ID", 1);

         // The fade starts at half opacity and rises by 2 per second until the next step would
         // reach 1, about 0.25 s, so the rebuild below happens behind a fully black screen.
         restartFade.color = new Color(0, 0, 0, 0.5f);
         while (restartFade.color.a + Time.deltaTime * 2 < 1) {
             restartFade.color = new Color(0, 0, 0,  restartFade.color.a + Time.deltaTime * 2);
            yield return null;
        }
      
        //экран становится черным
        restartFade.color = new Color(0, 0, 0, 1);

        ReInitCharacter();
        UIManager.instant.HideWindowOnResetGame();

        UIManager.instant.ShowMissions(0);
        if(SaveMeWindowController.main)
        SaveMeWindowController.main.Reset();
        // The buy-back price goes back to 1 for the new run.
        Logic.main.SetBuyBackPrive(1);
        if(SaveMeWindowController.main!=null)
                {
                     // The ads option is enabled only if a "default" video ad is ready. Otherwise
                     // a fetch is requested and the option stays off for this run.
                     if (HZVideoAd.isAvailable ("default"))
                        SaveMeWindowController.main.canClickOnAds = true;
                    else{
                        HZVideoAd.fetch ("default");
                        SaveMeWindowController.main.canClickOnAds = false;
                    }
                        
                    SaveMeWindowController.main.canInstallGame = false;
                    SaveMeWindowController.main.canInviteFriends = false;
                }

        UIManager.instant.dead = false;

        UIManager.instant.livesCounter.GetComponent<Anchor>().indent = new Vector2(-135, 50);

        // The camera is moved down by 150 units from its current position.
        cameraFlex.transform.localPosition = new Vector3(cameraFlex.transform.localPosition.x, 
                                                         cameraFlex.transform.localPosition.y - 150,
                                                         cameraFlex.transform.localPosition.z);

        if(moveChar)
        moveChar.enabled = true;
        // Matches DropBoostsWindow: one frame after enabling the MoveTo component, Logic starts
        // and animations resume.
        yield return null;
        logic.startGame();
        animationController.UnpauseAll();
        LocationsController.instance.SetLocation(LocationsController.LocationType.FOREST);
        UIManager.instant.pauseWindow.SetActive(false);
        StartCoroutine(DropBoostsWindowAfterRestart());

        // A restart always makes the first gameplay sound active at full volume and turns the
        // second one off.
        UIManager.instant.GameplaySound2.SetActive(false);
        UIManager.instant.GameplaySound.SetActive(true);

        if (UIManager.instant.GameplaySound.GetComponent<AudioSource>() != null)
            UIManager.instant.GameplaySound.GetComponent<AudioSource>().volume = 1;

        SoundManager.main.PauseMusic(false);
        // Fades out from black at 2 per second, about 0.5 s, and then clears to fully transparent.
        while (restartFade.color.a - Time.deltaTime * 2 > 0) {
            restartFade.color = new Color(0, 0, 0, restartFade.color.a - Time.deltaTime*2);
            yield return null;
        }
        restartFade.color = new Color(0, 0, 0, 0);
       
    }

    //*************************************************|
    //Boots
    //*************************************************|

    public IEnumerator StartBoots()
    {
        // Three phases follow: acceleration at 100/s to 500, a hold at 500 until maxDistance, and
        // deceleration at 200/s down to 50. Starting from 200, the climb takes 3 s and the descent
        // from 500 takes 2.25 s.
        bootsUsing = true;
        startBootsUsing = true;
        StartCoroutine(ShakeCamera());
        speedEffect.GetComponent<ParticleSystem>().Play();
        UIManager.instant.PauseButton.SetActive(false);

        Logic.main.isInvulnerable = true;

        character.GetComponent<Character>().speedDefence.color = new Color(1, 1, 1, 1);


        // The speedy and funny skins add one boots level. maxDistance = 100 + (level + 1) * 100:
        // level 0 gives 200, level 2 gives 400. It is compared with the run's total _distance, not
        // the distance covered since the boost began.
        int redBootsLevel = UpgradesManager.instance.redBootsCurrent;
        if (ShopManager.main.choosenSkin == (int)SkinsManager.Skins.speedy || ShopManager.main.choosenSkin == (int)SkinsManager.Skins.funny)
            redBootsLevel += 1;

        float maxDistance = 100 + (redBootsLevel + 1) * 100;

        while (Logic.main._currentSpeed < 500 && Logic.main._distance < maxDistance)
        {
            Logic.main._currentSpeed += 100 * Time.deltaTime;
            // Particle alpha is (speed - 200) / 50 capped at 0.6. At 210 it is 0.2, from 230
            // upward it is 0.6, and below 200 it is negative.
            speedEffect.GetComponent<ParticleSystem>().startColor = new Color(1, 1, 1, Mathf.Min((Logic.main._currentSpeed - 200) / 50, 0.6f));
            yield return null;
        }

        // Speed is forced to 500 even if the climb ended by reaching maxDistance. In that case the
        // hold loop is skipped and deceleration starts from 500.
        Logic.main._currentSpeed = 500;
        while (Logic.main._distance < maxDistance)
        {
            yield return null;
        }

        while (Logic.main._currentSpeed > 50)
        {
            Logic.main._currentSpeed -= 200 * Time.deltaTime;
            speedEffect.GetComponent<ParticleSystem>().startColor = new Color(1, 1, 1, Mathf.Min((Logic.main._currentSpeed - 200) / 50, 0.6f));
            yield return null;
        }

        bootsUsing = false;
        startBootsUsing = false;
        speedEffect.GetComponent<ParticleSystem>().Stop();
        UIManager.instant.PauseButton.SetActive(true);

        Logic.main.isInvulnerable = false;
        character.GetComponent<Character>().speedDefence.color = new Color(1, 1, 1, 0);



    }

    public void EndBoots(){
        StartCoroutine(EndBootsCoroutine());
    }

    public IEnumerator EndBootsCoroutine()
    {
        // Raises speed at 25/s toward maxSpeed. If speed is already at or above maxSpeed the loop
        // is skipped and the boost ends at once.
        bootsUsing = true;
        finalBootsUsing = true;
        StartCoroutine(ShakeCamera());
        speedEffect.GetComponent<ParticleSystem>().Play();
        UIManager.instant.PauseButton.SetActive(false);

        Logic.main.isInvulnerable = true;

        character.GetComponent<Character>().speedDefence.color = new Color(1, 1, 1, 1);


        // The speedy and ammon skins add one level. maxSpeed = 250 + level * 50: level 0 gives 250,
        // level 3 gives 400. At 25/s, going from 50 to 250 takes 8 s.
        int blueBootsLevel = UpgradesManager.instance.blueBootsCurrent;
        if (ShopManager.main.choosenSkin == (int)SkinsManager.Skins.speedy || ShopManager.main.choosenSkin == (int)SkinsManager.Skins.ammon)
            blueBootsLevel += 1;

        float maxSpeed = 250 + blueBootsLevel * 50;

        while (Logic.main._currentSpeed < maxSpeed)
        {
            Logic.main._currentSpeed += 25 * Time.deltaTime;
            speedEffect.GetComponent<ParticleSystem>().startColor = new Color(1, 1, 1, Mathf.Min((Logic.main._currentSpeed - 200) / 50, 0.6f));
            yield return null;
        }
        bootsUsing = false;
        finalBootsUsing = false;
        speedEffect.GetComponent<ParticleSystem>().Stop();
        UIManager.instant.PauseButton.SetActive(true);
        character.GetComponent<Character>().speedDefence.color = new Color(1, 1, 1, 0);

        Logic.main.isInvulnerable = false;
        // Invulnerability is cleared before the collision is reported to Logic.
        Logic.main.onEnemyCollide();
    }

    IEnumerator ShakeCamera()
    {
        // Waits until speed reaches 200 and records the camera position as the rest point.
        while (Logic.main._currentSpeed < 200)
        {
            yield return null;
        }
        Vector3 nextPosition = Vector3.zero;
        Vector3 startPosition = cameraFlex.transform.localPosition;

        while (true)
        {
            // A new random target is chosen when none is set or the camera is within 3 units of
            // the current one. Integer Random.Range gives offsets from -5 to 4 on each axis.
            if (nextPosition == Vector3.zero || (nextPosition - cameraFlex.transform.localPosition).magnitude < 3)
                nextPosition = startPosition + Vector3.right * Random.Range(-5, 5) + Vector3.up * Random.Range(-5, 5);

            // When the boost ends or speed drops below 200, the camera snaps back to the rest
            // point and the shake stops.
            if (!bootsUsing || Logic.main._currentSpeed < 200)
            {
                cameraFlex.transform.localPosition = startPosition;
                yield break;
            }

            // Each frame the camera covers a share of the remaining gap equal to deltaTime × 10,
            // for example a tenth of it at a deltaTime of 0.01.
            cameraFlex.transform.localPosition += (nextPosition - cameraFlex.transform.localPosition ) * Time.deltaTime * 10;
            yield return null;
        }
    }

    /// <summary>
    /// Builds a fresh character through MakeCharacter with the default placement.
    /// </summary>
    public void returnCharToPrevPosition(){
        MakeCharacter();
    }


    public static bool enableUI;
}
