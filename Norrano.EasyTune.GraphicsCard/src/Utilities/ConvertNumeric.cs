/*
 * Converts between a float display value and an integer stored value by multiplying or dividing by
 * a precision factor. Zero input gives zero, and a zero factor just rounds the value to a whole
 * number.
 */
using System;

namespace Norrano.EasyTune.GraphicsCard.Utilities
{
    internal static class ConvertNumeric
    {
        public static int ToSavingFormat(float sourceValue, float precision)
        {
            int savingValue = 0;

            if (0 == sourceValue)
            {
                return savingValue;
            }

            if (0.0f == precision)
            {
                savingValue = Convert.ToInt32(sourceValue);
                return savingValue;
            }            

            // Convert.ToInt32 rounds to the nearest integer, with ties going to even; 1.25 with
            // precision 100 is saved as 125.
            savingValue = Convert.ToInt32(sourceValue * precision);

            return savingValue;
        }

        public static float ToDisplayFormat(float sourceValue, float precision)
        {
            float returnValue = 0.0f;

            if (0 == sourceValue)
            {
                return returnValue;
            }

            if (0.0f == precision)
            {
                returnValue = Convert.ToInt32(sourceValue);
                return returnValue;
            }            

            // A stored 125 with precision 100 displays as 1.25.
            returnValue = sourceValue / precision;

            return returnValue;
        }

    }
}
