using System;
using UnityEngine;

/// <summary>
/// Base class for all the modal screens.
/// </summary>
public abstract class ModalScreen : MonoBehaviour
{
    /// <summary>
    /// Enum that describes all the availible modal screens.
    /// </summary>
    public enum ModalScreens
    {
        ModalPause,
        ModalShare
    }

    [HideInInspector] public ModalScreens screenType;

    public Action OnModalDismiss;
    public Action OnOk;
    public Action OnCancel;

    /// <summary>
    /// Called when the modal has been opened.
    /// </summary>
    public abstract void EnterScreen();

    /// <summary>
    /// Called when the modal has been closed.
    /// </summary>
    public abstract void LeaveScreen();

    /// <summary>
    /// Gives the modal the data it was opened with.
    /// </summary>
    public abstract void SetObjectData(object data);

    /// <summary>
    /// Asks ScreenManager to dismiss this modal.
    /// </summary>
    protected void DismissModal()
    {
        Singleton<ScreenManager>.Instance.DismissModal();
    }

    protected void OnDestroy()
    {
        // The modal has gone away.
        Action dismissed = OnModalDismiss;
        OnModalDismiss = null;

        if (dismissed != null)
        {
            dismissed();
        }
    }
}
