using System.Globalization;

namespace Norrano.MultiLanguage
{
    /// <summary>
    /// Names the language folder to load labels from: the current UI language as an upper-case
    /// three-letter code, for example "ENG" for English.
    /// </summary>
    public class MultiLanguagePath
    {
        #region Constant
        const string STR_LANGUAGE_DEFAULT_CODE = "ENG";
        #endregion

        #region Method(s)
        /// <summary>
        /// The invariant culture names no language, so it gives the default code.
        /// </summary>
        public void GetLanguage(out string pLanguage)
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;

            pLanguage = STR_LANGUAGE_DEFAULT_CODE;
            if (string.IsNullOrEmpty(culture.Name))
            {
                return;
            }

            pLanguage = culture.ThreeLetterISOLanguageName.ToUpperInvariant();
        }
        #endregion
    }
}
