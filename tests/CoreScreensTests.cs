/*
 * Drives the running game through Host, which clicks buttons named "Screen.Method", presses keys
 * and lets simulated time pass, then checks the state that results: the ScreenManager singleton's
 * current screen and modal, PlayerPrefs, Time.timeScale, audio volume and scene objects. Screens
 * and Current are shortcuts into that singleton, and Wasted plays a short run through to its end.
 * Most tests read state at once without calling Host.Boot, so they rely on the game already
 * running and showing InGame when a test starts. The waits after clicks matter: several checks
 * only hold once the frames that finish a change have run.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.Sharing;
using Xunit;

/// <summary>
/// The intro, screens, modals, result and share, shop and settings, FPS label, language fixes and
/// recording, and the rules behind them.
/// </summary>
public class CoreScreensTests : GameTest
{
    static ScreenManager Screens { get { return ScreenManager.Instance; } }
    /// <summary>
    /// Reads the type of whatever screen is shown, so it follows every ChangeScreen.
    /// </summary>
    static GameScreens Current { get { return ScreenManager.Instance.currentScreen.screenType; } }

    /// <summary>
    /// Starts a run, lets it go for a second, ends it, then waits five seconds; the tests that call
    /// it expect the Result screen to be current after that wait.
    /// </summary>
    static void Wasted()
    {
        Host.Click("InGameScreen.StartGame");
        Host.Wait(1.0f);
        Host.Click("InGameScreen.TriggerWasted");
        Host.Wait(5.0f);
    }

    [Fact]
    public void IntroLoadsTheGameShowsTheLogoThenFadesAndRemovesItself()
    {
        // This test boots the game itself, because it checks the intro that runs before the menu.
        Host.Boot();
        Assert.NotNull(Object.FindObjectOfType<ScreenManager>());
        Host.Wait(0.1f);
        IntroScreen intro = Object.FindObjectOfType<IntroScreen>();
        Image logo = intro.logoGameImg, studio = intro.logoMMImg, bg = intro.bgImg;
        // A tenth of a second in, the game logo is fully shown, the studio logo is hidden, the
        // background has the game colour and the logo sound is playing.
        Assert.Equal(1f, logo.color.a);
        Assert.Equal(0f, studio.color.a);
        Assert.Equal(intro.gameBg, bg.color);
        Assert.True(intro.logoSfx.isPlaying);

        // At 3.5 s in total, both the logo and the background are part way through the fade; the
        // 0.01 to 0.99 range rules out both the start and the end of it.
        Host.Wait(3.4f);
        Assert.InRange(logo.color.a, 0.01f, 0.99f);
        Assert.InRange(bg.color.a, 0.01f, 0.99f);

        Host.Wait(1.0f);
        // These == null checks use UnityEngine.Object equality, so they pass once the objects are
        // destroyed even though the C# references are still held, which is also why intro.canvas
        // can still be read on the next line.
        Assert.True(intro == null && logo == null && studio == null && bg == null);
        Assert.NotNull(intro.canvas);
    }

    [Fact]
    public void ScreensStartOnInGameAndChangeInOrderLoadingResultFromResources()
    {
        Assert.Equal(GameScreens.InGame, Current);
        GameScreen inGame = Screens.currentScreen;
        var changes = new List<string>();
        Screens.OnChangeScreen += (a, b) => changes.Add(a + ">" + b);

        // Asking for the screen that is already shown raises no OnChangeScreen event.
        Screens.ChangeScreen(GameScreens.InGame);
        Assert.Empty(changes);

        Host.Click("InGameScreen.OpenResultScreen");
        Assert.Equal(new[] { "InGame>Result" }, changes);
        Assert.IsType<ResultScreen>(Screens.currentScreen);
        // The "(Clone)" suffix shows that the Result screen was created by instantiating a loaded
        // prefab and was not already in the scene.
        Assert.Equal("Result(Clone)", Screens.currentScreen.name);
        Assert.Same(Screens.canvasRoot.transform, Screens.currentScreen.transform.parent);
        Assert.False(inGame.gameObject.activeSelf);
        Assert.Equal(GameScreens.InGame, Screens.previousScreen);

        // Restarting passes through the Reload screen, so three changes are seen and
        // previousScreen ends as Reload, not Result; the short wait lets that second step finish.
        Host.Click("ResultScreen.RestartButton");
        Host.Wait(0.1f);
        Assert.Equal(GameScreens.InGame, Current);
        Assert.Equal(GameScreens.Reload, Screens.previousScreen);
        Assert.Equal(new[] { "InGame>Result", "Result>Reload", "Reload>InGame" }, changes);
    }

    [Fact]
    public void ModalsOpenInAllFormsAndDismissCallsBack()
    {
        // OpenModal is used in four forms here: type with data, with a dismiss callback, with ok
        // and cancel callbacks, and the generic form that returns the typed modal.
        Screens.OpenModal(ModalScreen.ModalScreens.ModalShare, "data");
        var share = (ModalShare)Screens.currentModal;
        Assert.Same(Screens.modal.transform, share.transform.parent);
        Assert.Equal(ModalScreen.ModalScreens.ModalShare, share.screenType);
        Screens.DismissModal();
        // The destroyed modal only compares equal to null after the wait, so the wait must come
        // before the check.
        Host.Wait(0.1f);
        Assert.True(share == null);

        int dismissed = 0;
        // The callback must not run when the modal opens or while it is shown; it runs once, on
        // DismissModal. The pause modal sets timeScale to 0 while it is open and 1 after it
        // closes.
        Screens.OpenModal(ModalScreen.ModalScreens.ModalPause, string.Empty, () => dismissed++);
        Assert.Equal(0f, Time.timeScale);
        Host.Wait(0.1f);
        Assert.Equal(0, dismissed);
        Screens.DismissModal();
        Host.Wait(0.1f);
        Assert.Equal(1, dismissed);
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Object.FindObjectOfType<ModalPause>());

        System.Action ok = () => { }, cancel = () => { };
        Screens.OpenModal(ModalScreen.ModalScreens.ModalShare, null, ok, cancel);
        // The ok and cancel delegates are kept as the very instances passed, which Assert.Same
        // checks.
        Assert.Same(ok, Screens.currentModal.OnOk);
        Assert.Same(cancel, Screens.currentModal.OnCancel);
        Host.Click("ModalShare.DismissButton");

        ModalPause pause = Screens.OpenModal<ModalPause>();
        Assert.Same(pause, Screens.currentModal);
        Assert.Equal(0f, Time.timeScale);
        // The key is held across a wait so that at least one frame sees it down; Escape closes the
        // pause modal and restores the time scale.
        Host.Press(KeyCode.Escape);
        Host.Wait(0.1f);
        Host.Release(KeyCode.Escape);
        Assert.True(pause == null);
        Assert.Equal(1f, Time.timeScale);

        // A modal opened over another takes its place: the first one is removed.
        Screens.OpenModal(ModalScreen.ModalScreens.ModalShare, null);
        share = (ModalShare)Screens.currentModal;
        Screens.OpenModal(ModalScreen.ModalScreens.ModalPause, string.Empty);
        Host.Wait(0.1f);
        Assert.True(share == null);
    }

    [Fact]
    public void ResultShowsScoresRestartsAndShares()
    {
        // The best score is stored before the run so that the result screen has a known value to
        // show.
        PlayerPrefs.SetInt("BestScore", 1000);
        Wasted();
        Assert.Equal(GameScreens.Result, Current);
        var result = (ResultScreen)Screens.currentScreen;
        int score = GameManager.Instance.playerScore;
        Assert.True(score > 0);
        Assert.Equal(score.ToString(), result.scoreTxt.text);
        Assert.Equal("1000", result.bestScoreTxt.text);
        Assert.False(result.freeGiftButton.interactable);

        Host.Click("ResultScreen.ShareButton");
        var share = (ModalShare)Screens.currentModal;
        Assert.True(share.btnFacebook.interactable && share.btnTwitter.interactable && share.btnEveryplay.interactable);
        // Opening the share modal must already have written the screenshot to this path, because
        // the file check comes before any share button is clicked.
        string shot = Application.persistentDataPath + "/resultscreen.png";
        Assert.True(File.Exists(shot));
        Host.Click("ModalShare.ShareScreenshotOnTwitter");
        ShareComposer tweet = NPBinding.Sharing.LastComposer;
        Assert.IsType<TwitterShareComposer>(tweet);
        // The tweet text must contain the score with a space on each side, and it must attach the
        // saved screenshot.
        Assert.Contains(" " + score + " ", tweet.Text);
        Assert.Equal(shot, tweet.ImagePath);
        Host.Click("ModalShare.DismissButton");
        Host.Wait(0.1f);

        int reloads = 0;
        // Restart must raise OnLevelReload exactly once and leave a fresh run: status Start, score
        // 0 and normal time scale.
        ReloadScreen.OnLevelReload += () => reloads++;
        Host.Click("ResultScreen.RestartButton");
        Host.Wait(0.1f);
        Assert.Equal(1, reloads);
        Assert.Equal(GameScreens.InGame, Current);
        Assert.Equal(GameManager.GameStatus.Start, GameManager.gameStatus);
        Assert.Equal(0, GameManager.Instance.playerScore);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void ShopShowsOffTheCarAndPicksTheGearSettingsToggle()
    {
        Host.Click("InGameScreen.OpenCarsScreen");
        Assert.Equal(GameScreens.Shop, Current);
        // The shop puts the game in Showoff, and the camera moves about the car: after a second
        // its position has changed while its distance to the car stays equal to two decimal
        // places, the precision argument of Assert.Equal.
        Assert.Equal(GameManager.GameStatus.Showoff, GameManager.gameStatus);
        Transform cam = CameraScript.Instance.transform, car = GameManager.Instance.activeCar.transform;
        Vector3 before = cam.position;
        Host.Wait(1.0f);
        Assert.NotEqual(before, cam.position);
        Assert.Equal(Vector3.Distance(before, car.position), Vector3.Distance(cam.position, car.position), 2);

        Host.Click("ShopScreen.SelectGear", 11);
        Host.Click("ShopScreen.BackButton");
        Assert.Equal(GameScreens.InGame, Current);
        Assert.Equal(11, PlayerPrefs.GetInt("ActiveGear"));
        // The gear picked is saved under "ActiveGear", and the active gear object's name starts
        // with the prefab's name, so the instance is a clone of gearPrefabs[11].
        Assert.StartsWith(GameManager.Instance.gearPrefabs[11].name, GameManager.Instance.activeGear.name);

        Host.Click("InGameScreen.OpenOptionsScreen");
        Assert.Equal(GameScreens.Settings, Current);
        Host.Click("SettingsScreen.ToggleMute");
        Host.Click("SettingsScreen.ToggleBatterySaver");
        Host.Click("SettingsScreen.BackButton");
        Assert.Equal(GameScreens.InGame, Current);
        // Mute sets AudioListener.volume to 0 and the battery saver turns off sunshineScript; a
        // second mute toggle brings the volume back to 1.
        Assert.True(GameManager.isMuted);
        Assert.Equal(0f, AudioListener.volume);
        Assert.True(GameManager.Instance.batterySaver);
        Assert.False(GameManager.Instance.sunshineScript.enabled);

        Host.Click("InGameScreen.OpenOptionsScreen");
        Host.Click("SettingsScreen.ToggleMute");
        Host.Click("SettingsScreen.BackButton");
        Assert.False(GameManager.isMuted);
        Assert.Equal(1f, AudioListener.volume);
    }

    [Fact]
    public void FpsLabelShowsMsAndFps()
    {
        Host.Wait(2.0f);
        // The label must read 16.7 ms at 60 fps, so frames here last 1/60 s: 1000 / 60 = 16.67 ms,
        // shown with one decimal.
        Assert.Contains(GUI.LastFrameLabels, l => l.StartsWith("16.7 ms (60 fps)"));
    }

    [Fact]
    public void LabelsTakeTheirLanguageValues()
    {
        // Each pair is a language code and the index of its font group: 0 European, 1 Russian, 2
        // Chinese, with Japanese using the Chinese values.
        foreach (var lang in new[] { ("de", 0), ("ru", 1), ("zh", 2), ("ja", 2) })
        {
            Host.StartGame(lang.Item1);
            FontFixes move = Object.FindObjectOfType<FontFixes>();
            FontSizeFixesUI sizeUI = Object.FindObjectOfType<FontSizeFixesUI>();
            FontSizeFixes size = Object.FindObjectOfType<FontSizeFixes>();
            float[] moves = { move.europeanFontHeightFix, move.russianFontHeightFix, move.chineseFontHeightFix };
            int[] sizesUI = { sizeUI.europeanFontSizeFix, sizeUI.russianFontSizeFix, sizeUI.chineseFontSizeFix };
            float[] sizes = { size.europeanFontSizeFix, size.russianFontSizeFix, size.chineseFontSizeFix };
            // For each language, the height fix moves the text's anchored y and both size fixes
            // set the font size to the value held for that group.
            Assert.Equal(moves[lang.Item2], move.textRect.anchoredPosition.y);
            Assert.Equal(sizesUI[lang.Item2], sizeUI.textLabel.fontSize);
            Assert.Equal(sizes[lang.Item2], size.textLabel.characterSize);
        }
    }

    [Fact]
    public void RecordingFollowsTheRunAndTheShareModalOpensEveryplay()
    {
        // Recording starts with the run and stops by the time the result screen is shown, with the
        // score saved as metadata.
        Assert.False(Everyplay.IsRecording);
        Host.Click("InGameScreen.StartGame");
        Assert.True(Everyplay.IsRecording);
        Host.Wait(1.0f);
        Host.Click("InGameScreen.TriggerWasted");
        Host.Wait(5.0f);
        Assert.False(Everyplay.IsRecording);
        Assert.Equal(GameManager.Instance.playerScore, Everyplay.Metadata["score"]);
        Host.Click("ResultScreen.ShareButton");
        Host.Click("ModalShare.OpenEveryplayHud");
        Assert.True(Everyplay.SharingModalShown);
    }

    /// <summary>
    /// Counts its PUpdate calls and runs Then after counting, so that a test can change the update
    /// lists from inside a pass.
    /// </summary>
    class Probe : IPUpdate
    {
        public int Calls;
        public System.Action Then;

        public void PUpdate()
        {
            Calls++;
            if (Then != null)
            {
                Then();
            }
        }
    }

    [Fact]
    public void Rule_PUpdateAddRemoveDuringAPassAndAfterAnEngineReset()
    {
        Probe a = new Probe(), b = new Probe(), c = new Probe(), late = new Probe();
        // During its first call, a removes itself and b and adds late, all while the pass over the
        // list is still running.
        a.Then = () =>
        {
            DefaultPUpdate.RemoveDynamicPUpdate(a);
            DefaultPUpdate.RemoveDynamicPUpdate(b);
            DefaultPUpdate.AddDynamicPUpdate(late);
        };
        DefaultPUpdate.AddDynamicPUpdate(a);
        DefaultPUpdate.AddDynamicPUpdate(b);
        DefaultPUpdate.AddDynamicPUpdate(c);
        Host.Wait(Host.Frame);
        // First frame: a runs once, b was removed before its turn and never runs, c runs, and
        // late, added in the middle of the pass, waits for the next one, giving 1, 0, 1, 0.
        Assert.Equal(new[] { 1, 0, 1, 0 }, new[] { a.Calls, b.Calls, c.Calls, late.Calls });
        Host.Wait(Host.Frame);
        // Second frame: a is gone, so c reaches 2 and late runs for the first time, giving 1, 0,
        // 2, 1.
        Assert.Equal(new[] { 1, 0, 2, 1 }, new[] { a.Calls, b.Calls, c.Calls, late.Calls });

        EngineLoop.Reset();
        Probe fresh = new Probe();
        DefaultPUpdate.AddConstantPUpdate(fresh);
        EngineLoop.Step(Host.Frame);
        // After EngineLoop.Reset, one step leaves c at 2 and late at 1 while fresh reaches 1, so
        // the reset drops the dynamic updates that were added before it, and a constant update
        // added after it runs.
        Assert.Equal(new[] { 2, 1, 1 }, new[] { c.Calls, late.Calls, fresh.Calls });
    }

    [Fact]
    public void Rule_RestartFromThePauseLeavesInGameShownWithANewRun()
    {
        Host.Click("InGameScreen.StartGame");
        Host.Wait(1.0f);
        Host.Click("InGameScreen.PauseButton");
        Host.Click("ModalPause.RestartGame");
        // Restarting from the pause modal must end with InGame both current and active, and with a
        // new run in Start status.
        Host.Wait(1.5f);
        Assert.Equal(GameScreens.InGame, Current);
        Assert.True(Screens.currentScreen.gameObject.activeSelf);
        Assert.Equal(GameManager.GameStatus.Start, GameManager.gameStatus);
    }

    [Fact]
    public void Rule_AScreenLoadedFromResourcesIsLoadedOnce()
    {
        Host.Click("InGameScreen.OpenResultScreen");
        GameScreen first = Screens.currentScreen;
        Host.Click("ResultScreen.RestartButton");
        Host.Wait(0.1f);
        Host.Click("InGameScreen.OpenResultScreen");
        // Opening Result a second time gives back the same object, and only one ResultScreen
        // exists, so the screen loaded from Resources is reused and not created again.
        Assert.Same(first, Screens.currentScreen);
        Assert.Single(Object.FindObjectsOfType<ResultScreen>());
    }
}
