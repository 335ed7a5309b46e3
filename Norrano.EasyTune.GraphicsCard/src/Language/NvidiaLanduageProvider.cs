/*
 * Turns Nvidia tuning features, hardware monitor types and the thermal target unit into display
 * labels. Each label is looked up in a language XML document under Multilanguage/vTuner by enum
 * name, with fixed English text as the fallback. The constructor gets a language name from
 * MultiLanguagePath and has the inherited InitLanguageResource load m_xmlLanguage. Each public
 * GetString first asks whether the language changed and reloads if so, then tries the XML lookup.
 * An empty result or any exception falls through to the built-in default, which is never empty.
 */
using System;
using System.Xml.XPath;
using Norrano.EasyTune.GraphicsCard.Nvidia;
using Norrano.MultiLanguage;

namespace Norrano.EasyTune.GraphicsCard.Language
{
    internal class NvidiaLanduageProvider : LanduageProvider
    {
        public NvidiaLanduageProvider()
        {
            m_languagePath = new MultiLanguagePath();

            string windowsLanguage;
            m_languagePath.GetLanguage(out windowsLanguage);

            // If m_xmlLanguage comes back null, every XML lookup below returns early and the
            // English defaults supply the text.
            InitLanguageResource(windowsLanguage, out m_xmlLanguage);
        }


        /// <summary>
        /// The reload check runs on every call, so a language switch made while the program runs
        /// shows up on the next label request.
        /// </summary>
        public void GetString(NvidiaTunningFeatures tunningFeature, ref string pDisplayText)
        {
            try
            {
                if (CheckLanguageChanged())
                {
                    ReInitLanguageResource();
                }

                // With no XML loaded, RetrieveString returns without touching pDisplayText, so the
                // value the caller passed in decides whether the default is used.
                RetrieveString(tunningFeature, ref pDisplayText);
                if (!String.IsNullOrEmpty(pDisplayText))
                {
                    return;
                }

                RetrieveDefaultString(tunningFeature, ref pDisplayText);
            }
            catch
            {
                RetrieveDefaultString(tunningFeature, ref pDisplayText);
            }
        }

        /// <summary>
        /// Same flow as the feature overload, keyed by monitor type instead.
        /// </summary>
        public void GetString(NvidiaHardwareMonitorTypes hardwareMonitorType, ref string pDisplayText)
        {
            try
            {
                if (CheckLanguageChanged())
                {
                    ReInitLanguageResource();
                }

                RetrieveString(hardwareMonitorType, ref pDisplayText);
                if (!String.IsNullOrEmpty(pDisplayText))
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

        /// <summary>
        /// bCentigrade chooses between the Celsius and Fahrenheit wording of the thermal target
        /// label.
        /// </summary>
        public void GetString(bool bCentigrade, ref string pDisplayText)
        {
            try
            {
                if (CheckLanguageChanged())
                {
                    ReInitLanguageResource();
                }

                RetrieveThermalTargetString(bCentigrade, ref pDisplayText);
                if (!String.IsNullOrEmpty(pDisplayText))
                {
                    return;
                }

                RetrieveDefaultThermalTargetString(bCentigrade, ref pDisplayText);
            }
            catch
            {
                RetrieveDefaultThermalTargetString(bCentigrade, ref pDisplayText);
            }
        }

        private void RetrieveString(NvidiaTunningFeatures tunningFeature, ref string pDisplayText)
        {
            if (m_xmlLanguage == null)
            {
                return;
            }

            try
            {
                pDisplayText = string.Empty;
                // For EngineClock the path is
                // Multilanguage//vTuner//NvidiaTunningFeatures//EngineClock. Each // step matches
                // the named element at any depth below the previous one.
                var strPath = string.Format("Multilanguage//vTuner//NvidiaTunningFeatures//{0}", tunningFeature.ToString());
                // A missing element makes XPathSelectElement return null, and reading Value then
                // throws. The catch turns that into an empty string so the caller falls back to
                // the default.
                pDisplayText = m_xmlLanguage.XPathSelectElement(strPath).Value;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                pDisplayText = string.Empty;
            }

        }

        /// <summary>
        /// Fixed English labels carry their unit in parentheses. Any feature not listed here gets
        /// Unknown.
        /// </summary>
        private void RetrieveDefaultString(NvidiaTunningFeatures tunningFeature, ref string pDisplayText)
        {
            switch (tunningFeature)
            {
                case NvidiaTunningFeatures.EngineClock:
                    pDisplayText = "GPU Clock(MHz)";
                    break;
                case NvidiaTunningFeatures.MemoryClock:
                    pDisplayText = "Memory Clock(MHz)";
                    break;
                case NvidiaTunningFeatures.FanSpeed:
                    pDisplayText = "Fan Speed(%)";
                    break;
                case NvidiaTunningFeatures.MinimumCoreVoltage:
                    pDisplayText = "Min. Core Voltage(mV)";
                    break;
                case NvidiaTunningFeatures.MaximumCoreVoltage:
                    pDisplayText = "Max. Core Voltage(mV)";
                    break;
                case NvidiaTunningFeatures.PowerTarget:
                    pDisplayText = "Power Target(%)";
                    break;
                case NvidiaTunningFeatures.ThermalTarget:
                    pDisplayText = "Temperature Target(℃)";
                    break;
                default:
                    pDisplayText = "Unknown";
                    break;
            }
        }

        private void RetrieveString(NvidiaHardwareMonitorTypes hardwareMonitorType, ref string pDisplayText)
        {
            if (m_xmlLanguage == null)
            {
                return;
            }

            try
            {
                pDisplayText = string.Empty;
                // Monitor labels live under their own NvidiaHardwareMonitorTypes node, with the
                // same lookup and the same failure handling.
                var strPath = string.Format("Multilanguage//vTuner//NvidiaHardwareMonitorTypes//{0}",    hardwareMonitorType.ToString());
                pDisplayText = m_xmlLanguage.XPathSelectElement(strPath).Value;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                pDisplayText = string.Empty;
            }

        }

        /// <summary>
        /// Unlike the feature labels, monitor labels carry no unit. The RPM and percent fan
        /// readings share the label Fan.
        /// </summary>
        private void RetrieveDefaultString(NvidiaHardwareMonitorTypes hardwareMonitorType, ref string pDisplayText)
        {
            pDisplayText = string.Empty;
            switch (hardwareMonitorType)
            {
                case NvidiaHardwareMonitorTypes.EngineClock:
                    pDisplayText = "GPU Clock";
                    break;
                case NvidiaHardwareMonitorTypes.MemoryClock:
                    pDisplayText = "Memory Clock";
                    break;
                case NvidiaHardwareMonitorTypes.EngineActivityPercent:
                    pDisplayText = "GPU Usage";
                    break;
                case NvidiaHardwareMonitorTypes.FrameBufferActivityPercent:
                    pDisplayText = "Frame Buffer Usage";
                    break;
                case NvidiaHardwareMonitorTypes.VideoEngineActivityPercent:
                    pDisplayText = "Video Engine Usage";
                    break;
                case NvidiaHardwareMonitorTypes.BusInterfaceActivityPercent:
                    pDisplayText = "Bus Interface Usage";
                    break;
                case NvidiaHardwareMonitorTypes.FanSpeed4Rpm:
                case NvidiaHardwareMonitorTypes.FanSpeed4Percent:
                    pDisplayText = "Fan";
                    break;
                case NvidiaHardwareMonitorTypes.Temperature:
                    pDisplayText = "Temperature";
                    break;
                case NvidiaHardwareMonitorTypes.Voltage:
                    pDisplayText = "Voltage";
                    break;
                default:
                    pDisplayText = "Unknown";
                    break;
            }
        }

        private void RetrieveThermalTargetString(bool bCentigrade, ref string pDisplayText)
        {
            if (m_xmlLanguage == null)
            {
                return;
            }

            try
            {
                pDisplayText = string.Empty;
                string strPath;
                if (bCentigrade)
                {
                    strPath = string.Format("Multilanguage//vTuner//NvidiaTunningFeatures//{0}", NvidiaTunningFeatures.ThermalTarget.ToString());
                }
                else
                {
                    // Fahrenheit uses the same element name with F appended, ThermalTargetF, so
                    // the language file needs a separate entry for each scale.
                    strPath = string.Format("Multilanguage//vTuner//NvidiaTunningFeatures//{0}F", NvidiaTunningFeatures.ThermalTarget.ToString());
                }

                pDisplayText = m_xmlLanguage.XPathSelectElement(strPath).Value;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                pDisplayText = string.Empty;
            }
        }

        /// <summary>
        /// Mirrors the XML choice, with the degree sign of the chosen scale.
        /// </summary>
        private void RetrieveDefaultThermalTargetString(bool bCentigrade, ref string pDisplayText)
        {
            if (bCentigrade)
            {
                pDisplayText = "Temperature Target(℃)";
            }
            else
            {
                pDisplayText = "Temperature Target(℉)";
            }
        }
    }
}
