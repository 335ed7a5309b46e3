/*
 * Supplies display text for AMD tuning features and hardware monitor readings. The constructor
 * reads the selected language code and loads that language's XML document through the base class.
 * Each GetString call first reloads the document if the selected language no longer matches the
 * loaded one. It then looks up the enum name by XPath and falls back to built-in English text when
 * the lookup gives an empty string or anything throws.
 */
using System;
using System.Xml.XPath;
using Norrano.EasyTune.GraphicsCard.AMD;
using Norrano.MultiLanguage;

namespace Norrano.EasyTune.GraphicsCard.Language
{
    internal class AmdLanduageProvider : LanduageProvider
    {
        #region Constructor(s).
        /// <summary>
        /// m_languagePath must be set before loading, because the base class's change check and
        /// reload return early when it is null.
        /// </summary>
        public AmdLanduageProvider()
        {
            m_languagePath = new MultiLanguagePath();
            string language;
            m_languagePath.GetLanguage(out language);
            // m_xmlLanguage ends up null when the file is missing or fails to load.
            InitLanguageResource(language, out m_xmlLanguage);
        }
        #endregion

        #region Other methods.
        public void GetString(AmdRadeonTunningFeatures tunningFeature, ref string pDisplayText)
        {
            try
            {
                // A language switch reloads the document before the lookup.
                if (CheckLanguageChanged())
                {
                    ReInitLanguageResource();
                }

                RetrieveString(tunningFeature, ref pDisplayText);
                // An empty result, including one from a missing element, falls through to the
                // built-in text.
                if ((!string.IsNullOrEmpty(pDisplayText)))
                {
                    return;
                }
                RetrieveDefaultString(tunningFeature, ref pDisplayText);
            }
            catch
            {
                // Any failure, including one during the reload, still yields a default label.
                RetrieveDefaultString(tunningFeature, ref pDisplayText);
            }
        }

        public void GetString(AmdRadeonHardwareMonitorTypes hardwareMonitorType, ref string pDisplayText)
        {
            try
            {
                if (CheckLanguageChanged())
                {
                    ReInitLanguageResource();
                }

                RetrieveString(hardwareMonitorType, ref pDisplayText);
                if (!string.IsNullOrEmpty(pDisplayText))
                {
                    return;
                }
                RetrieveDefaultString(hardwareMonitorType, ref pDisplayText);
            }
            catch
            {
                RetrieveDefaultString(hardwareMonitorType, ref pDisplayText);
            }
        }

        private void RetrieveString(AmdRadeonTunningFeatures tunningFeature, ref string pDisplayText)
        {
            // With no document the text stays as the caller passed it; GetString then uses the
            // defaults only if that text is null or empty.
            if (m_xmlLanguage == null)
            {
                return;
            }

            try
            {
                pDisplayText = string.Empty;
                // Example: EngineClock gives the path
                // Multilanguage//vTuner//AmdRadeonTunningFeatures//EngineClock, where each //
                // matches descendants at any depth.
                string path = string.Format("Multilanguage//vTuner//AmdRadeonTunningFeatures//{0}", tunningFeature.ToString());

                // A missing element makes XPathSelectElement return null, so .Value throws and the
                // catch below yields an empty string.
                pDisplayText = m_xmlLanguage.XPathSelectElement(path).Value;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                pDisplayText = string.Empty;
            }
        }

        /// <summary>
        /// Fixed English labels for when the language file gives nothing; values with no case get
        /// Unknown.
        /// </summary>
        private void RetrieveDefaultString(AmdRadeonTunningFeatures tunningFeature, ref string pDisplayText)
        {
            switch (tunningFeature)
            {
                case AmdRadeonTunningFeatures.EngineClock:
                    pDisplayText = @"GPU Clock(MHz)";
                    break;
                case AmdRadeonTunningFeatures.MemoryClock:
                    pDisplayText = @"Memory Clock(MHz)";
                    break;
                case AmdRadeonTunningFeatures.FanSpeed:
                    pDisplayText = @"Fan Speed(%)";
                    break;
                case AmdRadeonTunningFeatures.PowerTarget:
                    pDisplayText = @"Power Target(%)";
                    break;
                default:
                    pDisplayText = @"Unknown";
                    break;
            }
        }

        private void RetrieveString(AmdRadeonHardwareMonitorTypes hardwareMonitorType, ref string pDisplayText)
        {
            if (m_xmlLanguage == null)
            {
                return;
            }

            try
            {
                pDisplayText = string.Empty;
                // Same lookup as the feature overload, under the AmdRadeonHardwareMonitorTypes
                // element.
                string path = string.Format("Multilanguage//vTuner//AmdRadeonHardwareMonitorTypes//{0}", hardwareMonitorType.ToString());
                pDisplayText = m_xmlLanguage.XPathSelectElement(path).Value;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                pDisplayText = string.Empty;
            }
        }

        private void RetrieveDefaultString(AmdRadeonHardwareMonitorTypes hardwareMonitorType, ref string pDisplayText)
        {
            switch (hardwareMonitorType)
            {
                case AmdRadeonHardwareMonitorTypes.EngineClock:
                    pDisplayText = @"GPU Clock";
                    break;
                case AmdRadeonHardwareMonitorTypes.MemoryClock:
                    pDisplayText = @"Memory Clock";
                    break;
                case AmdRadeonHardwareMonitorTypes.Vddc:
                    pDisplayText = @"Vddc";
                    break;
                case AmdRadeonHardwareMonitorTypes.ActivityPercent:
                    pDisplayText = @"GPU Usage";
                    break;
                // Both fan speed kinds share the label Fan.
                case AmdRadeonHardwareMonitorTypes.FanSpeed4Rpm:
                case AmdRadeonHardwareMonitorTypes.FanSpeed4Percent:
                    pDisplayText = @"Fan";
                    break;
                case AmdRadeonHardwareMonitorTypes.Temperature:
                    pDisplayText = @"Temperature";
                    break;
                case AmdRadeonHardwareMonitorTypes.Voltage:
                    pDisplayText = @"Voltage";
                    break;
                default:
                    pDisplayText = @"Unknown";
                    break;
            }
        }
        #endregion
    }
}
