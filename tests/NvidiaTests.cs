/*
 * Checks NvidiaGpu against two simulated cards, mostly by writing a value, reading it back and
 * restoring it. Each test takes a card through Card(), records the card's own values first and
 * changes them inside try, with finally putting the original back. Most expectations follow from
 * what the card reports, such as its limits and current values, rather than fixed numbers. The
 * title tests read the label texts, from built-in English or from a language file the test writes
 * and removes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Norrano.EasyTune.GraphicsCard;
using Norrano.EasyTune.GraphicsCard.Nvidia;
using Norrano.EasyTune.GraphicsCard.Utilities;
using Norrano.MultiLanguage;
using Norrano.SystemManagement;
using Xunit;

// NVIDIA cards through GraphicsCardControl and NvidiaGpu on the stand-in for IxtelioGpuLib, which
// simulates two cards. Every test that changes a card puts the value back.
public class NvidiaTests
{
    /// <summary>
    /// SetClock passes this library text through as the exception message.
    /// </summary>
    const string OutOfRangeMessage = "The value is outside the range the graphics card supports";

    /// <summary>
    /// xUnit builds this class once per test, so every test starts in the temp folder.
    /// </summary>
    public NvidiaTests()
    {
        // The library is bound beside the assembly, whatever the working directory: one that
        // does not hold it.
        Environment.CurrentDirectory = Path.GetTempPath();
    }

    // The control is disposed before the card is used: its Dispose creates and disposes an
    // instance, and the card goes on with the one instance the native side hands out.
    static NvidiaGpu Card(int adapterIndex)
    {
        // The return inside using still runs Dispose before the caller receives the card.
        using (var control = new GraphicsCardControl())
        {
            var cards = new List<NvidiaGpu>();
            control.GetObjects(ref cards);
            // Looked up by AdapterIndex, not list position; an index that is not found gives -1
            // and the list access then throws.
            return cards[FindData.IndexOf(adapterIndex, ref cards)];
        }
    }

    [Fact]
    public void Control_FindsBothCards_WithWhatTheLibraryTellsOfThem()
    {
        using (var control = new GraphicsCardControl())
        {
            var cards = new List<NvidiaGpu>();
            control.GetObjects(ref cards);

            Assert.True(control.Supported);
            Assert.Equal(2, control.NvidiaGpuCount);
            Assert.Equal(new[] { "NVIDIA GeForce GTX 1070", "NVIDIA GeForce GTX 1060 6GB" }, cards.Select(c => c.ProductName));
            // The cards are listed as GTX 1070 and then GTX 1060 6GB. Adapter index 1 is the
            // second card, on bus 2.
            NvidiaGpu second = cards[FindData.IndexOf(1, ref cards)];
            Assert.Equal(GraphicsHardwareVendor.NVIDIA, second.Vendor);
            Assert.Equal(2, second.BusNumber);
            Assert.Equal(0x1C0310DEu, second.DeviceVendorId);
            // The upper 16 bits of 0x1C0310DE give 0x1C03.
            Assert.Equal(0x1C03u, second.ExtDeviceId);
        }
    }

    [Fact]
    public void SetClock_IsReadBackInMegahertz()
    {
        NvidiaGpu card = Card(0);
        var info = new GraphicsAdapterClockInfo();
        card.GetClockInfo(ref info);
        float engine = info.EngineClock.Current, memory = info.MemoryClock.Current;
        Assert.Equal(1506f, info.EngineClock.Default);

        try
        {
            // The engine is raised by 100 MHz and memory by 200 MHz above their current values;
            // finally sets both back.
            card.SetClock(engine + 100, memory + 200);
            card.GetClockInfo(ref info);
            Assert.Equal(engine + 100, info.EngineClock.Current);
            Assert.Equal(memory + 200, info.MemoryClock.Current);
            // Requested follows the last value set.
            Assert.Equal(engine + 100, info.EngineClock.Requested);
        }
        finally
        {
            card.SetClock(engine, memory);
        }
    }

    [Fact]
    public void SetClock_OutOfRange_ThrowsWithTheLibrarysMessage()
    {
        NvidiaGpu card = Card(0);
        var info = new GraphicsAdapterClockInfo();
        card.GetClockInfo(ref info);

        // One MHz above the reported engine maximum is enough to throw, and memory stays at its
        // current value.
        var e = Assert.Throws<ArgumentException>(() => card.SetClock(info.EngineClock.Maximum + 1, info.MemoryClock.Current));

        Assert.Equal(OutOfRangeMessage, e.Message);
        var after = new GraphicsAdapterClockInfo();
        card.GetClockInfo(ref after);
        // The rejected call leaves the engine clock as it was.
        Assert.Equal(info.EngineClock.Current, after.EngineClock.Current);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void CoreVoltage_SetIsReadBackInMillivolts(bool minimum)
    {
        NvidiaGpu card = Card(1);
        bool supported = false;
        var setting = new GraphicsParameterSetting();
        Action read = () =>
        {
            if (minimum) card.GetMinimumCoreVoltageInfo(ref supported, ref setting);
            else card.GetMaximumCoreVoltageInfo(ref supported, ref setting);
        };
        // The cast gives the conditional operator a delegate type, because two method groups have
        // no type of their own.
        Action<float> set = minimum ? (Action<float>)card.SetMinimumCoreVoltage : card.SetMaximumCoreVoltage;
        read();
        float original = setting.Current;
        Assert.True(supported);
        // The range of 500 to 1500 checks that the maximum is in millivolts.
        Assert.InRange(setting.Maximum, 500f, 1500f);

        try
        {
            set(setting.Maximum);
            read();
            // Setting the reported maximum must read back as the current value.
            Assert.Equal(setting.Maximum, setting.Current);
        }
        finally
        {
            set(original);
        }
    }

    [Fact]
    public void CurrentVoltage_LiesBetweenTheMinimumAndMaximumCoreVoltage()
    {
        NvidiaGpu card = Card(0);
        bool supported = false;
        var minimum = new GraphicsParameterSetting();
        var maximum = new GraphicsParameterSetting();
        float voltage = 0;
        card.GetMinimumCoreVoltageInfo(ref supported, ref minimum);
        card.GetMaximumCoreVoltageInfo(ref supported, ref maximum);

        card.GetCurrentVoltage(ref voltage);

        // The minimum must lie strictly below the maximum, and the live voltage must lie between
        // them.
        Assert.InRange(voltage, minimum.Current, maximum.Current);
        Assert.True(minimum.Current < maximum.Current);
    }

    [Fact]
    public void SetFanSpeed_GoesManualAndFaster_AndDefaultRestoresTheAutomaticLevel()
    {
        NvidiaGpu card = Card(0);
        var cooler = new GraphicsCoolerSetting();
        float rpmBefore = 0, rpm = 0;
        card.GetCoolerSetting(ref cooler);
        card.GetFanSpeed(ref rpmBefore);
        float level = cooler.Config.Default;
        // The fan starts in automatic mode, and its automatic level is Config.Default.
        Assert.False(cooler.Manual);

        try
        {
            // Thirty above the automatic level switches the fan to manual mode and must raise the
            // RPM.
            card.SetFanSpeed(level + 30);
            card.GetCoolerSetting(ref cooler);
            card.GetFanSpeed(ref rpm);
            Assert.True(cooler.Manual);
            Assert.Equal(level + 30, cooler.Config.Current);
            Assert.True(rpm > rpmBefore);
        }
        finally
        {
            card.SetFanSpeedToDefault();
        }

        card.GetCoolerSetting(ref cooler);
        // After SetFanSpeedToDefault the fan is automatic again and back at its automatic level.
        Assert.False(cooler.Manual);
        Assert.Equal(level, cooler.Config.Current);
    }

    [Fact]
    public void SetPowerControl_IsReadBack()
    {
        NvidiaGpu card = Card(1);
        var info = new GraphicsPowerControlInfo();
        Assert.True(card.IsPowerControlSupported());
        card.GetPowerControlInfo(ref info);
        float original = info.Current;

        try
        {
            card.SetPowerControl(info.Maximum);
            card.GetPowerControlInfo(ref info);
            Assert.Equal(info.Maximum, info.Current);
            // NotEqual shows the write really changed the value, so the original was not already
            // the maximum.
            Assert.NotEqual(original, info.Current);
        }
        finally
        {
            card.SetPowerControl(original);
        }
    }

    [Fact]
    public void SetThermalControl_IsReadBack()
    {
        NvidiaGpu card = Card(1);
        var info = new GraphicsThermalControlInfo();
        Assert.True(card.IsThermalControlSupported());
        card.GetThermalControlInfo(ref info);
        float original = info.Current;

        try
        {
            card.SetThermalControl(info.Minimum);
            card.GetThermalControlInfo(ref info);
            Assert.Equal(info.Minimum, info.Current);
            // As with power, a thermal target already at its minimum would fail this check.
            Assert.NotEqual(original, info.Current);
        }
        finally
        {
            card.SetThermalControl(original);
        }
    }

    [Fact]
    public void GetTemperature_RisesWithTheEngineClock()
    {
        NvidiaGpu card = Card(0);
        var info = new GraphicsAdapterClockInfo();
        float before = 0, after = 0;
        card.GetClockInfo(ref info);
        card.GetTemperature(ref before);

        try
        {
            card.SetClock(info.EngineClock.Maximum, info.MemoryClock.Current);
            card.GetTemperature(ref after);
        }
        finally
        {
            // info was not read again after the change, so it still holds the original clocks to
            // restore.
            card.SetClock(info.EngineClock.Current, info.MemoryClock.Current);
        }

        Assert.True(after > before);
    }

    [Fact]
    public void GetCurrentActivity_GivesTheClocksAndTheFourDomains()
    {
        NvidiaGpu card = Card(1);
        var info = new GraphicsAdapterClockInfo();
        var activity = new GraphicsPowerManagementActivityEx();
        int usage = -1;
        card.GetClockInfo(ref info);
        card.GetGpuUsage(ref usage);

        card.GetCurrentActivity(ref activity);

        Assert.Equal(info.EngineClock.Current, activity.EngineClock);
        Assert.Equal(info.MemoryClock.Current, activity.MemoryClock);
        // The engine domain's percentage is the same figure that GetGpuUsage gives.
        Assert.Equal((uint)usage, activity.EngineActivity.Percentage);
        Assert.All(new[] { activity.EngineActivity, activity.FrameBufferActivity, activity.VideoEngineActivity, activity.BusInterfaceActivity },
                   d => Assert.True(d.bPresent));
        // The frame buffer percentage differs from the engine percentage, so the domains are not
        // copies of one value.
        Assert.NotEqual(activity.EngineActivity.Percentage, activity.FrameBufferActivity.Percentage);
    }

    [Fact]
    public void GetTitle_WithoutLanguageFile_GivesTheEnglishDefaults()
    {
        NvidiaGpu card = Card(0);
        string feature = null, monitor = null, celsius = null, fahrenheit = null;

        card.GetTitle(NvidiaTunningFeatures.PowerTarget, ref feature);
        card.GetTitle(NvidiaHardwareMonitorTypes.FrameBufferActivityPercent, ref monitor);
        // GetTitle with true gives the Celsius temperature target label and with false the
        // Fahrenheit one.
        card.GetTitle(true, ref celsius);
        card.GetTitle(false, ref fahrenheit);

        Assert.Equal("Power Target(%)", feature);
        Assert.Equal("Frame Buffer Usage", monitor);
        Assert.Equal("Temperature Target(℃)", celsius);
        Assert.Equal("Temperature Target(℉)", fahrenheit);
    }

    [Fact]
    public void GetTitle_WithLanguageFile_ReadsItsElements()
    {
        CultureInfo culture = Thread.CurrentThread.CurrentUICulture;
        // The UI culture is fixed for the lookup below and restored in finally.
        Thread.CurrentThread.CurrentUICulture = CultureInfo.InvariantCulture;
        string code;
        new MultiLanguagePath().GetLanguage(out code);
        // This folder comes from WorkingDirectory rather than the process's working directory,
        // which is the temp folder.
        string languageFolder = Path.Combine(WorkingDirectory.GetCurrentDirectory(true), "Language");
        string codeFolder = Path.Combine(languageFolder, code);
        string file = Path.Combine(codeFolder, "Norrano.EasyTune.GraphicsCard.xml");
        Directory.CreateDirectory(codeFolder);
        // ThermalTarget and ThermalTargetF supply the Celsius and Fahrenheit labels.
        File.WriteAllText(file,
            "<Multilanguage><vTuner>" +
            "<NvidiaTunningFeatures><MemoryClock>Speichertakt</MemoryClock><ThermalTarget>Zieltemperatur C</ThermalTarget>" +
            "<ThermalTargetF>Zieltemperatur F</ThermalTargetF></NvidiaTunningFeatures>" +
            "<NvidiaHardwareMonitorTypes><Voltage>Spannung</Voltage></NvidiaHardwareMonitorTypes>" +
            "</vTuner></Multilanguage>");

        try
        {
            // The card is made after the file is written, so it picks up these labels.
            NvidiaGpu card = Card(1);
            string feature = null, monitor = null, celsius = null, fahrenheit = null, missing = null;

            card.GetTitle(NvidiaTunningFeatures.MemoryClock, ref feature);
            card.GetTitle(NvidiaHardwareMonitorTypes.Voltage, ref monitor);
            card.GetTitle(true, ref celsius);
            card.GetTitle(false, ref fahrenheit);
            // FanSpeed has no element in the file, so its English label is expected.
            card.GetTitle(NvidiaTunningFeatures.FanSpeed, ref missing);

            Assert.Equal(new[] { "Speichertakt", "Spannung", "Zieltemperatur C", "Zieltemperatur F", "Fan Speed(%)" },
                         new[] { feature, monitor, celsius, fahrenheit, missing });
        }
        finally
        {
            File.Delete(file);
            // The code folder is handled first, so the Language folder can be empty and removed in
            // the same pass; folders that still hold other entries stay.
            foreach (string folder in new[] { codeFolder, languageFolder })
                if (!Directory.EnumerateFileSystemEntries(folder).Any()) Directory.Delete(folder);
            Thread.CurrentThread.CurrentUICulture = culture;
        }
    }
}
