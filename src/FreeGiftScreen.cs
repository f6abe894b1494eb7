/*
 * Shows a free gift of cash being added to the player's balance. EnterScreen credits the queued
 * gift at once and clears the queue. Half a second later it starts OilDropAnimation, which counts
 * the displayed total up with a tween while spawning falling drops. The return button is
 * re-enabled only after the count-up finishes, and GoBack then leads to the result screen.
 */
using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

/// <summary>
/// The class for the free gift screen.
/// </summary>
public class FreeGiftScreen : GameScreen
{
    public Transform freeGiftPanel;
    public GameObject oilDrop;

    public Button returnButton;
    public Text cashTxt;

    public AudioSource oilTankPointsSfx;
    public AudioSource oilTankCompleteSfx;

    /// <summary>
    /// The tween writes the in-between value here, and the drop loop reads it to update cashTxt.
    /// </summary>
    private float shownCash;
    private int giftedCash;
    private int playerCash;

    public override void EnterScreen()
    {
        screenType = GameScreens.FreeGift;

        giftedCash = GiftManager.Instance.coinsQueue;
        playerCash = GameManager.Instance.playerCash;

        // The text shows the balance from before the gift while the stored balance gains it now,
        // so the gift is kept even if the animation is cut short. Zeroing coinsQueue stops it from
        // being granted twice.
        cashTxt.text = playerCash.ToString();
        GameManager.Instance.playerCash += giftedCash;
        GiftManager.Instance.coinsQueue = 0;
        GiftManager.Instance.SetDate();

        returnButton.interactable = false;

        Utils.CallDelayCoroutine(() =>
        {
            StartCoroutine("OilDropAnimation");
        }, 0.5f);
    }

    public override void LeaveScreen(GameScreens newOne)
    {
        ScreenTransition();
        ExitScreen();
    }

    System.Collections.IEnumerator OilDropAnimation()
    {
        DOTween.To(x => shownCash = x, playerCash, (playerCash + giftedCash), 1.4f).OnComplete(delegate {
            cashTxt.text = (playerCash + giftedCash).ToString(); } );
        oilTankPointsSfx.Play();

        // Twenty drops, one every 0.1 seconds, last longer than the 1.4 second tween, so the last
        // text update shows the final total.
        for (int i = 0; i < 20; i++)
        {
            float waitTime = Random.Range(0.1f, 0.3f);
            float xPos = Random.Range(-20.0f, -30.0f);
            cashTxt.text = Mathf.RoundToInt(shownCash).ToString();
            var drop = Instantiate(oilDrop, Vector3.zero, Quaternion.identity);
            drop.GetComponent<RectTransform>().SetParent(freeGiftPanel, false);
            drop.GetComponent<RectTransform>().anchoredPosition = new Vector2(xPos, 55.0f);
            drop.GetComponent<RectTransform>().DOAnchorPos(new Vector2(xPos, -160.0f), waitTime);
            yield return new WaitForSeconds(0.1f);
            Destroy(drop);
        }

        oilTankPointsSfx.Stop();
        oilTankCompleteSfx.Play();
        returnButton.interactable = true;
    }

    public void GoBack()
    {
        Singleton<ScreenManager>.Instance.ChangeScreen(GameScreens.Result);
        Singleton<SfxManager>.Instance.PlaySFXAt(SfxManager.Type.Click, 0.5f, Vector3.zero);
    }
}
