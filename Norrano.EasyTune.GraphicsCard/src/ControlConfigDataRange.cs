/*
 * Holds a float minimum, maximum and step, plus a double tick frequency.
 */
namespace Norrano.EasyTune.GraphicsCard
{
    public class ControlConfigDataRange
    {
        public float Maximum { get; set; }
        public float Minimum { get; set; }
        public float Step { get; set; }
        public double TickFrequency { get; set; }
    }
}
