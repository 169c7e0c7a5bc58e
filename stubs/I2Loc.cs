// Stand-in for I2 Localization (namespace I2.Loc), the asset package that holds the game's
// languages. It holds only the members the project calls: LocalizationManager.CurrentLanguage.
//
// CurrentLanguage is a plain settable language name. Until it is set it is the English name of
// the system's language without its region ("French" for fr-FR, "English" for en-US), taken from
// CultureInfo.CurrentUICulture, else CultureInfo.InstalledUICulture; when neither names a
// language (the invariant culture, e.g. LANG=C), it is "English", the game's first language.
using System.Globalization;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static string _currentLanguage;

        /// <summary>The language the texts are shown in, by its English name.</summary>
        public static string CurrentLanguage
        {
            get
            {
                if (_currentLanguage == null)
                {
                    _currentLanguage = SystemLanguageName();
                }
                return _currentLanguage;
            }
            set
            {
                _currentLanguage = value ?? "";
            }
        }

        private static string SystemLanguageName()
        {
            return LanguageName(CultureInfo.CurrentUICulture)
                ?? LanguageName(CultureInfo.InstalledUICulture)
                ?? "English";
        }

        /// <summary>The English name of the culture's language without region, or null for none.</summary>
        private static string LanguageName(CultureInfo culture)
        {
            // Walk up to the neutral culture ("fr-FR" -> "fr"), whose EnglishName has no region.
            while (culture != null && !culture.IsNeutralCulture && !string.IsNullOrEmpty(culture.Name))
            {
                culture = culture.Parent;
            }
            if (culture == null || string.IsNullOrEmpty(culture.Name))
            {
                return null;
            }
            string name = culture.EnglishName;
            // Some runtimes still add a qualifier in parentheses to a neutral culture's name.
            int parenthesis = name.IndexOf(" (");
            return parenthesis > 0 ? name.Substring(0, parenthesis) : name;
        }
    }
}
