/*
 * Base class for language providers. It loads the XML language document for a language code from
 * the working directory and tracks which code is in effect so subclasses can detect a change.
 * Subclasses set m_languagePath and call InitLanguageResource. After that, CheckLanguageChanged
 * compares the selected code with Language, and ReInitLanguageResource reloads m_xmlLanguage.
 */
using System.Xml.XPath;
using System.Xml.Linq;
using System.IO;
using Norrano.SystemManagement;
using Norrano.MultiLanguage;

namespace Norrano.EasyTune.GraphicsCard.Language
{
    internal class LanduageProvider
    {
        #region Class-level members.

        protected const string STR_LANGUAGE_FILE_NAME = "Norrano.EasyTune.GraphicsCard.xml";
        protected const string STR_LANGUAGE_FOLDER_NAME = "Language";
        protected const string STR_LANGUAGE_DEFAULT_CODE = "ENG";

        /// <summary>
        /// Null until a load succeeds, and set back to null when a reload fails.
        /// </summary>
        protected XDocument m_xmlLanguage = default(XDocument);
        protected MultiLanguagePath m_languagePath = default(MultiLanguagePath);
        #endregion

        #region Constructor(s).
        public LanduageProvider()
        {

        }
        #endregion

        #region Properties.
        /// <summary>
        /// Code of the last requested language, or ENG when that language's file was missing; null
        /// before any load with a non-empty code.
        /// </summary>
        public string Language
        {
            get;
            protected set;
        }
        #endregion

        #region Other methods.

        /// <summary>
        /// Returns true only when the file loaded. Example: code ENG under working directory D
        /// gives D/Language/ENG/Norrano.EasyTune.GraphicsCard.xml.
        /// </summary>
        protected bool InitLanguageResource(string languageabbreviation, out XDocument pNewXDocument)
        {
            bool retVal = false;
            string baseDirectory = string.Empty;
            string fullPath = string.Empty;
            string language = string.Empty;

            pNewXDocument = default(XDocument);

            // An empty code returns false with a null document and leaves Language unchanged.
            if (string.IsNullOrEmpty(languageabbreviation))
            {
                return retVal;
            }

            language = languageabbreviation;

            baseDirectory = Norrano.SystemManagement.WorkingDirectory.GetCurrentDirectory(true);

            fullPath = Path.Combine(baseDirectory, STR_LANGUAGE_FOLDER_NAME, language, STR_LANGUAGE_FILE_NAME);
            // A missing file records ENG as the language even though no document is loaded, so a
            // selected code without a file keeps differing from Language and every change check
            // triggers a reload.
            if (!File.Exists(fullPath))
            {
                Language = STR_LANGUAGE_DEFAULT_CODE;
                return retVal;
            }

            try
            {
                Language = language;
                pNewXDocument = XDocument.Load(fullPath);
                retVal = true;
            }
            catch
            {
                // A load failure keeps Language as the requested code, so no reload follows until
                // the selection changes.
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Reloads for the currently selected code and replaces m_xmlLanguage even when the new
        /// load fails.
        /// </summary>
        protected void ReInitLanguageResource()
        {
            string language = string.Empty;

            if (m_languagePath == null)
            {
                return;
            }
            m_languagePath.GetLanguage(out language);
            InitLanguageResource(language, out m_xmlLanguage);
        }

        protected bool CheckLanguageChanged()
        {
            bool retVal = false;
            string language = string.Empty;

            if (m_languagePath == null)
            {
                return retVal;
            }

            m_languagePath.GetLanguage(out language);
            // An empty selection never counts as a change.
            if (string.IsNullOrEmpty(language))
            {
                return retVal;
            }

            // The comparison ignores case; a null Language compares unequal to any non-empty code,
            // which forces a reload.
            retVal = !(string.Compare(Language, language, true) == 0);
            return retVal;
        }
        #endregion
    }
}
