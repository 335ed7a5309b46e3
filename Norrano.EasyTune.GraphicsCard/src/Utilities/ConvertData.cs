/*
 * Fills a ControlConfigData from one graphics-adapter reading (clock, fan speed, cooler setting,
 * power or thermal) so a control gets a type, default, current and active value, a range and a
 * list of allowed values. Each public overload copies or derives these values, then calls
 * TranslateParameters to expand the range into discrete steps and appends them to
 * destinationData.Parameters. The clock overload hands off to the engine or memory helper by its
 * flag. The thermal overload with a flag can convert to Fahrenheit through ConvertTemperature
 * first. A null source or destination makes each fill return without changing anything.
 */
using System;
using System.Collections.Generic;
using Norrano.EasyTune.GraphicsCard.Preference;

namespace Norrano.EasyTune.GraphicsCard.Utilities
{
    public static class ConvertData
    {
        #region PublicMethod

        #region - Control Data -
        /// <summary>
        /// Only picks the engine or memory clock helper; the null checks happen inside those
        /// helpers, not here.
        /// </summary>
        public static void ToControlConfigData(bool bEngineClock, ref GraphicsAdapterClockInfo sourceData, ref ControlConfigData destinationData)
        {
            if (bEngineClock)
            {
                TranslateControlConfigData4EngineClock(ref sourceData, ref destinationData);
            }
            else
            {
                TranslateControlConfigData4MemoryClock(ref sourceData, ref destinationData);
            }
        }

        /// <summary>
        /// The caller's fanSpeed becomes the default, active and current value at once. The range
        /// comes from the fan's RPM limits with step 100 when bSpeedTypeRpm is true, otherwise from
        /// its percent limits with step 1. For example, MinRPM 800 and MaxRPM 1200 give the
        /// parameters 800, 900, 1000, 1100 and 1200.
        /// </summary>
        public static void ToControlConfigData(bool bSpeedTypeRpm, float fanSpeed, ref GraphicsFanSpeedInfo sourceData, ref ControlConfigData destinationData)
        {
            if (null == sourceData)
            {
                return;
            }

            if (null == destinationData)
            {
                return;
            }

            destinationData.Type = TuningConfigDataType.Fan;
            destinationData.DefaultValue = destinationData.ActiveValue = destinationData.CurrentValue = fanSpeed;

            List<float> parameters;
            float parameterMinimum = 0;
            float parameterMaximum = 0;
            float parameterStep = 0;

            parameters = new List<float>();
            
            if (bSpeedTypeRpm)
            {
                parameterMinimum = sourceData.MinRPM;
                parameterMaximum = sourceData.MaxRPM;
                parameterStep = 100;
            }
            else
            {
                parameterMinimum = sourceData.MinPercent;
                parameterMaximum = sourceData.MaxPercent;
                parameterStep = 1;
            }

            // The list and the Range are built from the same three locals, so Parameters and Range
            // agree.
            TranslateParameters(parameterMinimum, parameterMaximum, parameterStep, ref parameters);
            destinationData.Range.Maximum = parameterMaximum;
            destinationData.Range.Minimum = parameterMinimum;
            destinationData.Range.Step = parameterStep;
            // Values are appended, so anything already in destinationData.Parameters stays ahead
            // of them.
            foreach (float parameterValue in parameters)
            {
                destinationData.Parameters.Add(parameterValue);
            }
        }

        /// <summary>
        /// Uses the cooler's configured current value for default, active and current alike, and
        /// its configured minimum and maximum with a fixed step of 1.
        /// </summary>
        public static void ToControlConfigData(ref GraphicsCoolerSetting sourceData, ref ControlConfigData destinationData)
        {
            if (null == sourceData)
            {
                return;
            }

            if (null == destinationData)
            {
                return;
            }

            destinationData.Type = TuningConfigDataType.Fan;
            destinationData.DefaultValue = destinationData.ActiveValue = destinationData.CurrentValue = sourceData.Config.Current;

            List<float> parameters;
            float parameterMinimum = 0;
            float parameterMaximum = 0;
            float parameterStep = 0;

            parameters = new List<float>();

            parameterMinimum = sourceData.Config.Minimum;
            parameterMaximum = sourceData.Config.Maximum;
            parameterStep = 1;

            TranslateParameters(parameterMinimum, parameterMaximum, parameterStep, ref parameters);
            destinationData.Range.Maximum = parameterMaximum;
            destinationData.Range.Minimum = parameterMinimum;
            destinationData.Range.Step = parameterStep;
            foreach (float parameterValue in parameters)
            {
                destinationData.Parameters.Add(parameterValue);
            }
        }

        /// <summary>
        /// Power limits map to the Voltage type. Default and current come from separate source
        /// fields, and the active value starts equal to current. The step comes from the source, so
        /// a zero step yields a one-entry list holding the minimum.
        /// </summary>
        public static void ToControlConfigData(ref GraphicsPowerControlInfo sourceData, ref ControlConfigData destinationData)
        {
            if (null == sourceData)
            {
                return;
            }

            if (null == destinationData)
            {
                return;
            }

            destinationData.Type = TuningConfigDataType.Voltage;
            destinationData.DefaultValue = sourceData.Default;
            destinationData.CurrentValue = sourceData.Current;
            destinationData.ActiveValue = destinationData.CurrentValue;
            destinationData.Range.Maximum = sourceData.Maximum;
            destinationData.Range.Minimum = sourceData.Minimum;
            destinationData.Range.Step = sourceData.Step;

            List<float> parameters = new List<float>();
            // Reads the range back from destinationData after it was set, so the parameter list
            // follows exactly what Range holds.
            TranslateParameters(destinationData.Range.Minimum, destinationData.Range.Maximum, destinationData.Range.Step, ref parameters);
            foreach (float parameterValue in parameters)
            {
                destinationData.Parameters.Add(parameterValue);
            }
        }

        /// <summary>
        /// Same mapping as the power overload but typed Temperature, with all values kept in the
        /// source's own unit.
        /// </summary>
        public static void ToControlConfigData(ref GraphicsThermalControlInfo sourceData, ref ControlConfigData destinationData)
        {
            if (null == sourceData)
            {
                return;
            }

            if (null == destinationData)
            {
                return;
            }

            destinationData.Type = TuningConfigDataType.Temperature;
            destinationData.DefaultValue = sourceData.Default;
            destinationData.CurrentValue = sourceData.Current;
            destinationData.ActiveValue = destinationData.CurrentValue;
            destinationData.Range.Maximum = sourceData.Maximum;
            destinationData.Range.Minimum = sourceData.Minimum;
            destinationData.Range.Step = sourceData.Step;

            List<float> parameters = new List<float>();
            TranslateParameters(destinationData.Range.Minimum, destinationData.Range.Maximum, destinationData.Range.Step, ref parameters);
            foreach (float parameterValue in parameters)
            {
                destinationData.Parameters.Add(parameterValue);
            }
        }

        /// <summary>
        /// When bCelsius is false, the default, the current value and both range ends are converted
        /// to Fahrenheit, and the source step is replaced by a fixed 5. For example, minimum 30 and
        /// maximum 90 become 86 and 194, giving 86, 91, …, 191. The value 194 is left out because
        /// 86 plus a multiple of 5 never equals it.
        /// </summary>
        public static void ToControlConfigData(bool bCelsius, ref GraphicsThermalControlInfo sourceData, ref ControlConfigData destinationData)
        {
            if (null == sourceData)
            {
                return;
            }

            if (null == destinationData)
            {
                return;
            }

            destinationData.Type = TuningConfigDataType.Temperature;

            if (bCelsius)
            {
                destinationData.DefaultValue = sourceData.Default;
                destinationData.CurrentValue = sourceData.Current;
                destinationData.ActiveValue = destinationData.CurrentValue;
                destinationData.Range.Maximum = sourceData.Maximum;
                destinationData.Range.Minimum = sourceData.Minimum;
                destinationData.Range.Step = sourceData.Step;
            }
            else
            {
                // Convert.ToSingle narrows the double from ToFahrenheit back to float for the
                // control fields.
                destinationData.DefaultValue = Convert.ToSingle(ConvertTemperature.ToFahrenheit(sourceData.Default));
                destinationData.CurrentValue = Convert.ToSingle(ConvertTemperature.ToFahrenheit(sourceData.Current));
                destinationData.ActiveValue = destinationData.CurrentValue;
                destinationData.Range.Maximum = Convert.ToSingle(ConvertTemperature.ToFahrenheit(sourceData.Maximum));
                destinationData.Range.Minimum = Convert.ToSingle(ConvertTemperature.ToFahrenheit(sourceData.Minimum));
                destinationData.Range.Step = 5;
            }           
            
            List<float> parameters = new List<float>();
            TranslateParameters(destinationData.Range.Minimum, destinationData.Range.Maximum, destinationData.Range.Step, ref parameters);
            foreach (float parameterValue in parameters)
            {
                destinationData.Parameters.Add(parameterValue);
            }
        }

        #endregion - Control Data -               
        #endregion PublicMethod

        #region PrivateMethod

        #region - Control Data -
        /// <summary>
        /// Builds a Frequency control from the engine clock. The current value is the smaller of
        /// Current and Requested, so a reading of 1500 with a request of 1400 shows 1400, while
        /// 1300 against 1400 shows 1300.
        /// </summary>
        private static void TranslateControlConfigData4EngineClock(ref GraphicsAdapterClockInfo sourceData, ref ControlConfigData destinationData)
        {
            if (null == sourceData)
            {
                return;
            }

            if (null == destinationData)
            {
                return;
            }

            destinationData.Type = TuningConfigDataType.Frequency;
            destinationData.DefaultValue = sourceData.EngineClock.Default;

            if (sourceData.EngineClock.Current > sourceData.EngineClock.Requested)
            {
                destinationData.CurrentValue = sourceData.EngineClock.Requested;
            }
            else
            {
                destinationData.CurrentValue = sourceData.EngineClock.Current;
            }

            destinationData.ActiveValue = destinationData.CurrentValue;
            destinationData.Range.Maximum = sourceData.EngineClock.Maximum;
            destinationData.Range.Minimum = sourceData.EngineClock.Minimum;
            destinationData.Range.Step = sourceData.EngineClock.Step;

            List<float> parameters = new List<float>();
            // Parameters come straight from the source clock limits, which equal the Range values
            // just assigned.
            TranslateParameters(sourceData.EngineClock.Minimum, sourceData.EngineClock.Maximum, sourceData.EngineClock.Step, ref parameters);
            foreach (float parameterValue in parameters)
            {
                destinationData.Parameters.Add(parameterValue);
            }
        }

        /// <summary>
        /// Mirrors the engine clock helper using the MemoryClock fields, with the same choice of
        /// the lower of Current and Requested.
        /// </summary>
        private static void TranslateControlConfigData4MemoryClock(ref GraphicsAdapterClockInfo sourceData, ref ControlConfigData destinationData)
        {
            if (null == sourceData)
            {
                return;
            }

            if (null == destinationData)
            {
                return;
            }

            destinationData.Type = TuningConfigDataType.Frequency;
            destinationData.DefaultValue = sourceData.MemoryClock.Default;
            if (sourceData.MemoryClock.Current > sourceData.MemoryClock.Requested)
            {
                destinationData.CurrentValue = sourceData.MemoryClock.Requested;
            }
            else
            {
                destinationData.CurrentValue = sourceData.MemoryClock.Current;
            }
            destinationData.ActiveValue = destinationData.CurrentValue;
            destinationData.Range.Maximum = sourceData.MemoryClock.Maximum;
            destinationData.Range.Minimum = sourceData.MemoryClock.Minimum;
            destinationData.Range.Step = sourceData.MemoryClock.Step;

            List<float> parameters = new List<float>();
            TranslateParameters(sourceData.MemoryClock.Minimum, sourceData.MemoryClock.Maximum, sourceData.MemoryClock.Step, ref parameters);
            foreach (float parameterValue in parameters)
            {
                destinationData.Parameters.Add(parameterValue);
            }
        }

        /// <summary>
        /// Rebuilds pParameterTable as the values from minimumValue upward in steps of stepValue,
        /// keeping only those not above maximumValue. A zero step or equal ends give the single
        /// value minimumValue, which also keeps a zero step from looping without end. For example,
        /// 0 to 10 in steps of 3 gives 0, 3, 6 and 9.
        /// </summary>
        private static void TranslateParameters(float minimumValue, float maximumValue, float stepValue, ref List<float> pParameterTable)
        {
            if (pParameterTable.Count > 0)
            {
                pParameterTable.Clear();
            }

            if ((0.0 == stepValue) || ((minimumValue == maximumValue)))
            {
                pParameterTable.Add(minimumValue);
                return;
            }

            // Each entry is the previous one plus stepValue, and the loop stops once that sum
            // passes maximumValue.
            for (float parameterValue = minimumValue; parameterValue <= maximumValue; parameterValue += stepValue)
            {
                pParameterTable.Add(parameterValue);
            }            
        }
        #endregion - Contrl Data - 

        #endregion PrivateMethod
    }
}
