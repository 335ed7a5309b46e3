/*
 * Holds three test classes for the shared helpers. ProfileTests checks the per-index profile files
 * of GraphicsCardConfigFile, ControlDataTests checks how ConvertData turns card readings into
 * ControlConfigData entries, and LookupAndHelperTests checks the FindData searches, temperature
 * conversion, RingCollection and Pair. Only the card lookup test uses the simulated cards.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using Norrano.EasyTune.GraphicsCard;
using Norrano.EasyTune.GraphicsCard.AMD;
using Norrano.EasyTune.GraphicsCard.Collections;
using Norrano.EasyTune.GraphicsCard.Nvidia;
using Norrano.EasyTune.GraphicsCard.Profile;
using Norrano.EasyTune.GraphicsCard.Utilities;
using Xunit;

namespace Norrano.Tests
{
    public class ProfileTests
    {
        [Fact]
        public void WriteReadIsExistGetFilePathDelete()
        {
            var file = new GraphicsCardConfigFile();
            // Any profile left at index 7 is removed first, so the test starts without it.
            file.Delete(7);
            Assert.False(file.IsExist(7));

            var data = new GraphicsCardConfigData { Vendor = GraphicsHardwareVendor.ATI, DeviceVendorId = 0x67DF1002 };
            data.PerformanceConfigs.Add(new PerformanceConfig { FeatureId = (int)AmdRadeonTunningFeatures.EngineClock, CurrentValue = 1250 });
            data.FanConfig.CustomizedFlag = TuningConfigDataFanCustomizedFlag.Manual;
            file.Write(7, ref data);

            string path;
            file.GetFilePath(7, out path);
            // The file for index 7 is gpucfg7.xml in WorkDirectory.
            Assert.Equal(Path.Combine(file.WorkDirectory, "gpucfg7.xml"), path);
            Assert.True(file.IsExist(7));

            var read = new GraphicsCardConfigData();
            file.Read(7, ref read);
            Assert.Equal(GraphicsHardwareVendor.ATI, read.Vendor);
            Assert.Equal(0x67DF1002u, read.DeviceVendorId);
            // The feature entry written as 1250 is the only one read back.
            Assert.Equal(1250f, read.PerformanceConfigs.Single().CurrentValue);
            Assert.Equal(TuningConfigDataFanCustomizedFlag.Manual, read.FanConfig.CustomizedFlag);

            file.Delete(7);
            Assert.False(file.IsExist(7));
        }

        [Fact]
        public void ReadingAMissingProfileKeepsTheCallersData()
        {
            var file = new GraphicsCardConfigFile();
            file.Delete(8);
            var data = new GraphicsCardConfigData { Vendor = GraphicsHardwareVendor.NVIDIA };
            // After Read on a missing file the reference is still the same object with its
            // contents intact, so the caller's data is not replaced.
            var before = data;
            file.Read(8, ref data);
            Assert.Same(before, data);
            Assert.Equal(GraphicsHardwareVendor.NVIDIA, data.Vendor);
        }
    }

    public class ControlDataTests
    {
        /// <summary>
        /// Default is set to the minimum; the tests below check other fields.
        /// </summary>
        static GraphicsParameterSetting Setting(float min, float max, float step, float current, float requested)
        {
            return new GraphicsParameterSetting { Minimum = min, Maximum = max, Step = step, Current = current, Requested = requested, Default = min };
        }

        [Theory]
        [InlineData(true, 1750f)]
        [InlineData(false, 2000f)]
        public void ClockTakesTheLowerOfCurrentAndRequested(bool bEngineClock, float expected)
        {
            // Engine has current 1800 and requested 1750, and the lower value, 1750, is used.
            // Memory has current 2000 and requested 2100, so 2000 is used. Parameters run from the
            // minimum to the maximum in steps: 1700, 1750 and 1800 for engine.
            var source = new GraphicsAdapterClockInfo { EngineClock = Setting(1700, 1800, 50, 1800, 1750), MemoryClock = Setting(2000, 2100, 100, 2000, 2100) };
            var data = new ControlConfigData();
            ConvertData.ToControlConfigData(bEngineClock, ref source, ref data);
            Assert.Equal(TuningConfigDataType.Frequency, data.Type);
            Assert.Equal(expected, data.CurrentValue);
            Assert.Equal(expected, data.ActiveValue);
            Assert.Equal(bEngineClock ? new float[] { 1700, 1750, 1800 } : new float[] { 2000, 2100 }, data.Parameters);
        }

        /// <summary>
        /// In RPM mode the range is 800 to 1000 in steps of 100, and in percent mode it is 20 to 22
        /// in steps of 1. Both give three parameter values.
        /// </summary>
        [Theory]
        [InlineData(true, 800f, 1000f, 100f, 3)]
        [InlineData(false, 20f, 22f, 1f, 3)]
        public void FanInfoInRpmOrPercent(bool bRpm, float minimum, float maximum, float step, int count)
        {
            var source = new GraphicsFanSpeedInfo { MinRPM = 800, MaxRPM = 1000, MinPercent = 20, MaxPercent = 22 };
            var data = new ControlConfigData();
            ConvertData.ToControlConfigData(bRpm, 900f, ref source, ref data);
            Assert.Equal(TuningConfigDataType.Fan, data.Type);
            // The 900 passed to the call becomes DefaultValue in both modes.
            Assert.Equal(900f, data.DefaultValue);
            Assert.Equal(new[] { minimum, maximum, step }, new[] { data.Range.Minimum, data.Range.Maximum, data.Range.Step });
            Assert.Equal(count, data.Parameters.Count);
        }

        [Fact]
        public void CoolerPowerAndThermal()
        {
            var cooler = new GraphicsCoolerSetting();
            cooler.Config = Setting(30, 33, 1, 31, 0);
            var fan = new ControlConfigData();
            ConvertData.ToControlConfigData(ref cooler, ref fan);
            Assert.Equal(TuningConfigDataType.Fan, fan.Type);
            Assert.Equal(31f, fan.CurrentValue);
            // The cooler's range of 30 to 33 in steps of 1 gives four values, and Current gives
            // CurrentValue.
            Assert.Equal(new float[] { 30, 31, 32, 33 }, fan.Parameters);

            var power = new GraphicsPowerControlInfo { Minimum = -20, Maximum = 20, Step = 10, Current = 10, Default = 0 };
            var powerData = new ControlConfigData();
            ConvertData.ToControlConfigData(ref power, ref powerData);
            Assert.Equal(TuningConfigDataType.Voltage, powerData.Type);
            // A power range of -20 to 20 in steps of 10 gives five values, and the type used is
            // Voltage.
            Assert.Equal(new float[] { -20, -10, 0, 10, 20 }, powerData.Parameters);

            var thermal = new GraphicsThermalControlInfo { Minimum = 60, Maximum = 90, Step = 1, Current = 83, Default = 83 };
            var thermalData = new ControlConfigData();
            ConvertData.ToControlConfigData(ref thermal, ref thermalData);
            Assert.Equal(TuningConfigDataType.Temperature, thermalData.Type);
            // A thermal range of 60 to 90 in steps of 1 gives 31 values.
            Assert.Equal(31, thermalData.Parameters.Count);
        }

        [Fact]
        public void ThermalInCelsiusOrFahrenheit()
        {
            var thermal = new GraphicsThermalControlInfo { Minimum = 60, Maximum = 90, Step = 1, Current = 100, Default = 100 };
            var celsius = new ControlConfigData();
            // In Celsius the current value of 100 is kept as is, even though it lies above the
            // range maximum of 90.
            ConvertData.ToControlConfigData(true, ref thermal, ref celsius);
            Assert.Equal(100f, celsius.CurrentValue);
            Assert.Equal(31, celsius.Parameters.Count);

            var fahrenheit = new ControlConfigData();
            ConvertData.ToControlConfigData(false, ref thermal, ref fahrenheit);
            // 100 °C converts to 212 °F, and the range 60 to 90 °C becomes 140 to 194 °F with a
            // step of 5.
            Assert.Equal(212f, fahrenheit.CurrentValue);
            Assert.Equal(new[] { 140f, 194f, 5f }, new[] { fahrenheit.Range.Minimum, fahrenheit.Range.Maximum, fahrenheit.Range.Step });
            // The parameters step by 5 from 140, so the last value is 190; the next one, 195,
            // would pass 194.
            Assert.Equal(190f, fahrenheit.Parameters.Last());
        }

        [Fact]
        public void ApplyUndoIsChangedAndPropertyChanged()
        {
            var data = new ControlConfigData { Type = TuningConfigDataType.Fan };
            var changed = new List<string>();
            data.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            data.CurrentValue = 50;
            // Setting the same value again raises no second PropertyChanged.
            data.CurrentValue = 50;
            Assert.True(data.IsChanged);
            Assert.Equal(new[] { "CurrentValue" }, changed);

            data.FanButtons.ManualButton.IsSelceted = true;
            Assert.True(data.FanButtons.ManualButton.IsChanged);
            // Apply clears the changed flags of both the value and the fan buttons.
            data.Apply();
            Assert.False(data.IsChanged);
            Assert.False(data.FanButtons.ManualButton.IsChanged);

            data.CurrentValue = 70;
            // Undo returns to the last applied value of 50 and clears IsChanged.
            data.Undo();
            Assert.Equal(50f, data.CurrentValue);
            Assert.False(data.IsChanged);
        }
    }

    public class LookupAndHelperTests
    {
        public LookupAndHelperTests()
        {
            Environment.CurrentDirectory = Path.GetTempPath();
        }

        [Fact]
        public void IndexOfCards()
        {
            using (var control = new GraphicsCardControl())
            {
                var amd = new List<AmdRadeonGpu>();
                var nvidia = new List<NvidiaGpu>();
                control.GetObjects(ref amd);
                control.GetObjects(ref nvidia);
                // IndexOf finds a card by AdapterIndex and returns its list position.
                Assert.Equal(1, FindData.IndexOf(amd[1].AdapterIndex, ref amd));
                Assert.Equal(1, FindData.IndexOf(nvidia[1].AdapterIndex, ref nvidia));
                // An AdapterIndex that no card has, or an empty list, gives -1.
                Assert.Equal(-1, FindData.IndexOf(-1, ref amd));
                Assert.Equal(-1, FindData.IndexOf(9999, ref nvidia));
            }
            var empty = new List<AmdRadeonGpu>();
            Assert.Equal(-1, FindData.IndexOf(0, ref empty));
        }

        [Fact]
        public void IndexOfFeatures()
        {
            var datas = new ObservableCollection<ControlConfigData>
            {
                new ControlConfigData { TunningFeature = (int)NvidiaTunningFeatures.EngineClock },
                new ControlConfigData { TunningFeature = (int)NvidiaTunningFeatures.PowerTarget },
            };
            var configs = new List<PerformanceConfig> { new PerformanceConfig { FeatureId = (int)AmdRadeonTunningFeatures.PowerTarget } };

            Assert.Equal(1, FindData.IndexOf(NvidiaTunningFeatures.PowerTarget, ref datas));
            // The AMD EngineClock query finds the entry stored from the NVIDIA EngineClock, while
            // AMD PowerTarget finds neither entry. Matching depends on the stored feature number,
            // not on the enum type.
            Assert.Equal(0, FindData.IndexOf(AmdRadeonTunningFeatures.EngineClock, ref datas));
            Assert.Equal(-1, FindData.IndexOf(AmdRadeonTunningFeatures.PowerTarget, ref datas));
            Assert.Equal(-1, FindData.IndexOf(NvidiaTunningFeatures.Unknown, ref datas));
            // The PerformanceConfig overload matches on FeatureId in the same way.
            Assert.Equal(0, FindData.IndexOf(AmdRadeonTunningFeatures.PowerTarget, ref configs));
            Assert.Equal(-1, FindData.IndexOf(NvidiaTunningFeatures.PowerTarget, ref configs));
        }

        [Fact]
        public void ConvertTemperatureBothWays()
        {
            // 100 × 9 / 5 + 32 = 212, and the reverse conversion gives 100 again.
            Assert.Equal(212.0, ConvertTemperature.ToFahrenheit(100), 6);
            Assert.Equal(100.0, ConvertTemperature.ConvertFahrenheitToCelsius(212), 6);
            Assert.True(ConvertTemperature.IsCelsiusUnit("℃"));
            Assert.False(ConvertTemperature.IsCelsiusUnit(ConvertTemperature.FahrenheitUnit));
        }

        [Fact]
        public void RingCollectionWrapsAndGrows()
        {
            var ring = new RingCollection<int>(4);
            // Filling the ring to its capacity of 4, removing two items and adding two more wraps
            // the ring without growing it.
            for (int i = 1; i <= 4; i++) ring.Append(i);
            Assert.Equal(1, ring.Remove());
            Assert.Equal(2, ring.Remove());
            ring.Append(5);
            ring.Append(6);
            Assert.Equal(4, ring.Capacity);
            Assert.Equal(new[] { 3, 4, 5, 6 }, ring.ToArray());

            // A fifth item in a full ring raises the capacity from 4 to 12, and the order 3 to 7
            // is kept across the wrap.
            ring.Append(7);
            Assert.Equal(12, ring.Capacity);
            Assert.Equal(new[] { 3, 4, 5, 6, 7 }, ring.ToArray());
            Assert.Equal(3, ring.First);
            Assert.Equal(7, ring.Last);
            ring[1] = 40;
            Assert.Equal(40, ring[1]);
            // Indexes count from the oldest item; with five items, index 5 throws.
            Assert.Throws<IndexOutOfRangeException>(() => ring[5]);

            ring.Clear();
            Assert.Empty(ring);
            // Remove on an empty ring throws InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => ring.Remove());
        }

        [Fact]
        public void PairHashIgnoresOrderAndCountsNullAsZero()
        {
            // The hash is the same in either order, and a null member adds nothing, so ("a", null)
            // hashes like "a".
            Assert.Equal(new Pair<string, string>("a", "b").GetHashCode(), new Pair<string, string>("b", "a").GetHashCode());
            Assert.Equal("a".GetHashCode(), new Pair<string, string>("a", null).GetHashCode());
        }
    }
}
