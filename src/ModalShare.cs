/*
 * Share modal offering Facebook, Twitter and Everyplay. EnterScreen enables each button only when
 * its service reports itself available. Each button handler plays a click, logs a "Tap" analytics
 * event naming the service, then opens the native share sheet or the Everyplay HUD. The share
 * sheets attach a screenshot expected as resultscreen.png under persistentDataPath, and their
 * completion only writes the result to the log.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SocialPlatforms;
using UnityEngine.SocialPlatforms.GameCenter;
using UnityEngine.UI;

using VoxelBusters.NativePlugins;
using VoxelBusters.NativePlugins.Sharing;

using I2.Loc;


/// <summary>
/// Class that represents a share modal.
/// This class represents a share modal that allows you to share score on twitter
/// </summary>
public class ModalShare : ModalScreen
{
    public Button btnFacebook;
    public Button btnTwitter;
    public Button btnEveryplay;

    public override void EnterScreen()
    {
        screenType = ModalScreens.ModalShare;

        // Availability is checked once on entry, so a service that becomes available later stays
        // disabled until the modal is reopened.
        if (IsFBShareServiceAvailable())
        {
            btnFacebook.interactable = true;
        }

        else
        {
            btnFacebook.interactable = false;
        }

        if (IsTwitterShareServiceAvailable())
        {
            btnTwitter.interactable = true;
        }

        else
        {
            btnTwitter.interactable = false;
        }

        if (Singleton<EveryplayManager>.Instance.CheckIfSupported())
        {
            btnEveryplay.interactable = true;
        }

        else
        {
            btnEveryplay.interactable = false;
        }
    }

    /// <summary>
    /// Code that is executed when ModalShare is closed.
    /// </summary>
    public override void LeaveScreen()
    {
    }

    public override void SetObjectData(object data)
    {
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

    /// <summary>
    /// Calls when player clicks on the FB button.
    /// This allows you to Share the result on FB.
    /// </summary>
    public void ShareScreenshotOnFB()
    {
        Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Click, 0.5f, Vector3.zero);

        string eventName = "Tap";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("Event", "FacebookShare");
        Analytics.CustomEvent(eventName, eventData);

        FBShareComposer _composer = new FBShareComposer();
        // The image path is fixed, so sharing relies on that file having been written to
        // persistentDataPath beforehand.
        _composer.AttachImageAtPath(Application.persistentDataPath + "/" + "resultscreen.png");

        NPBinding.Sharing.ShowView(_composer, FinishedSharing);
    }

    /// <summary>
    /// Calls when player clicks on the Twitter button.
    /// This allows you to Share the result on Twitter.
    /// </summary>
    public void ShareScreenshotOnTwitter()
    {
        Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Click, 0.5f, Vector3.zero);

        string eventName = "Tap";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("Event", "TwitterShare");
        Analytics.CustomEvent(eventName, eventData);

        TwitterShareComposer _composer = new TwitterShareComposer();
        // Builds the tweet from two localized phrases around the saved PlayerScore, which defaults
        // to 0, followed by a hashtag. A score of 1200 yields the first phrase, " 1200 ", the
        // second phrase, then "!" and the hashtag.
        _composer.Text = ScriptLocalization.Get("I scored") + " " + PlayerPrefs.GetInt("PlayerScore", 0) + " " + ScriptLocalization.Get("In Fury Roads Survivor") + "! #FuryRoadsSurvivor";
        _composer.AttachImageAtPath(Application.persistentDataPath + "/" + "resultscreen.png");

        NPBinding.Sharing.ShowView(_composer, FinishedSharing);
    }

    public void OpenEveryplayHud()
    {
        Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Click, 0.5f, Vector3.zero);

        string eventName = "Tap";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("Event", "Everyplay");
        Analytics.CustomEvent(eventName, eventData);

        // Support is checked again here, so the HUD never opens on a device that does not support
        // it.
        if (Singleton<EveryplayManager>.Instance.CheckIfSupported())
        {
            Singleton<EveryplayManager>.Instance.ShowHUD();
        }
    }

    private bool IsTwitterShareServiceAvailable()
    {
        return NPBinding.Sharing.IsTwitterShareServiceAvailable();
    }

    private bool IsFBShareServiceAvailable()
    {
        return NPBinding.Sharing.IsFBShareServiceAvailable();
    }

    /// <summary>
    /// Called when the share sheet closes. It only logs the result, so nothing in the game changes
    /// on success or cancel.
    /// </summary>
    private void FinishedSharing(eShareResult _result)
    {
        Debug.Log("Finished sharing");
        Debug.Log("Share Result = " + _result);
    }

    void Update()
    {
        // Escape, which the Android back button also raises, dismisses the modal the same way as
        // the cancel button.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            DismissButton();
        }
    }
}
