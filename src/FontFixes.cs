using UnityEngine;
using I2.Loc;

public class FontFixes : MonoBehaviour
{
    public RectTransform textRect;

    public float europeanFontHeightFix;
    public float russianFontHeightFix;
    public float chineseFontHeightFix;

    private Vector2 originalSize;
    
    void Awake()
    {
        // Holds the starting anchored position despite the name; the offset is applied once from
        // this base.
        originalSize = textRect.anchoredPosition;
    }

	void Start () 
    {
        MoveFonts();
	}

    void MoveFonts()
    {
        switch (LocalizationManager.CurrentLanguageCode)
        {
            case "ru": textRect.anchoredPosition = originalSize + new Vector2(0f, russianFontHeightFix); break;
            case "zh": textRect.anchoredPosition = originalSize + new Vector2(0f, chineseFontHeightFix);
                break;
            // Japanese shares the Chinese offset.
            case "ja": textRect.anchoredPosition = originalSize + new Vector2(0f, chineseFontHeightFix);
                break;
            default: textRect.anchoredPosition = originalSize + new Vector2(0f, europeanFontHeightFix); break;
        }
    }
}
