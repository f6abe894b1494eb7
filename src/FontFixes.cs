/*
 * Shifts a UI text element vertically by a per-language offset once at startup, using the current
 * language code from I2 Localization. Japanese uses the Chinese offset, and any code other than
 * ru, zh or ja uses the European one.
 */
using UnityEngine;
using I2.Loc;

public class FontFixes : MonoBehaviour
{
    public RectTransform textRect;

    public float europeanFontHeightFix;
    public float russianFontHeightFix;
    public float chineseFontHeightFix;

    private Vector2 originalPosition;
    
    void Awake()
    {
        // The offset is applied once from the starting anchored position.
        originalPosition = textRect.anchoredPosition;
    }

	/// <summary>
	/// Start runs after Awake, so the original position has been captured before it is offset.
	/// </summary>
	void Start () 
    {
        MoveFonts();
	}

    void MoveFonts()
    {
        switch (LocalizationManager.CurrentLanguageCode)
        {
            case "ru": textRect.anchoredPosition = originalPosition + new Vector2(0f, russianFontHeightFix); break;
            case "zh": textRect.anchoredPosition = originalPosition + new Vector2(0f, chineseFontHeightFix);
                break;
            case "ja": textRect.anchoredPosition = originalPosition + new Vector2(0f, chineseFontHeightFix);
                break;
            default: textRect.anchoredPosition = originalPosition + new Vector2(0f, europeanFontHeightFix); break;
        }
    }
}
