/*
 * Data types for NVIDIA GPU tuning and monitoring. GDLParameterSetting holds the default, current,
 * maximum, minimum and step of one adjustable value and is nested in the clock, cooler and
 * core-voltage structures. The client policy structures carry power or thermal limits with their
 * policy and channel ids, and GDLCurrentStatus pairs clocks with an eight-entry utilization table.
 */
using System;
using System.Runtime.InteropServices;

namespace Norrano.EasyTune.GraphicsCard.Nvidia
{
    internal struct GDLAdapterClockInfo
    {
        internal GDLParameterSetting sMemoryClock;
        internal GDLParameterSetting sEngineClock;
    }

    /// <summary>
    /// No StructLayout or MarshalAs is given, so if these structures are marshaled the bool fields
    /// default to a four-byte Win32 BOOL.
    /// </summary>
    internal struct GDLAdapterCoolerSetting
    {
        internal bool bSupported;
        internal NV_COOLER_POLICY iCurrentPolicy;
        internal GDLParameterSetting sCooler;
    }

    internal struct GDLAdapterCoreVoltageInfo
    {
        internal bool bSupported;
        internal GDLParameterSetting sEngineVoltage;
    }

    /// <summary>
    /// The limits are unsigned, so a difference such as current minus min wraps to a large number
    /// instead of going negative when current is the smaller one.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct GDLClientPowerPolicyInfo
    {
        internal NV_GPU_CLIENT_POWER_POLICIES_POLICY_ID policyId;
        internal NV_GPU_CLIENT_POWER_TOPOLOGY_CHANNEL_ID channelId;
        internal uint powerLimitMin;
        internal uint powerLimitDefault;
        internal uint powerLimitMax;
        internal uint powerLimitCurrent;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct GDLClientThermalPolicyInfo
    {
        internal NV_GPU_CLIENT_THERMAL_POLICIES_POLICY_ID policyId;
        internal NV_GPU_CLIENT_THERMAL_READING_ID channelId;
        internal uint thermalLimitMin;
        internal uint thermalLimitDefault;
        internal uint thermalLimitMax;
        internal uint thermalLimitCurrent;
    }

    /// <summary>
    /// SizeConst 8 fixes the table at eight entries only when marshaled; a default-initialised
    /// instance holds a null array.
    /// </summary>
    internal struct GDLCurrentStatus
    {
        // Graphics engine clock speed in MHz.
        internal int iEngineClock;

        // Memory clock speed in MHz.
        internal int iMemoryClock;

        // Utilization table.
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
        internal Utilization[] UtilizationTable;
    }

    /// <summary>
    /// Apart from NONE, each value is a distinct power of two, so policies can be tested or
    /// combined as bits although the enum has no Flags attribute.
    /// </summary>
    internal enum NV_COOLER_POLICY : int
    {
        NVAPI_COOLER_POLICY_NONE = 0,
        NVAPI_COOLER_POLICY_MANUAL = 1,
        NVAPI_COOLER_POLICY_PERF = 2,
        NVAPI_COOLER_POLICY_TEMPERATURE_DISCRETE = 4,
        NVAPI_COOLER_POLICY_TEMPERATURE_CONTINUOUS = 8,
        NVAPI_COOLER_POLICY_TEMPERATURE_CONTINUOUS_SW = 16,
        NVAPI_COOLER_POLICY_DEFAULT = 32,
    }

    /// <summary>
    /// The only id is 0, so a zero-initialised GDLClientPowerPolicyInfo already names it.
    /// </summary>
    internal enum NV_GPU_CLIENT_POWER_POLICIES_POLICY_ID : int
    {
        NV_GPU_CLIENT_POWER_POLICIES_POLICY_TOTAL_GPU_POWER = 0,
    }

    internal enum NV_GPU_CLIENT_POWER_TOPOLOGY_CHANNEL_ID : int
    {
        NV_GPU_CLIENT_POWER_TOPOLOGY_CHANNEL_ID_TOTAL_GPU_POWER = 0,
        NV_GPU_CLIENT_POWER_TOPOLOGY_CHANNEL_ID_NORMALIZED_TOTAL_POWER = 1,
    }

    internal enum NV_GPU_CLIENT_THERMAL_POLICIES_POLICY_ID : int
    {
        NV_GPU_CLIENT_THERMAL_POLICIES_POLICY_GPS = 0,
        NV_GPU_CLIENT_THERMAL_POLICIES_POLICY_ACOUSTIC = 1,
    }

    internal enum NV_GPU_CLIENT_THERMAL_READING_ID : int
    {
        NV_GPU_CLIENT_THERMAL_READING_ID_GPU_AVG = 0,
        NV_GPU_CLIENT_THERMAL_READING_ID_GPU_MAX = 1,
        NV_GPU_CLIENT_THERMAL_READING_ID_BOARD = 2,
        NV_GPU_CLIENT_THERMAL_READING_ID_MEMORY = 3,
        NV_GPU_CLIENT_THERMAL_READING_ID_PWR_SUPPLY = 4,
    }

    internal enum NV_GPU_UTILIZATION_DOMAIN_ID : int
    {
        NVAPI_GPU_UTILIZATION_DOMAIN_GPU = 0,
        NVAPI_GPU_UTILIZATION_DOMAIN_FB = 1,
        NVAPI_GPU_UTILIZATION_DOMAIN_VID = 2,
        NVAPI_GPU_UTILIZATION_DOMAIN_BUS = 3,
    }

    internal struct GDLParameterSetting
    {
        // Default value.
        internal int iDefault;

        // Current value.
        internal int iCurrent;

        // Maximum value.
        internal int iMaximum;

        // Minimum value.
        internal int iMinimum;

        // Granularity setting.
        internal int iStep;
    }

    /// <summary>
    /// Two uints, 8 bytes per entry, so the eight-entry table in GDLCurrentStatus takes 64 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct Utilization
    {
        // Flag indicating whether or not the structured is valid.
        internal uint IsPresent;

        // Actual utilization percentage.
        internal uint Percentage;
    }

    /// <summary>
    /// From 6 on these numbers differ from AmdRadeonHardwareMonitorTypes (Voltage is 10 here, 8
    /// there), so a stored value has meaning only together with its vendor.
    /// </summary>
    public enum NvidiaHardwareMonitorTypes : int
    {
        Unknown = 0,
        FanSpeed4Rpm = 1,
        FanSpeed4Percent = 2,
        Temperature = 3,
        EngineClock = 4,
        MemoryClock = 5,
        EngineActivityPercent = 6,
        FrameBufferActivityPercent = 7,
        VideoEngineActivityPercent = 8,
        BusInterfaceActivityPercent = 9,
        Voltage = 10,
    }

    /// <summary>
    /// FindData casts stored feature numbers to this enum, and from 4 on they name different
    /// features than AmdRadeonTunningFeatures does.
    /// </summary>
    public enum NvidiaTunningFeatures : int
    {
        Unknown = 0,
        EngineClock = 1,
        MemoryClock = 2,
        FanSpeed = 3,
        MinimumCoreVoltage = 4,
        MaximumCoreVoltage = 5,
        PowerTarget = 6,
        ThermalTarget = 7
    }
}
