/*
 * Runs one pass over the cards a GraphicsCardControl reports, inside a using block so the control
 * is disposed when the pass ends. AMD cards come first, then NVIDIA cards: each prints its ids,
 * engine clock range, temperature and fan, then is sent new settings and read again, so the
 * printed values are what the card reports afterwards. The AMD path reads the fan with its unit
 * and reads power only when supported, while the NVIDIA path reads the fan from the cooler setting
 * and always reads power. If any AMD card exists, a profile for the first one is written to slot 1
 * and read back.
 */
using System;
using System.Collections.Generic;
using Norrano.EasyTune.GraphicsCard;
using Norrano.EasyTune.GraphicsCard.AMD;
using Norrano.EasyTune.GraphicsCard.Nvidia;
using Norrano.EasyTune.GraphicsCard.Profile;

namespace GraphicsCardExample
{
    /// <summary>
    /// Lists every card with its figures and labels, sets a clock, a fan speed and a power target
    /// and reads them back, then saves profile 1 and reads it back.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            using (var control = new GraphicsCardControl())
            {
                Console.WriteLine("Supported: {0}, AMD cards: {1}, NVIDIA cards: {2}", control.Supported, control.AmdGpuCount, control.NvidiaGpuCount);

                var amdGpus = new List<AmdRadeonGpu>();
                // GetObjects fills the list passed by ref, and the loop below runs once for each
                // card it holds afterwards.
                control.GetObjects(ref amdGpus);
                foreach (var gpu in amdGpus)
                {
                    // These locals are set before use because C# requires ref arguments to be
                    // definitely assigned before the call.
                    string title = string.Empty;
                    var clock = new GraphicsAdapterClockInfo();
                    var power = new GraphicsPowerControlInfo();
                    float temperature = 0, fan = 0;
                    var fanType = FanSpeedType.Percent;

                    // X8 pads an id to eight hex digits and X2 pads the revision to two, so 255
                    // prints as 000000FF and 1 as 01.
                    Console.WriteLine("AMD {0} (adapter {1}, Overdrive {2}, ids {3:X8}/{4:X8} rev {5:X2})", gpu.ProductName, gpu.AdapterIndex, gpu.OverdriveVersion, gpu.DeviceVendorId, gpu.SubSystemId, gpu.RevisionId);
                    gpu.GetClockInfo(ref clock);
                    gpu.GetTitle(AmdRadeonTunningFeatures.EngineClock, ref title);
                    Console.WriteLine("  {0}: {1} ({2}..{3})", title, clock.EngineClock.Current, clock.EngineClock.Minimum, clock.EngineClock.Maximum);
                    gpu.GetTemperature(ref temperature);
                    gpu.GetFanSpeed(ref fan, ref fanType);
                    Console.WriteLine("  Temperature: {0}, fan: {1} ({2})", temperature, fan, fanType);
                    // Without support, power keeps its default values and is never printed.
                    if (gpu.IsPowerControlSupported())
                    {
                        gpu.GetPowerControlInfo(ref power);
                        Console.WriteLine("  Power target: {0} ({1}..{2})", power.Current, power.Minimum, power.Maximum);
                    }

                    // Both clocks go to the minimums just read. Reading the clock info again
                    // refreshes the struct, so the next line prints the refreshed minimum next to
                    // the clock the card now reports.
                    gpu.SetClock(clock.EngineClock.Minimum, clock.MemoryClock.Minimum);
                    gpu.SetFanSpeed(60);
                    gpu.GetClockInfo(ref clock);
                    gpu.GetFanSpeed(ref fan, ref fanType);
                    Console.WriteLine("  Set engine clock {0}, fan 60: read back {1}, fan {2}", clock.EngineClock.Minimum, clock.EngineClock.Current, fan);
                    // Runs after the read-back, so the printed fan value is the one from the 60
                    // that was set.
                    gpu.SetFanSpeedToDefault();
                }

                var nvidiaGpus = new List<NvidiaGpu>();
                control.GetObjects(ref nvidiaGpus);
                foreach (var gpu in nvidiaGpus)
                {
                    string title = string.Empty;
                    var clock = new GraphicsAdapterClockInfo();
                    var cooler = new GraphicsCoolerSetting();
                    var power = new GraphicsPowerControlInfo();
                    float temperature = 0;

                    Console.WriteLine("NVIDIA {0} (adapter {1}, ids {2:X8}/{3:X8})", gpu.ProductName, gpu.AdapterIndex, gpu.DeviceVendorId, gpu.SubSystemId);
                    gpu.GetClockInfo(ref clock);
                    gpu.GetTitle(NvidiaTunningFeatures.EngineClock, ref title);
                    Console.WriteLine("  {0}: {1} ({2}..{3})", title, clock.EngineClock.Current, clock.EngineClock.Minimum, clock.EngineClock.Maximum);
                    gpu.GetTemperature(ref temperature);
                    gpu.GetCoolerSetting(ref cooler);
                    gpu.GetPowerControlInfo(ref power);
                    Console.WriteLine("  Temperature: {0}, fan: {1}%, power target: {2}%", temperature, cooler.Config.Current, power.Current);

                    // The engine clock goes to its maximum and the memory clock stays at its
                    // current value.
                    gpu.SetClock(clock.EngineClock.Maximum, clock.MemoryClock.Current);
                    gpu.SetFanSpeed(cooler.Config.Maximum);
                    gpu.SetPowerControl(power.Maximum);
                    gpu.GetClockInfo(ref clock);
                    gpu.GetCoolerSetting(ref cooler);
                    gpu.GetPowerControlInfo(ref power);
                    Console.WriteLine("  Set to maximum: engine clock {0}, fan {1}%, power target {2}%", clock.EngineClock.Current, cooler.Config.Current, power.Current);
                }

                // The profile takes Vendor and DeviceVendorId from amdGpus[0], so this block needs
                // at least one AMD card.
                if (amdGpus.Count > 0)
                {
                    var configFile = new GraphicsCardConfigFile();
                    var profile = new GraphicsCardConfigData { Vendor = amdGpus[0].Vendor, DeviceVendorId = amdGpus[0].DeviceVendorId };
                    // The feature enum is stored as an int FeatureId.
                    profile.PerformanceConfigs.Add(new PerformanceConfig { FeatureId = (int)AmdRadeonTunningFeatures.FanSpeed, CurrentValue = 60 });
                    // Write, Read and GetFilePath all use slot 1, so they refer to the same
                    // profile.
                    configFile.Write(1, ref profile);

                    var readBack = new GraphicsCardConfigData();
                    configFile.Read(1, ref readBack);
                    string path;
                    configFile.GetFilePath(1, out path);
                    // The count comes from readBack, so with one setting written, a count of 1
                    // shows that it survived the round trip.
                    Console.WriteLine("Profile 1 at {0}: vendor {1}, {2} setting(s)", path, readBack.Vendor, readBack.PerformanceConfigs.Count);
                }
            }
        }
    }
}
