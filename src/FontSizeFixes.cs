/*
 * In Awake, sets a TextMesh's characterSize from the current language code: ru and zh use their
 * own values, ja shares the Chinese value, and every other code uses the European one.
 */
using UnityEngine;
using I2.Loc;

public class FontSizeFixes : MonoBehaviour
{
    public TextMesh textLabel;

    public float europeanFontSizeFix;
    public float russianFontSizeFix;
    public float chineseFontSizeFix;

    void Awake()
    {
        switch (LocalizationManager.CurrentLanguageCode)
        {
            case "ru": textLabel.characterSize = russianFontSizeFix; break;
            case "zh": textLabel.characterSize = chineseFontSizeFix; break;
            case "ja": textLabel.characterSize = chineseFontSizeFix; break;
            default: textLabel.characterSize = europeanFontSizeFix; break;
        }
    }
}
