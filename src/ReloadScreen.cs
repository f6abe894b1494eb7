using System;
using UnityEngine;

/// <summary>
/// Screen passed through to restart: entering it raises OnLevelReload and goes back to InGame,
/// which starts a new run.
/// </summary>
public class ReloadScreen : GameScreen, IPUpdate
{
    public static event Action OnLevelReload;

    public override void EnterScreen()
    {
        screenType = GameScreens.Reload;

        if (OnLevelReload != null)
            OnLevelReload();

        // Goes back on the next pass, once the screen that opened this one has finished leaving.
        DefaultPUpdate.AddConstantPUpdate(this);
    }

    public override void LeaveScreen(GameScreens newOne)
    {
        ScreenTransition();
        ExitScreen();
    }

    public void PUpdate()
    {
        DefaultPUpdate.RemoveConstantPUpdate(this);
        ScreenManager.Instance.ChangeScreen(GameScreens.InGame);
    }

    protected void OnDisable()
    {
        DefaultPUpdate.RemoveConstantPUpdate(this);
    }
}
