/*
 * Wraps the native AMD Display Library (atiadlxx.dll) so the tuning code can read and change
 * adapter, display, clock, fan and power settings. Most entry points are passed straight through.
 * The ones that take driver-allocated lists or variable-length level structures are private and
 * reached through managed overloads of the same name. Lists come back as native pointers that
 * TakeList copies into arrays and then frees with Marshal.FreeCoTaskMem, which matches the
 * allocator ADL_Main_Control_Create(int) registers, so that call has to come before any
 * list-returning wrapper. Level structures are laid out by CallWithLevels as an int header
 * followed by the levels in one temporary block, which is passed to the driver and read back.
 */
using System;
using System.Runtime.InteropServices;

namespace Norrano.EasyTune.GraphicsCard.AMD
{
    /// <summary>
    /// The ADL result codes the callers compare against.
    /// </summary>
    internal static class AmdAdlStatusCodes
    {
        /// <summary>
        /// Zero means success and the negative values are failures. ADL_OK has the same value as
        /// ADL.ADL_OK, so callers can compare with either one.
        /// </summary>
        public const int ADL_OK = 0;
        public const int ADL_ERR_INVALID_PARAM = -3;
        public const int ADL_ERR_NOT_SUPPORTED = -8;
    }

    /// <summary>
    /// Interop with the AMD Display Library. Each entry point keeps its native signature; where a
    /// caller's form differs, a managed method of the same name adapts it: lists the driver
    /// allocates through the callback given to ADL_Main_Control_Create are copied into arrays and
    /// freed here, and the variable-length level structures are copied through one native block.
    /// </summary>
    internal static class ADL
    {
        #region Constant
        /// <summary>
        /// The wrappers below compare against this to decide whether the counts the driver returned
        /// can be used to copy a list.
        /// </summary>
        public const int ADL_OK = 0;
        /// <summary>
        /// DllImport loads the library on the first call to any entry point. If it cannot be found,
        /// that call throws DllNotFoundException, not the class initializer.
        /// </summary>
        private const string ADL_DLL = "atiadlxx.dll";
        #endregion

        #region Memory Allocation
        /// <summary>
        /// The driver allocates the lists it returns with this callback; they are freed with
        /// Marshal.FreeCoTaskMem once copied. The field keeps the delegate alive for the driver.
        /// </summary>
        internal delegate IntPtr ADL_Main_Memory_Alloc(int iSize);
        /// <summary>
        /// Marshal.AllocCoTaskMem(int) matches the delegate's signature, so the method group
        /// converts directly. The driver gets a function pointer to this one static instance.
        /// </summary>
        private static readonly ADL_Main_Memory_Alloc m_memoryAlloc = Marshal.AllocCoTaskMem;
        #endregion

        #region Native Entry Points
        /// <summary>
        /// Private because callers never supply the allocator. The public overload that takes only
        /// the enumeration flag passes m_memoryAlloc.
        /// </summary>
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] private static extern int ADL_Main_Control_Create(ADL_Main_Memory_Alloc callback, int iEnumConnectedAdapters);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Adapter_NumberOfAdapters_Get(ref int lpNumAdapters);
        /// <summary>
        /// [In, Out] makes the marshaller copy the driver's writes back into the caller's array.
        /// iInputSize is a byte count, not an element count.
        /// </summary>
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] private static extern int ADL_Adapter_AdapterInfo_Get([In, Out] ADLAdapterInfo[] lpInfo, int iInputSize);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Adapter_Active_Get(int iAdapterIndex, out int lpStatus);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Adapter_ID_Get(int iAdapterIndex, out int lpAdapterID);
        /// <summary>
        /// The driver allocates the combination list with the registered callback and returns it
        /// through ppCrossfireComb. The public wrappers copy that list and free it.
        /// </summary>
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] private static extern int ADL_Adapter_Crossfire_Caps(int iAdapterIndex, ref int lpPreferred, ref int lpNumComb, out IntPtr ppCrossfireComb);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Adapter_Crossfire_Get(int iAdapterIndex, ref ADLCrossfireComb lpCrossfireComb, ref ADLCrossfireInfo lpCrossfireInfo);
        /// <summary>
        /// Returns a driver-allocated display list in the same way. The managed overload copies it
        /// into an array and frees it.
        /// </summary>
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] private static extern int ADL_Display_DisplayInfo_Get(int iAdapterIndex, ref int lpNumDisplays, out IntPtr lppInfo, int iForceDetect);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Display_ODClockInfo_Get(int iAdapterIndex, ref ADLAdapterODClockInfo lpOdClockInfo);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Display_ODClockConfig_Set(int iAdapterIndex, ref ADLAdapterODClockConfig lpOdClockConfig);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Flush_Driver_Data(int iAdapterIndex);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Overdrive_Caps(int iAdapterIndex, ref int iSupported, ref int iEnabled, ref int iVersion);

        /// <summary>
        /// The Overdrive5 entry points with fixed-size ref structures are public pass-throughs.
        /// Only the performance-level calls need a managed adapter.
        /// </summary>
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Overdrive5_CurrentActivity_Get(int iAdapterIndex, ref ADLPMActivity lpActivity);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Overdrive5_Temperature_Get(int iAdapterIndex, int iThermalControllerIndex, ref ADLTemperature lpTemperature);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Overdrive5_FanSpeedInfo_Get(int iAdapterIndex, int iThermalControllerIndex, ref ADLFanSpeedInfo lpFanSpeedInfo);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Overdrive5_FanSpeed_Get(int iAdapterIndex, int iThermalControllerIndex, ref ADLFanSpeedValue lpFanSpeedValue);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Overdrive5_FanSpeed_Set(int iAdapterIndex, int iThermalControllerIndex, ref ADLFanSpeedValue lpFanSpeedValue);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Overdrive5_FanSpeedToDefault_Set(int iAdapterIndex, int iThermalControllerIndex);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Overdrive5_ODParameters_Get(int iAdapterIndex, ref ADLODParameters lpOdParameters);
        /// <summary>
        /// Takes a raw pointer because the structure ends in a variable number of levels. The
        /// managed overload builds that block through CallWithLevels.
        /// </summary>
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] private static extern int ADL_Overdrive5_ODPerformanceLevels_Get(int iAdapterIndex, int iDefault, IntPtr lpOdPerformanceLevels);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] private static extern int ADL_Overdrive5_ODPerformanceLevels_Set(int iAdapterIndex, IntPtr lpOdPerformanceLevels);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Overdrive5_PowerControl_Caps(int iAdapterIndex, ref int lpSupported);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Overdrive5_PowerControlInfo_Get(int iAdapterIndex, ref ADLPowerControlInfo lpPowerControlInfo);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Overdrive5_PowerControl_Get(int iAdapterIndex, ref int lpCurrentValue, ref int lpDefaultValue);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Overdrive5_PowerControl_Set(int iAdapterIndex, int iValue);

        /// <summary>
        /// The Overdrive6 calls follow the same split: fixed structures pass straight through, and
        /// the state-info calls take a raw block.
        /// </summary>
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Overdrive6_Capabilities_Get(int iAdapterIndex, ref ADLOD6Capabilities lpODCapabilities);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Overdrive6_CapabilitiesEx_Get(int iAdapterIndex, ref ADLOD6CapabilitiesEx lpODCapabilities);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] private static extern int ADL_Overdrive6_StateInfo_Get(int iAdapterIndex, int iStateType, IntPtr lpStateInfo);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] private static extern int ADL_Overdrive6_State_Set(int iAdapterIndex, int iStateType, IntPtr lpStateInfo);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Overdrive6_StateEx_Get(int iAdapterIndex, int iStateType, ref ADLOD6StateEx lpODState);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Overdrive6_CurrentStatus_Get(int iAdapterIndex, ref ADLOD6CurrentStatus lpCurrentStatus);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Overdrive6_ThermalController_Caps(int iAdapterIndex, ref ADLOD6ThermalControllerCaps lpThermalControllerCaps);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Overdrive6_FanSpeed_Get(int iAdapterIndex, ref ADLOD6FanSpeedInfo lpFanSpeedInfo);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Overdrive6_FanSpeed_Set(int iAdapterIndex, ref ADLOD6FanSpeedValue lpFanSpeedValue);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Overdrive6_FanSpeed_Reset(int iAdapterIndex);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Overdrive6_Temperature_Get(int iAdapterIndex, ref int lpTemperature);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Overdrive6_PowerControl_Caps(int iAdapterIndex, ref int lpSupported);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Overdrive6_PowerControlInfo_Get(int iAdapterIndex, ref ADLOD6PowerControlInfo lpPowerControlInfo);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Overdrive6_PowerControl_Get(int iAdapterIndex, ref int lpCurrentValue, ref int lpDefaultValue);
        [DllImport(ADL_DLL, CallingConvention = CallingConvention.Cdecl)] public static extern int ADL_Overdrive6_PowerControl_Set(int iAdapterIndex, int iValue);
        #endregion

        #region Managed Adapters
        /// <summary>
        /// Registers the CoTaskMem allocator with the driver. The list wrappers rely on this
        /// because TakeList frees what that allocator handed out.
        /// </summary>
        public static int ADL_Main_Control_Create(int iEnumConnectedAdapters)
        {
            return ADL_Main_Control_Create(m_memoryAlloc, iEnumConnectedAdapters);
        }

        /// <summary>
        /// Fills the caller's array; its length gives the input size.
        /// </summary>
        public static int ADL_Adapter_AdapterInfo_Get(ADLAdapterInfo[] pAdapterInfos)
        {
            // For example, an array of 4 entries gives 4 × SizeOf(ADLAdapterInfo) bytes. A null
            // array fails on Length before the native call is made.
            return ADL_Adapter_AdapterInfo_Get(pAdapterInfos, Marshal.SizeOf(typeof(ADLAdapterInfo)) * pAdapterInfos.Length);
        }

        /// <summary>
        /// ADL has no count call of its own: the count comes from the capability list, which is
        /// then freed.
        /// </summary>
        public static int ADL_Adapter_NumberOfCrossfireCaps_Get(int iAdapterIndex, ref int pNumComb)
        {
            // The preferred combination is written into this local and thrown away. Only pNumComb
            // is of interest here.
            int preferred = 0;
            // A zero-length target means nothing is copied, but the full overload still takes the
            // driver's list, which frees it. pNumComb keeps the count the driver reported.
            return ADL_Adapter_Crossfire_Caps(iAdapterIndex, ref preferred, ref pNumComb, new ADLCrossfireComb[0]);
        }

        /// <summary>
        /// Copies as many combinations as the caller's array holds.
        /// </summary>
        public static int ADL_Adapter_Crossfire_Caps(int iAdapterIndex, ref int pPreferred, ref int pNumComb, ADLCrossfireComb[] pCombinations)
        {
            // If the driver returns no list, the pointer is zero and TakeList gives an empty array
            // without freeing anything.
            IntPtr list;
            int status = ADL_Adapter_Crossfire_Caps(iAdapterIndex, ref pPreferred, ref pNumComb, out list);
            // On a failing status the count is treated as 0. Any list that was returned is still
            // freed, and no untrusted count is used to read it.
            ADLCrossfireComb[] combinations = TakeList<ADLCrossfireComb>(list, (ADL_OK == status) ? pNumComb : 0);
            // Copies the shorter of the two lengths. For example, if the driver reports 3
            // combinations and the caller's array holds 2, only 2 are copied, while pNumComb still
            // says 3.
            Array.Copy(combinations, pCombinations, Math.Min(combinations.Length, pCombinations.Length));
            return status;
        }

        public static int ADL_Display_DisplayInfo_Get(int iAdapterIndex, ref int pNumDisplays, out ADLDisplayInfo[] pDisplayInfos, int iForceDetect)
        {
            IntPtr list;
            int status = ADL_Display_DisplayInfo_Get(iAdapterIndex, ref pNumDisplays, out list, iForceDetect);
            // On failure the out array is empty, not null, so callers can read Length without a
            // null check.
            pDisplayInfos = TakeList<ADLDisplayInfo>(list, (ADL_OK == status) ? pNumDisplays : 0);
            return status;
        }

        /// <summary>
        /// The caller sizes aLevels to the level count and sets iSize for it.
        /// </summary>
        public static int ADL_Overdrive5_ODPerformanceLevels_Get(int iAdapterIndex, int iDefault, ref ADLODPerformanceLevels pLevels)
        {
            // This structure's header is two ints. The level count is taken from the existing
            // aLevels array, so a null aLevels throws before any native memory is allocated.
            int[] header = { pLevels.iSize, pLevels.iReserved };
            int status = CallWithLevels(header, ref pLevels.aLevels, pLevels.aLevels.Length, block => ADL_Overdrive5_ODPerformanceLevels_Get(iAdapterIndex, iDefault, block));
            // The driver may rewrite the header, so iSize and iReserved are copied back after the
            // call.
            pLevels.iSize = header[0];
            pLevels.iReserved = header[1];
            return status;
        }

        public static int ADL_Overdrive5_ODPerformanceLevels_Set(int iAdapterIndex, ref ADLODPerformanceLevels pLevels)
        {
            int[] header = { pLevels.iSize, pLevels.iReserved };
            // The header is not copied back here. aLevels is still replaced with the levels read
            // back from the block after the call.
            return CallWithLevels(header, ref pLevels.aLevels, pLevels.aLevels.Length, block => ADL_Overdrive5_ODPerformanceLevels_Set(iAdapterIndex, block));
        }

        /// <summary>
        /// The level count is taken from iNumberOfPerformanceLevels; aLevels is returned with that
        /// many levels.
        /// </summary>
        public static int ADL_Overdrive6_StateInfo_Get(int iAdapterIndex, int iStateType, ref ADLOD6StateInfo pStateInfo)
        {
            // Here the count comes from iNumberOfPerformanceLevels, not from aLevels.Length. For
            // example, a count of 2 with a one-element aLevels sends a zero-filled second level
            // and returns an array of length 2.
            int[] header = { pStateInfo.iNumberOfPerformanceLevels, pStateInfo.iExtValue, pStateInfo.iExtMask };
            int status = CallWithLevels(header, ref pStateInfo.aLevels, pStateInfo.iNumberOfPerformanceLevels, block => ADL_Overdrive6_StateInfo_Get(iAdapterIndex, iStateType, block));
            // header[0] is not copied back, so iNumberOfPerformanceLevels keeps the caller's
            // value. Only the extension value and mask are refreshed.
            pStateInfo.iExtValue = header[1];
            pStateInfo.iExtMask = header[2];
            return status;
        }

        public static int ADL_Overdrive6_State_Set(int iAdapterIndex, int iStateType, ref ADLOD6StateInfo pStateInfo)
        {
            int[] header = { pStateInfo.iNumberOfPerformanceLevels, pStateInfo.iExtValue, pStateInfo.iExtMask };
            // Uses the same three-int header and count rule as the get call. After the set,
            // aLevels is replaced by what the block holds.
            return CallWithLevels(header, ref pStateInfo.aLevels, pStateInfo.iNumberOfPerformanceLevels, block => ADL_Overdrive6_State_Set(iAdapterIndex, iStateType, block));
        }
        #endregion

        #region Private Method
        /// <summary>
        /// Copies a list allocated by the driver into an array and frees it. A null list gives an
        /// empty array.
        /// </summary>
        private static T[] TakeList<T>(IntPtr list, int count)
        {
            // If the driver returned no list, there is nothing to copy or free.
            if (IntPtr.Zero == list)
            {
                return new T[0];
            }

            // The array has count elements, so it is empty when count is 0. The list is still
            // freed below.
            T[] items = new T[count];
            for (int i = 0; i < count; i++)
            {
                // Item i is read at byte offset i × SizeOf(T). For example, with a 16-byte T the
                // third item starts at list + 32.
                items[i] = (T)Marshal.PtrToStructure(list + i * Marshal.SizeOf(typeof(T)), typeof(T));
            }

            // Freed only after every item has been copied, because PtrToStructure reads directly
            // from this memory.
            Marshal.FreeCoTaskMem(list);
            return items;
        }

        /// <summary>
        /// Lays out the int header followed by count levels in one native block (missing levels
        /// are zero), makes the call, then reads the header and the levels back.
        /// </summary>
        private static int CallWithLevels<T>(int[] header, ref T[] pLevels, int count, Func<IntPtr, int> nativeCall)
        {
            // Offsets below depend on the marshalled sizes, not on the managed sizes.
            int levelSize = Marshal.SizeOf(typeof(T));
            int headerSize = header.Length * sizeof(int);
            // Reserves at least one level even when count is 0. For example, a three-int header
            // (12 bytes) with 2 levels of 16 bytes each allocates 44 bytes.
            IntPtr block = Marshal.AllocHGlobal(headerSize + Math.Max(count, 1) * levelSize);

            // The finally block frees the block even if marshalling or the native call throws.
            try
            {
                for (int i = 0; i < header.Length; i++)
                {
                    // Header ints go at offsets 0, 4, 8 and so on, and the levels start right
                    // after the last one.
                    Marshal.WriteInt32(block, i * sizeof(int), header[i]);
                }

                for (int i = 0; i < count; i++)
                {
                    // If the caller supplied fewer levels than count, or none at all, the missing
                    // slots are sent as default(T).
                    T level = (pLevels != null && i < pLevels.Length) ? pLevels[i] : default(T);
                    // fDeleteOld is false because the block is freshly allocated and holds no
                    // earlier structure to release.
                    Marshal.StructureToPtr(level, block + headerSize + i * levelSize, false);
                }

                // The native call may write to both the header and the levels. Both are read back
                // whatever status it returns.
                int status = nativeCall(block);

                for (int i = 0; i < header.Length; i++)
                {
                    header[i] = Marshal.ReadInt32(block, i * sizeof(int));
                }

                // The caller's array is replaced, not filled in place, so its length always
                // becomes count.
                pLevels = new T[count];
                for (int i = 0; i < count; i++)
                {
                    pLevels[i] = (T)Marshal.PtrToStructure(block + headerSize + i * levelSize, typeof(T));
                }

                return status;
            }
            finally
            {
                // The block is only used during this call, so it is released here and no pointer
                // into it is kept.
                Marshal.FreeHGlobal(block);
            }
        }
        #endregion
    }
}
