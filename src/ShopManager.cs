/*
 * Runs the shop screen. It switches between five tabs (coins, hearts, free, skins, upgrades),
 * unlocks and selects skins, and sells upgrades, hearts and task skips for in-game money.
 * Real-money products go to GooglePlayInAppManager. Start rebuilds the skin grid from SPlayerPrefs
 * flags and then refreshes the upgrade, item, level and friend displays, so Logic.main,
 * Achivments.main and UpgradesManager.instance must already exist. Money lives in
 * Logic.main._money; purchases paid in money subtract from it and then call
 * SaveManager.SaveCurrentMoneyCount, while Update redraws the coin label every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class ShopManager : MonoBehaviour {

    /// <summary>
    /// Cached from Logic.main in Start; Update and AddCoins read money through it, while the
    /// purchase methods use Logic.main directly.
    /// </summary>
    Logic logic;
    /// <summary>
    /// Set by other code before BuySkipTask runs, because it is passed unchanged to
    /// Achivments.main.SkipTask.
    /// </summary>
    public int skipTaskNum;
    public static ShopManager main;
    public Text coinsText;
    public GameObject[] coinsObjects;
    public GameObject[] heartsObjects;
    public GameObject[] freeObjects;
    public GameObject[] skinsObjects;
    public GameObject[] upgradeObjects;
    public GameObject[] prices;
    /// <summary>
    /// Request flags for a tab switch: Update checks them each frame, clears each one before acting
    /// and then opens the coins or hearts tab, so a request set anywhere takes effect on the next
    /// frame.
    /// </summary>
    public bool nextStateCoins = false;
    public bool nextStateHearts = false;
    public GameObject[] skinsPanels;
    public GameObject[] underlines;
    /// <summary>
    /// Index into skinsPanels of the page now shown; NextSkin and PreviousSkin wrap it, and
    /// SetActiveSkins resets it to 0.
    /// </summary>
    int currentSkinPanel = 0;

    public Sprite lockedSkinSprite;
    public Sprite availableSkinSprite;
    public Sprite choosenSkinSprite;
    /// <summary>
    /// One image per skin index 0 to 7, showing the locked, available or chosen sprite; choosenSkin
    /// indexes it directly.
    /// </summary>
    public Image[] skinsState;

    /// <summary>
    /// Buy buttons are not indexed like skins: skins 1 to 5 use buttons[index-1], skin 6 owns both
    /// buttons[5] and buttons[6], and skin 7 uses buttons[7]. useButtons is indexed by skin index.
    /// </summary>
    public GameObject[] buttons;
    public GameObject[] useButtons;
    /// <summary>
    /// Allocated with 8 entries in Start; ChooseSkin refuses any index whose entry is false.
    /// </summary>
    bool[] skinAvailable;
    public int choosenSkin;

    /// <summary>
    /// Indexed by the current level of the matching upgrade, read only while that level is below
    /// UpgradesManager.MAX_LEVEL, so each array needs an entry for every such level.
    /// </summary>
    public int[] redBootsPrices;
    public int[] blueBootsPrices;
    public int[] coinsPrices;
    public int[] shieldPrices;

    /// <summary>
    /// UpdateUpgradesUI walks all six progress arrays up to redBootsProgress.Length, so none may be
    /// shorter than that; the Extra arrays mark the next segment for certain skins.
    /// </summary>
    public GameObject[] redBootsProgress;
    public GameObject[] redBootsProgressExtra;
    public GameObject[] blueBootsProgress;
    public GameObject[] blueBootsProgressExtra;
    public GameObject[] coinsProgress;
    public GameObject[] shieldProgress;

    public Text redBootsPricesText;
    public Text blueBootsPricesText;
    public Text coinsPricesText;
    public Text shieldPricesText;

    /// <summary>
    /// Persisted collectible counts; with enough levels, 20 cherries unlock skin 1 and 20 lighters
    /// unlock skin 7 in BuySkin.
    /// </summary>
    public int cherriesNumber;
    public int lightersNumber;
    public Text cherriesText;
    public Text lightersText;

    /// <summary>
    /// Shown while the player's level is below the requirement (4 for ammonLevelText, 6 for
    /// funnyLevelText) and pulsed by ScaleLevelText when a locked purchase is tried.
    /// </summary>
    public GameObject ammonLevelText;
    public GameObject funnyLevelText;

    public Text invitedFriendsText;

    public bool fullVersionBought = false;

    void Awake()
    {
        // Set in Awake so that other components can reach the shop through ShopManager.main in
        // their Start, which Unity runs after every Awake.
        main = this;
    }
	void Start () 
    {
        logic = Logic.main;


        // Must be allocated before the first SetSkinAvailable call, which writes into it; skin 0
        // is unlocked unconditionally.
        skinAvailable = new bool[8];

        SetSkinAvailable(0);

        choosenSkin = SPlayerPrefs.GetInt("ChoosenSkinIndex");
        
        // Skins 1 to 7 all follow this pattern: a zero flag keeps the skin locked with the locked
        // sprite, and any other value unlocks it through SetSkinAvailable, which also hides its
        // buy button and shows its use button.
        if (SPlayerPrefs.GetInt("SkinAmmon",0) == 0)
        {
            skinAvailable[1] = false;
            skinsState[1].sprite = lockedSkinSprite;
        }
        else
        {
            SetSkinAvailable(1);
        }
        
        if (SPlayerPrefs.GetInt("SkinFurer",0) == 0)
        {
            skinAvailable[2] = false;
            skinsState[2].sprite = lockedSkinSprite;
        }
        else
        {
            SetSkinAvailable(2);
        }
        
        if (SPlayerPrefs.GetInt("SkinGroovy",0) == 0)
        {
            skinAvailable[3] = false;
            skinsState[3].sprite = lockedSkinSprite;
        }
        else
        {
            SetSkinAvailable(3);
        }
        
        if (SPlayerPrefs.GetInt("SkinSpeedy",0) == 0)
        {
            skinAvailable[4] = false;
            skinsState[4].sprite = lockedSkinSprite;
        }
        else
        {
            SetSkinAvailable(4);
        }
        
        if (SPlayerPrefs.GetInt("SkinSigmund",0) == 0)
        {
            skinAvailable[5] = false;
            skinsState[5].sprite = lockedSkinSprite;
        }
        else
        {
            SetSkinAvailable(5);
        }
        
        if (SPlayerPrefs.GetInt("SkinSpace",0) == 0)
        {
            skinAvailable[6] = false;
            skinsState[6].sprite = lockedSkinSprite;
        }
        else
        {
            SetSkinAvailable(6);
        }
        
        if (SPlayerPrefs.GetInt("SkinFunny",0) == 0)
        {
            skinAvailable[7] = false;
            skinsState[7].sprite = lockedSkinSprite;
        }
        else
        {
            SetSkinAvailable(7);
        }

        // Done last because SetSkinAvailable sets the available sprite and would otherwise
        // overwrite the chosen marker.
        skinsState[choosenSkin].sprite = choosenSkinSprite;

        // UpdateUpgradesUI reads main.choosenSkin to decide which extra segments to show, so it
        // has to run after main (Awake) and choosenSkin are set.
        UpdateUpgradesUI();

        cherriesNumber = SPlayerPrefs.GetInt("cherries_number");
        lightersNumber = SPlayerPrefs.GetInt("lighters_number");
        UpdateItemsNumbers();
        UpdateLevelsTexts();
        // UpdateFriendsCount may unlock and choose skin 2, so it needs skinAvailable to be filled
        // in by the checks above.
        UpdateFriendsCount();
        
        fullVersionBought = true;
        // The purchase methods below call purchase only when isInited is true; otherwise a click
        // starts init again and the player has to press a second time.
        GooglePlayInAppManager.init();
	}
	
	void Update () 
    {
        if (nextStateCoins)
        {
            nextStateCoins = false;
            SetActiveCoins();
        }
        if (nextStateHearts)
        {
            nextStateHearts = false;
            SetActiveHearts();
        }

        // Because the label is refreshed every frame, purchase methods only change the money value
        // and never touch the text.
        coinsText.text = logic._money.ToString();
	}

    public void RateApp()
    {
        // Opens the Google Play page for this app's own bundle identifier.
        AppMarket.Open(Application.bundleIdentifier, AppMarket.MarketType.GooglePlay);
    }

    /// <summary>
    /// The button's string picks the product: "140", "800", "1700" or "4500" each start one store
    /// purchase, and text that does not parse gives 0 and matches nothing. Coins are not credited
    /// in this method.
    /// </summary>
    public void BuyProduct(string val)
    {
        int intval = 0;
        int.TryParse(val, out intval);
        if(intval == 140)
        {
            if(GooglePlayInAppManager.isInited)
            {
                GooglePlayInAppManager.purchase("140coins");
            }
            else GooglePlayInAppManager.init();
        }
        if(intval == 800)
        {
            if (GooglePlayInAppManager.isInited)
            {
                GooglePlayInAppManager.purchase("800coins");
            }
            else GooglePlayInAppManager.init();
        }
        if(intval == 1700)
        {
            if (GooglePlayInAppManager.isInited)
            {
                GooglePlayInAppManager.purchase("1700coins");
            }
            else GooglePlayInAppManager.init();
        }
        if(intval == 4500)
        {
            if (GooglePlayInAppManager.isInited)
            {
                GooglePlayInAppManager.purchase("4500");
            }
            else GooglePlayInAppManager.init();
        }
    }

    /// <summary>
    /// Shows the coins group and hides the other four. All underlines are turned on and then
    /// underlines[0] is turned off, so the active tab is the one without an underline; indices 0 to
    /// 4 stand for coins, hearts, free, skins and upgrades.
    /// </summary>
    public void SetActiveCoins()
    {
        foreach(GameObject item in coinsObjects)
        {
            item.SetActive(true);
        }
        foreach (GameObject item in heartsObjects)
        {
            item.SetActive(false);
        }
        foreach (GameObject item in freeObjects)
        {
            item.SetActive(false);
        }
        foreach (GameObject item in skinsObjects)
        {
            item.SetActive(false);
        }
        foreach (GameObject item in upgradeObjects)
        {
            item.SetActive(false);
        }
        foreach(GameObject item in underlines)
        {
            item.SetActive(true);
        }
        underlines[0].SetActive(false);
    }
    /// <summary>
    /// Same pattern as SetActiveCoins, with the hearts group visible and underlines[1] hidden.
    /// </summary>
    public void SetActiveHearts()
    {
        foreach (GameObject item in coinsObjects)
        {
            item.SetActive(false);
        }
        foreach (GameObject item in heartsObjects)
        {
            item.SetActive(true);
        }
        foreach (GameObject item in freeObjects)
        {
            item.SetActive(false);
        }
        foreach (GameObject item in skinsObjects)
        {
            item.SetActive(false);
        }
        foreach (GameObject item in upgradeObjects)
        {
            item.SetActive(false);
        }
        foreach (GameObject item in underlines)
        {
            item.SetActive(true);
        }
        underlines[1].SetActive(false);
    }
    /// <summary>
    /// Same pattern, with the free group visible and underlines[2] hidden.
    /// </summary>
    public void SetActiveFree()
    {
        foreach (GameObject item in coinsObjects)
        {
            item.SetActive(false);
        }
        foreach (GameObject item in heartsObjects)
        {
            item.SetActive(false);
        }
        foreach (GameObject item in freeObjects)
        {
            item.SetActive(true);
        }
        foreach (GameObject item in skinsObjects)
        {
            item.SetActive(false);
        }
        foreach (GameObject item in upgradeObjects)
        {
            item.SetActive(false);
        }
        foreach (GameObject item in underlines)
        {
            item.SetActive(true);
        }
        underlines[2].SetActive(false);
    }
    /// <summary>
    /// Besides the usual tab switch, this hides every skin page and reopens page 0, so the skins
    /// tab always starts on its first page.
    /// </summary>
    public void SetActiveSkins()
    {
        foreach (GameObject item in coinsObjects)
        {
            item.SetActive(false);
        }
        foreach (GameObject item in heartsObjects)
        {
            item.SetActive(false);
        }
        foreach (GameObject item in freeObjects)
        {
            item.SetActive(false);
        }
        foreach (GameObject item in skinsObjects)
        {
            item.SetActive(true);
        }
        foreach (GameObject item in upgradeObjects)
        {
            item.SetActive(false);
        }
        foreach (GameObject item in skinsPanels)
        {
            item.SetActive(false);
        }

        skinsPanels[0].SetActive(true);
        currentSkinPanel = 0;

        foreach (GameObject item in underlines)
        {
            item.SetActive(true);
        }
        underlines[3].SetActive(false);
    }
    /// <summary>
    /// Same pattern, with the upgrades group visible and underlines[4] hidden.
    /// </summary>
    public void SetActiveUpgrades()
    {
        foreach (GameObject item in coinsObjects)
        {
            item.SetActive(false);
        }
        foreach (GameObject item in heartsObjects)
        {
            item.SetActive(false);
        }
        foreach (GameObject item in freeObjects)
        {
            item.SetActive(false);
        }
        foreach (GameObject item in skinsObjects)
        {
            item.SetActive(false);
        }
        foreach (GameObject item in upgradeObjects)
        {
            item.SetActive(true);
        }
        foreach (GameObject item in underlines)
        {
            item.SetActive(true);
        }
        underlines[4].SetActive(false);
    }

    /// <summary>
    /// Saves the new total at once; the coin label catches up on the next Update.
    /// </summary>
    public void AddCoins(int val)
    {
        logic._money += val;
        SaveManager.SaveCurrentMoneyCount(logic._money);
        print("AddCoins:"+val);
    }

    /// <summary>
    /// The price arrives as button text. If it exceeds the player's money, the not-enough-money
    /// window gets the shortfall: a price of 30 with 12 coins passes 18. Otherwise the skip window
    /// closes, the money is charged and saved, the UI is refreshed and the task numbered
    /// skipTaskNum is skipped. A price that fails to parse counts as 0.
    /// </summary>
    public void BuySkipTask(string price)
    {
        int intval = 0;
        int.TryParse(price, out intval);
        if (intval > Logic.main._money)
        {
            UIManager.instant.OpenEnoutMoneyWindow(intval - Logic.main._money);
        }
        else
        {
            UIManager.instant.CloseSkipTask();
            Logic.main._money -= intval;
            SaveManager.SaveCurrentMoneyCount(Logic.main._money);
            logic.UpdateUIData();
            Achivments.main.SkipTask(skipTaskNum);
        }
    }

    public void BuyHearts(string price)
    {
        int intval = 0;
        int.TryParse(price, out intval);
        // The price alone picks the pack: 1 coin buys 1 life, 4 buy 5, 15 buy 20 and 60 buy 100.
        // The money is then charged and saved; when the player cannot afford the price, the coins
        // tab opens instead.
        if (intval <= Logic.main._money)
        {
            SoundManager.main.PlayFlip(2);
            if (intval == 1)
            {
                LivesManager.main.AddLives(1);
            }
            if(intval == 4)
            {
                LivesManager.main.AddLives(5);
            }
            if(intval == 15)
            {
                LivesManager.main.AddLives(20);
            }
            if(intval == 60)
            {
                LivesManager.main.AddLives(100);
            }
            Logic.main._money -= intval;
            SaveManager.SaveCurrentMoneyCount(Logic.main._money);
        }
        else
        {
            SetActiveCoins();
            Debug.LogError("Not enouth COINS");
        }
    }

    /// <summary>
    /// The index selects both the skin and how it is paid for. Skins 1 and 7 need a minimum level
    /// and 20 collected items, skin 2 comes from friend invites, 601 buys skin 6 for 500 coins, and
    /// 3, 4, 5, 602 and 8 start store purchases.
    /// </summary>
    public void BuySkin(int index)
    {
        if (index == 1)
        {
            // Below level 4 only the level text pulses; at level 4 or above with fewer than 20
            // cherries, nothing happens.
            if (Achivments.main.currentLevel < 4)
            {
                StartCoroutine(ScaleLevelText(ammonLevelText));
            }else 
            if (cherriesNumber >= 20)
            {
                SetSkinAvailable(1);
                
                SPlayerPrefs.SetInt("SkinAmmon", 1);
                SPlayerPrefs.Save();
                
                // ChooseSkin succeeds here because SetSkinAvailable has just marked the skin as
                // available.
                ChooseSkin(1);
                SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_PLACEHOLDER");
                Analitics.infinario.Track("skin_bought", new Dictionary<string, string>() { { "skin", "ammon" } });

            }

        }
        else if (index == 2)
        {
            // The first press only logs in and a later press sends invites; the skin itself
            // unlocks in UpdateFriendsCount once 3 friends have been invited.
            if (!FacebookManager.Instance.IsLoggedIn)
                FacebookManager.Instance.Login();
            else
                FacebookManager.Instance.InviteFriends(null);
        }
        else if (index == 3)
        {

            Analitics.infinario.Track("buy_button_clicked", new Dictionary<string, string>() { { "skin", "groovy" } });
            if (GooglePlayInAppManager.isInited)
            {
                GooglePlayInAppManager.purchase("skin.groovy");
            }
            else GooglePlayInAppManager.init();
        }
        else if (index == 4)
        {
            Analitics.infinario.Track("buy_button_clicked", new Dictionary<string, string>() { { "skin", "speedy" } });
            if (GooglePlayInAppManager.isInited)
            {
                GooglePlayInAppManager.purchase("skin.speedy");
            }
            else GooglePlayInAppManager.init();
        }
        else if (index == 5)
        {
            Analitics.infinario.Track("buy_button_clicked", new Dictionary<string, string>() { { "skin", "sigmund" } });
            if (GooglePlayInAppManager.isInited)
            {
                GooglePlayInAppManager.purchase("skin.sigmund");
            }
            else GooglePlayInAppManager.init();
        }
        else if (index == 601)
        {
            Analitics.infinario.Track("buy_button_clicked", new Dictionary<string, string>() { { "skin", "space_coins" } });
            // Skin 6 costs a fixed 500 coins here, and money is deducted only after the skin is
            // unlocked and chosen.
            if (500 <= Logic.main._money)
            {
                SoundManager.main.PlayFlip(2);
                SetSkinAvailable(6);

                SPlayerPrefs.SetInt("SkinSpace", 1);
                SPlayerPrefs.Save();
            
                ChooseSkin(6);
                SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_PLACEHOLDER");
                Analitics.infinario.Track("skin_bought", new Dictionary<string, string>() { { "skin", "space_coins" } });
                Logic.main._money -= 500;
                SaveManager.SaveCurrentMoneyCount(Logic.main._money);
            }
            else
            {
                SetActiveCoins();
                Debug.LogError("Not enouth COINS");
            }
        }
        else if (index == 602)
        {
            Analitics.infinario.Track("buy_button_clicked", new Dictionary<string, string>() { { "skin", "space_money" } });

            if (GooglePlayInAppManager.isInited)
            {
                GooglePlayInAppManager.purchase("skin.space");
            }
             else GooglePlayInAppManager.init();
        }
        else if(index == 7)
        {
            // Same gating as skin 1, but it needs level 6 and 20 lighters.
            if (Achivments.main.currentLevel < 6)
            {
                StartCoroutine(ScaleLevelText(funnyLevelText));
            }
            else if(lightersNumber >= 20)
            {
                SetSkinAvailable(7);
                
                SPlayerPrefs.SetInt("SkinFunny", 1);
                SPlayerPrefs.Save();
            
                ChooseSkin(7);
                SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_PLACEHOLDER");

                Analitics.infinario.Track("skin_bought", new Dictionary<string, string>() { { "skin", "funny" } });

            }
        }
        else if (index == 8)
        {
            Analitics.infinario.Track("buy_button_clicked", new Dictionary<string, string>() { { "skin", "spesial_offer" } });
            if (GooglePlayInAppManager.isInited)
            {
                GooglePlayInAppManager.purchase("special.offer");
            }
            else GooglePlayInAppManager.init();
        }
    }

    /// <summary>
    /// Locked skins are ignored. Otherwise the old choice goes back to the available sprite, the
    /// new index is stored in SPlayerPrefs and gets the chosen sprite.
    /// </summary>
    public void ChooseSkin(int index)
    {
        if (skinAvailable[index])
        {
            skinsState[choosenSkin].sprite = availableSkinSprite;
            choosenSkin = index;
            SPlayerPrefs.SetInt("ChoosenSkinIndex", index);
            
            skinsState[index].sprite = choosenSkinSprite;
        }
    }

    /// <summary>
    /// Marks a skin as owned, shows its use button and hides its buy buttons. Index 3 hides
    /// buttons[2], index 6 hides both buttons[5] and buttons[6], and index 7 hides buttons[7]. Skin
    /// 0 has no buy button, so it returns early.
    /// </summary>
    private void SetSkinAvailable(int index)
    {
        skinAvailable[index] = true;
        skinsState[index].sprite = availableSkinSprite;
        useButtons[index].SetActive(true);
        if(index == 0)
        {
            return;
        }
        if (index < 6)
        {
            buttons[index-1].SetActive(false);
        }else if(index == 6)
        {
            buttons[5].SetActive(false);
            buttons[6].SetActive(false);
        }
        else
        {
            buttons[index].SetActive(false);
        }
    }

    /// <summary>
    /// Moves forward one page and wraps: with 3 panels, page 2 goes back to 0.
    /// </summary>
    public void NextSkin()
    {
        if (currentSkinPanel != skinsPanels.Length-1)
        {
            skinsPanels[currentSkinPanel].SetActive(false);
            currentSkinPanel++;
            skinsPanels[currentSkinPanel].SetActive(true);
        }
        else
        {
            skinsPanels[currentSkinPanel].SetActive(false);
            currentSkinPanel = 0;
            skinsPanels[currentSkinPanel].SetActive(true);
        }
    }

    /// <summary>
    /// Moves back one page and wraps: page 0 goes to the last page.
    /// </summary>
    public void PreviousSkin()
    {
        if(currentSkinPanel != 0)
        {
            skinsPanels[currentSkinPanel].SetActive(false);
            currentSkinPanel--;
            skinsPanels[currentSkinPanel].SetActive(true);
        }
        else
        {
            skinsPanels[currentSkinPanel].SetActive(false);
            currentSkinPanel = skinsPanels.Length - 1;
            skinsPanels[currentSkinPanel].SetActive(true);
        }
    }

    /// <summary>
    /// The type string picks the upgrade track and its price for the next level. A track already at
    /// MAX_LEVEL returns without any sound or charge, and an unknown type leaves the price at 0.
    /// </summary>
    public void BuyUpgrade(string upgradeType)
    {
        int price = 0;
        if (upgradeType == "blue_boots")
        {
            if(UpgradesManager.instance.blueBootsCurrent == UpgradesManager.MAX_LEVEL)
            {
                return;
            }
            price = blueBootsPrices[UpgradesManager.instance.blueBootsCurrent];
        }
        if (upgradeType == "red_boots")
        {
            if (UpgradesManager.instance.redBootsCurrent == UpgradesManager.MAX_LEVEL)
            {
                return;
            }
            price = redBootsPrices[UpgradesManager.instance.redBootsCurrent];
        }
        if (upgradeType == "coins")
        {
            if (UpgradesManager.instance.coinsCurrent == UpgradesManager.MAX_LEVEL)
            {
                return;
            }
            price = coinsPrices[UpgradesManager.instance.coinsCurrent];
        }
        if (upgradeType == "shield")
        {
            if (UpgradesManager.instance.shieldCurrent == UpgradesManager.MAX_LEVEL)
            {
                return;
            }
            price = shieldPrices[UpgradesManager.instance.shieldCurrent];
        }


        // Until the free-upgrade flag is set, any upgrade costs 0; the purchase below then sets
        // the flag.
        if (SPlayerPrefs.GetInt("free_upgrade_bought", 0) == 0)
        {
            price = 0;
        }

        // Example: with coinsPrices[2] at 300 and 250 money, a coins upgrade at level 2 is refused
        // and the coins tab opens.
        if (price <= Logic.main._money)
        {
            // Any purchase at price 0 uses up the free upgrade and hides the attention icons that
            // advertised it.
            if(price == 0)
            {
                SPlayerPrefs.SetInt("free_upgrade_bought", 1);
                SPlayerPrefs.Save();
                foreach(var icon in UIManager.instant.upgradesAttentions)
                {
                    icon.SetActive(false);
                }
            }
            SoundManager.main.PlayBuyUpgrade();

            // The level is raised before UpdateUpgradesUI so that the display shows the new level
            // and the next price.
            UpgradesManager.instance.Upgrade(upgradeType);
            UpdateUpgradesUI();
            Logic.main._money -= price;
            SaveManager.SaveCurrentMoneyCount(Logic.main._money);
        }
        else
        {
            SoundManager.main.PlayBuyDeny();
            SetActiveCoins();
            Debug.LogError("Not enouth COINS");
        }
    }

    /// <summary>
    /// Rebuilds the upgrade display from UpgradesManager levels. All segments are hidden first,
    /// then one segment is lit per level. With the ammon or funny skin the next red segment gets an
    /// extra image, and with ammon or speedy the next blue one does. Example: a red level of 2 with
    /// ammon lights segments 0 and 1 plus the extra at 2.
    /// </summary>
    void UpdateUpgradesUI()
    {
        //hide all upgrades images
        for(int i = 0; i < redBootsProgress.Length;i++)
        {
            redBootsProgress[i].SetActive(false);
            redBootsProgressExtra[i].SetActive(false);
            blueBootsProgress[i].SetActive(false);
            blueBootsProgressExtra[i].SetActive(false);
            coinsProgress[i].SetActive(false);
            shieldProgress[i].SetActive(false);
        }

        for (int i = 0; i < UpgradesManager.instance.redBootsCurrent; i++)
        {
            redBootsProgress[i].SetActive(true);
        }
        // Skipped at MAX_LEVEL, where there is no next segment to mark.
        if (UpgradesManager.instance.redBootsCurrent != UpgradesManager.MAX_LEVEL)
        {
            if (main.choosenSkin == (int)SkinsManager.Skins.ammon ||
                main.choosenSkin == (int)SkinsManager.Skins.funny)
            {
                redBootsProgressExtra[UpgradesManager.instance.redBootsCurrent].SetActive(true);
            }
        }

        for (int i = 0; i < UpgradesManager.instance.blueBootsCurrent; i++)
        {
            blueBootsProgress[i].SetActive(true);
        }
        if (UpgradesManager.instance.blueBootsCurrent != UpgradesManager.MAX_LEVEL)
        {
            if (main.choosenSkin == (int)SkinsManager.Skins.ammon ||
                main.choosenSkin == (int)SkinsManager.Skins.speedy)
            {
                blueBootsProgressExtra[UpgradesManager.instance.blueBootsCurrent].SetActive(true);
            }
        }

        for (int i = 0; i < UpgradesManager.instance.coinsCurrent; i++)
        {
            coinsProgress[i].SetActive(true);
        }

        for (int i = 0; i < UpgradesManager.instance.shieldCurrent; i++)
        {
            shieldProgress[i].SetActive(true);
        }

        // Each price label shows the cost of the next level, or "max" at the cap.
        if (UpgradesManager.instance.redBootsCurrent == UpgradesManager.MAX_LEVEL)
        {
            redBootsPricesText.text = "max";
        }
        else
        {
            redBootsPricesText.text = redBootsPrices[UpgradesManager.instance.redBootsCurrent].ToString();
        }

        if (UpgradesManager.instance.blueBootsCurrent == UpgradesManager.MAX_LEVEL)
        {
            blueBootsPricesText.text = "max";
        }
        else
        {
            blueBootsPricesText.text = blueBootsPrices[UpgradesManager.instance.blueBootsCurrent].ToString();
        }

        if (UpgradesManager.instance.coinsCurrent == UpgradesManager.MAX_LEVEL)
        {
            coinsPricesText.text = "max";
        }
        else
        {
            coinsPricesText.text = coinsPrices[UpgradesManager.instance.coinsCurrent].ToString();
        }

        if (UpgradesManager.instance.shieldCurrent == UpgradesManager.MAX_LEVEL)
        {
            shieldPricesText.text = "max";
        }
        else
        {
            shieldPricesText.text = shieldPrices[UpgradesManager.instance.shieldCurrent].ToString();
        }


        // Set last so that "free" replaces every price label until the free upgrade has been used.
        if (SPlayerPrefs.GetInt("free_upgrade_bought", 0) == 0)
        {
            redBootsPricesText.text = "free";
            blueBootsPricesText.text = "free";
            coinsPricesText.text = "free";
            shieldPricesText.text = "free";
        }
    }

    /// <summary>
    /// Each call adds one item of the named type and stores the new count; other type strings only
    /// refresh the labels.
    /// </summary>
    public void AddItem(string type)
    {
        if(type == "cherry")
        {
            cherriesNumber++;
            SPlayerPrefs.SetInt("cherries_number", cherriesNumber);
        }else if(type == "lighter")
        {
            lightersNumber++;
            SPlayerPrefs.SetInt("lighters_number", lightersNumber);
        }
        UpdateItemsNumbers();
    }

    public void UpdateItemsNumbers()
    {
        // The "/20" suffix matches the 20 items that BuySkin requires for skins 1 and 7.
        cherriesText.text = cherriesNumber.ToString()+"/20";
        lightersText.text = lightersNumber.ToString()+"/20";
    }

    /// <summary>
    /// Uses the same level thresholds as BuySkin (4 and 6), so each hint is visible only while its
    /// skin is level-locked.
    /// </summary>
    public void UpdateLevelsTexts()
    {
        if (Achivments.main.currentLevel >= 4)
        {
            ammonLevelText.SetActive(false);
        }
        else
        {
            ammonLevelText.SetActive(true);
        }
        if(Achivments.main.currentLevel >= 6)
        {
            funnyLevelText.SetActive(false);
        }
        else
        {
            funnyLevelText.SetActive(true);
        }
    }

    /// <summary>
    /// At 3 or more stored invites, skin 2 is unlocked and chosen once; the skinAvailable check
    /// stops later calls from repeating it. In that case the invite label is left as it was;
    /// otherwise it shows progress such as "2 / 3".
    /// </summary>
    public void UpdateFriendsCount()
    {
        int count = SPlayerPrefs.GetInt("invited_friends_count");

        if(count >= 3 && skinAvailable[2] == false)
        {
            SetSkinAvailable(2);

            SPlayerPrefs.SetInt("SkinFurer", 1);
            SPlayerPrefs.Save();
            
            ChooseSkin(2);
            SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById("ACHIEVEMENT_ID_PLACEHOLDER");

            Analitics.infinario.Track("skin_bought", new Dictionary<string, string>() { { "skin", "furer" } });
        }
        else
        {
            invitedFriendsText.text = count.ToString() + " / 3";
        }
    }

    /// <summary>
    /// Pulses a level hint when a locked skin is tapped. It returns at once unless the scale is
    /// exactly 1, so taps during a pulse do not stack. Each frame adds deltaTime up to 1.1 and then
    /// subtracts it back down, which at 60 fps takes about 6 frames each way, before snapping to 1.
    /// </summary>
    IEnumerator ScaleLevelText(GameObject text)
    {
        if (text.transform.localScale.x != 1) yield break;
        
        while(text.transform.localScale.x < 1.1f)
        {
            text.transform.localScale = new Vector3(text.transform.localScale.x + Time.deltaTime, text.transform.localScale.y + Time.deltaTime, 1f);
            
            yield return null;
        }
        while (text.transform.localScale.x > 1f)
        {
            text.transform.localScale = new Vector3(text.transform.localScale.x - Time.deltaTime, text.transform.localScale.y - Time.deltaTime, 1f);
            
            yield return null;
        }
        text.transform.localScale = new Vector3(1f, 1f, 1f);
    }

    /// <summary>
    /// Only records an analytics event; nothing is bought here.
    /// </summary>
    public void BuyFullVersion()
    {
        Analitics.infinario.Track("buy_full_version_clicked", new Dictionary<string, string>() { });
    }
}
