/*
 * Linear searches returning the zero-based position of the first element whose adapter index or
 * feature matches the key, or -1. Each overload returns -1 at once for a null or empty collection,
 * or for a key that cannot match (negative adapter index or Unknown feature). It then counts
 * non-matching elements until a match breaks the loop, and a found flag tells a real position from
 * a counter that ran off the end. With adapter indexes 3, 5, 7, key 5 gives 1 and key 4 gives -1.
 */
using System.Collections.Generic;

namespace Norrano.EasyTune.GraphicsCard.Utilities
{
    public static class FindData
    {
        /// <summary>
        /// The list is passed by ref but never reassigned, so ref only forces the caller to pass a
        /// variable or field, not a property.
        /// </summary>
        public static int IndexOf(int adapterIndex, ref List<AMD.AmdRadeonGpu> amdRadeonGpuTable)
        {
            int result = -1;
            bool found = false;

            if (amdRadeonGpuTable == null) return result;
            if (amdRadeonGpuTable.Count == 0) return result;
            if (adapterIndex < 0) return result;

            // result doubles as the loop counter: it rises once per skipped element, so on a match
            // it equals that element's position.
            result = 0;
            foreach (var item in amdRadeonGpuTable)
            { 
                if (item.AdapterIndex != adapterIndex)
                {
                    result++;
                    continue;
                }
                else
                {
                    found = true;
                    break;
                }
            }
            // Without this reset a miss would return the element count, such as 3 for a
            // three-element list, which a caller testing only for -1 would take as found.
            if (!found) result = -1;

            return result;
        }

        /// <summary>
        /// Same search over NVIDIA GPUs; with duplicate adapter indexes the first in list order
        /// wins.
        /// </summary>
        public static int IndexOf(int adapterIndex, ref List<Nvidia.NvidiaGpu> nvidiaGpuTable)
        {
            int result = -1;
            bool found = false;

            if (nvidiaGpuTable == null) return result;
            if (nvidiaGpuTable.Count == 0) return result;
            if (adapterIndex < 0) return result;

            result = 0;
            foreach (var item in nvidiaGpuTable)
            { 
                if (item.AdapterIndex != adapterIndex)
                {
                    result++;
                    continue;
                }
                else
                {
                    found = true;
                    break;
                }
            }
            if (!found) result = -1;

            return result;
        }

        /// <summary>
        /// Unknown (0) is rejected up front, so an element whose feature number is 0 is never
        /// found.
        /// </summary>
        public static int IndexOf(AMD.AmdRadeonTunningFeatures featureId, ref System.Collections.ObjectModel.ObservableCollection<ControlConfigData> pControlConfigDatas)
        {
            int result = -1;
            bool found = false;

            if (pControlConfigDatas == null) return result;
            if (pControlConfigDatas.Count == 0) return result;
            if (featureId == AMD.AmdRadeonTunningFeatures.Unknown) return result;

            result = 0;
            foreach (var item in pControlConfigDatas)
            {
                // The match rests on the AMD numbering: key PowerTarget (4) matches any element
                // whose feature number is 4.
                if ((AMD.AmdRadeonTunningFeatures)item.TunningFeature != featureId)
                {
                    result++;
                    continue;
                }
                else
                {
                    found = true;
                    break;
                }
            }
            if (!found) result = -1;

            return result;
        }

        /// <summary>
        /// Same search over PerformanceConfig, keyed by FeatureId instead of TunningFeature.
        /// </summary>
        public static int IndexOf(AMD.AmdRadeonTunningFeatures featureId, ref List<PerformanceConfig> pPerformanceConfigs)
        {
            int result = -1;
            bool found = false;

            if (pPerformanceConfigs == null) return result;
            if (pPerformanceConfigs.Count == 0) return result;
            if (featureId == AMD.AmdRadeonTunningFeatures.Unknown) return result;

            result = 0;
            foreach (var item in pPerformanceConfigs)
            {
                if ((AMD.AmdRadeonTunningFeatures)item.FeatureId != featureId)
                {
                    result++;
                    continue;
                }
                else
                {
                    found = true;
                    break;
                }
            }
            if (!found) result = -1;

            return result;
        }

        public static int IndexOf(Nvidia.NvidiaTunningFeatures featureId, ref System.Collections.ObjectModel.ObservableCollection<ControlConfigData> pControlConfigDatas)
        {
            int result = -1;
            bool found = false;

            if (pControlConfigDatas == null) return result;
            if (pControlConfigDatas.Count == 0) return result;
            if (featureId == Nvidia.NvidiaTunningFeatures.Unknown) return result;

            result = 0;
            foreach (var item in pControlConfigDatas)
            {
                // Under NVIDIA numbering 4 is MinimumCoreVoltage, so an element holding the AMD
                // PowerTarget value 4 matches that key instead of PowerTarget (6).
                if ((Nvidia.NvidiaTunningFeatures)item.TunningFeature != featureId)
                {
                    result++;
                    continue;
                }
                else
                {
                    found = true;
                    break;
                }
            }
            if (!found) result = -1;

            return result;
        }

        /// <summary>
        /// Position counting and the -1 reset work as in the adapter search; the first FeatureId
        /// equal to the key's number wins.
        /// </summary>
        public static int IndexOf(Nvidia.NvidiaTunningFeatures featureId, ref List<PerformanceConfig> pPerformanceConfigs)
        {
            int result = -1;
            bool found = false;

            if (pPerformanceConfigs == null) return result;
            if (pPerformanceConfigs.Count == 0) return result;
            if (featureId == Nvidia.NvidiaTunningFeatures.Unknown) return result;

            result = 0;
            foreach (var item in pPerformanceConfigs)
            {
                if ((Nvidia.NvidiaTunningFeatures)item.FeatureId != featureId)
                {
                    result++;
                    continue;
                }
                else
                {
                    found = true;
                    break;
                }
            }
            if (!found) result = -1;

            return result;
        }
    }
}
