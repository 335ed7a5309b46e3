/*
 * Detects AMD and NVIDIA graphics adapters and turns their adapter records into GPU objects. The
 * constructor runs InitObjects, which creates one finder per vendor, stores each vendor's card
 * count and sets Supported when either vendor reports support. Every GetObjects overload depends
 * on that state and returns without touching the list when Supported is false or the relevant
 * count is zero. The combined overload fills a hardware list by calling the AMD and NVIDIA
 * overloads in that order. Dispose makes an NvApiWrapper create-and-dispose call when the NVIDIA
 * finder was supported.
 */
using System;
using System.Collections.Generic;         // List
using Norrano.EasyTune.GraphicsCard.AMD;
using Norrano.EasyTune.GraphicsCard.Nvidia;

namespace Norrano.EasyTune.GraphicsCard
{
    public class GraphicsCardControl : IDisposable
    {
        /// <summary>
        /// Detection runs here; any exception from a finder propagates out of the constructor.
        /// </summary>
        public GraphicsCardControl()
        {
            InitObjects();
        }

        /// <summary>
        /// InitObjects sets this true when at least one vendor finder reported support; every
        /// GetObjects path checks it first.
        /// </summary>
        public bool Supported { get; set; }
        public int AmdGpuCount { get; set; }
        public int NvidiaGpuCount { get; set; }

        /// <summary>
        /// Fills the caller's list in place; nothing in the chain assigns a new list to the ref
        /// parameter.
        /// </summary>
        public void GetObjects(ref List<AmdRadeonGpu> pAmdRadeonGPUs)
        {
            RetrieveAmdRadeonGpuObjects(ref pAmdRadeonGPUs);
        }

        public void GetObjects(ref List<NvidiaGpu> pNvidiaGPUs)
        {
            RetrieveNvidiaGpuObjects(ref pNvidiaGPUs);
        }

        /// <summary>
        /// Empties the list, then fills it with the AMD objects and then the NVIDIA objects that
        /// the other two overloads build. A null list, or no card found, leaves it unchanged.
        /// </summary>
        public void GetObjects(ref List<GraphicsHardware> pGraphicsHardwares)
        {
            if (!Supported)
            {
                return;
            }

            if (AmdGpuCount == 0 && NvidiaGpuCount == 0)
            {
                return;
            }

            if (pGraphicsHardwares == null)
            {
                return;
            }

            if (pGraphicsHardwares.Count > 0)
            {
                pGraphicsHardwares.Clear();
            }

            // Local lists let each vendor overload clear and fill its own typed list; a vendor
            // with count 0 leaves its list empty and adds nothing.
            var amdRadeonGpus = new List<AmdRadeonGpu>();
            var nvidiaGpus = new List<NvidiaGpu>();
            GetObjects(ref amdRadeonGpus);
            GetObjects(ref nvidiaGpus);
            // AMD entries come first, then NVIDIA entries.
            pGraphicsHardwares.AddRange(amdRadeonGpus);
            pGraphicsHardwares.AddRange(nvidiaGpus);
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// The NVIDIA step runs whether or not bDisposing is true; SuppressFinalize happens only on
        /// the Dispose() path.
        /// </summary>
        protected virtual void Dispose(bool bDisposing)
        {
            if (m_nvdGpuFinder != null && m_nvdGpuFinder.Supported)
            {
                var handle = NvApiWrapper.NvCreateInstance();
                NvApiWrapper.NvDisposeInstance(handle);
            }

            if (bDisposing)
            {
                GC.SuppressFinalize(this);
            }
        }

        #region Private Methods(s)
        private void InitObjects()
        {
            bool bAmdSupported = false;
            bool bNvidiaSupported = false;

            try
            {
                // Reset first, so Supported stays false unless a vendor is found.
                Supported = false;

                // Both vendors are probed, AMD first; each Init method creates its finder only
                // while its field is still null.
                bAmdSupported = InitAmdObjects();
                bNvidiaSupported = InitNvObjects();

                if (!bAmdSupported && !bNvidiaSupported)
                {
                    return;
                }

                Supported = true;
            }
            catch
            {
                throw;
            }
        }

        private bool InitAmdObjects()
        {
            bool hasAmdObjects = false;

            if (m_amdGpuFinder != null)
            {
                hasAmdObjects = m_nvdGpuFinder.Supported;
                return hasAmdObjects;
            }

            try
            {
                // The count is zeroed before the finder is built, so a finder that is unsupported
                // or throws leaves the count at 0.
                AmdGpuCount = 0;
                m_amdGpuFinder = new AmdGpuFinder();
                // An unsupported finder is still kept in the field, so later calls do not create
                // another.
                if (!m_amdGpuFinder.Supported)
                {
                    return hasAmdObjects;
                }

                hasAmdObjects = m_amdGpuFinder.Supported;
                AmdGpuCount = m_amdGpuFinder.GetGraphicsCardCount();
            }
            catch
            {
                throw;
            }

            return hasAmdObjects;
        }

        private bool InitNvObjects()
        {
            bool hasNvidiaObjects = false;

            if (m_nvdGpuFinder != null)
            {
                hasNvidiaObjects = m_nvdGpuFinder.Supported;
                return hasNvidiaObjects;
            }

            try
            {
                // Same sequence as InitAmdObjects: zero the count, build and keep the finder, then
                // read the count only if the finder is supported.
                NvidiaGpuCount = 0;
                hasNvidiaObjects = false;
                m_nvdGpuFinder = new NvidiaGpuFinder();
                if (!m_nvdGpuFinder.Supported)
                {
                    return hasNvidiaObjects;
                }

                hasNvidiaObjects = m_nvdGpuFinder.Supported;
                NvidiaGpuCount = m_nvdGpuFinder.GetGraphicsCardCount();
            }
            catch
            {
                throw;
            }

            return hasNvidiaObjects;
        }

        /// <summary>
        /// Clears and refills the list from the AMD finder's adapter records; the guards leave the
        /// list untouched when support is off, the AMD count is zero, the finder is missing or the
        /// list is null.
        /// </summary>
        private void RetrieveAmdRadeonGpuObjects(ref List<AmdRadeonGpu> pAmdRadeonGPUs)
        {
            if (!Supported)
            {
                return;
            }

            if (AmdGpuCount == 0)
            {
                return;
            }

            if (m_amdGpuFinder == null)
            {
                return;
            }

            if (pAmdRadeonGPUs == null)
            {
                return;
            }

            if (pAmdRadeonGPUs.Count > 0)
            {
                pAmdRadeonGPUs.Clear();
            }

            try
            {
                var list = new List<ADLAdapterInfo>();
                m_amdGpuFinder.GetGraphicsCardInfo(ref list);
                // An empty record list returns after the clear above, so the caller gets an empty
                // list.
                if (list.Count == 0)
                {
                    return;
                }

                foreach (var val in list)
                {
                    // The adapter name is trimmed; the index and the bus, device and function
                    // numbers are passed on as read.
                    var tGraphicsCard = new AmdRadeonGpu(val.AdapterName.Trim(), val.AdapterIndex, val.BusNumber, val.DeviceNumber, val.FunctionNumber);
                    pAmdRadeonGPUs.Add(tGraphicsCard);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Same flow as the AMD version, building NvidiaGpu objects from GraphicsAdapterInfo
        /// records.
        /// </summary>
        private void RetrieveNvidiaGpuObjects(ref List<NvidiaGpu> pNvidiaGPUs)
        {
            if (!Supported)
            {
                return;
            }

            if (NvidiaGpuCount == 0)
            {
                return;
            }

            if (pNvidiaGPUs == null)
            {
                return;
            }

            if (pNvidiaGPUs.Count > 0)
            {
                pNvidiaGPUs.Clear();
            }

            try
            {
                var list = new List<GraphicsAdapterInfo>();
                m_nvdGpuFinder.GetGraphicsCardInfo(ref list);
                foreach (var val in list)
                {
                    var tGraphicsCard = new NvidiaGpu(val.AdapterName.Trim(), val.AdapterIndex, val.BusNumber, val.DeviceNumber, val.FunctionNumber);
                    pNvidiaGPUs.Add(tGraphicsCard);
                }
            }
            catch
            {
                throw;
            }
        }
        #endregion

        #region Member
        /// <summary>
        /// The Init methods create these once; later retrieval and Dispose reuse them.
        /// </summary>
        private AmdGpuFinder m_amdGpuFinder;
        private NvidiaGpuFinder m_nvdGpuFinder;
        #endregion
    }
}
