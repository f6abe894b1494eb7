/*
 * In Awake, sets a UI Text's integer fontSize by the current language code: ru and zh use their
 * own sizes, ja shares the Chinese size, and all other codes use the European one.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

public class FontSizeFixesUI : MonoBehaviour
{
    public Text textLabel;

    public int europeanFontSizeFix;
    public int russianFontSizeFix;
    public int chineseFontSizeFix;

    void Awake()
    {
        switch (LocalizationManager.CurrentLanguageCode)
        {
            case "ru": textLabel.fontSize = russianFontSizeFix; break;
            case "zh": textLabel.fontSize = chineseFontSizeFix; break;
            case "ja": textLabel.fontSize = chineseFontSizeFix; break;
            default: textLabel.fontSize = europeanFontSizeFix; break;
        }
    }
}
