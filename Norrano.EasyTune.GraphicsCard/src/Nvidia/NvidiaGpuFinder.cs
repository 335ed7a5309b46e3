/*
 * Lists NVIDIA graphics adapters through native calls in NvApiWrapper. The constructor creates one
 * native instance handle, and every later call reuses it. GetGraphicsCardInfo asks
 * GetGraphicsCardCount for the number of physical GPUs, then queries each index for its name to
 * build a list of adapter records.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Text;

namespace Norrano.EasyTune.GraphicsCard.Nvidia
{
    /// <summary>
    /// This class provides method of graphics common interface
    /// Directly call those native functions is encapsulated in *Wrapper.cs 
    /// </summary>
    [Serializable]
    [SuppressUnmanagedCodeSecurity]
    internal class NvidiaGpuFinder
    {
        #region "Variables and Properites"
        /// <summary>
        /// Module Name
        /// </summary>
        [NonSerialized]
        public const string ModuleName = "GbtGpuLib.dll";


        /// <summary>
        /// Handle returned by NvCreateInstance in the constructor; it is passed to every wrapper
        /// call and is not replaced here.
        /// </summary>
        protected IntPtr m_gpuHandler   = IntPtr.Zero;
        public bool Supported { get; set; }
        public bool SLIEnabled { get; set; }
        public int MaxAFRGroupsCount { get; set; }
        public int AFRGroupsCount { get; set; }
        #endregion

        public NvidiaGpuFinder()
        {
            m_gpuHandler = IntPtr.Zero;
            Supported = false;
            SLIEnabled = false;
            MaxAFRGroupsCount = 0;
            AFRGroupsCount = 0;
            // Note, NvCreateInstance API will be called here for once!!
            m_gpuHandler = NvApiWrapper.NvCreateInstance();
            // Reached only if NvCreateInstance does not throw; a throw escapes the constructor.
            Supported = true;
        }

        public int GetGraphicsCardCount()
        {
            int nRet = 0;

            // Supported stays true after construction unless a caller clears it through the public
            // setter.
            if (Supported == false) return nRet;
            
            try
            {
                nRet = NvApiWrapper.NvGetPhyGpuCount(m_gpuHandler);
            }
            catch 
            {
                // Any failure in the native count call is reported as zero adapters instead of
                // being thrown.
                nRet = 0;
            }

            return nRet;
        }

        public void GetGraphicsCardInfo(ref List<GraphicsAdapterInfo> pAdapterInfos)
        {
            int nStat = 0, nCount = 0;

            // A null list is ignored; an existing list is emptied so it holds only this call's
            // results.
            if (pAdapterInfos == null)
                return;
            if (pAdapterInfos.Count > 0)
                pAdapterInfos.Clear();

            try
            {
                // Get number of display adapters
                nCount = GetGraphicsCardCount();
                if (nCount == 0)
                    return;

                // One buffer is reused for each index; its capacity is passed as the size the
                // native call may fill.
                var sbName = new StringBuilder(255);
                for (int i = 0; i < nCount; i++)
                {
                    // Get adapter name
                    nStat = NvApiWrapper.NvGetGpuName(m_gpuHandler, i, sbName, sbName.Capacity);
                    // An index with a nonzero status or an empty name is skipped, so AdapterIndex
                    // values can have gaps, e.g. indices 0 and 2 when index 1 fails.
                    if (nStat != 0 || sbName.Length == 0)  continue; 

                        // Add new adapter
                        pAdapterInfos.Add(new GraphicsAdapterInfo() 
                        { 
                            AdapterIndex = i,
                            AdapterName = sbName.ToString(),
                            BusNumber = 0,
                            DeviceNumber = 0,
                            FunctionNumber = 0
                        });

                }
            }
            catch 
            {
                // Rethrows wrapper exceptions unchanged; the list may then hold adapters added
                // before the failure.
                throw;
            }
        }
    }
}
