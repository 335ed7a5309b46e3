/*
 * Plain property holders for graphics adapter readings and tuning limits. They cover parameter
 * settings with default, current, limit and step values, power and thermal limits, clock and
 * activity readings, fan ranges, cooler state and the adapter's name, index and bus location.
 * Every class here that holds another holder creates it in its constructor, so those members never
 * start out null.
 */
using System;
using Norrano.EasyTune.GraphicsCard.Nvidia;

namespace Norrano.EasyTune.GraphicsCard
{
    /// <summary>
    /// Default, Current and Requested are separate values next to the Minimum and Maximum bounds
    /// and the Step size. Nothing in this class keeps a value inside the range or on a step.
    /// </summary>
    public class GraphicsParameterSetting
    {
        public float Default { get; set; }
        public float Current { get; set; }
        public float Maximum { get; set; }
        public float Minimum { get; set; }
        public float Requested { get; set; }
        public float Step { get; set; }
    }

    public class GraphicsAdapterClockInfo
    {
        public GraphicsAdapterClockInfo()
        {
            MemoryClock = new GraphicsParameterSetting();
            EngineClock = new GraphicsParameterSetting();
        }

        public GraphicsParameterSetting MemoryClock { get; set; }
        public GraphicsParameterSetting EngineClock { get; set; }
    }

    /// <summary>
    /// Same fields as GraphicsParameterSetting without Requested, and likewise with no range
    /// checks.
    /// </summary>
    public class GraphicsPowerControlInfo
    {
        public float Default { get; set; }
        public float Current { get; set; }
        public float Maximum { get; set; }
        public float Minimum { get; set; }
        public float Step { get; set; }
    }

    public class GraphicsThermalControlInfo
    {
        public float Default { get; set; }
        public float Current { get; set; }
        public float Maximum { get; set; }
        public float Minimum { get; set; }
        public float Step { get; set; }
    }

    public class GraphicsPowerManagementActivity
    {
        public int EngineClock { get; set; }
        public int MemoryClock { get; set; }
        public int Vddc { get; set; }
        public int ActivityPercent { get; set; }
        public int CurrentPerformanceLevel { get; set; }
        public int CurrentBusSpeed { get; set; }
        public int CurrentBusLanes { get; set; }
        public int MaximumBusLanes { get; set; }
    }

    /// <summary>
    /// bPresent and Percentage are set independently. Percentage is unsigned, so it cannot hold a
    /// negative reading.
    /// </summary>
    public class DomainUtilization
    {
        public bool bPresent {get;set;}
        public UInt32 Percentage { get; set; }
    }

    /// <summary>
    /// Two clocks plus four utilization domains. The domains are created here, so readers can test
    /// bPresent without a null check.
    /// </summary>
    public class GraphicsPowerManagementActivityEx
    {
        public GraphicsPowerManagementActivityEx()
        {
            EngineActivity = new DomainUtilization();
            FrameBufferActivity = new DomainUtilization();
            VideoEngineActivity = new DomainUtilization();
            BusInterfaceActivity = new DomainUtilization();
        }

        public int EngineClock { get; set; }
        public int MemoryClock { get; set; }
        public DomainUtilization EngineActivity { get; set; }   //GPU Activity
        public DomainUtilization FrameBufferActivity { get; set; }  //FrameBuffer Activity
        public DomainUtilization VideoEngineActivity { get; set; }  //Video Decode Activity
        public DomainUtilization BusInterfaceActivity { get; set; } //PCIe Activity
    }

    public class GraphicsFanSpeedInfo
    {
        public int Flags { get; set; }
        public int MinPercent { get; set; }
        public int MaxPercent { get; set; }
        public int MinRPM { get; set; }
        public int MaxRPM { get; set; }
    }

    /// <summary>
    /// A new cooler setting reports no support, no manual mode, and all-zero values in Config until
    /// it is filled in.
    /// </summary>
    public class GraphicsCoolerSetting
    {
        public GraphicsCoolerSetting()
        {
            Support = false;
            Manual = false;
            Config = new GraphicsParameterSetting();
        }
        
        public bool Support { get; set; }
        public bool Manual { get; set; }
        public GraphicsParameterSetting Config { get; set; }
    }

    /// <summary>
    /// Only Minimum is public; Maximum and Step are internal. Code outside this assembly can
    /// therefore read and set only the lower bound.
    /// </summary>
    public class GraphicsParameterRange
    {
        public float Minimum { get; set; }
        internal float Maximum { get; set; }
        internal float Step { get; set; }
    }

    /// <summary>
    /// The name, index and bus, device and function numbers are stored exactly as given, with no
    /// validation.
    /// </summary>
    public class GraphicsAdapterInfo
    {
        public string AdapterName {get;set;}
        public Int32 AdapterIndex { get; set; }
        public Int32 BusNumber { get; set; }
        public Int32 DeviceNumber { get; set; }
        public Int32 FunctionNumber { get; set; }
    }
}
