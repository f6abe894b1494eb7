/*
 * Base for screens that slide over the main screen. ScreenManager opens them by enum value and
 * closes them through CloseOverlay.
 */
using System;
using UnityEngine;

/// <summary>
/// Base class for all the overlay screens.
/// </summary>
public abstract class OverlayScreen : FinderBaseClass
{
    /// <summary>
    /// Enum that describes all the availible overlays screens.
    /// </summary>
    public enum OverlayScreens
    {
        /// <summary>
        /// Each name is also the prefab name under Resources/OverlayScreens, since ScreenManager
        /// loads overlays by this value's text.
        /// </summary>
        OverlayCompanyChat,
        OverlayCompanyVideos,
        OverlayInfo,
        OverlayTwitterFeed,
        OverlaySearch,
        OverlayUserArea,
        OverlayGlobalNotifications,
        OverlayOptions,
        OverlayGamestoreRankings,
        OverlayCompanyJobs
    }

    /// <summary>
    /// ScreenManager compares this to the requested overlay so that asking for the one already
    /// shown is ignored.
    /// </summary>
    [HideInInspector] public OverlayScreens screenType;

    /// <summary>
    /// Called by your class when it has been opened.
    /// </summary>
    public abstract void EnterScreen();

    /// <summary>
    /// Called by your class when it has been closed.
    /// </summary>
    public abstract void LeaveScreen();

    /// <summary>
    /// Method calles from overlay screens to bo closed.
    /// </summary>
    public void CloseOverlay()
    {
        Singleton<ScreenManager>.Instance.CloseOverlay();
    }
}
