/*
 * Supplies the Celsius and Fahrenheit unit strings, tests whether a unit string is the Celsius
 * one, and converts temperatures between the two scales.
 */
using System;

namespace Norrano.EasyTune.GraphicsCard.Utilities
{
    public static class ConvertTemperature
    {
        public static string CelsiusUnit
        {
            get
            {
                return "℃";
            }
        }

        public static string FahrenheitUnit
        {
            get
            {
                return "℉";
            }
        }

        public static bool IsCelsiusUnit(string temperatureUnit)
        {
            // The ordinal comparison needs an exact character match, so any other string,
            // including null, yields false.
            if (0 == String.Compare(temperatureUnit, CelsiusUnit, StringComparison.Ordinal))
            {
                return true;
            }
            else
            {                
                return false;
            }                
        }

        public static double ToFahrenheit(double celsius)
        {
            // For example, 30 gives 1.8 × 30 + 32 = 86.
            return (1.8 * celsius) + 32;
        }

        public static double ConvertFahrenheitToCelsius(double fahrenheit)
        {
            // The inverse of ToFahrenheit, so 86 returns to 30.
            return (5.0 / 9.0) * (fahrenheit - 32);
        }

    }
}
