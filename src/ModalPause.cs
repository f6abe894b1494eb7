/*
 * Pause modal that freezes the game and lists the three current missions, letting the player skip
 * one by watching a rewarded video or paying cash. EnterScreen stops time and sound and draws the
 * missions, and LeaveScreen restores them and raises ResumeGame. OpenSkipModal remembers the
 * chosen mission. Both skip paths skip it, mark the one-time skip as used in PlayerPrefs, send an
 * analytics event and redraw the list. Update drives the mission text scrollers on unscaled time
 * because the game clock is stopped while this is open.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Analytics;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.UI;

using DG.Tweening;

using I2.Loc;


/// <summary>
/// Class that represents a pause modal.
/// This class represents a default pause modal that pauses the game and allow you to select OK or CANCEL button.
/// </summary>
public class ModalPause : ModalScreen
{
    public Text[] Buttons;
    public Text[] missionsText;
    public Text[] missionsCounter;
    public Text[] missionsPrize;
    public Image[] missionsCompletedImg;
    public Image[] missionsFailedImg;
    public Image[] missionsIconsImg;
    public CanvasGroup[] missionsCanvasGroup;
    public Button[] missionsSkipBtn;
    public Image[] missionsSkipBtnImage;
    public RectTransform[] missionsTextRect;
    public ScrollRect[] ScrollRects;
    public RectTransform missionsAlignmentBoxRect;
    public GameObject modalSkip;
    public GameObject modalSoon;
    public Button skipModalWatchBtn;
    public Button skipModalPayBtn;
    public Text costToSkipTxt;
    public Text timeToNewMissionsTxt;
    /// <summary>
    /// There is one scroller per mission row, and indices 0 to 2 line up with the Text, Image and
    /// ScrollRect arrays, which must each hold at least three entries.
    /// </summary>
    TextScroller[] missions = { new TextScroller(), new TextScroller(), new TextScroller() };

    static public event Action ResumeGame;

    /// <summary>
    /// Index of the mission the skip modal acts on, set by OpenSkipModal and read by every skip
    /// path.
    /// </summary>
    private int missionToSkip;
    private int coinsToSkipMission;

    private Vector2 missionsTextDefaultPosEU = new Vector2(54.0f, -10.0f);
    private Vector2 missionsTextCompletedPosEU = new Vector2(54.0f, -10.0f);
    private Vector2 missionsTextDefaultPosCH = new Vector2(54.0f, -1);
    private Vector2 missionsTextCompletedPosCH = new Vector2(54.0f, -1);
    private Vector2 missionsTextDefaultPosRU = new Vector2(54.0f, -13.0f);
    private Vector2 missionsTextCompletedPosRU = new Vector2(54.0f, -13.0f);

    public override void EnterScreen()
    {
        screenType = ModalScreens.ModalPause;

        // A time scale of zero halts scaled time, so gameplay and scaled tweens stop until
        // LeaveScreen sets it back to 1.
        Time.timeScale = 0;
        AudioListener.volume = 0;

        RefreshMissions();
    }

    public void Start()
    {
        for (int i = 0; i < 3; i++)
        {
            ScrollRects[i].horizontalNormalizedPosition = 0;
        }
    }

    /// <summary>
    /// Code that is executed when ModalPause is closed.
    /// This function changes the value of Time.timeScale to 1 which means the game resumes.
    /// </summary>
    public override void LeaveScreen()
    {
        Time.timeScale = 1;

        // Volume goes back to 1 only when the game is not muted, so closing the pause keeps the
        // mute setting.
        if (GameManager.isMuted)
        {
            AudioListener.volume = 0;
        }

        else
        {
            AudioListener.volume = 1;
        }

        if (ResumeGame != null)
            ResumeGame();
    }

    private void RefreshMissions()
    {
        for (int i = 0; i < 3; i++)
        {
            missionsCanvasGroup[i].alpha = 0;
            missionsSkipBtn[i].gameObject.SetActive(false);
        }

        // Kills every running tween, not only this modal's, so the fade loops started below do not
        // pile up on repeated refreshes.
        DOTween.KillAll();

        for (int i = 0; i < 3; i++)
        {
            var status = MissionManagerV2.Instance.GetMissionStatus(i);
            missions[i].Initialize(ScrollRects[i]);
            missionsText[i].text = status.Text.ToUpper() + "   ";
            // Shows progress as current over target, for example 3 and 10 give "3/10".
            missionsCounter[i].text = status.CurrentAmount + "/" + status.TargetAmount;
            missionsPrize[i].text = status.Mission.Prize.ToString();
            missionsIconsImg[i].sprite = MissionManagerV2.Instance.GetMissionSprite(i);

            missionsCanvasGroup[i].alpha = 1;
            missionsSkipBtn[i].gameObject.SetActive(true);

            // A finished mission, completed or failed, is dimmed to half opacity, marked and
            // cannot be skipped. An open one is shown at full opacity with both marks hidden.
            if ((status.Completed) || (status.Failed))
            {
                missionsCanvasGroup[i].alpha = 0.5f;

                if (status.Completed)
                {
                    missionsCompletedImg[i].enabled = true;
                }
                else if (status.Failed)
                {
                    missionsFailedImg[i].enabled = true;
                }
                missionsSkipBtn[i].interactable = false;
            }

            else
            {
                missionsCanvasGroup[i].alpha = 1;
                missionsCompletedImg[i].enabled = false;
                missionsFailedImg[i].enabled = false;

                missionsSkipBtn[i].interactable = true;
            }
        }

        var missionCompleted = MissionManagerV2.Instance.AllMissionCompleted();

        if (missionCompleted)
        {
            modalSoon.SetActive(true);

            // Seconds until new missions are split into hours and whole minutes, and leftover
            // seconds are dropped. For 5430 seconds, 5430 / 3600 gives 1 and (5430 % 3600) / 60
            // gives 30, so the text is "01:30".
            int timeHH = Mathf.RoundToInt(MissionManagerV2.Instance.TimeForMissionRegeneration) / 3600;
            int timeMM = (Mathf.RoundToInt(MissionManagerV2.Instance.TimeForMissionRegeneration) % 3600) / 60;

            timeToNewMissionsTxt.text = timeHH.ToString("00") + ":" + timeMM.ToString("00");
        }

        else
        {
            modalSoon.SetActive(false);
        }

        missionsAlignmentBoxRect.anchoredPosition = new Vector2(0.0f, 0.0f);

        // Once a skip has been used, by video or coins, this flag is 1 and every skip button stays
        // disabled. This class only ever sets it to 1.
        if (PlayerPrefs.GetInt("WatchedVideoForMissions") == 1)
        {
            for (int i = 0; i < 3; i++)
            {
                missionsSkipBtn[i].interactable = false;
            }
        }

        for (int i = 0; i < 3; i++)
        {
            // Alpha is set back to full before any new fade, since the killed tweens may have left
            // it part way.
            var col1 = missionsSkipBtnImage[i].color;
            col1.a = 1.0f;
            missionsSkipBtnImage[i].color = col1;

            if (missionsSkipBtn[i].interactable)
            {
                // SetUpdate(true) runs the fade on unscaled time so it animates while timeScale is
                // 0. The delay of i * 0.33 seconds staggers the three buttons.
                missionsSkipBtnImage[i].DOFade(0.1f, 1.0f).SetLoops(-1, LoopType.Yoyo).SetDelay(i * 0.33f).SetUpdate(true).SetEase(Ease.InSine);
            }
        }

        for (int i = 0; i < Buttons.Length; i++)
        {
            var col = Buttons[i].color;
            col.a = 1.0f;
            Buttons[i].color = col;
            Buttons[i].DOFade(0.1f, 0.5f).SetLoops(-1, LoopType.Yoyo).SetDelay(i * 0.5f).SetUpdate(true).SetEase(Ease.InSine);
        }
    }

    public void OpenSkipModal(int index)
    {
        missionToSkip = index;
        modalSkip.SetActive(true);
        RefreshSkipModal();
    }

    public void CloseSkipModal()
    {
        modalSkip.SetActive(false);
    }

    public void RefreshSkipModal()
    {
        // The video option is available only when a rewarded ad is ready to show.
        skipModalWatchBtn.interactable = Advertisement.IsReady("rewardedVideo");

        var status = MissionManagerV2.Instance.GetMissionStatus(missionToSkip);
        // Cost is looked up by the mission's difficulty. The pay button is enabled when cash is at
        // least that cost, so an exact balance is enough.
        coinsToSkipMission = GameParams.coinsForSkippingMissions[status.Difficulty];
        costToSkipTxt.text = coinsToSkipMission.ToString();

        if (Singleton<GameManager>.Instance.playerCash < coinsToSkipMission)
        {
            skipModalPayBtn.interactable = false;
        }
        else
        {
            skipModalPayBtn.interactable = true;
        }
    }

    public void SkipWatchingVideo()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            // Showing is asynchronous, and the outcome arrives later in HandleShowResult.
            var options = new ShowOptions { resultCallback = HandleShowResult };
            Advertisement.Show("rewardedVideo", options);
        }
    }

    void HandleShowResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:

                PlayerPrefs.SetInt("WatchedVideoForMissions", 1);

                // Status is read before SkipMission so the analytics event describes the mission
                // that was skipped.
                var status = MissionManagerV2.Instance.GetMissionStatus(missionToSkip);

                SkipMission();

                modalSkip.SetActive(false);

                string eventName = "MissionSkipped";

                Dictionary<string, object> eventData = new Dictionary<string, object>();
                eventData.Add("Difficulty", status.Difficulty.ToString());
                eventData.Add("missionGoal", status.TargetAmount);
                eventData.Add("watchedVideo", true);
                eventData.Add("paidToSkip", 0);
                eventData.Add("userLevel", PlayerPrefs.GetInt("TotalMissionsCompleted"));

                Analytics.CustomEvent(eventName, eventData);

                break;
            // A skipped or failed ad closes the skip modal without granting the skip.
            case ShowResult.Skipped:
                modalSkip.SetActive(false);
                break;
            case ShowResult.Failed:
                modalSkip.SetActive(false);
                break;
        }
    }

    public void SkipPayingCoins()
    {
        // Expects the player to afford the cost, since the pay button is interactable only when
        // RefreshSkipModal found playerCash at least equal to it.
        PlayerPrefs.SetInt("WatchedVideoForMissions", 1);

        var status = MissionManagerV2.Instance.GetMissionStatus(missionToSkip);
        int coinsToSkipMission = GameParams.coinsForSkippingMissions[status.Difficulty];

        Singleton<GameManager>.Instance.playerCash -= coinsToSkipMission;

        SkipMission();

        modalSkip.SetActive(false);

        string eventName = "MissionSkipped";

        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("Difficulty", status.Difficulty.ToString());
        eventData.Add("missionGoal", status.TargetAmount);
        eventData.Add("watchedVideo", false);
        eventData.Add("paidToSkip", coinsToSkipMission);
        eventData.Add("userLevel", PlayerPrefs.GetInt("TotalMissionsCompleted"));

        Analytics.CustomEvent(eventName, eventData);
    }

    private void SkipMission()
    {
        MissionManagerV2.Instance.SkipMission(missionToSkip);
        // Redrawing after the skip also disables every skip button, because both callers set
        // WatchedVideoForMissions before calling this.
        RefreshMissions();
    }

    public override void SetObjectData(object data)
    {
        // The passed data is ignored, and SetupModal is an empty hook subclasses can override.
        SetupModal();
    }

    protected virtual void SetupModal(bool setupIsOKCancelButtons = true)
    {
    }

    /// <summary>
    /// Calls when player clicks on the canel button.
    /// </summary>
    public void DismissButton()
    {
        Singleton<ScreenManager>.Instance.DismissModal();
    }

    public void RestartGame()
    {
        Singleton<ScreenManager>.Instance.ChangeScreen(GameScreens.Reload);
        Singleton<TribalDrumsManager>.Instance.Stop();
        StartCoroutine(WaitToDismiss());
    }

    IEnumerator WaitToDismiss()
    {
        // Waits one real second using DateTime instead of WaitForSeconds, because the pause keeps
        // timeScale at 0 and scaled waits would not advance. Dismissing then runs LeaveScreen,
        // which restores time and sound.
        DateTime timeToShowNextElement = DateTime.Now.AddSeconds(1.0f);
        while (DateTime.Now < timeToShowNextElement)
        {
            yield return null;
        }

        Singleton<ScreenManager>.Instance.DismissModal();
    }

    protected void Update()
    {
        // Counts scrollers that had already ended before this frame's update. Once all three have
        // ended, they are reset together so the rows restart in step.
        int missionsFinished = 0;

        for (int i = 0; i < 3; i++)
        {
            if (missions[i].End)
            {
                missionsFinished++;
            }

            // Unscaled delta time keeps the text moving while the game is paused.
            missions[i].Update(Time.unscaledDeltaTime);
        }

        if (missionsFinished == 3)
        {
            for (int i = 0; i < 3; i++)
            {
                missions[i].Reset();
            }
        }

        // Escape, which the Android back button also raises, calls DismissModal.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            DismissModal();
        }
    }


    protected static string GetUsername()
    {
        return null;
    }

}
