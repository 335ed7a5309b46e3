using System;
using System.Runtime.InteropServices;

namespace Norrano.EasyTune.GraphicsCard.AMD
{
    /// <summary>
    /// Field order and sizes must match the native ADL layout. With Ansi, each ByValTStr is 256
    /// bytes inline and keeps at most 255 characters plus the terminator. Total: 9 ints plus 6 ×
    /// 256 = 1572 bytes. Changing any SizeConst shifts every later field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct ADLAdapterInfo
    {
        // Size of the structure
        public int Size;

        // Adapter index.
        public int AdapterIndex;

        // Unique device ID - optional
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string UDID;

        // BUS number
        public int BusNumber;

        // Corresponding device number
        public int DeviceNumber;

        // Function number
        public int FunctionNumber;

        // Vendor ID (AMD, NVIDIA)
        public int VendorID;

        // Adapter name, as reported by the driver.
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string AdapterName;

        // Display name, as reported by the driver.
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string DisplayName;

        // Present or not; 1 if present and 0 if not present.
        public int Present;

        // Exist or not; 1 is exist and 0 is not present.
        public int Exist;

        // Driver registry path of this adatper.
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string DriverPath;

        // Driver registry path Ext for.
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string DriverPathExt;

        // PNP string from Windows.
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string PNPString;

        // OS Display Index. If the adapter is not connected to the OS, then this member will be set to ADL_OSDI_INVALID. 
        // This index is the same index as the one used in the Display Only APIs.
        public int OSDisplayIndex;
    }

    /// <summary>
    /// Four ints, 16 bytes. iSize sits first, as in the other sized ADL layouts.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLAdapterODClockConfig
    {
        internal int iSize;
        internal int iFlags;
        internal int iMemoryClock;
        internal int iEngineClock;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLAdapterODClockInfo
    {
        /// <summary>
        /// Each ADLODClockSetting is 6 ints inline, so this is 2 + 12 = 14 ints, 56 bytes.
        /// </summary>
        internal int iSize;
        internal int iFlags;
        internal ADLODClockSetting sMemoryClock;
        internal ADLODClockSetting sEngineClock;
    }


    //Crossfire structures

    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLCrossfireComb
    {
        internal int iNumLinkAdapter; //One of ADL_XFIRE_NUMLINKxxx values
        /// <summary>
        /// Marshaled as exactly 3 inline ints. An array of another length in a managed instance
        /// makes marshaling throw.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        internal int[] iAdaptLink;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLCrossfireInfo
    {
        internal int iErrorCode; //One of ADL_XFIRE_ERR_xxx
        internal int iState;
        internal int iSupported;
    }

    //Display structures

    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLDisplayID
    {
        internal int DisplayLogicalIndex;
        internal int DisplayPhysicalIndex;
        internal int DisplayLogicalAdapterIndex;
        internal int DisplayPhysicalAdapterIndex;
    }

    /// <summary>
    /// The display ID is 4 ints inline, then 1 int, 2 × 256 Ansi bytes and 5 ints: 10 ints plus
    /// 512 bytes, 552 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct ADLDisplayInfo
    {
        internal ADLDisplayID DisplayID;
        internal int DisplayControllerIndex;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        internal string DisplayName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        internal string DisplayManufacturerName;
        internal int DisplayType;
        internal int DisplayOutputType;
        internal int DisplayConnector;
        internal int DisplayInfoMask;
        // Bit 0: connected, bit 1: mapped.
        internal int DisplayInfoValue;
    }

    /// <summary>
    /// CharSet has no effect here since there are no string fields. The layout is 6 ints, 24 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct ADLFanSpeedInfo
    {
        // Size of the structure
        public int Size;

        // Possible valid values:
        // ADL_DL_FANCTRL_SUPPORTS_PERCENT_READ
        // ADL_DL_FANCTRL_SUPPORTS_PERCENT_WRITE
        // ADL_DL_FANCTRL_SUPPORTS_RPM_READ
        // ADL_DL_FANCTRL_SUPPORTS_RPM_WRITE
        public int Flags;

        // Minimum possible fan speed value in percentage.
        public int MinPercent;

        // Maximum possible fan speed value in percentage.
        public int MaxPercent;

        // Minimum possible fan speed value in revolutions per minute (RPM).
        public int MinRPM;

        // Maximum possible fan speed value in revolutions per minute (RPM).
        public int MaxRPM;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct ADLFanSpeedValue
    {
        // Size of the structure
        public int Size;

        // Fan speed type.
        // Valid value is either ADL_DL_FANCTRL_SPEED_TYPE_RPM or ADL_DL_FANCTRL_SPEED_TYPE_PERCENT.
        public int SpeedType;

        // Fan speed value in either percentage or revolution per minute depending on "iSpeedType" field.
        public int FanSpeed;

        // Possible valid values:
        // 0: For Read (Get) function use only. Means no customer mode.
        // 1: For Write (Set) function use only. Fan speed control done in turn off/disable fan speed auto-tuning algorithm (manual mode).
        public int Flags;
    }

    /// <summary>
    /// The two ranges are nested inline at 3 ints each: 3 + 6 + 2 = 11 ints, 44 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLOD6Capabilities
    {
        internal int iCapabilities;
        internal int iSupportedStates;
        internal int iNumberOfPerformanceLevels;
        internal ADLOD6ParameterRange sEngineClockRange;
        internal ADLOD6ParameterRange sMemoryClockRange;
        internal int iExtValue;
        internal int iExtMask;
    }
    //Extended Capabilities inlcudes minimum and maximum overdrive percentage of the GPU/Memory
    //Reported capabilities are always atleast as good as those reported by ADLOD6Capabilities 
    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLOD6CapabilitiesEx
    {
        internal int iCapabilities;
        internal int iSupportedStates;
        internal ADLOD6ParameterRange sEngineClockPercent;
        internal ADLOD6ParameterRange sMemoryClockPercent;
        internal ADLOD6ParameterRange sPowerControlPercent;
        internal int iExtValue;
        internal int iExtMask;
    }


    /// <summary>
    /// Nine ints, 36 bytes. A field inserted anywhere misreads everything after it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLOD6CurrentStatus
    {
        internal int iEngineClock;
        internal int iMemoryClock;
        // Current 3D load (0-100%) 
        internal int iActivityPercent;
        // Current performance level.
        internal int iCurrentPerformanceLevel;
        // Current PCI-E bus speed.
        internal int iCurrentBusSpeed;
        // Current number of PCI-E bus lanes.
        internal int iCurrentBusLanes;
        // Maximum possible number of PCI-E bus lanes.
        internal int iMaximumBusLanes;
        // Reserved for future use.
        internal int iExtValue;
        internal int iExtMask;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLOD6FanSpeedInfo
    {
        internal int iSpeedType;
        internal int iFanSpeedPercent;
        internal int iFanSpeedRPM;
        internal int iExtValue;
        internal int iExtMask;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLOD6FanSpeedValue
    {
        //One of the ADL_OD6_FANSPEED_TYPE_xxx defined values
        internal int iSpeedType;
        //Fan speed value
        internal int iFanSpeed;
        //Reserved for future use
        internal int iExtValue;
        //Reserved for future use
        internal int iExtMask;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLOD6MaxClockAdjust
    {
        internal int iEngineClockMax;
        internal int iMemoryClockMax;
        internal int iExtValue;
        internal int iExtMask;
    }

    /// <summary>
    /// Same shape as ADLODParameterRange but a separate type. The two are not interchangeable in
    /// signatures.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLOD6ParameterRange
    {
        internal int iMin;
        internal int iMax;
        internal int iStep;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLOD6PerformanceLevel
    {
        internal int iEngineClock;
        internal int iMemoryClock;
    }


    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLOD6PowerControlInfo
    {
        internal int iMinValue;
        internal int iMaxValue;
        internal int iStepValue;
        // Set ADL_OD6_POWERCONTROL_ASIC_POWER flag to get the range of the board power control. Otherwise, GPU asic power control is returned. 
        internal int iExtValue;
        internal int iExtMask;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLOD6StateEx
    {
        internal int iEngineClockPercent;
        internal int iMemoryClockPercent;
        internal int iPowerControlPercent;
        internal int iExtValue;
        internal int iExtMask;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLOD6StateInfo
    {
        /// <summary>
        /// Layout is 3 ints followed by 2 inline levels of 2 ints each: 7 ints, 28 bytes.
        /// </summary>
        internal int iNumberOfPerformanceLevels;
        internal int iExtValue;
        internal int iExtMask;
        /// <summary>
        /// Exactly two levels are carried inline, whatever iNumberOfPerformanceLevels holds. A
        /// managed array must have length 2 when passed in.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        internal ADLOD6PerformanceLevel[] aLevels;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLOD6ThermalControllerCaps
    {
        internal int iCapabilities;
        internal int iFanMinPercent;
        internal int iFanMaxPercent;
        internal int iFanMinRPM;
        internal int iFanMaxRPM;
        internal int iExtValue;
        internal int iExtMask;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLOD6VoltageControlInfo
    {
        internal int iMinValue;
        internal int iMaxValue;
        internal int iStepValue;
        internal int iExtValue;
        internal int iExtMask;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLODClockSetting
    {
        /// <summary>
        /// Six ints, 24 bytes, in this order. ADLAdapterODClockInfo embeds two of these back to
        /// back.
        /// </summary>
        internal int iDefaultClock; //Default Clock in MHz. Corresponds to the highest performance level
        internal int iCurrentClock; //Current Clock in MHz
        internal int iMaxClock; //Maximum Clock in MHz. Current OverDrive setting cannot be above this value
        internal int iMinClock; //Minimum Clock in MHz. Current OverDrive setting cannot be below this value
        internal int iRequestedClock; //Actual clock OverDrive is requesting from the system (if supported)
        /// <summary>
        /// With iMinClock 300 and iStepClock 5, valid clocks are 300, 305, 310 and so on. 312 falls
        /// between steps.
        /// </summary>
        internal int iStepClock; //The granularity at which setting can be changed. All ClockMHz = iMinimum + N*iStep

    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLODParameterRange
    {
        internal int iMin;
        internal int iMax;
        internal int iStep;
    }

    /// <summary>
    /// Nested ranges: 5 + 9 = 14 ints, 56 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLODParameters
    {
        internal int iSize;
        internal int iNumberOfPerformanceLevels;
        internal int iActivityReportingSupported;
        internal int iDiscretePerformanceLevels;
        internal int iReserved;
        internal ADLODParameterRange sEngineClock;
        internal ADLODParameterRange sMemoryClock;
        internal ADLODParameterRange sVddc;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLODPerformanceLevel
    {
        internal int iEngineClock;
        internal int iMemoryClock;
        internal int iVddc;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLODPerformanceLevels
    {
        internal int iSize;
        internal int iReserved;
        /// <summary>
        /// One level inline: 2 + 3 = 5 ints, 20 bytes. Only one ADLODPerformanceLevel is carried.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        internal ADLODPerformanceLevel[] aLevels;
    }

    /// <summary>
    /// Ten ints, 40 bytes. Clocks are in units of 10 kHz.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLPMActivity
    {
        internal int Size;
        internal int EngineClock;
        internal int MemoryClock;
        internal int Vddc;
        internal int ActivityPercent;
        internal int CurrentPerformanceLevel;
        internal int CurrentBusSpeed;
        internal int CurrentBusLanes;
        internal int MaximumBusLanes;
        internal int Reserved;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ADLPowerControlInfo
    {
        internal int iMinValue;
        internal int iMaxValue;
        internal int iStepValue;
    }

    /// <summary>
    /// Temperature example: 65000 means 65 °C, so divide by 1000 for degrees.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    internal struct ADLTemperature
    {
        // Size of the structure
        public int Size;

        // Temperature in millidegrees Celsius.
        public int Temperature;
    }

    public enum AmdRadeonHardwareMonitorTypes : int
    {
        Unknown = 0,
        FanSpeed4Rpm = 1,
        FanSpeed4Percent = 2,
        Temperature = 3,
        EngineClock = 4,
        MemoryClock = 5,
        Vddc = 6,
        ActivityPercent = 7,
        Voltage = 8,
    }

    /// <summary>
    /// FindData casts stored ints to this enum. Unknown (0) is rejected there, so 0 never locates a
    /// setting.
    /// </summary>
    public enum AmdRadeonTunningFeatures : int
    {
        Unknown = 0,
        EngineClock = 1,
        MemoryClock = 2,
        FanSpeed = 3,
        PowerTarget = 4
    }
}
