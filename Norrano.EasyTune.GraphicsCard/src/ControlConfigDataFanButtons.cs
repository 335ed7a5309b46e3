/*
 * Groups four fan-control button descriptors: automatic, manual, user-defined, and the one that
 * shows the user-define window. The constructor gives each one a fresh FanButtonInfo, so none
 * starts null.
 */
namespace Norrano.EasyTune.GraphicsCard
{
    public class ControlConfigDataFanButtons
    {
        public ControlConfigDataFanButtons()
        {
            AutomaticButton = new FanButtonInfo();
            ManualButton = new FanButtonInfo();
            UserDefineButton = new FanButtonInfo();
            ShowUserDefineWindowButton = new FanButtonInfo();
        }

        public FanButtonInfo AutomaticButton { get; set; }
        public FanButtonInfo ManualButton { get; set; }
        public FanButtonInfo UserDefineButton { get; set; }
        public FanButtonInfo ShowUserDefineWindowButton { get; set; }
    }
}
