/*
 * Builds a filtered list of AMD graphics adapters through the ADL native library. The constructor
 * initializes ADL and records in Supported whether that worked, and both public queries return
 * early when it did not. GetGraphicsCardCount and GetGraphicsCardInfo share one private routine.
 * That routine clears the target list, reads every ADL adapter, keeps entries that pass several
 * checks and merges entries with the same PCI bus and device number into one.
 */
using System.Collections.Generic;
using System.Security;

namespace Norrano.EasyTune.GraphicsCard.AMD
{
    [SuppressUnmanagedCodeSecurity]
    internal class AmdGpuFinder
    {
        /// <summary>
        /// ADL_Main_Control_Create has to succeed before any other ADL call here; a non-OK status
        /// leaves Supported false, so both public queries return nothing.
        /// </summary>
        public AmdGpuFinder()
        {
            int status = ADL.ADL_OK;

            Supported = false;

            status = ADL.ADL_Main_Control_Create(1);

            if (status != ADL.ADL_OK)
            {
                return;
            }

            Supported = true;
        }

        public bool Supported { get; set; }

        /// <summary>
        /// Returns 0 when unsupported; otherwise returns the number of distinct cards after filtering.
        /// </summary>
        public int GetGraphicsCardCount()
        {
            int result = 0;

            if (Supported == false)
            {
                return result;
            }

            // The temporary list is filled only so it can be counted; with bAmdAdapterOnly true
            // the count matches what GetGraphicsCardInfo would return.
            List<ADLAdapterInfo> pList = new List<ADLAdapterInfo>();

            RetrieveGraphicsCardInfo(ref pList, true);

            result = pList.Count;

            pList.Clear();

            return result;
        }

        public void GetGraphicsCardInfo(ref List<ADLAdapterInfo> pADLAdapterInfos)
        {
            // When ADL is unsupported, the caller's list is left as it was. In the supported path
            // the list is always cleared first, even if no adapter is found afterwards.
            if (Supported == false)
            {
                return;
            }

            RetrieveGraphicsCardInfo(ref pADLAdapterInfos, true);
        }

        #region Private Method

        /// <summary>
        /// An adapter is kept only when it has a non-empty UDID, passes the vendor check when
        /// bAmdAdapterOnly is set, answers the active and Overdrive queries with Overdrive
        /// supported, and yields an ID or reports that query as not supported. Any failing step
        /// skips only that adapter, while a failed enumeration call leaves the list empty.
        /// </summary>
        private void RetrieveGraphicsCardInfo(ref List<ADLAdapterInfo> pADLAdapterInfos, bool bAmdAdapterOnly)
        {
            int status = ADL.ADL_OK;
            int numberOfAdapters = 0;
            int isActive = 0;
            bool findGraphicsCard = false;
            int outOverdriveSupported = 0;
            int outOverdriveEnabled = 0;
            int outOverdriveVersion = 0;

            if (Supported == false)
            {
                return;
            }

            if (pADLAdapterInfos == null)
            {
                return;
            }

            if (pADLAdapterInfos.Count > 0)
            {
                pADLAdapterInfos.Clear();
            }

            try
            {
                status = ADL.ADL_Adapter_NumberOfAdapters_Get(ref numberOfAdapters);

                if (status != ADL.ADL_OK)
                {
                    return;
                }

                if (numberOfAdapters == 0)
                {
                    return;
                }

                ADLAdapterInfo[] adlAdapterInfos = new ADLAdapterInfo[numberOfAdapters];

                status = ADL.ADL_Adapter_AdapterInfo_Get(adlAdapterInfos);

                if (status != ADL.ADL_OK)
                {
                    return;
                }

                for (int index = 0; index < numberOfAdapters; ++index)
                {

                    if (string.IsNullOrEmpty(adlAdapterInfos[index].UDID))
                    {
                        continue;
                    }

                    if (bAmdAdapterOnly)
                    {
                        // GraphicsHardwareVendor.ATI is 0x1002, the PCI vendor ID assigned to AMD.
                        if (adlAdapterInfos[index].VendorID != (int)GraphicsHardwareVendor.ATI)
                        {
                            continue;
                        }
                    }


                    // Only this call's status decides whether the adapter stays; the returned
                    // active value does not filter it.
                    status = ADL.ADL_Adapter_Active_Get(adlAdapterInfos[index].AdapterIndex, out isActive);

                    if (status != ADL.ADL_OK)
                    {
                        continue;
                    }

                    // These are reset for each adapter so that values from an earlier iteration
                    // cannot carry over into this caps query.
                    outOverdriveSupported = 0;
                    outOverdriveEnabled = 0;
                    outOverdriveVersion = 0;

                    status = ADL.ADL_Overdrive_Caps(adlAdapterInfos[index].AdapterIndex, ref outOverdriveSupported, ref outOverdriveEnabled, ref outOverdriveVersion);

                    if (status != ADL.ADL_OK)
                    {
                        continue;
                    }

                    if (outOverdriveSupported == 0)
                    {
                        continue;
                    }
                    int adlID = 0;
                    status = ADL.ADL_Adapter_ID_Get(adlAdapterInfos[index].AdapterIndex, out adlID);
                    if (status != ADL.ADL_OK)
                    {
                        // ADL_ERR_NOT_SUPPORTED is accepted here like success, so such adapters
                        // stay in the list; any other failure skips the adapter.
                        if (status != AmdAdlStatusCodes.ADL_ERR_NOT_SUPPORTED)
                        {
                            continue;
                        }
                    }
                    // Duplicates are matched on bus and device number only, and the first entry
                    // seen is the one kept. For example, entries at bus 1 device 0, bus 1 device 0
                    // and bus 3 device 0 leave two items, so GetGraphicsCardCount returns 2.
                    findGraphicsCard = false;
                    foreach (ADLAdapterInfo adapter in pADLAdapterInfos)
                    {
                        if (adapter.BusNumber == adlAdapterInfos[index].BusNumber && adapter.DeviceNumber == adlAdapterInfos[index].DeviceNumber)
                        {
                            findGraphicsCard = true;
                            break;
                        }
                    }

                    if (!findGraphicsCard)
                    {
                        pADLAdapterInfos.Add(adlAdapterInfos[index]);
                    }
                }


            }
            catch
            {
                // The catch only rethrows, so an exception from an ADL call reaches the caller,
                // and the list may be partly filled.
                throw;
            }

        }
        #endregion
    }
}
