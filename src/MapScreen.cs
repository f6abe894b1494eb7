/*
 * Lets the player pick a map by scrolling a vertical panel that snaps to entries. Awake builds a
 * scene-to-data lookup from Maps. Each Update turns the panel's y position into currentIndex,
 * shows that map's text, lock state and colours, and snaps the panel once it slows. ButtonPressed
 * loads the scene at currentIndex.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System.Collections.Generic;

public class MapScreen : GameScreen 
{
	public RectTransform Panel;
	public ScrollRect ScrollRect;

	public int DragTherehsold;
	public float FlashTime = 1.0f;
	public float Size = 950.0f;

	public Text MapName;
	public Text MapDescription;

	public Color OffColor;

	public Image[] Elements;

	public Button PlayButton;

	public Image Background;

	private Tween tween;
	private bool isDragging;

	private int currentIndex;

	protected readonly GameManager.GameScene[] indexToScene = new GameManager.GameScene[]{
		GameManager.GameScene.Desert,
		GameManager.GameScene.Winter
	};

	[System.Serializable]
	public class MapData
	{
		public string Name;
		public string Description;

		public Color BackgroundColor;
		
		public GameManager.GameScene Scene;

		public bool Locked;
	}

	public List<MapData> Maps = new List<MapData>();
	private Dictionary<GameManager.GameScene, MapData> sceneToData = new Dictionary<GameManager.GameScene, MapData>();

	protected void Awake()
	{
		foreach(MapData m in Maps)
		{
			// A duplicate Scene in Maps makes Add throw.
			sceneToData.Add(m.Scene, m);
		}
	}

	protected void Update()
	{
		int count = ScrollRect.content.childCount;
		float size = Size;
		float pos = Panel.anchoredPosition.y + (size * 0.5f);
		float diff = size / count;

		// Panel y runs from -Size/2 to Size/2 and is split into count equal bands. With Size 950
		// and 2 children, diff is 475: y -237.5 gives pos 237.5 and index 0, and y 237.5 gives pos
		// 712.5 and index 1.
		currentIndex = (int)Mathf.Clamp(pos / diff, 0.0f, count - 1);

		MapData m;
		if(sceneToData.TryGetValue(indexToScene[currentIndex], out m))
		{
			MapName.text = m.Name;
			MapDescription.text = m.Description;

			PlayButton.gameObject.SetActive(!m.Locked);

			// Each channel moves at most 3 units per second of unscaled time, so a full change
			// from 0 to 1 takes a third of a second.
			Background.color = MoveTowardsColor(Background.color, m.BackgroundColor, Time.unscaledDeltaTime * 3.0f);
		}

		for(int i = 0; i < Elements.Length; i++)
		{
			Color c = i == currentIndex ? Color.white : OffColor;
			Elements[i].color = MoveTowardsColor(Elements[i].color, c, Time.unscaledDeltaTime * 3.0f);

			Vector3 scale = Elements[i].rectTransform.localScale;
			Vector3 t = Vector3.one * (i == currentIndex ? 1.4f : 1.0f);
			scale = Vector3.MoveTowards(scale, t, Time.unscaledDeltaTime * 3.0f);

			Elements[i].rectTransform.localScale = scale;
		}

		// Holding the mouse cancels any snap and clears isDragging. A snap starts again once the
		// button is released and the velocity drops below the threshold.
		if(Input.GetMouseButton(0))
		{
			tween.Kill(false);
			ScrollRect.velocity = Vector2.zero;
			isDragging = false;
		}
		else if(Mathf.Abs (ScrollRect.velocity.magnitude) < DragTherehsold && !isDragging)
		{
			ScrollRect.velocity = Vector2.zero;

			Vector2 pa = Panel.anchoredPosition;
			// Centre of the current band: index*diff - (Size-diff)/2. With the values above, index
			// 0 gives -237.5 and index 1 gives 237.5.
			pa.y = currentIndex * diff - (size - diff) * 0.5f;

			tween = Panel.DOAnchorPos(pa, 1.0f);

			isDragging = true;
		}

		Vector2 p = Panel.anchoredPosition;
		p.y = Mathf.Clamp(p.y, size * -0.5f, size * 0.5f);
		Panel.anchoredPosition = p;

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			ScreenManager.Instance.ChangeScreen(GameScreens.InGame);
		}
	}

	public override void EnterScreen()
	{
		screenType = GameScreens.MapSelection;

		for(int i = 0; i < Elements.Length; i++)
		{
			Elements[i].color = OffColor;
		}
	}

	public override void LeaveScreen(GameScreens newOne)
	{
		ScreenTransition();
		ExitScreen();
	}

	public void ButtonPressed()
	{
		SfxManager.Instance.PlaySFXAt (SfxManager.Type.Click, 0.5f, Vector3.zero, true, true);

		LeaveScreen(GameScreens.InGame);
		GameManager.Instance.ChangeScene(indexToScene[currentIndex]);
	}

	private Color MoveTowardsColor(Color a, Color b, float delta)
	{
		return new Color(
			Mathf.MoveTowards(a.r, b.r, delta),
			Mathf.MoveTowards(a.g, b.g, delta),
			Mathf.MoveTowards(a.b, b.b, delta),
			Mathf.MoveTowards(a.a, b.a, delta)
			);
	}

}
