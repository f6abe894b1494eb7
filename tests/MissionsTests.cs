/*
 * Tests missions, mission skips, the map and oil screens and the free gift by driving the game
 * through Host and checking GameManager, MissionManagerV2, PlayerPrefs and the fields of the open
 * screens. StartRun begins a run, Tap presses and releases a key with waits in between, Pause taps
 * Escape and returns the pause modal, and Kill and NextRun make the kills and run ends that
 * missions count. SetDateAgo writes a stored date in the past so that timed rules (gift interval,
 * mission regeneration) can be crossed without waiting. Mission indexes 0 to 2 follow the first
 * set of the table described in the summary.
 */
using System.Linq;
using AppStore;
using Example;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using Xunit;

/// <summary>
/// Pause, skips, missions, maps, oil shop and free gift, and the rules behind them.
/// The first missions are the table's first set: any 3 cars (difficulty 0), 3 Death Buggies (1),
/// 10 cars in one run (2).
/// </summary>
public class MissionsTests : GameTest
{
    static GameManager Game { get { return GameManager.Instance; } }
    static MissionManagerV2 Missions { get { return MissionManagerV2.Instance; } }
    static GameScreens Current { get { return ScreenManager.Instance.currentScreen.screenType; } }

    static void StartRun()
    {
        Host.Click("InGameScreen.StartGame");
        Host.Wait(0.5f);
    }

    /// <summary>
    /// The waits give the game frames in which to see the key go down and then come up before the
    /// next step.
    /// </summary>
    static void Tap(KeyCode key)
    {
        Host.Press(key);
        Host.Wait(0.1f);
        Host.Release(key);
        Host.Wait(0.1f);
    }

    static ModalPause Pause()
    {
        Tap(KeyCode.Escape);
        // Gives null if the tap did not open a pause modal.
        return Object.FindObjectOfType<ModalPause>();
    }

    /// <summary>
    /// Spawns n cars of a type as the spawners do and destroys each.
    /// </summary>
    static void Kill(EnemyManager.Enemy type, int n)
    {
        for (int k = 0; k < n; k++)
        {
            // Each car is placed 25 units further along x: for k = 0, 1, 2 the x values are 30, 55
            // and 80.
            EnemyManager.Instance.InstantiateEnemy(type, new Vector3(30.0f + 25.0f * k, 0.5f, 30.0f), Quaternion.identity);
            // First picks a live car of the requested type, so a car destroyed in an earlier pass
            // is never hit twice; it throws if none is found.
            Object.FindObjectsOfType<EnemyCar>().First(c => c.carId == type && !c.IsDead).AddDamage(100000);
        }
        Host.Wait(0.1f);
    }

    /// <summary>
    /// Wasted, Result, Restart: a new run is started.
    /// </summary>
    static void NextRun()
    {
        Host.Click("InGameScreen.TriggerWasted");
        Host.Wait(5.0f);
        Host.Click("ResultScreen.RestartButton");
        Host.Wait(0.5f);
        StartRun();
    }

    static void SetDateAgo(string key, double seconds)
    {
        // Stores the time as DateTime ticks in string form: with seconds = 60 the value is one
        // minute before now in UTC. The wait gives the game a frame to act on the new date.
        PlayerPrefs.SetString(key, System.DateTime.UtcNow.AddSeconds(-seconds).Ticks.ToString());
        Host.Wait(0.1f);
    }

    [Fact]
    public void PauseShowsMissionsAndEscapeResumes()
    {
        StartRun();
        // The shake and the cash animation are started before pausing so that the checks after
        // resuming can show both are reset.
        CameraScript.Instance.CameraShake();
        Host.Wait(0.5f);
        InGameScreen.Instance.EnlargeCashAnim();
        var pause = Pause();

        Assert.NotNull(pause);
        Assert.Equal(0.0f, Time.timeScale);
        Assert.Equal(0.0f, AudioListener.volume);
        // The mission text ends with three spaces and no count, as the count is shown in its own
        // field; the start menu adds the count after those spaces.
        Assert.Equal("DESTROY 3 CARS   ", pause.missionsText[0].text);
        Assert.Equal("0/3", pause.missionsCounter[0].text);
        Assert.Equal("100", pause.missionsPrize[1].text);
        // Mission icons are picked by enemy type: mission 1 counts Death Buggies, so it shows that
        // type's sprite.
        Assert.Same(Missions.missionSprites[(int)EnemyManager.Enemy.DeathBuggy], pause.missionsIconsImg[1].sprite);
        Assert.False(pause.missionsCompletedImg[0].enabled);
        Assert.True(pause.missionsSkipBtn[2].interactable);

        Tap(KeyCode.Escape);

        Assert.False(Object.FindObjectOfType<ModalPause>());
        Assert.Equal(1.0f, Time.timeScale);
        Assert.Equal(1.0f, AudioListener.volume);
        Assert.Equal(GameManager.GameStatus.During, GameManager.gameStatus);
        Assert.Equal(0.0f, CameraScript.Instance.cameraShakeAmount);
        Assert.Equal(Vector3.one, InGameScreen.Instance.cashRectTransform.localScale);
    }

    [Fact]
    public void SkipByVideoOnlyWhenReadyAndOncePerRun()
    {
        StartRun();
        // With no cash the pay button stays off, and watching is only offered once an ad reports
        // ready through the test answers.
        Game.playerCash = 0;
        var pause = Pause();

        Host.Click("ModalPause.OpenSkipModal", 1);
        Assert.True(pause.modalSkip.activeSelf);
        Assert.Equal("100", pause.costToSkipTxt.text);
        Assert.False(pause.skipModalPayBtn.interactable);
        Assert.False(pause.skipModalWatchBtn.interactable);

        Advertisement.SetTestAnswers(true, ShowResult.Finished);
        Host.Click("ModalPause.OpenSkipModal", 1);
        Assert.True(pause.skipModalWatchBtn.interactable);
        Host.Click("ModalPause.SkipWatchingVideo");
        Host.Wait(0.1f);

        Assert.True(Missions.GetMissionStatus(1).Completed);
        Assert.True(pause.missionsCompletedImg[1].enabled);
        Assert.False(pause.modalSkip.activeSelf);
        // A skip by video pays no prize, as cash stays at 0, and after one skip every skip button
        // is off for the rest of the run.
        Assert.Equal(0, Game.playerCash);
        Assert.All(pause.missionsSkipBtn, b => Assert.False(b.interactable));
        var skipped = Analytics.Events.Last(e => e.Item1 == "MissionSkipped").Item2;
        Assert.Equal(true, skipped["watchedVideo"]);
    }

    [Fact]
    public void DestroyedCarsCompleteAMissionThatPaysAndStartMenuShowsIt()
    {
        StartRun();
        int cash = Game.playerCash;

        Kill(EnemyManager.Enemy.CommonA, 3);

        var status = Missions.GetMissionStatus(0);
        Assert.True(status.Completed);
        Assert.Equal(3, status.CurrentAmount);
        // Three kills complete mission 0, which pays 50 and adds one to the lasting
        // TotalMissionsCompleted count.
        Assert.Equal(cash + 50, Game.playerCash);
        Assert.Equal(1, PlayerPrefs.GetInt("TotalMissionsCompleted"));
        var pause = Pause();
        Assert.True(pause.missionsCompletedImg[0].enabled);
        // The same kills also count toward mission 2, ten cars in one run, which reads 3/10.
        Assert.Equal("3/10", pause.missionsCounter[2].text);
        Assert.False(pause.modalSoon.activeSelf);
        Tap(KeyCode.Escape);

        NextRun();

        var start = StartMissionsManager.Instance;
        // The start menu shows the counts after NextRun, so progress on mission 0 lasts from one
        // run to the next.
        Assert.Equal("DESTROY 3 CARS   3/3", start.missionsText[0].text);
        Assert.Equal("DESTROY 3 DEATH BUGGIES   0/3", start.missionsText[1].text);
    }

    [Fact]
    public void MapSnapsAndPlayStartsANewRunOnIt()
    {
        // The panel snaps to the map nearest its place: Winter first, Desert after a drag.
        foreach (GameManager.GameScene scene in new[] { GameManager.GameScene.Winter, GameManager.GameScene.Desert })
        {
            Host.Click("InGameScreen.OpenMapScreen");
            Host.Wait(0.2f);
            var map = Object.FindObjectOfType<MapScreen>();
            var data = map.Maps.First(m => m.Scene == scene);
            if (scene == GameManager.GameScene.Desert)
            {
                Host.Run("drag -400");
            }
            Host.Wait(1.5f);

            // The panel's y divided by a quarter of the map size must be 1 for Winter and -1 for
            // Desert after the drag of -400, to two decimal places.
            Assert.Equal(scene == GameManager.GameScene.Winter ? 1 : -1, map.Panel.anchoredPosition.y / (map.Size / 4.0f), 2);
            Assert.Equal(data.Name, map.MapName.text);
            Assert.Equal(data.Description, map.MapDescription.text);
            Assert.Equal(!data.Locked, map.PlayButton.gameObject.activeSelf);

            Host.Click("MapScreen.ButtonPressed");
            Host.Wait(0.5f);

            Assert.Equal(scene, GameManager.LoadedGameScene);
            GameObject root = Game.sceneRoots[(int)scene];
            // Playing a map leaves exactly one scene root active, puts the spawn points under it,
            // and turns on the snowstorm only for Winter and the sandstorm only otherwise.
            Assert.Single(Game.sceneRoots, r => r != null && r.activeSelf);
            Assert.True(root.activeSelf && SpawnPoints.Instance.transform.IsChildOf(root.transform));
            bool winter = scene == GameManager.GameScene.Winter;
            Assert.True(CameraScript.Instance.Snowstorm.enabled == winter && CameraScript.Instance.Sandstorm.enabled == !winter);
            Assert.Equal(GameScreens.InGame, Current);
            Assert.Equal(GameManager.GameStatus.Start, GameManager.gameStatus);
        }

        Host.Click("InGameScreen.OpenMapScreen");
        Host.Wait(0.2f);
        Tap(KeyCode.Escape);
        Assert.Equal(GameScreens.InGame, Current);
    }

    [Fact]
    public void OilShopPricesAndOnlyAPaidPurchaseCredits()
    {
        Host.Click("InGameScreen.OpenCarsScreen");
        Host.Wait(0.2f);
        Host.Click("ShopScreen.OilButton");
        Host.Wait(0.2f);
        var oil = Object.FindObjectOfType<OilScreen>();
        string id = oil.OilElements[2].BundleId;
        int cash = Game.playerCash;

        Assert.NotEqual("", oil.OilElements[2].PriceField.text);
        Assert.Equal(Store.GetPrice(id), oil.OilElements[2].PriceField.text);

        Host.Click("OilScreen.BuyOilButtonPressed", 2);
        Host.Wait(0.1f);
        // Without a paid answer from the store, a purchase adds no cash.
        Assert.Equal(cash, Game.playerCash);

        Store.SetTestAnswerPaid(true);
        Host.Click("OilScreen.BuyOilButtonPressed", 2);
        Host.Wait(0.1f);
        // The paid answer is switched off again at once so that later purchases in the session are
        // not paid.
        Store.SetTestAnswerPaid(false);
        Assert.Equal(cash + OilScreen.IdToData[id].Oil, Game.playerCash);

        // Escape from the oil screen goes back to the shop it was opened from.
        Tap(KeyCode.Escape);
        Assert.Equal(GameScreens.Shop, Current);
    }

    [Fact]
    public void FreeGiftAddsQueuedCoinsAndReturnsToResult()
    {
        // Setting the gift date one second past the interval makes the gift due before the Result
        // screen is opened.
        SetDateAgo("GiftDate", GameParams.giftInterval + 1);
        Host.Click("InGameScreen.OpenResultScreen");
        Host.Wait(0.2f);
        int cash = Game.playerCash;

        Host.Click("ResultScreen.FreeGiftButton");
        Host.Wait(0.2f);
        var gift = Object.FindObjectOfType<FreeGiftScreen>();

        Assert.Equal(GameScreens.FreeGift, Current);
        // The gift coins are added as soon as the screen opens and the queue is emptied, while the
        // return button stays off until the animation ends about 4 s later.
        Assert.Equal(cash + GameParams.giftCoins, Game.playerCash);
        Assert.Equal(0, GiftManager.Instance.coinsQueue);
        Assert.False(gift.returnButton.interactable);

        Host.Wait(4.0f);
        Assert.True(gift.returnButton.interactable && gift.oilTankCompleteSfx.isPlaying);
        Assert.Equal((cash + GameParams.giftCoins).ToString(), gift.cashTxt.text);

        Host.Click("FreeGiftScreen.GoBack");
        Host.Wait(0.2f);
        Assert.Equal(GameScreens.Result, Current);
    }

    [Fact]
    public void Missions_OnlyMatchingKillsCountEachPaysOnceAndNewMissionsComeAfterTheWait()
    {
        StartRun();
        int cash = Game.playerCash;

        // The fourth CommonA kill is not counted by the Death Buggy mission and pays nothing more,
        // since mission 0 pays its 50 once.
        Kill(EnemyManager.Enemy.CommonA, 4);
        Assert.Equal(0, Missions.GetMissionStatus(1).CurrentAmount);
        Assert.Equal(cash + 50, Game.playerCash);

        Kill(EnemyManager.Enemy.DeathBuggy, 3);
        Kill(EnemyManager.Enemy.CommonA, 3);
        Assert.True(Missions.AllMissionCompleted());
        // Cash grows by 350 in all: 50 for mission 0, 100 for the three Death Buggies, and 200 for
        // mission 2 once the tenth kill in the run (4 + 3 + 3) is made.
        Assert.Equal(cash + 350, Game.playerCash);
        Assert.InRange(Missions.TimeForMissionRegeneration, GameParams.missionRegenerationTime - 60, GameParams.missionRegenerationTime);
        var pause = Pause();
        Assert.True(pause.modalSoon.activeSelf);
        // Two texts are allowed because the countdown may pass one second during the test.
        Assert.Contains(pause.timeToNewMissionsTxt.text, new[] { "01:00", "00:59" });
        Tap(KeyCode.Escape);

        // With 60 s of the wait still to go, the set stays completed; one second past the wait, a
        // new set replaces it with its counts at zero, while the lasting total stays at 3.
        SetDateAgo("MissionsDoneDate", GameParams.missionRegenerationTime - 60);
        Assert.True(Missions.AllMissionCompleted());
        SetDateAgo("MissionsDoneDate", GameParams.missionRegenerationTime + 1);
        var next = Missions.GetMissionStatus(0);
        Assert.False(next.Completed);
        Assert.Equal(0, next.CurrentAmount);
        Assert.Equal("Run over 5 pedestrians", next.Text);
        Assert.Equal(3, PlayerPrefs.GetInt("TotalMissionsCompleted"));
    }

    [Fact]
    public void Missions_OneRunMissionFailsWhenTheRunEndsAndStartsOverNextRun()
    {
        StartRun();
        Kill(EnemyManager.Enemy.CommonA, 4);
        Host.Click("InGameScreen.TriggerWasted");
        Host.Wait(0.1f);

        // Ending the run fails only the one-run mission, which keeps its 4 kills until the next
        // run resets it to 0; mission 0 keeps its 3 across runs.
        Assert.True(Missions.GetMissionStatus(2).Failed);
        Assert.False(Missions.GetMissionStatus(0).Failed);
        Assert.Equal(4, Missions.GetMissionStatus(2).CurrentAmount);

        Host.Wait(5.0f);
        Host.Click("ResultScreen.RestartButton");
        Host.Wait(0.5f);
        StartRun();
        Assert.False(Missions.GetMissionStatus(2).Failed);
        Assert.Equal(0, Missions.GetMissionStatus(2).CurrentAmount);
        Assert.Equal(3, Missions.GetMissionStatus(0).CurrentAmount);
    }

    [Fact]
    public void Skip_CostsCoinsByDifficultyPaysNoPrizeAndReopensNextRun()
    {
        StartRun();
        var pause = Pause();
        for (int i = 0; i < 3; i++)
        {
            // For each difficulty, one coin short turns the pay button off and the exact cost
            // turns it on. The costs shown are coinsForSkippingMissions; mission 1's is 100 and
            // mission 2's is 200.
            int cost = GameParams.coinsForSkippingMissions[i];
            Game.playerCash = cost - 1;
            Host.Click("ModalPause.OpenSkipModal", i);
            Assert.Equal(cost.ToString(), pause.costToSkipTxt.text);
            Assert.False(pause.skipModalPayBtn.interactable);
            Game.playerCash = cost;
            Host.Click("ModalPause.OpenSkipModal", i);
            Assert.True(pause.skipModalPayBtn.interactable);
        }

        // Pays for the last modal opened, mission 2: cash goes from 200 to 0, and the skip counts
        // toward TotalMissionsCompleted but pays no prize.
        Host.Click("ModalPause.SkipPayingCoins");
        Assert.Equal(0, Game.playerCash);
        Assert.True(Missions.GetMissionStatus(2).Completed);
        Assert.Equal(1, PlayerPrefs.GetInt("TotalMissionsCompleted"));
        Assert.False(pause.missionsSkipBtn[0].interactable);
        Assert.Equal(200, Analytics.Events.Last(e => e.Item1 == "MissionSkipped").Item2["paidToSkip"]);
        Tap(KeyCode.Escape);

        NextRun();
        pause = Pause();
        // In the next run the skip for mission 0 is offered again, but mission 2, completed by the
        // skip, has none.
        Assert.True(pause.missionsSkipBtn[0].interactable);
        Assert.False(pause.missionsSkipBtn[2].interactable);
    }

    [Fact]
    public void Gift_QueuedOnlyAfterTheIntervalSinceTheStoredDate()
    {
        Host.Wait(0.5f);
        Assert.Equal(0, GiftManager.Instance.coinsQueue);

        // A date 60 s short of the interval queues nothing; one second past it queues giftCoins
        // once, and a later wait does not add more.
        SetDateAgo("GiftDate", GameParams.giftInterval - 60);
        Assert.Equal(0, GiftManager.Instance.coinsQueue);

        SetDateAgo("GiftDate", GameParams.giftInterval + 1);
        Assert.Equal(GameParams.giftCoins, GiftManager.Instance.coinsQueue);
        Host.Wait(0.5f);
        Assert.Equal(GameParams.giftCoins, GiftManager.Instance.coinsQueue);
    }
}
