/*
 * Flips the MuteOption and BatterySaver PlayerPrefs flags, each kept as 0 or 1, and rewrites both
 * labels after every toggle; BackButton goes back to InGame with a click.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Settings: mute and battery saver, applied by InGame on return.
/// </summary>
public class SettingsScreen : GameScreen
{
    public Text muteTxt;
    public Text batterySaverTxt;

    public override void EnterScreen()
    {
        screenType = GameScreens.Settings;
        ShowValues();
    }

    public override void LeaveScreen(GameScreens newOne)
    {
        ScreenTransition();
        ExitScreen();
    }

    public void ToggleMute()
    {
        // Subtracting the stored value from 1 swaps 0 and 1, and a missing key counts as 0.
        PlayerPrefs.SetInt("MuteOption", 1 - PlayerPrefs.GetInt("MuteOption", 0));
        ShowValues();
    }

    public void ToggleBatterySaver()
    {
        PlayerPrefs.SetInt("BatterySaver", 1 - PlayerPrefs.GetInt("BatterySaver", 0));
        ShowValues();
    }

    public void BackButton()
    {
        ScreenManager.Instance.ChangeScreen(GameScreens.InGame);
        SfxManager.Instance.PlaySFXAt(SfxManager.Type.Click, 0.5f, Vector3.zero, true, true);
    }

    private void ShowValues()
    {
        muteTxt.text = PlayerPrefs.GetInt("MuteOption", 0) == 1 ? "Mute: on" : "Mute: off";
        batterySaverTxt.text = PlayerPrefs.GetInt("BatterySaver", 0) == 1 ? "Battery saver: on" : "Battery saver: off";
    }
}
