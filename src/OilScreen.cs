/*
 * Shows store prices for oil packs and starts purchases through the native OS manager. EnterScreen
 * fills each element's price field from its BundleId and resets the scroll position. Buttons pass
 * an element index to BuyOilButtonPressed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class OilScreen : GameScreen 
{
	public Scrollbar Scrollbar;
	public RectTransform LayoutGroup;

	public OilElement[] OilElements;

	[System.Serializable]
	public class OilElement
	{
		public Text PriceField;
		public string BundleId;
	}

	public class OilData
	{
		public readonly int Oil;
		public readonly int Cars;

		public OilData(int oil, int cars)
		{
			Oil = oil;
			Cars = cars;
		}
	}

	/// <summary>
	/// Maps each store product id to the amount of oil and the car count it carries.
	/// </summary>
	public static readonly Dictionary<string, OilData> IdToData = new Dictionary<string, OilData>()
	{
		{"com.torvitix.furyroad.oilpack250", new OilData(250, 0)},
		{"com.torvitix.furyroad.oilpack500", new OilData(500, 1)},
		{"com.torvitix.furyroad.oilpack1000", new OilData(1000, 2)},
		{"com.torvitix.furyroad.oilpack2500", new OilData(2500, 3)},
		{"com.torvitix.furyroad.oilpack5000", new OilData(5000, 4)},
		{"com.torvitix.furyroad.oilpack10000", new OilData(10000, 5)},
	};

	public override void EnterScreen()
	{
		screenType = GameScreens.OilSelection;

		// Places the scrollbar almost at the end of its range, and the layout group at y -90, on
		// every entry.
		Scrollbar.value = 0.99f;
		GetPricesData();

		Vector3 p = LayoutGroup.localPosition;
		p.y = -90.0f;
		LayoutGroup.localPosition = p;
	}

	public override void LeaveScreen(GameScreens newOne)
	{
		ScreenTransition();
		ExitScreen();
	}

	public void GoBackButton()
	{
		// Returns to whichever screen was open before this one.
		ScreenManager.Instance.ChangeScreen(ScreenManager.Instance.previousScreen);

		// Click sfx
		SfxManager.Instance.PlaySFXAt (SfxManager.Type.Click, 0.5f, Vector3.zero, true, true);
	}

    public void BuyOilButtonPressed(int id)
    {
        // id is an index into OilElements; a value outside the array throws.
        NativeOSManager.Instance.BuyItem(OilElements[id].BundleId);
    }

	public void GetPricesData() {
		for(int i = 0; i < OilElements.Length; i++) {
			// Every element's price text is refreshed from its own BundleId.
			OilElements[i].PriceField.text = NativeOSManager.Instance.GetPrice(OilElements[i].BundleId).ToString();
		}
	}

	protected void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			GoBackButton();
		}
	}
}
