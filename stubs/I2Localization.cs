// Stand-in for I2 Localization (namespace I2.Loc). The project ships no language sources, so a
// term translates to itself; the language code is what the device reported ("en" at start).
namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static string CurrentLanguageCode { get; set; } = "en";
    }

    public static class ScriptLocalization
    {
        public static string Get(string term)
        {
            return term;
        }
    }
}
