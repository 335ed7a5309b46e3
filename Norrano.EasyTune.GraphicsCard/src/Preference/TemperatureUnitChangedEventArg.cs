/*
 * Event argument that carries a newly chosen temperature unit as a settable string.
 */
using System;

namespace Norrano.EasyTune.GraphicsCard.Preference
{
    public class TemperatureUnitChangedEventArg : EventArgs
    {
        public string TemperatureUnit
        {
            get;
            set;
        }

        public TemperatureUnitChangedEventArg()
        {
        }
    }
}
