/*
 * Drives the main in-game screen from the start menu through a run to its crash ending. Entering
 * the screen applies saved sound and battery settings and, depending on the previous screen,
 * re-initialises the game. OnEnable restores the start menu and registers PUpdate for per-frame
 * work. StartGame switches GameManager.gameStatus to During, which PUpdate checks before counting
 * score, flashing the radioactive icon and accepting pause. TriggerBusted and TriggerWasted set
 * the status to Finish, save the score and run a shared end animation that ends on the Result
 * screen.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using UnityStandardAssets.Vehicles.Car;
using UnityEngine.Analytics;

/// <summary>
/// Implements IPUpdate so that PUpdate is called for it once OnEnable adds it to DefaultPUpdate.
/// </summary>
public class InGameScreen : GameScreen, IPUpdate
{
	public GameObject logo;
    public GameObject startButtons;
	public GameObject startMissions;
    public GameObject driveInfo;


	public Sprite bustedSprite;
	public Sprite wastedSprite;

    public Sprite bustedSpriteChinese;
    public Sprite wastedSpriteChinese;

    public GameObject wastedScreen;
    public Image wastedImg;
    public Image wastedBg;

    public Transform wastedTransform;
    public Color wastedStartColor;
    public Color wastedEndColor;

	public Text scoreTxt;
	public Text cashTxt;
    public RectTransform scoreRectTransform;
    public RectTransform cashRectTransform;
    public Image selectItemBtnImg;
    public Image selectMapBtnImg;

	public bool showRadiactiveIcon = false;
	public Image radiactiveIcon;
	/// <summary>
	/// Seconds between each on/off toggle of the radioactive icon while showRadiactiveIcon is set.
	/// </summary>
	private float radiactiveFlashTime = 0.2f;
	private float radiactiveTimer = 0.0f;


    #region Singleton
    public static InGameScreen Instance { get; private set; }
    #endregion Singleton

    // Sunshine
    public SunshineCamera sunshineScript;

    public GameObject inGameLayer;
	public Transform oilDropFinalPos;
	/// <summary>
	/// Accumulates three times the frame time; each time it passes 1 the score goes up by one.
	/// </summary>
	private float scoreTimer = 0.0f;

	private Vector3 scoreNormalSize = new Vector3(1.0f, 1.0f, 1f);
	/// <summary>
	/// The score and cash counters pop from this scale and shrink back to scoreNormalSize.
	/// </summary>
	private Vector3 scoreBigSize = new Vector3(2.4f, 2.4f, 1f);

	override public void EnterScreen()
	{
        // Set here as well as in Awake, so the static instance points at this screen whenever it
        // is entered.
        Instance = this;

		screenType = GameScreens.InGame;
		// Cleared on every entry, whichever screen came before.
		PlayerPrefs.SetInt ("WatchedVideoForMissions", 0);

		if(PlayerPrefs.GetInt("MuteOption", 0) == 1)
		{
			// You have to mute
			GameManager.isMuted = true;
            AudioListener.volume = 0;
		}
		else
		{
            GameManager.isMuted = false;
            AudioListener.volume = 1;
		}

		if(PlayerPrefs.GetInt("BatterySaver", 0) == 1)
		{
            // Setting target frame rate for better performance
            Application.targetFrameRate = 30;

            // And disable sunshine
            GameManager.Instance.sunshineScript.enabled = false;

            GameManager.Instance.batterySaver = true;
		}
		else
		{
            // Setting target frame rate for better performance
            Application.targetFrameRate = 30;

			GameManager.Instance.sunshineScript.enabled = true;

            GameManager.Instance.batterySaver = false;
		}

		if(Input.touchPressureSupported)
		{
			// The default of 1 is written only when the key is missing, so a value saved earlier
			// is kept. The controller then rereads its settings.
			if(!PlayerPrefs.HasKey("TouchPressure"))
			{
				PlayerPrefs.SetInt("TouchPressure", 1);
			}

			FindObjectOfType<CarUserControl>().RefreshSettings();
		}

		// Coming from no screen, the shop or a reload re-initialises the game and puts it in the
		// Start state, where arrow keys or StartGame begin a run.
		if(ScreenManager.Instance.previousScreen == GameScreens.None || ScreenManager.Instance.previousScreen == GameScreens.Shop || ScreenManager.Instance.previousScreen == GameScreens.Reload)
		{
            driveInfo.SetActive(false);

			GameManager.Instance.Init();
			GameManager.gameStatus = GameManager.GameStatus.Start;
		}

        if(ScreenManager.Instance.previousScreen == GameScreens.Settings)
        {
            driveInfo.SetActive(false);
        }

		// Do engine sfx here
		if(ScreenManager.Instance.previousScreen == GameScreens.None || ScreenManager.Instance.previousScreen == GameScreens.Reload)
		{
			GameManager.runsSinceGameOpened++;
			// Background engine
			SfxManager.Instance.PlaySFXAt (SfxManager.Type.EngineStart, 0.33f, Vector3.zero, true, true);

            // Check if files not unlocked
            BundleManager.Instance.CheckForBundleOpening();

			// Runs 0.1 seconds later through a delay helper rather than in this frame.
			Utils.CallDelayCoroutine(() =>{
                UnlockableManager.Instance.CheckForDoublesUnlock();

			}, 0.1f);
		}
	}

	override public void LeaveScreen(GameScreens newOne)
	{
		// Both steps run for any target screen; newOne is not used.
		ScreenTransition();
		ExitScreen();
	}

	public void OpenCarsScreen()
	{
		ScreenManager.Instance.ChangeScreen(GameScreens.Shop);
		SfxManager.Instance.PlaySFXAt (SfxManager.Type.Click, 0.5f, Vector3.zero, true, true);
	}

	public void OpenMapScreen()
	{
		ScreenManager.Instance.ChangeScreen(GameScreens.MapSelection);
		SfxManager.Instance.PlaySFXAt (SfxManager.Type.Click, 0.5f, Vector3.zero, true, true);
	}

	public void OpenWeaponsScreen()
	{
		ScreenManager.Instance.ChangeScreen(GameScreens.Shop);
	}

	public void OpenOptionsScreen()
	{
		ScreenManager.Instance.ChangeScreen(GameScreens.Settings);
		SfxManager.Instance.PlaySFXAt (SfxManager.Type.Click, 0.5f, Vector3.zero, true, true);
	}

	public void OpenResultScreen()
	{
		ScreenManager.Instance.ChangeScreen(GameScreens.Result);
	}

	public void StartGame()
	{
		// Start car
		Image l = logo.GetComponent<Image> ();

		// Alpha is forced to 1 before fading out, so the fade always spans 1 to 0 over 0.5 s, even
		// if the fade-in started in OnEnable is still running.
		Color c = l.color;
		c.a = 1.0f;
		l.color = c;
		l.DOFade (0.0f, 0.5f);

		if(EveryplayManager.Instance.CheckIfSupported())
		{
			EveryplayManager.Instance.StartRecording();
		}

        // Scissorhands check
        if (PlayerPrefs.GetInt("ActiveGear", 0) == 11)
        {
            UnlockableManager.Instance.nitroSelection++;
        }

        // Bio check
        if (PlayerPrefs.GetInt("ActiveGear", 0) == 8)
        {
            UnlockableManager.Instance.smokeSelection++;
        }

		// Moving to During also stops PUpdate from calling StartGame again, because it only starts
		// the game while the status is None or Start.
		GameManager.gameStatus = GameManager.GameStatus.During;
        driveInfo.SetActive(true);

		startButtons.SetActive(false);
		startMissions.SetActive(false);

		CarScript.Instance.CarStart ();
		CameraScript.Instance.SetCamera ();

		MusicManager.Instance.PlayMusic (MusicManager.Track.Ingame);

		TribalDrumsManager.Instance.Start();

		// GA EVENT - game started
		string eventName = "StartGame";
		Dictionary<string, object> eventData = new Dictionary<string, object>();
        // Instantiated objects carry a (Clone) suffix, and removing it reports the prefab name.
        // With no active gear, the gear field is an empty string.
        eventData.Add("car", GameManager.Instance.activeCar.name.Replace("(Clone)", string.Empty).Trim());
        eventData.Add("gear", GameManager.Instance.activeGear != null ? GameManager.Instance.activeGear.name.Replace("(Clone)", string.Empty).Trim() : string.Empty);
		Analytics.CustomEvent(eventName, eventData);
	}

	public void PauseButton()
	{
		ScreenManager.Instance.OpenModal (ModalScreen.ModalScreens.ModalPause, string.Empty);
	}

	public void UpdateValues() {
		cashTxt.text = GameManager.Instance.playerCash.ToString();
		scoreTxt.text = GameManager.Instance.playerScore.ToString();
	}

	public void TriggerBusted()
	{
		// With gear active, TriggerEmp decides: a true result absorbs the bust and the run goes
		// on. Without gear, the bust always happens.
		if(GameManager.Instance.activeGear)
		{
			if (!GearScript.Instance.TriggerEmp()) {
				Busted ();
			}
		}
		else
		{
			Busted();
		}
	}

	public void TriggerWasted()
	{
		// The nuclear gear effect is fired, but unlike the bust path it does not prevent the
		// wasted ending.
		if(GameManager.Instance.activeGear != null)
		{
			GearScript.Instance.TriggerNuclear();
		}

		GameManager.gameStatus = GameManager.GameStatus.Finish;

		CarScript.Instance.CarStop ();
		CarScript.Instance.Explode ();

		// Save the current score as the bestScore if it is bigger
		GameManager.Instance.SaveScore();

		// Counted separately from bustedTimes, which Busted increments.
		UnlockableManager.Instance.wastedTimes++;

		// Chinese gets its own sprite; any other language code falls back to the default one.
		switch(I2.Loc.LocalizationManager.CurrentLanguageCode)
		{
		case "zh":
			wastedImg.sprite = wastedSpriteChinese;
			break;

		default:
			wastedImg.sprite = wastedSprite;
			break;
		}

		WastedAnimation ();
	}

	public void Busted()
	{
		// With the debug flag set, the method returns at once, so the status, score and counters
		// stay unchanged.
		if(GameManager.Instance.debugNoBusted)
			return;

		GameManager.gameStatus = GameManager.GameStatus.Finish;

		CarScript.Instance.CarStop ();

		// Save the current score as the bestScore if it is bigger
		GameManager.Instance.SaveScore();

		UnlockableManager.Instance.bustedTimes++;

		switch(I2.Loc.LocalizationManager.CurrentLanguageCode)
		{
		case "zh":
			wastedImg.sprite = bustedSpriteChinese;
			break;

		default:
			wastedImg.sprite = bustedSprite;
			break;
		}

		WastedAnimation ();
	}

	/// <summary>
	/// Shared ending for busted and wasted. The caller has already set wastedImg.sprite. It slows
	/// time, then plays a timed sequence of about 4 seconds that ends on the Result screen.
	/// </summary>
	void WastedAnimation()
	{
		// Delete the radioactive engine sound
		SfxManager.Instance.radioactiveArea.volume = 0.0f; 

		wastedScreen.SetActive (true);
		startButtons.SetActive (false);
		driveInfo.SetActive (false);

		// Skipped when the saved ActiveGear is 21. Otherwise timeScale eases from 1 to 0.33 and
		// fixedDeltaTime from 0.02 to 0.006 over one second. SetUpdate(true) runs these tweens on
		// unscaled time, so slowing time does not slow the tweens themselves.
		if(PlayerPrefs.GetInt("ActiveGear", 0) != 21)
		{
			DOTween.To((float x)=>{
				Time.timeScale = x;
			},1, 0.33f, 1f).SetUpdate(true);

			DOTween.To((float x)=>{
				Time.fixedDeltaTime = x;
			},0.02f, 0.006f, 1f).SetUpdate(true);	
		}

		// setup variables
		wastedImg.color = new Color(1.0f,1.0f,1.0f,0.0f);
		wastedBg.color = wastedStartColor;
		wastedTransform.transform.localScale = new Vector3(2f,2f,1f);

		// Timeline in seconds: at 0.7 the music switches to the end track and the drums stop. At
		// 1.0 the background turns to the end colour over 0.2. At 2.0 the banner shows and shrinks
		// to 1x over 0.1. At 3.5 the banner fades over 0.5, so the sequence completes at 4.0.
		Sequence mySequence = DOTween.Sequence();

		mySequence.InsertCallback (0.7f, () => {
			MusicManager.Instance.PlayMusic(MusicManager.Track.Endgame);

			TribalDrumsManager.Instance.Stop();
		});

		// Insert returns the sequence, so SetUpdate(true) makes the whole sequence run on unscaled
		// time, unaffected by the slowdown above.
		mySequence.Insert (1.0f, wastedBg.DOColor (wastedEndColor, 0.2f)).SetUpdate (true);
		mySequence.InsertCallback(2.0f, ()=>{ 
			wastedImg.color = new Color(1.0f,1.0f,1.0f,1f);
		});
		mySequence.Insert(2.0f, wastedTransform.DOScale(new Vector3(1f,1f,1f), 0.1f)).SetUpdate(true);
		// OnComplete is attached to the sequence, so the page sound and the switch to the Result
		// screen come once the last fade ends.
		mySequence.Insert(3.5f, wastedImg.DOFade(0.0f, 0.5f)).SetUpdate(true).OnComplete(() => {
			// Page sound
			SfxManager.Instance.PlaySFXAt (SfxManager.Type.Page, 0.5f, Vector3.zero, true, false);

			ScreenManager.Instance.ChangeScreen(GameScreens.Result);
		});
	}

    protected void Awake()
    {
        Instance = this;
    }

	protected void Start()
	{
		// Hands OilDrop this screen's layer and target position.
		OilDrop.Instance.inGameLayer = inGameLayer;
		OilDrop.Instance.oilDropFinalPos = oilDropFinalPos;
	}

	protected void OnEnable()
	{
		// Subscribed here and removed in OnDisable, so each enable adds exactly one handler.
		ModalPause.ResumeGame += ResetSize;
		ResetSize();

		MusicManager.Instance.PlayMusic (MusicManager.Track.Menu);

		// Existing tweens are killed before the infinite yoyo fade restarts. Without DOKill, each
		// enable would stack another loop on the button.
		selectItemBtnImg.DOKill ();
		Color startBtnColor = selectItemBtnImg.color;
		startBtnColor.a = 1.0f;
		selectItemBtnImg.color = startBtnColor;
		selectItemBtnImg.DOFade (0.1f, 0.5f).SetEase (Ease.InSine).SetLoops(-1, LoopType.Yoyo);

		selectMapBtnImg.DOKill ();
		startBtnColor = selectMapBtnImg.color;
		startBtnColor.a = 1.0f;
		selectMapBtnImg.color = startBtnColor;
		// The 0.5 s delay offsets the map button's blink from the item button's, so the two pulse
		// alternately.
		selectMapBtnImg.DOFade (0.1f, 0.5f).SetEase (Ease.InSine).SetLoops(-1, LoopType.Yoyo).SetDelay(0.5f);

        // Missions
		if(ScreenManager.Instance.previousScreen == GameScreens.None)
		{
			Utils.CallDelayCoroutine(() =>{
				if(StartMissionsManager.Instance)
				{
					StartMissionsManager.Instance.ShowMissions();
				}

			}, 3.0f);
		}

		if(ScreenManager.Instance.previousScreen == GameScreens.Reload)
		{
			if(StartMissionsManager.Instance)
			{
				StartMissionsManager.Instance.ShowMissions ();
			}
		}

		// Logo
		Image l = logo.GetComponent<Image> ();
		Color c = l.color;
		c.a = 0.0f;
		l.color = c;
		l.DOKill ();
		l.DOFade (1.0f, 0.5f);

		if(EveryplayManager.Instance.CheckIfSupported())
		{
			EveryplayManager.Instance.StopRecording();
		}

		driveInfo.SetActive(false);
		startButtons.SetActive(true);
		startMissions.SetActive(true);

		wastedScreen.SetActive(false);

		// From now on PUpdate is called every frame until OnDisable removes it.
		DefaultPUpdate.AddConstantPUpdate(this);
	}

	private void ResetSize()
	{
		scoreRectTransform.localScale = scoreNormalSize;
		cashRectTransform.localScale = scoreNormalSize;
	}

	public void EnlargeScoreAnim()
	{
		// The scale is reset to normal and the running tween is killed first, so a rapid second
		// call still ends at normal size. From() animates from scoreBigSize back to the current
		// scale over 0.2 s.
		scoreRectTransform.localScale = scoreNormalSize;
		scoreRectTransform.DOKill ();
		scoreRectTransform.DOScale (scoreBigSize, 0.2f).From();
	}

	public void EnlargeCashAnim()
	{
		cashRectTransform.localScale = scoreNormalSize;
		cashRectTransform.DOKill ();
		cashRectTransform.DOScale (scoreBigSize, 0.2f).From();
	}

	protected void OnDisable()
	{
		DefaultPUpdate.RemoveConstantPUpdate(this);
		ModalPause.ResumeGame -= ResetSize;
	}

	public void PUpdate()
	{
		// Holding any arrow key starts the run. After StartGame the status is During, so this
		// branch no longer fires.
		if(GameManager.gameStatus == GameManager.GameStatus.None || GameManager.gameStatus == GameManager.GameStatus.Start)
		{
			// Also use the arrow keys to start the game
			if(Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.RightArrow))
			{
				StartGame();
			}
		}

		if(GameManager.gameStatus == GameManager.GameStatus.During)
		{			
			// At 30 fps this adds about 0.1 per frame, so the score rises by one roughly every
			// third of a second. Resetting to 0 drops any overshoot.
			scoreTimer += Time.deltaTime * 3.0f;

			// While the car has been blocked for more than 5, 999 damage is added on every frame.
			if(CarScript.Instance.carBlockedCounter > 5.0f)
			{
				GameManager.Instance.carDamage += 999;
			}

			if(scoreTimer > 1.0f)
			{
				GameManager.Instance.playerScore += 1;
				scoreTimer = 0.0f;
			}

			if(showRadiactiveIcon)
			{
				radiactiveTimer += Time.deltaTime;

				// Toggles visibility once every 0.2 s, which makes the icon flash. When the flag
				// is off, the icon is hidden and the timer restarts from 0.
				if(radiactiveTimer > radiactiveFlashTime)
				{
					if(radiactiveIcon.enabled)
					{
						radiactiveIcon.enabled = false;
					}
					else
					{
						radiactiveIcon.enabled = true;
					}

					radiactiveTimer = 0.0f;
				}
			}
			else
			{
				radiactiveIcon.enabled = false;
				radiactiveTimer = 0;
			}

			// Escape opens the pause modal only while Time.timeScale is above zero.
			if(Input.GetKeyDown(KeyCode.Escape) && Time.timeScale > 0.0f)
			{
				PauseButton();
			}
		}
	}
}
