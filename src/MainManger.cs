/*
 * Runs one mission scene: it applies the chosen player material, activates the selected mission's
 * objects and moves the player to that mission's start point. Kill and destroy counters are filled
 * by callers and turned into slider fills and a percentage in UpdateStats, which also shows
 * progress milestones and activates the mission boss once every target is met. Coins, web and
 * swing counts live in PlayerPrefs rather than in fields, so every purchase, reward and penalty
 * reads and writes them there. Pause, completion, failure and progress panels nearly freeze play
 * by setting Time.timeScale to a tiny positive value, and most of them also request an
 * interstitial ad.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;

public class MainManger : MonoBehaviour
{
    public GameObject Players, PausePanel, completedPanel, failedPanel, noVideoPanel, insufficientCash, rewarded, objectivePanel, progressPanel, weaponsBg, rpgPurchase, kickCarBtn, getSwingPanel, getWebPanel;
    public static bool isNext;
    
    /// <summary>
    /// Static access point; only the first instance to reach Awake is stored, and later instances
    /// leave it unchanged.
    /// </summary>
    public static MainManger Instance;
    public Text progressText, progressTextNew;
    public Text swingAvail, webAvail, coinsText;
    public Material destroyedMaterial;
    [Space(10)]
    [Header("Players Selection")]
    public SkinnedMeshRenderer playerBody;
    public Material[] playerMats;
    [Space(10)]
    [Header("Web Parameters")]
    public Button webThrowBtn;
    public GameObject[] ropeHide;
    public GameObject[] swingHide;
    public GameObject[] jumpHide;
    public GameObject[] pistolBtns;
    public AudioSource explosion;
    public AudioSource hit;
    public AudioSource pull;
    public AudioSource spiderWeb;
    [Space(10)]
    [Header("Mission Parameters")]
    public Mission[] missions;
    public GameObject[] MissionObjects;
    public StatsSliders statsSliders;
    public GameObject penaltyText, coinsAwarded;

    [HideInInspector]
    public int carsDestroyed, bikesDestroyed, civiliansKilled, gangstersKilled;
    /// <summary>
    /// missionIndex is copied from MainMenuHandler.missionNum in Awake and indexes both missions
    /// and MissionObjects, so both arrays must be ordered alike.
    /// </summary>
    private int missionIndex, enemyKilled;
    private bool called;
    public Button throwRope;
    public GameObject savingGirl;
    public GameObject savingGirlPrefab;
    private float percentage;
    /// <summary>
    /// One-shot flags, so each progress milestone opens the panel at most once per scene load.
    /// </summary>
    private bool isThree, isTen, isThirty, isFifty, isEighty;

    private void Awake()
    {
        Time.timeScale = 1;
        if(Instance == null)
        {
            Instance = this;
        }
        // Both indexes come from static values set before this scene loads; an index past the
        // array end throws here.
        playerBody.material = playerMats[PlayerSelection.playerIndex];
        MissionObjects[MainMenuHandler.missionNum].SetActive(true);
        missionIndex = MainMenuHandler.missionNum;
        UpdateSwing_Web();
        GameControl.driving = false;
        // The rope button is enabled after 480 seconds of play time. Invoke follows
        // Time.timeScale, so freezes delay it.
        Invoke("EnableRopeBtn", 480f);
    }

    private void Start()
    {
        // Runs in Start so missionIndex, set in Awake, is already valid.
        Players.transform.position = missions[missionIndex].playerPosition.position;
    }

    void Update()
    {
        // The T key plays the throw animation directly, with no web count check or decrement.
        if (Input.GetKeyDown(KeyCode.T))
        {
            Players.GetComponent<Animator>().Play("throw");
        }
        // Coins are re-read every frame, so any PlayerPrefs change appears on the next frame.
        coinsText.text = PlayerPrefs.GetInt("Coins").ToString("F0");
    }

    void EnableRopeBtn()
    {
        throwRope.interactable = true;
        Image img = throwRope.GetComponent<Image>();
        Color imgColor = img.color;
        imgColor.a = 255;
        img.color = imgColor;
    }

    public void JumpHide()
    {
        for (int a = 0; a < jumpHide.Length; a++)
        {
            jumpHide[a].SetActive(false);
        }
    }

    /// <summary>
    /// Callers must run this through StartCoroutine; the 1.3 second wait uses scaled time.
    /// </summary>
    public IEnumerator JumpShow()
    {
        yield return new WaitForSeconds(1.3f);
        for (int a = 0; a < jumpHide.Length; a++)
        {
            jumpHide[a].SetActive(true);
        }
    }

    public void ManagePistolButtons(bool val)
    {
        for (int a = 0; a < pistolBtns.Length; a++)
        {
            pistolBtns[a].SetActive(val);
        }
    }

    public void ThrowWebFunc()
    {
        // A count of zero or below opens the panel for getting more webs instead of throwing.
        if (PlayerPrefs.GetInt("webAvailable") > 0)
        {
            Players.GetComponent<Animator>().Play("throw");
            PlayerPrefs.SetInt("webAvailable", PlayerPrefs.GetInt("webAvailable") - 1);
            MainManger.Instance.UpdateSwing_Web();
        }
        else
        {
            getWebPanel.SetActive(true);
        }
    }

    public void Pause()
    {
        // A tiny positive scale almost stops gameplay and scaled timers; Resume sets it back to 1.
        Time.timeScale = 0.00000000001f;
        PausePanel.SetActive(true);
        AdsManagerCustom.instance.ShowUnityInterstitialAd();
    }

    public void Resume()
    {
        Time.timeScale = 1;
        PausePanel.SetActive(false);

    }

    public void Restart()
    {
        // LoadScene completes on a later frame, so the ad call below still runs on this instance.
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
        AdsManagerCustom.instance.showAdmobInterstitial();
    }

    public void Home()
    {
        SceneManager.LoadScene("MAINMENU");
        AdsManagerCustom.instance.showAdmobInterstitial();
    }

    public void Next()
    {
        // Static, so the flag survives the scene load for the main menu to read.
        isNext = true;
        SceneManager.LoadScene("MAINMENU");
        AdsManagerCustom.instance.showAdmobInterstitial();
    }

    public void EnemyKilled()
    {
        print("Enemy Killed");
        IncrementScore(50);
        // Caps the count at the mission target. With a target of 3 and 1 kill so far, this makes
        // it 2, and gangsters[2] is activated below as the next enemy.
        if (gangstersKilled < missions[missionIndex].gangstersToKill)
        {
            gangstersKilled++;
        }
        UpdateStats();
        if (gangstersKilled < missions[missionIndex].gangstersToKill)
        {
            missions[missionIndex].gangsters[gangstersKilled].SetActive(true);
        }
    }

    public void penaltyApplied()
    {
        print("civilian Killed");
        DecrementScore();
    }

    public void IncrementScore(int score)
    {
        PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins") + score);
        coinsAwarded.SetActive(true);
    }

    public void DecrementScore()
    {
        penaltyText.SetActive(true);
        // Each penalty costs 50 coins; dropping below zero fails the level after the delay in
        // failWait.
        PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins") - 50);
        if (PlayerPrefs.GetInt("Coins") < 0)
        {
            Failed();
        }
    }

    public void IncrementSwing(int num)
    {
        // Adds to the stored count and then refreshes both labels so the HUD matches PlayerPrefs.
        PlayerPrefs.SetInt("swingAvailable", PlayerPrefs.GetInt("swingAvailable") + num);
        UpdateSwing_Web();
    }

    public void IncrementWeb(int num)
    {
        PlayerPrefs.SetInt("webAvailable", PlayerPrefs.GetInt("webAvailable") + num);
        UpdateSwing_Web();
    }

    public void UpdateSwing_Web()
    {
        swingAvail.text = PlayerPrefs.GetInt("swingAvailable").ToString("F0");
        webAvail.text = PlayerPrefs.GetInt("webAvailable").ToString("F0");
    }


    public void LevelCompleted()
    {
        StartCoroutine(Completed());
    }

    public void TutorialCompleted()
    {
        Time.timeScale = 0.0000000001f;
        completedPanel.SetActive(true);
        AdsManagerCustom.instance.ShowUnityInterstitialAd();
    }

    IEnumerator Completed()
    {
        // The 5000 coins are granted at once, while the panel appears 3 seconds of scaled time
        // later.
        IncrementScore(5000);
        yield return new WaitForSeconds(3f);
        completedPanel.SetActive(true);
        AdsManagerCustom.instance.ShowUnityInterstitialAd();
    }

    public void Failed()
    {
        StartCoroutine(failWait());
    }

    IEnumerator failWait()
    {
        yield return new WaitForSeconds(4f);
        failedPanel.SetActive(true);
        AdsManagerCustom.instance.ShowUnityInterstitialAd();
    }

    public void UpdateStats()
    {
        statsSliders.carsSlider.fillAmount = (float)carsDestroyed / missions[missionIndex].carsToDestroy;
        statsSliders.bikesSlider.fillAmount = (float)bikesDestroyed / missions[missionIndex].bikesToDestroy;
        statsSliders.civiliansSlider.fillAmount = (float)civiliansKilled / missions[missionIndex].civiliansToKill;
        statsSliders.gangsterSlider.fillAmount = (float)gangstersKilled / missions[missionIndex].gangstersToKill;

        // Overall progress is total done over total required. With targets 5, 5, 5, 5 and one car
        // destroyed, fill is 1/20 = 0.05, so percentage is 5 and the 3 percent milestone fires.
        statsSliders.progressSlider.fillAmount = (float)(carsDestroyed + bikesDestroyed + civiliansKilled + gangstersKilled) / (missions[missionIndex].carsToDestroy + missions[missionIndex].bikesToDestroy + missions[missionIndex].civiliansToKill + missions[missionIndex].gangstersToKill);
        percentage = statsSliders.progressSlider.fillAmount * 100;
        progressText.text = percentage.ToString("F0") + " %";
        progressTextNew.text = percentage.ToString("F0") + " %";
        // The else-if chain fires at most one milestone per call, so a jump from 0 to 55 percent
        // shows only the 3 percent one now and the rest on later calls.
        if (percentage >= 3 && isThree == false)
        {
            // Invoke follows Time.timeScale, so the 2 second delay stretches while play is frozen.
            Invoke("showProgress", 2f);
            isThree = true;
        }
        else if (percentage >= 30 && isThirty == false)
        {
            Invoke("showProgress", 2f);
            isThirty = true;
        }
        else if (percentage >= 50 && isFifty == false)
        {
            Invoke("showProgress", 2f);
            isFifty = true;
        }
        else if (percentage >= 80 && isEighty == false)
        {
            Invoke("showProgress", 2f);
            isEighty = true;
        }
        // The boss is activated on every call once all four counters reach their targets.
        if (
            carsDestroyed >= missions[missionIndex].carsToDestroy
            && bikesDestroyed >= missions[missionIndex].bikesToDestroy
            && civiliansKilled >= missions[missionIndex].civiliansToKill
            && gangstersKilled >= missions[missionIndex].gangstersToKill)
        {
            missions[missionIndex].Boss.SetActive(true);
        }
    }

    void showProgress()
    {
        progressPanel.SetActive(true);
        // Freezes play until closeProgress resets the time scale to 1.
        Time.timeScale = 0.000001f;
    }

    public void closeProgress()
    {
        Time.timeScale = 1;
        progressPanel.SetActive(false);
        AdsManagerCustom.instance.ShowUnityInterstitialAd();
    }

    public void WatchVideoAd(string name)
    {
        // The lambda captures name, so the matching reward is applied only when the ad manager
        // runs the callback; a false return shows the no-video panel instead.
        if (!AdsManagerCustom.instance.ShowUnityAds_RewardedVideo(() => {
            videoReward(name);
        }))
        {
            noVideoPanel.SetActive(true);
        }
    }

    void videoReward(string name)
    {
        print("rewarded");
        if (name.Equals("web"))
        {
            IncrementWeb(10);
        }
        else if (name.Equals("swing"))
        {
            IncrementSwing(10);
        }
        else if (name.Equals("health"))
        {
            // Adds 250 to current health.
            Players.GetComponent<Invector.vCharacterController.vThirdPersonController>().currentHealth += 250;
        }
        rewarded.SetActive(true);
    }

    public void purchasePowerByCoins(string name)
    {
        // Every power costs 500 coins, and the coins are deducted after the reward is applied.
        if (PlayerPrefs.GetInt("Coins") >= 500)
        {
            if (name.Equals("web"))
            {
                IncrementWeb(10);
            }
            else if (name.Equals("swing"))
            {
                IncrementSwing(10);
            }
            else if (name.Equals("health"))
            {
                Players.GetComponent<Invector.vCharacterController.vThirdPersonController>().currentHealth += 250;
            }
            rewarded.SetActive(true);
            PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins") - 500);
        }
        else {
            insufficientCash.SetActive(true);
        }
    }

    public void purchaseRPG(int price)
    {
        if (PlayerPrefs.GetInt("Coins") >= price)
        {
            // Ownership is stored as the string "true" under RPGPurchased.
            PlayerPrefs.SetString("RPGPurchased", "true");
            rewarded.SetActive(true);
            PlayerPrefs.SetInt("Coins", PlayerPrefs.GetInt("Coins") - price);
        }
        else {
            insufficientCash.SetActive(true);
        }
    }

    void OnApplicationQuit()
    {
        // On quit, stored web and swing counts at or below 10 are set to 10, so the next session
        // starts with at least that many.
        if (PlayerPrefs.GetInt("webAvailable") <= 10)
        {
            PlayerPrefs.SetInt("webAvailable", 10);
        }
        if (PlayerPrefs.GetInt("swingAvailable") <= 10)
        {
            PlayerPrefs.SetInt("swingAvailable", 10);
        }
    }

    public void counterAttack(){
        // Opens a store listing in the platform's browser or store app.
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.bridavel.stickman.speed.hero.crime.simulator");
    }

    public void frogSuperHero(){
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.bridavel.frog.superhero.games");
    }
}
