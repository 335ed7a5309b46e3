/*
 * Binds exports of a native GPU library to static delegate fields so the rest of the program can
 * call them like ordinary methods. Each nested delegate type describes one export's signature, and
 * each public static field holds the bound delegate for the entry point of the same name. The
 * static constructor picks the library file name for the current platform, then CreateDelegates
 * asks PInvokeDelegateFactory to build each delegate with the Cdecl calling convention. Most
 * signatures take as first argument an IntPtr instance handle of the kind NvCreateInstance returns
 * and NvDisposeInstance takes, and per-GPU calls also take an adapter index.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Norrano.EasyTune.GraphicsCard.Nvidia
{
    internal class NvApiWrapper
    {
        // Delegates
        public delegate IntPtr NvCreateInstanceDelegate();
        public delegate int NvDisposeInstanceDelegate(IntPtr pInstance);
        public delegate int NvGetPhyGpuCountDelegate(IntPtr pInstance);
        /// <summary>
        /// The caller sizes the StringBuilder before the call, and the native side writes an ANSI
        /// string into it; pszDescLength travels by ref in both directions, so its value after the
        /// call is whatever the native side wrote back.
        /// </summary>
        public delegate int NvGetErrorMessageDelegate(IntPtr pInstance, int nr, [MarshalAs(UnmanagedType.LPStr)] StringBuilder pszDesc, ref int pszDescLength);
        public delegate int NvGetGpuUsageDelegate(IntPtr pInstance, int iAdapterIndex);
        /// <summary>
        /// This one returns bool rather than an int code; with default marshaling that is a 4-byte
        /// Win32 BOOL, and the three temperatures come back through the ref arguments.
        /// </summary>
        public delegate bool NvGetGpuTemperatureDelegate(IntPtr pInstance, int iAdapterIndex, ref int nMinTemperature, ref int nCurrentTemperature, ref int nMaxTemperature);
        /// <summary>
        /// The buffer size goes by value, separately from the StringBuilder, so it must not exceed
        /// the builder's capacity, or native writes could run past the buffer.
        /// </summary>
        public delegate int NvGetGpuNameDelegate(IntPtr pInstance, int iAdapterIndex, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szName, int nBuffSize);
        public delegate int NvGetPrecisionDelegate(IntPtr pInstance);
        public delegate int NvGetVoltagePrecisionDelegate(IntPtr pInstance);
        /// <summary>
        /// The struct is passed by reference for the native side to fill, so GDLAdapterClockInfo's
        /// managed layout must match the native one field for field.
        /// </summary>
        public delegate int NvGetClockInfoDelegate(IntPtr pInstance, int iAdapterIndex, ref GDLAdapterClockInfo psAdapterClockInfo);
        public delegate int NvSetClockDelegate(IntPtr pInstance, int iAdapterIndex, int engineClock, int memoryClock);
        public delegate int NvGetMaximumCoreVoltageInfoDelegate(IntPtr pInstance, int iAdapterIndex, ref GDLAdapterCoreVoltageInfo psCoreVoltageInfo);
        public delegate int NvSetMaximumCoreVoltageDelegate(IntPtr pInstance, int iAdapterIndex, int coreVoltage);
        public delegate int NvGetMinimumCoreVoltageInfoDelegate(IntPtr pInstance, int iAdapterIndex, ref GDLAdapterCoreVoltageInfo psCoreVoltageInfo);
        public delegate int NvSetMinimumCoreVoltageDelegate(IntPtr pInstance, int iAdapterIndex, int coreVoltage);
        public delegate int NvGetVoltageStatusDelegate(IntPtr pInstance, int iAdapterIndex, ref int pCurrentVoltageuV);
        public delegate int NvGetGpuCoolerLevelsDelegate(IntPtr pInstance, int iAdapterIndex, ref GDLAdapterCoolerSetting psCoolerSetting);
        public delegate int NvSetGpuCoolerLevelsDelegate(IntPtr pInstance, int iAdapterIndex, int currentLevel);
        public delegate int NvRestoreCoolerSettingsDelegate(IntPtr pInstance, int iAdapterIndex);
        public delegate bool NvIsSupportClientPowerPolicyInterfacesDelegate(IntPtr pInstance, int iAdapterIndex);
        public delegate int NvGetInfo4ClientPowerPoliciesDelegate(IntPtr pInstance, int iAdapterIndex, ref GDLClientPowerPolicyInfo pClientPowerPoliciesInfo);
        /// <summary>
        /// The policy enum is passed by value and marshaled as its underlying integer type.
        /// </summary>
        public delegate int NvSetPowerPolicyDelegate(IntPtr pInstance, int iAdapterIndex, NV_GPU_CLIENT_POWER_POLICIES_POLICY_ID policyId, uint powerValue);
        public delegate bool NvIsSupportClientThermalPolicyInterfacesDelegate(IntPtr pInstance, int iAdapterIndex);
        public delegate int NvGetInfo4ClientThermalPolicyDelegate(IntPtr pInstance, int iAdapterIndex, ref GDLClientThermalPolicyInfo pClientThermalPoliciesInfo);
        public delegate int NvSetThermalPolicyDelegate(IntPtr pInstance, int iAdapterIndex, NV_GPU_CLIENT_THERMAL_POLICIES_POLICY_ID policyId, uint temperatureValue);
        public delegate int NvGetCurrentStatusDelegate(IntPtr pInstance, int iAdapterIndex, ref GDLCurrentStatus psCurrentStatus);
        public delegate int NvGetTachReadingDelegate(IntPtr pInstance, int iAdapterIndex, ref int pFanSpeed);
        /// <summary>
        /// Four UInt32 values come back through ref; since they are ref and not out, callers must
        /// initialize them first, and any value the native side leaves untouched stays as the
        /// caller set it.
        /// </summary>
        public delegate int NvGetPCIIdentifiersDelegate(IntPtr pInstance, int iAdapterIndex, ref UInt32 pDeviceId, ref UInt32 pSubSystemId, ref UInt32 pRevisionId, ref UInt32 pExtDeviceId);
        public delegate int NvGetBusTypeDelegate(IntPtr pInstance, int iAdapterIndex);
        public delegate int NvGetBusIdDelegate(IntPtr pInstance, int iAdapterIndex);
        public delegate int NvGetBusSlotIdDelegate(IntPtr pInstance, int iAdapterIndex);

        // Delegates objects
        public static NvCreateInstanceDelegate NvCreateInstance;
        public static NvDisposeInstanceDelegate NvDisposeInstance;
        public static NvGetPrecisionDelegate NvGetPrecision;
        public static NvGetVoltagePrecisionDelegate NvGetVoltagePrecision;
        public static NvGetPhyGpuCountDelegate NvGetPhyGpuCount;
        public static NvGetErrorMessageDelegate NvGetErrorMessage;
        public static NvGetGpuUsageDelegate NvGetGpuUsage;
        public static NvGetGpuTemperatureDelegate NvGetGpuTemperature;
        public static NvGetGpuNameDelegate NvGetGpuName;
        public static NvGetClockInfoDelegate NvGetClockInfo;
        public static NvSetClockDelegate NvSetClock;
        public static NvGetMaximumCoreVoltageInfoDelegate NvGetMaximumCoreVoltageInfo;
        public static NvSetMaximumCoreVoltageDelegate NvSetMaximumCoreVoltage;
        public static NvGetMinimumCoreVoltageInfoDelegate NvGetMinimumCoreVoltageInfo;
        public static NvSetMinimumCoreVoltageDelegate NvSetMinimumCoreVoltage;
        public static NvGetVoltageStatusDelegate NvGetVoltageStatus;
        public static NvGetGpuCoolerLevelsDelegate NvGetGpuCoolerLevels;
        public static NvSetGpuCoolerLevelsDelegate NvSetGpuCoolerLevels;
        public static NvRestoreCoolerSettingsDelegate NvRestoreCoolerSettings;
        public static NvIsSupportClientPowerPolicyInterfacesDelegate NvIsSupportClientPowerPolicyInterfaces;
        public static NvGetInfo4ClientPowerPoliciesDelegate NvGetInfo4ClientPowerPolicies;
        public static NvSetPowerPolicyDelegate NvSetPowerPolicy;
        public static NvIsSupportClientThermalPolicyInterfacesDelegate NvIsSupportClientThermalPolicyInterfaces;
        public static NvGetInfo4ClientThermalPolicyDelegate NvGetInfo4ClientThermalPolicy;
        public static NvSetThermalPolicyDelegate NvSetThermalPolicy;
        public static NvGetCurrentStatusDelegate NvGetCurrentStatus;
        public static NvGetTachReadingDelegate NvGetTachReading;
        public static NvGetPCIIdentifiersDelegate NvGetPCIIdentifiers;
        public static NvGetBusTypeDelegate NvGetBusType;
        public static NvGetBusIdDelegate NvGetBusId;
        public static NvGetBusSlotIdDelegate NvGetBusSlotId;

        /// <summary>
        /// CreateDelegates sets this once, and GetDelegate reads it on every call, so it has to be
        /// set before the first binding.
        /// </summary>
        static string dllName;

        /// <summary>
        /// Builds a DllImportAttribute naming the current library, Cdecl convention, PreserveSig
        /// and the given entry point, and passes it to PInvokeDelegateFactory, which writes the
        /// resulting delegate into the caller's field through the out parameter.
        /// </summary>
        private static void GetDelegate<T>(string entryPoint, out T newDelegate) where T : class
        {
            PInvokeDelegateFactory.CreateDelegate(
                new DllImportAttribute(dllName) { CallingConvention = CallingConvention.Cdecl, PreserveSig = true, EntryPoint = entryPoint },
                out newDelegate);
        }

        private static void CreateDelegates(string name)
        {
            // Unix and the raw platform value 128 get the ".so" suffix; every other platform gets
            // ".dll". For example, with name "IxtelioGpuLib" on Windows, dllName becomes
            // "IxtelioGpuLib.dll".
            PlatformID myPID = System.Environment.OSVersion.Platform;
            if (myPID == PlatformID.Unix || (int)myPID == 128)
                dllName = name + ".so";
            else
                dllName = name + ".dll";
            // Each binding is looked up by entry-point string, so a misspelled string or a
            // delegate signature that differs from the export only shows up when this runs or when
            // the delegate is called.
            GetDelegate("NvCreateInstance", out NvCreateInstance);
            GetDelegate("NvDisposeInstance", out NvDisposeInstance);
            GetDelegate("NvGetPrecision", out NvGetPrecision);
            GetDelegate("NvGetVoltagePrecision", out NvGetVoltagePrecision);
            GetDelegate("NvGetPhyGpuCount", out NvGetPhyGpuCount);
            GetDelegate("NvGetErrorMessage", out NvGetErrorMessage);
            GetDelegate("NvGetGpuUsage", out NvGetGpuUsage);
            GetDelegate("NvGetGpuTemperature", out NvGetGpuTemperature);
            GetDelegate("NvGetGpuName", out NvGetGpuName);
            GetDelegate("NvGetClockInfo", out NvGetClockInfo);
            GetDelegate("NvSetClock", out NvSetClock);
            GetDelegate("NvGetMaximumCoreVoltageInfo", out NvGetMaximumCoreVoltageInfo);
            GetDelegate("NvSetMaximumCoreVoltage", out NvSetMaximumCoreVoltage);
            GetDelegate("NvGetMinimumCoreVoltageInfo", out NvGetMinimumCoreVoltageInfo);
            GetDelegate("NvSetMinimumCoreVoltage", out NvSetMinimumCoreVoltage);
            GetDelegate("NvGetVoltageStatus", out NvGetVoltageStatus);
            GetDelegate("NvGetGpuCoolerLevels", out NvGetGpuCoolerLevels);
            GetDelegate("NvSetGpuCoolerLevels", out NvSetGpuCoolerLevels);
            GetDelegate("NvRestoreCoolerSettings", out NvRestoreCoolerSettings);
            GetDelegate("NvIsSupportClientPowerPolicyInterfaces", out NvIsSupportClientPowerPolicyInterfaces);
            GetDelegate("NvGetInfo4ClientPowerPolicies", out NvGetInfo4ClientPowerPolicies);
            GetDelegate("NvSetPowerPolicy", out NvSetPowerPolicy);
            GetDelegate("NvIsSupportClientThermalPolicyInterfaces", out NvIsSupportClientThermalPolicyInterfaces);
            GetDelegate("NvGetInfo4ClientThermalPolicy", out NvGetInfo4ClientThermalPolicy);
            GetDelegate("NvSetThermalPolicy", out NvSetThermalPolicy);
            GetDelegate("NvGetCurrentStatus", out NvGetCurrentStatus);
            GetDelegate("NvGetTachReading", out NvGetTachReading);
            GetDelegate("NvGetPCIIdentifiers", out NvGetPCIIdentifiers);
            GetDelegate("NvGetBusType", out NvGetBusType);
            GetDelegate("NvGetBusId", out NvGetBusId);
            GetDelegate("NvGetBusSlotId", out NvGetBusSlotId);
        }
        /// <summary>
        /// The runtime runs this once, before the first access to any static member, so callers
        /// never see the fields before binding starts. Any exception thrown here becomes a
        /// TypeInitializationException, and the class stays unusable for the rest of the process.
        /// </summary>
        static NvApiWrapper()
        {
            CreateDelegates("IxtelioGpuLib");// NVIDIA lib
        }

        /// <summary>
        /// The private constructor keeps the class from being instantiated, so it is used only
        /// through its static members.
        /// </summary>
        private NvApiWrapper()
        {
        }
    }
}
