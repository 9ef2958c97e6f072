/*
 * Checks MainManger's jobs on a freshly loaded scene. The constructor sends console output to a
 * log per test, makes a video ready, zeroes the coin, web and swing prefs, and loads mission 0
 * with skin 0. Tests then call the manager's methods, advance game time with EngineHost.Run or
 * Frame, and read its fields, the prefs through Pref and the log through Ads. Waits are chosen
 * just short of a timer and just past it, so each check shows on which side of the threshold the
 * change falls.
 */
using System;
using System.IO;
using Invector.vCharacterController;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// One test a job, through the example's scene (mission 0: targets 4, 2, 2, 2). The engine and
// the prefs are static, so this one class runs its tests one at a time.
public class JobTests
{
    readonly StringWriter log = new StringWriter();
    readonly MainManger m;

    public JobTests()
    {
        Console.SetOut(log);
        AdsManagerCustom.instance.videoReady = true;
        PlayerPrefs.SetInt("Coins", 0);
        PlayerPrefs.SetInt("webAvailable", 0);
        PlayerPrefs.SetInt("swingAvailable", 0);
        m = GameScene.Load(0, 0);
    }

    /// <summary>
    /// Counts the "Ad: " lines written since this test began; for example, one interstitial and one
    /// rewarded video give 2.
    /// </summary>
    int Ads() { return log.ToString().Split("Ad: ").Length - 1; }
    static int Pref(string key) { return PlayerPrefs.GetInt(key); }

    [Fact]
    public void StartMission()
    {
        // These are set before loading so the test can see that loading mission 1 resets them.
        // Skin 1 gives BlackSuit, and Mission1Start puts the player at x = 100.
        Time.timeScale = 0;
        PlayerPrefs.SetInt("swingAvailable", 7);
        GameControl.driving = true;
        MainManger s = GameScene.Load(1, 1);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal("BlackSuit", s.playerBody.material.name);
        Assert.True(s.MissionObjects[1].activeSelf);
        Assert.Equal("7", s.swingAvail.text);
        Assert.False(GameControl.driving);
        Assert.Equal(100, s.Players.transform.position.x);
    }

    [Fact]
    public void CoinCounterAndThrowKey()
    {
        PlayerPrefs.SetInt("Coins", 70);
        EngineHost.Press(KeyCode.T);
        EngineHost.Frame();
        Assert.Equal("70", m.coinsText.text);
        Assert.Equal("throw", m.Players.GetComponent<Animator>().state);
    }

    [Fact]
    public void RopeUnlock()
    {
        // With the load's own frame, 479.9 s runs 30714 frames to 30715 / 64 = 479.92 s of game
        // time, and 0.2 s adds 13 frames to reach 480.125 s, so the rope must unlock between the
        // two checks.
        EngineHost.Run(479.9);
        Assert.False(m.throwRope.interactable);
        EngineHost.Run(0.2);
        Assert.True(m.throwRope.interactable);
        Assert.True(m.throwRope.GetComponent<UnityEngine.UI.Image>().color.a >= 1);
    }

    [Fact]
    public void ControlGroups()
    {
        m.JumpHide();
        m.StartCoroutine(m.JumpShow());
        // 80 frames, 1.25 s, must leave the second jump button hidden; 7 more frames, about 0.11
        // s, must bring it back.
        EngineHost.Run(1.25);
        Assert.False(m.jumpHide[1].activeSelf);
        EngineHost.Run(0.1);
        Assert.True(m.jumpHide[1].activeSelf);
        m.ManagePistolButtons(true);
        Assert.True(m.pistolBtns[1].activeSelf);
    }

    [Fact]
    public void ThrowWeb()
    {
        PlayerPrefs.SetInt("webAvailable", 2);
        // Starting from 2 charges, one throw leaves 1; the third call, with none left, must show
        // getWebPanel.
        m.ThrowWebFunc();
        Assert.Equal("throw", m.Players.GetComponent<Animator>().state);
        Assert.Equal("1", m.webAvail.text);
        m.ThrowWebFunc();
        m.ThrowWebFunc();
        Assert.True(m.getWebPanel.activeSelf);
    }

    [Fact]
    public void PauseHoldsTimersAndResume()
    {
        // Pausing at about 479 s must hold the rope timer: 10 s of frames leave the rope locked,
        // and only 1.1 s after Resume passes 480 s. Pausing shows one ad.
        EngineHost.Run(479);
        m.Pause();
        Assert.True(m.PausePanel.activeSelf);
        Assert.Equal(1, Ads());
        EngineHost.Run(10);
        Assert.False(m.throwRope.interactable);
        m.Resume();
        Assert.False(m.PausePanel.activeSelf);
        EngineHost.Run(1.1);
        Assert.True(m.throwRope.interactable);
    }

    [Fact]
    public void LeaveTheMission()
    {
        m.Restart();
        // Compares through MonoBehaviour's ==, so a manager whose scene has ended counts as null.
        // Each exit therefore needs a fresh Load, and the three exits show three ads in all.
        Assert.True(m == null);
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        GameScene.Load(0, 0).Home();
        Assert.Equal("MAINMENU", SceneManager.GetActiveScene().name);
        MainManger.isNext = false;
        GameScene.Load(0, 0).Next();
        Assert.Equal("MAINMENU", SceneManager.GetActiveScene().name);
        Assert.True(MainManger.isNext);
        Assert.Equal(3, Ads());
    }

    [Fact]
    public void EnemyKilledCountsUpToTheTarget()
    {
        // The first kill must show the second gangster and fill the slider to 1 of 2 = 0.5. A
        // third kill past the target of 2 must leave the count at 2, with 150 coins in all.
        m.EnemyKilled();
        Assert.True(m.missions[0].gangsters[1].activeSelf);
        Assert.Equal(0.5f, m.statsSliders.gangsterSlider.fillAmount);
        m.EnemyKilled();
        m.EnemyKilled();
        Assert.Equal(150, Pref("Coins"));
        Assert.Equal(2, m.gangstersKilled);
    }

    [Fact]
    public void CivilianPenaltyFailsOnlyBelowZero()
    {
        // The first penalty on 50 coins must leave 0, which is not yet a failure; the second must
        // show the failed panel within 4.1 s.
        PlayerPrefs.SetInt("Coins", 50);
        m.penaltyApplied();
        Assert.True(m.penaltyText.activeSelf);
        Assert.Equal(0, Pref("Coins"));
        EngineHost.Run(5);
        Assert.False(m.failedPanel.activeSelf);
        m.penaltyApplied();
        EngineHost.Run(4.1);
        Assert.True(m.failedPanel.activeSelf);
    }

    [Fact]
    public void MissionProgressMilestonesAndBoss()
    {
        // 4 cars and 2 bikes are 6 of the 4 + 2 + 2 + 2 = 10 targets, which is 60 %.
        m.carsDestroyed = 4;
        m.bikesDestroyed = 2;
        m.UpdateStats();
        Assert.Equal("60 %", m.progressTextNew.text);
        Assert.Equal(0.6f, m.statsSliders.progressSlider.fillAmount);
        // From 0 to 60 % only the 3 % milestone starts; 30 % and 50 % follow on later calls.
        for (int milestone = 0; milestone < 3; milestone++)
        {
            // Each milestone panel must appear 1.9 to 2.1 s after UpdateStats and hold time at
            // 1e-6 until closeProgress.
            EngineHost.Run(1.9);
            Assert.False(m.progressPanel.activeSelf);
            EngineHost.Run(0.2);
            Assert.True(m.progressPanel.activeSelf);
            Assert.Equal(1e-6f, Time.timeScale);
            m.closeProgress();
            Assert.Equal(1, Time.timeScale);
            m.UpdateStats();
        }
        EngineHost.Run(3);
        Assert.False(m.progressPanel.activeSelf);
        Assert.Equal(3, Ads());
        // 9 of 10 targets must not bring out the boss; the 10th must.
        m.civiliansKilled = 2;
        m.gangstersKilled = 1;
        m.UpdateStats();
        Assert.False(m.missions[0].Boss.activeSelf);
        m.gangstersKilled = 2;
        m.UpdateStats();
        Assert.True(m.missions[0].Boss.activeSelf);
    }

    [Fact]
    public void MissionCompleted()
    {
        // From 0 coins, completing must give 5000 coins and show the panel 2.9 to 3.1 s later.
        // TutorialCompleted on a fresh scene must show it at once, with time stopped.
        m.LevelCompleted();
        Assert.Equal(5000, Pref("Coins"));
        EngineHost.Run(2.9);
        Assert.False(m.completedPanel.activeSelf);
        EngineHost.Run(0.2);
        Assert.True(m.completedPanel.activeSelf);
        GameScene.Load(0, 0).TutorialCompleted();
        Assert.True(GameScene.manager.completedPanel.activeSelf);
        Assert.True(Time.timeScale < 1e-6f);
        Assert.Equal(2, Ads());
    }

    [Fact]
    public void MissionFailed()
    {
        // The failed panel must appear between 3.9 and 4.1 s, with one ad.
        m.Failed();
        EngineHost.Run(3.9);
        Assert.False(m.failedPanel.activeSelf);
        EngineHost.Run(0.2);
        Assert.True(m.failedPanel.activeSelf);
        Assert.Equal(1, Ads());
    }

    [Fact]
    public void RewardForAVideo()
    {
        // From 0 charges and 100 health, the rewards must give 10 webs, 10 swings and 250 more
        // health. An unknown type still shows the reward panel. With no video ready, the no-video
        // panel shows instead.
        m.WatchVideoAd("web");
        m.WatchVideoAd("swing");
        m.WatchVideoAd("health");
        Assert.Equal("10", m.webAvail.text);
        Assert.Equal("10", m.swingAvail.text);
        Assert.Equal(350, m.Players.GetComponent<vThirdPersonController>().currentHealth);
        m.rewarded.SetActive(false);
        m.WatchVideoAd("unknown");
        Assert.True(m.rewarded.activeSelf);
        m.rewarded.SetActive(false);
        AdsManagerCustom.instance.videoReady = false;
        m.WatchVideoAd("web");
        Assert.True(m.noVideoPanel.activeSelf);
        Assert.False(m.rewarded.activeSelf);
    }

    [Fact]
    public void BuyAPowerAtItsPriceOnly()
    {
        // 500 coins buy 10 web charges and leave 0. 499 coins must not buy health and leave the
        // coins as they were.
        PlayerPrefs.SetInt("Coins", 500);
        m.purchasePowerByCoins("web");
        Assert.Equal("10", m.webAvail.text);
        Assert.Equal(0, Pref("Coins"));
        PlayerPrefs.SetInt("Coins", 499);
        m.purchasePowerByCoins("health");
        Assert.True(m.insufficientCash.activeSelf);
        Assert.Equal(499, Pref("Coins"));
    }

    [Fact]
    public void BuyTheRPGAtItsPriceOnly()
    {
        // 299 coins must not buy the RPG priced at 300; 300 coins must buy it and leave 0.
        PlayerPrefs.SetString("RPGPurchased", "false");
        PlayerPrefs.SetInt("Coins", 299);
        m.purchaseRPG(300);
        Assert.True(m.insufficientCash.activeSelf);
        Assert.Equal("false", PlayerPrefs.GetString("RPGPurchased"));
        PlayerPrefs.SetInt("Coins", 300);
        m.purchaseRPG(300);
        Assert.Equal("true", PlayerPrefs.GetString("RPGPurchased"));
        Assert.Equal(0, Pref("Coins"));
    }

    [Fact]
    public void QuitTopsUpChargesOf10OrLess()
    {
        PlayerPrefs.SetInt("webAvailable", 3);
        PlayerPrefs.SetInt("swingAvailable", 25);
        // Quit writes the prefs file: web at 3 must be raised to 10, and swing at 25 must stay as
        // it is.
        Application.Quit();
        string saved = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt"));
        Assert.Contains("webAvailable=10", saved);
        Assert.Contains("swingAvailable=25", saved);
    }

    [Fact]
    public void OtherGames()
    {
        // Each call must open its store page through OpenURL, which writes the address to the log.
        m.counterAttack();
        m.frogSuperHero();
        Assert.Contains("URL: https://play.google.com/store/apps/details?id=com.bridavel.stickman", log.ToString());
        Assert.Contains("frog.superhero.games", log.ToString());
    }
}
