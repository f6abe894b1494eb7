using System;
using UnityEngine;

/// <summary>
/// Base class for all the screens shown by ScreenManager.
/// </summary>
public abstract class GameScreen : MonoBehaviour
{
    [HideInInspector] public GameScreens screenType;

    /// <summary>
    /// Set by ScreenManager when the screen leaves; ScreenTransition calls it once.
    /// </summary>
    public Action OnTransition;

    /// <summary>
    /// Called when the screen has been opened.
    /// </summary>
    public abstract void EnterScreen();

    /// <summary>
    /// Called when the screen is left for the given one.
    /// </summary>
    public abstract void LeaveScreen(GameScreens newOne);

    /// <summary>
    /// Lets ScreenManager bring in the next screen.
    /// </summary>
    protected void ScreenTransition()
    {
        Action transition = OnTransition;
        OnTransition = null;

        if (transition != null)
        {
            transition();
        }
    }

    /// <summary>
    /// Hides the screen.
    /// </summary>
    protected void ExitScreen()
    {
        gameObject.SetActive(false);
    }
}
