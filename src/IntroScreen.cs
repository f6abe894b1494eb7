/*
 * Shows a first logo, loads scene 1 in the background, then plays a second logo before removing
 * itself. Awake keeps this object and the canvas alive across the load. The first Update starts
 * the Load coroutine, which waits for the scene and then calls LoadAnimation.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

using System.Collections;

public class IntroScreen : MonoBehaviour 
{
    public GameObject canvas;
    public GameObject _camera;

	public Image logoGameImg;
	public Image logoMMImg;
	public Image bgImg;

	public Color mmBg;
	public Color gameBg;

	public AudioSource logoSfx;
	private Sequence introSequence;

	private bool checkSplashScreen = false;
	private Color active = new  Color(1, 1, 1, 1);
	private Color inactive = new Color (1, 1, 1, 0);

	[Range(0f, 5f)]
	public float fadeInTime;
	[Range(0f, 5f)]
	public float stayTime;
	[Range(0f, 5f)]
	public float fadeOutTime;

	public string level;

	void Awake()
	{
		DontDestroyOnLoad (this);
        DontDestroyOnLoad(canvas);
		bgImg.color = mmBg;
		logoMMImg.color = active;
		logoGameImg.color = inactive;
	}

    IEnumerator Load()
	{
        AsyncOperation async = SceneManager.LoadSceneAsync(1);

        yield return async;

		LoadAnimation ();
	}

	void Update()
    {
		if (!checkSplashScreen)
        {
			// The flag makes the load start only once.
			StartCoroutine(Load());

			checkSplashScreen = true;
		}
	}

	void LoadAnimation()
	{
        logoMMImg.color = inactive;
		logoGameImg.color = active;
		bgImg.color = gameBg;

		logoSfx.Play ();

		introSequence = DOTween.Sequence ();
		// Both fades start 3 s in and last 1 s. When the sequence completes, the three Image
		// components and this script are destroyed, while their GameObjects remain.
		introSequence.Insert (3.0f, logoGameImg.DOFade (0.0f, 1.0f));
		introSequence.Insert (3.0f, bgImg.DOFade (0.0f, 1.0f));
		introSequence.OnStepComplete (() => {
            Destroy(logoGameImg);
            Destroy(logoMMImg);
            Destroy(bgImg);

			Destroy(this);
		});
	}
}
