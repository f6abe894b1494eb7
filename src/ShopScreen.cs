using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shop: shows off the car and picks the gear of the next run.
/// </summary>
public class ShopScreen : GameScreen
{
    public Text gearTxt;

    public override void EnterScreen()
    {
        screenType = GameScreens.Shop;

        // The camera orbits the car while in the shop.
        GameManager.gameStatus = GameManager.GameStatus.Showoff;
        gearTxt.text = PlayerPrefs.GetInt("ActiveGear", 0).ToString();
    }

    public override void LeaveScreen(GameScreens newOne)
    {
        ScreenTransition();
        ExitScreen();
    }

    public void SelectGear(int gear)
    {
        PlayerPrefs.SetInt("ActiveGear", gear);
        gearTxt.text = gear.ToString();
        SfxManager.Instance.PlaySFXAt(SfxManager.Type.Click, 0.5f, Vector3.zero, true, true);
    }

    public void OilButton()
    {
        ScreenManager.Instance.ChangeScreen(GameScreens.OilSelection);
        SfxManager.Instance.PlaySFXAt(SfxManager.Type.Click, 0.5f, Vector3.zero, true, true);
    }

    public void BackButton()
    {
        // InGame makes the chosen gear anew for the next run when coming from the shop.
        ScreenManager.Instance.ChangeScreen(GameScreens.InGame);
        SfxManager.Instance.PlaySFXAt(SfxManager.Type.Click, 0.5f, Vector3.zero, true, true);
    }
}
