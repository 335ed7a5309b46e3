/*
 * Plain data holders for one saved graphics card profile: device identity numbers, a list of
 * per-feature performance values and a single fan setting. GraphicsCardConfigFile serializes the
 * whole object to XML with XmlSerializer and reads it back the same way.
 */
using System.Collections.Generic;
using Norrano.EasyTune.GraphicsCard.Nvidia;

namespace Norrano.EasyTune.GraphicsCard
{
    public class PerformanceConfig
    {
        public int FeatureId { get; set; }
        public float CurrentValue { get; set; }
    }

    public class FanSpeedConfig
    {
        public TuningConfigDataFanCustomizedFlag CustomizedFlag{ get; set; }
        public float CurrentValue { get; set; }
    }

    public class GraphicsCardConfigData
    {
        /// <summary>
        /// The list and the fan setting are created up front, so a new object has no null members.
        /// Elements missing from a deserialized file leave these starting values in place.
        /// </summary>
        public GraphicsCardConfigData()
        {
            Vendor = GraphicsHardwareVendor.Unknown;
            DeviceVendorId = 0;
            SubSystemId = 0;
            RevisionId = 0;
            ExtDeviceId = 0;

            PerformanceConfigs = new List<PerformanceConfig>();
            FanConfig = new FanSpeedConfig();
            FanConfig.CustomizedFlag = TuningConfigDataFanCustomizedFlag.None;
            FanConfig.CurrentValue = 0;
        }

        public GraphicsHardwareVendor Vendor { get; set; }
        public uint DeviceVendorId { get; set; }
        public uint SubSystemId { get; set; }
        public uint RevisionId { get; set; }
        public uint ExtDeviceId { get; set; }

        public List<PerformanceConfig> PerformanceConfigs { get; set; }
        public FanSpeedConfig FanConfig { get; set; }
    }
}
