using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Screen shown at the end of a run: the run's score and the best score.
/// </summary>
public class ResultScreen : GameScreen
{
    public Text scoreTxt;
    public Text bestScoreTxt;
    public Button freeGiftButton;

    public override void EnterScreen()
    {
        screenType = GameScreens.Result;

        scoreTxt.text = GameManager.Instance.playerScore.ToString();
        bestScoreTxt.text = PlayerPrefs.GetInt("BestScore", 0).ToString();
        freeGiftButton.interactable = GiftManager.Instance.coinsQueue > 0;

        // The run is over: its recording ends with its score.
        if (EveryplayManager.Instance.CheckIfSupported())
        {
            EveryplayManager.Instance.SetScore(GameManager.Instance.playerScore);
            EveryplayManager.Instance.StopRecording();
        }
    }

    public override void LeaveScreen(GameScreens newOne)
    {
        ScreenTransition();
        ExitScreen();
    }

    public void RestartButton()
    {
        ScreenManager.Instance.ChangeScreen(GameScreens.Reload);
        SfxManager.Instance.PlaySFXAt(SfxManager.Type.Click, 0.5f, Vector3.zero, true, true);
    }

    public void ShareButton()
    {
        // ModalShare attaches this file.
        ScreenCapture.CaptureScreenshot("resultscreen.png");
        ScreenManager.Instance.OpenModal(ModalScreen.ModalScreens.ModalShare, null);
        SfxManager.Instance.PlaySFXAt(SfxManager.Type.Click, 0.5f, Vector3.zero, true, true);
    }

    public void FreeGiftButton()
    {
        if (GiftManager.Instance.coinsQueue > 0)
        {
            ScreenManager.Instance.ChangeScreen(GameScreens.FreeGift);
        }
    }
}
