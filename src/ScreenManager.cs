/*
 * Keeps one active game screen, one overlay and one modal, creating screens from Resources prefabs
 * as needed. Changing screen takes two steps. First the current screen is told to leave and handed
 * a callback. Only when that callback runs is OnChangeScreen raised and the new screen found or
 * created, activated and entered. Screens come from the Screens list, then an existing clone in
 * the scene, then a freshly loaded prefab, and are cached by type. Overlays slide in from below
 * and out again, and opening a modal destroys any previous one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// Class of the screen manager who handles all the current screens.
/// You can access it via Singleton<ScreenManager>.Instance.
/// </summary>
public class ScreenManager : Singleton<ScreenManager> 
{
    public bool testing;

    public GameObject canvasRoot = null;
    public GameObject vignetteCanvas = null;
    public GameObject modal;
    [HideInInspector] public GameScreens previousScreen = GameScreens.MainMenu;

    [Serializable] public class ScreenTypeToGameScreen
    {
        public GameScreens ScreenType;
        public GameScreen GameScreen;
    }

    /// <summary>
    /// Inspector mapping from screen type to scene screen, copied into the screens dictionary on
    /// first use.
    /// </summary>
    public List<ScreenTypeToGameScreen> Screens = new List<ScreenTypeToGameScreen>();
    public event Action< GameScreens, GameScreens> OnChangeScreen;

    [HideInInspector] public GameScreen currentScreen = null;
    [HideInInspector] private OverlayScreen currentOverlay = null;
    [HideInInspector] public ModalScreen currentModal = null;

    protected Dictionary<GameScreens, GameScreen> screens;

    /// <summary>
    /// Screen waiting to be entered, which must stay set between ChangeScreen(newOne) and the
    /// transition callback.
    /// </summary>
    protected GameScreens newOne;

    public Choices forceTutorial = Choices.AsDefault;

    protected void Awake()
    {
        Singleton<ScreenManager>._instance = this;
        Application.targetFrameRate = 30;
        // With no current screen yet, InGame is entered at once without a leave step.
        ChangeScreen(GameScreens.InGame);
    }

    /// <summary>
    /// Changes the current screen on the one given.
    /// </summary>
    /// <param name="newOne">New screen</param>
    public void ChangeScreen(GameScreens newOne) 
    {

        // Asking for the screen already shown does nothing.
        if (currentScreen == null || currentScreen.screenType != newOne)
        {
            this.newOne = newOne;

            if (currentScreen != null)
            {
                previousScreen = currentScreen.screenType;
                // The switch happens only when the leaving screen invokes OnTransition; if it
                // never does, newOne is never entered.
                currentScreen.OnTransition = ScreenTransition;
                currentScreen.LeaveScreen(newOne);
            }
               
            else{
                ChangeScreen();
            }
        }
    }

    protected void PopulateDictionary()
    {
        screens = new Dictionary<GameScreens, GameScreen>();
        foreach (var pair in Screens)
        {
            // Each ScreenType may appear only once in Screens, because Dictionary.Add throws on a
            // duplicate key.
            screens.Add(pair.ScreenType, pair.GameScreen);
        }
    }

    private void ScreenTransition()
    {
        if (OnChangeScreen != null)
            OnChangeScreen(this.previousScreen, newOne);

        ChangeScreen();
    }

    protected void ChangeScreen()
    {
        if (screens == null)
        {
            PopulateDictionary();
        }

        // Fallback for a type not in the list. For Result it looks for a "Result(Clone)" object,
        // or else loads "GameScreens/Result" from Resources. It then parents the screen under
        // canvasRoot and caches it so later calls skip the lookup.
        if (!screens.TryGetValue(newOne, out currentScreen))
        {
            Debug.LogWarning("Missing screen");
            var existing = GameObject.Find(newOne + "(Clone)");

            GameObject screen;
            if (existing == null)
            {
                var prefab = Resources.Load<GameObject>("GameScreens/" + newOne);
                screen = Instantiate(prefab);
            }

            else
            {
                screen = existing;
            }

            screen.transform.SetParent(canvasRoot.transform, false);
            currentScreen = screen.GetComponent<GameScreen>();
            screens.Add(newOne, currentScreen);
        }

        // The object is activated before EnterScreen because coroutines that EnterScreen starts
        // cannot run on an inactive object.
        currentScreen.gameObject.SetActive(true);
        currentScreen.EnterScreen();
    }

    public void OpenOverlay(OverlayScreen.OverlayScreens overlay)
    {

        // Opening the overlay already shown is ignored. A different overlay is left and destroyed
        // at once, without sliding out.
        if (currentOverlay == null || currentOverlay.screenType != overlay)
        {
            if (currentOverlay != null)
            {
                currentOverlay.LeaveScreen();
                DestroyOverlay();
            }
            var prefab = Resources.Load<GameObject>("OverlayScreens/" + overlay);
            var screen = Instantiate(prefab);
            var rect = screen.GetComponent<RectTransform>();
            rect.SetParent(canvasRoot.transform, false);
            // The new overlay starts one canvas height below its place and slides up to 0 over
            // half a second, with positions snapped to whole numbers.
            rect.anchoredPosition = new Vector2(0, -canvasRoot.GetComponent<RectTransform>().rect.height);
            currentOverlay = screen.GetComponent<OverlayScreen>();
            currentOverlay.EnterScreen();
            rect.DOLocalMoveY(0, 0.5f, true);
        }
    }

    public void OpenModal(ModalScreen.ModalScreens modal, object data)
    {
        var prefab = Resources.Load<GameObject>("ModalScreens/" + modal);
        var screen = Instantiate(prefab);
        var rect = screen.GetComponent<RectTransform>();
        rect.SetParent(this.modal.transform, false);
        // Only one modal exists at a time, so the previous one is destroyed once the new one is
        // created.
        if (currentModal != null)
        {
            Destroy(currentModal.gameObject);
        }
        currentModal = screen.GetComponent<ModalScreen>();
        // Data is passed before EnterScreen so the modal can set itself up from it first.
        currentModal.SetObjectData(data);
        currentModal.EnterScreen();

    }

    public void OpenModal(ModalScreen.ModalScreens modal, object data, Action onDismiss)
    {
        var prefab = Resources.Load<GameObject>("ModalScreens/" + modal);
        var screen = Instantiate(prefab);
        var rect = screen.GetComponent<RectTransform>();
        rect.SetParent(this.modal.transform, false);
        if (currentModal != null)
        {
            Destroy(currentModal.gameObject);
        }
        currentModal = screen.GetComponent<ModalScreen>();
        currentModal.SetObjectData(data);
        currentModal.OnModalDismiss = onDismiss;
        currentModal.EnterScreen();

    }

    public void OpenModal(ModalScreen.ModalScreens modal, object data, Action onOk, Action onCancel)
    {
        var prefab = Resources.Load<GameObject>("ModalScreens/" + modal);
        var screen = Instantiate(prefab);
        var rect = screen.GetComponent<RectTransform>();
        rect.SetParent(this.modal.transform, false);
        if (currentModal != null)
        {
            Destroy(currentModal.gameObject);
        }
        currentModal = screen.GetComponent<ModalScreen>();
        currentModal.SetObjectData(data);
		currentModal.OnOk = onOk;
        currentModal.OnCancel = onCancel;
        currentModal.EnterScreen();

    }

    public TModal OpenModal<TModal>() where TModal : ModalScreen
    {
        // The prefab path uses the type's name, so ModalPause loads "ModalScreens/ModalPause".
        // Unlike the other overloads, this one never calls SetObjectData.
        var prefab = Resources.Load<GameObject>("ModalScreens/" + typeof(TModal));
        var screen = Instantiate(prefab);
        var rect = screen.GetComponent<RectTransform>();
        rect.SetParent(modal.transform, false);
        if (currentModal != null)
        {
            Destroy(currentModal.gameObject);
        }
        currentModal = screen.GetComponent<TModal>();
        
        currentModal.EnterScreen();
        
        return (TModal)currentModal;
    }

    public void CloseOverlay()
    {
        var height = canvasRoot.GetComponent<RectTransform>().rect.height;
        // The overlay slides down by the canvas height and is destroyed when the tween completes,
        // while LeaveScreen runs at the start of the slide.
        currentOverlay.GetComponent<RectTransform>().DOLocalMoveY(-height, 0.5f, true).OnComplete(DestroyOverlay);
        currentOverlay.LeaveScreen();
    }

    private void DestroyOverlay()
    {
        Destroy(currentOverlay.gameObject);
    }

    public void DismissModal(bool alsoDestroy = true)
    {
        if (currentModal != null)
        {
            currentModal.LeaveScreen();

            // Passing false runs LeaveScreen but keeps the modal's object. With no current modal,
            // nothing happens.
            if (alsoDestroy)
            {
                Destroy(currentModal.gameObject);
            }
        }
    }
}
