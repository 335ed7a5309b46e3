/*
 * Each test gets new card objects through Cards(), which opens a GraphicsCardControl, fills a
 * typed list and disposes the control before the cards are used. Theories take the card index
 * first, so each data row pairs one card with its expected values. Tests that write a setting read
 * it back, put the default back and only then assert, so a failing assertion still leaves the card
 * at its defaults. The language-file test writes its file before the cards are made and removes it
 * in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Norrano.EasyTune.GraphicsCard;
using Norrano.EasyTune.GraphicsCard.AMD;
using Norrano.MultiLanguage;
using Xunit;

namespace Norrano.Tests
{
    /// <summary>
    /// AMD card features on the ADL and port-I/O stand-ins. The ADL stand-in lists five adapters: the
    /// Overdrive 5 card (bus 3) at indices 0 and 1, a non-AMD adapter at 2, and the Overdrive 6
    /// card (bus 4) at 3 and 4. Card 0 below is the Overdrive 5 card, card 1 the Overdrive 6
    /// card; the theories run every feature on both, so a call sent to the wrong Overdrive version
    /// reads nothing back. Tests that change a card put its defaults back.
    /// </summary>
    public class AmdTests
    {
        // As in NvidiaTests: the first card search binds the libraries, from a folder without them.
        public AmdTests()
        {
            // xUnit makes a new instance of the class for every test, so each test starts in the
            // temp folder.
            Environment.CurrentDirectory = Path.GetTempPath();
        }

        /// <summary>
        /// Gives the AMD cards in discovery order: index 0 is the Overdrive 5 card and index 1 the
        /// Overdrive 6 card. The control is disposed before the list is returned, so every test
        /// below uses card objects that outlive their control.
        /// </summary>
        private static List<AmdRadeonGpu> Cards()
        {
            var cards = new List<AmdRadeonGpu>();
            using (var control = new GraphicsCardControl())
            {
                // GetObjects is chosen by the list's element type; a List<AmdRadeonGpu> receives
                // only AMD cards.
                control.GetObjects(ref cards);
            }
            return cards;
        }

        [Fact]
        public void Control_FindsEachAmdCardOnce_AndNoOtherVendor()
        {
            using (var control = new GraphicsCardControl())
            {
                var cards = new List<AmdRadeonGpu>();
                control.GetObjects(ref cards);

                Assert.True(control.Supported);
                // The count is of physical cards: the two adapters of each card collapse to one
                // entry and the non-AMD adapter is dropped, so five adapters give 2.
                Assert.Equal(2, control.AmdGpuCount);
                // The first logical adapter of each card is kept; the non-AMD adapter is not.
                Assert.Equal(new[] { 0, 3 }, cards.Select(c => c.AdapterIndex));
                // The bus numbers tie each kept adapter to its card: adapter 0 to bus 3 and
                // adapter 3 to bus 4.
                Assert.Equal(new[] { 3, 4 }, cards.Select(c => c.BusNumber));
                Assert.Equal(new[] { "AMD Radeon HD 6900 Series", "AMD Radeon HD 7900 Series" }, cards.Select(c => c.ProductName));
            }
        }

        /// <summary>
        /// With the base element type GraphicsHardware the same call gathers cards of every vendor
        /// into one list.
        /// </summary>
        [Fact]
        public void Control_GetObjectsOfEveryVendor_ListsAmdThenNvidiaCards()
        {
            using (var control = new GraphicsCardControl())
            {
                var hardware = new List<GraphicsHardware>();
                control.GetObjects(ref hardware);

                // The total equals the two per-vendor counts, so no card is listed twice or
                // missed.
                Assert.Equal(control.AmdGpuCount + control.NvidiaGpuCount, hardware.Count);
                // Cast throws InvalidCastException if either of the first two entries is not an
                // AmdRadeonGpu, so this also checks that AMD cards come first.
                Assert.Equal(new[] { 0, 3 }, hardware.Take(2).Cast<AmdRadeonGpu>().Select(c => c.AdapterIndex));
                // Everything after the two AMD cards must be an NVIDIA card.
                Assert.All(hardware.Skip(2), h => Assert.Equal(GraphicsHardwareVendor.NVIDIA, h.Vendor));
            }
        }

        /// <summary>
        /// Row one is the Overdrive 5 card, row two the Overdrive 6 card. Only the first card is
        /// the CrossfireX master, while both report CrossfireX and Overdrive as supported and
        /// enabled.
        /// </summary>
        [Theory]
        [InlineData(0, 0x10020300, "DISPLAY1", 2, true, 5, 0x67191002u, 0x31601682u, 0x02u)]
        [InlineData(1, 0x10020400, "DISPLAY4", 10, false, 6, 0x67981002u, 0x30001002u, 0x00u)]
        public void Constructor_ReadsAdapterDisplayCrossfireOverdriveAndPciIds(int card, int adapterId, string displayName, int connector,
            bool crossfireMaster, int overdriveVersion, uint deviceVendorId, uint subSystemId, uint revisionId)
        {
            AmdRadeonGpu gpu = Cards()[card];

            Assert.True(gpu.Supported);
            Assert.Equal(adapterId, gpu.AdapterID);
            // Only the display that is connected and mapped on this logical adapter counts.
            Assert.Equal(displayName, gpu.DisplayName);
            Assert.Equal((int)DisplayType.DigitalFlatPanel, gpu.DisplayType);
            Assert.Equal((int)DisplayOutputType.Digital, gpu.DisplayOutputType);
            Assert.Equal(connector, gpu.DisplayConnector);
            Assert.Equal(crossfireMaster, gpu.CrossfireXMasterAdapter);
            Assert.True(gpu.CrossfireXSupported);
            Assert.True(gpu.CrossfireXEnabled);
            Assert.True(gpu.OverdriveSupported);
            Assert.True(gpu.OverdriveEnabled);
            // The version read here decides which Overdrive calls the card makes in every later
            // test.
            Assert.Equal(overdriveVersion, gpu.OverdriveVersion);
            // Read from PCI configuration space through ports 0xCF8 and 0xCFC.
            Assert.Equal(deviceVendorId, gpu.DeviceVendorId);
            // ExtDeviceId is the upper 16 bits of the combined register: for example, 0x67191002
            // >> 16 gives 0x6719.
            Assert.Equal(deviceVendorId >> 16, gpu.ExtDeviceId);
            Assert.Equal(subSystemId, gpu.SubSystemId);
            Assert.Equal(revisionId, gpu.RevisionId);
        }

        [Fact]
        public void GetAdaptLink_ListsTheOtherCardOfTheChain()
        {
            List<AmdRadeonGpu> cards = Cards();
            // The list starts with a value that neither card has, so the assertions show that
            // GetAdaptLink replaces the list's contents instead of adding to them.
            var links = new List<int> { 99 };

            cards[0].GetAdaptLink(ref links);
            Assert.Equal(new[] { cards[1].AdapterIndex }, links);

            // The same list is reused; the second call again leaves only the other card's adapter
            // index.
            cards[1].GetAdaptLink(ref links);
            Assert.Equal(new[] { cards[0].AdapterIndex }, links);
        }

        [Theory]
        [InlineData(0, 880f, 1375f, 950f, 250f, 1500f, 150f)]
        [InlineData(1, 925f, 1375f, 1200f, 300f, 1575f, 150f)]
        public void GetClockInfo_GivesDefaultsRangesAndLowestLevelAsMinimum(int card, float engineDefault, float memoryDefault,
            float engineMaximum, float engineMinimum, float memoryMaximum, float memoryMinimum)
        {
            var info = new GraphicsAdapterClockInfo();

            Cards()[card].GetClockInfo(ref info);

            Assert.Equal(engineDefault, info.EngineClock.Default);
            // Current equals Default because every test that changes the clocks puts the defaults
            // back.
            Assert.Equal(engineDefault, info.EngineClock.Current);
            Assert.Equal(engineMaximum, info.EngineClock.Maximum);
            Assert.Equal(engineMinimum, info.EngineClock.Minimum);
            // Both cards report an engine clock step of 5 MHz.
            Assert.Equal(5f, info.EngineClock.Step);
            Assert.Equal(memoryDefault, info.MemoryClock.Default);
            Assert.Equal(memoryMaximum, info.MemoryClock.Maximum);
            Assert.Equal(memoryMinimum, info.MemoryClock.Minimum);
        }

        [Theory]
        [InlineData(0, 950f, 1500f, 880f, 1375f)]
        [InlineData(1, 1200f, 1575f, 925f, 1375f)]
        public void SetClock_AtTheUpperLimits_IsReadBack(int card, float engine, float memory, float engineDefault, float memoryDefault)
        {
            AmdRadeonGpu gpu = Cards()[card];
            var info = new GraphicsAdapterClockInfo();

            // The values to check are captured in info before the defaults are restored, and the
            // assertions come only after the restore.
            gpu.SetClock(engine, memory);
            gpu.GetClockInfo(ref info);
            gpu.SetClock(engineDefault, memoryDefault);

            Assert.Equal(engine, info.EngineClock.Current);
            Assert.Equal(memory, info.MemoryClock.Current);
        }

        /// <summary>
        /// Each row steps just outside one limit: 955 and 1205 are 5 MHz above the engine maxima of
        /// 950 and 1200, and 95 is below the memory minimum of 150. The other clock stays at its
        /// default.
        /// </summary>
        [Theory]
        [InlineData(0, 955f, 1375f)]
        [InlineData(0, 880f, 95f)]
        [InlineData(1, 1205f, 1375f)]
        [InlineData(1, 925f, 95f)]
        public void SetClock_OutOfRange_ThrowsArgumentException_AndKeepsTheClocks(int card, float engine, float memory)
        {
            AmdRadeonGpu gpu = Cards()[card];
            var before = new GraphicsAdapterClockInfo();
            var after = new GraphicsAdapterClockInfo();
            gpu.GetClockInfo(ref before);

            // A value out of range gives ArgumentException. This is distinct from the
            // InvalidOperationException that a card without clock control gives.
            Assert.Throws<ArgumentException>(() => gpu.SetClock(engine, memory));

            gpu.GetClockInfo(ref after);
            // The clocks read after the rejected call must equal those read before it.
            Assert.Equal(before.EngineClock.Current, after.EngineClock.Current);
            Assert.Equal(before.MemoryClock.Current, after.MemoryClock.Current);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void IsPowerControlSupported_AsksTheCardsOverdriveVersion(int card)
        {
            // The call succeeds on both the Overdrive 5 and the Overdrive 6 path.
            Assert.True(Cards()[card].IsPowerControlSupported());
        }

        // The Overdrive 5 card driven through the Overdrive 6 calls, which it answers as not supported.
        private class Overdrive6CallsOnOverdrive5Card : AmdRadeonGpu
        {
            /// <summary>
            /// The card object is built directly rather than found through GraphicsCardControl, and
            /// its version is then overwritten. As a result, SetClock takes the Overdrive 6 path
            /// against an Overdrive 5 adapter.
            /// </summary>
            public Overdrive6CallsOnOverdrive5Card() : base("AMD Radeon HD 6900 Series", 0, 3, 0, 0)
            {
                OverdriveVersion = 6;
            }
        }

        [Fact]
        public void SetClock_NotSupported_Throws()
        {
            var gpu = new Overdrive6CallsOnOverdrive5Card();

            // A card that answers the call as not supported makes SetClock throw
            // InvalidOperationException, not ArgumentException.
            Assert.Throws<InvalidOperationException>(() => gpu.SetClock(880f, 1375f));
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void SetPowerControl_IsReadBackWithItsLimits(int card)
        {
            AmdRadeonGpu gpu = Cards()[card];
            var info = new GraphicsPowerControlInfo();

            // The value 12 lies inside the range of -20 to 20. The info is read back before power
            // control is reset to its default of 0.
            gpu.SetPowerControl(12f);
            gpu.GetPowerControlInfo(ref info);
            gpu.SetPowerControl(0f);

            Assert.Equal(12f, info.Current);
            Assert.Equal(0f, info.Default);
            Assert.Equal(-20f, info.Minimum);
            Assert.Equal(20f, info.Maximum);
            Assert.Equal(1f, info.Step);
        }

        [Theory]
        [InlineData(0, 36.75f)]
        [InlineData(1, 45f)]
        public void GetTemperature_InDegreesCelsius(int card, float expected)
        {
            float temperature = 0f;

            Cards()[card].GetTemperature(ref temperature);

            // The last argument is a precision, so both values are compared after rounding to two
            // decimals, for example 36.75.
            Assert.Equal(expected, temperature, 2);
        }

        /// <summary>
        /// The two cards differ in clocks, load and bus speed (5000 against 8000). Card 1 reports a
        /// Vddc of 0, and both report performance level 1 and 16 of 16 lanes.
        /// </summary>
        [Theory]
        [InlineData(0, 500, 1250, 1000, 40, 5000)]
        [InlineData(1, 925, 1375, 0, 65, 8000)]
        public void GetCurrentActivity_GivesClocksLoadAndBus(int card, int engine, int memory, int vddc, int activity, int busSpeed)
        {
            var pm = new GraphicsPowerManagementActivity();

            Cards()[card].GetCurrentActivity(ref pm);

            Assert.Equal(engine, pm.EngineClock);
            Assert.Equal(memory, pm.MemoryClock);
            Assert.Equal(vddc, pm.Vddc);
            Assert.Equal(activity, pm.ActivityPercent);
            Assert.Equal(1, pm.CurrentPerformanceLevel);
            Assert.Equal(busSpeed, pm.CurrentBusSpeed);
            Assert.Equal(16, pm.CurrentBusLanes);
            Assert.Equal(16, pm.MaximumBusLanes);
        }

        [Theory]
        [InlineData(0, 0xF, 960, 4800)]
        [InlineData(1, 0xF03, 780, 3900)]
        public void GetFanSpeedInfo_GivesCapabilitiesAndLimits(int card, int flags, int minRpm, int maxRpm)
        {
            var info = new GraphicsFanSpeedInfo();

            // Both cards share the percent range of 20 to 100, but their flags and RPM limits
            // differ.
            Cards()[card].GetFanSpeedInfo(ref info);

            Assert.Equal(flags, info.Flags);
            Assert.Equal(20, info.MinPercent);
            Assert.Equal(100, info.MaxPercent);
            Assert.Equal(minRpm, info.MinRPM);
            Assert.Equal(maxRpm, info.MaxRPM);
        }

        /// <summary>
        /// The RPM expected at 60 percent is 60 percent of each card's MaxRPM: 0.6 × 4800 = 2880
        /// and 0.6 × 3900 = 2340.
        /// </summary>
        [Theory]
        [InlineData(0, 35f, 2880f)]
        [InlineData(1, 30f, 2340f)]
        public void SetFanSpeed_IsReadBackAsUserDefined_AndDefaultRestoresIt(int card, float defaultPercent, float rpmAt60)
        {
            AmdRadeonGpu gpu = Cards()[card];
            float percent = 0f, rpm = 0f, restored = 0f;
            // restoredUserDefined starts as true, so the final assertion shows that the call after
            // the reset set it to false.
            bool userDefined = false, restoredUserDefined = true;

            gpu.SetFanSpeed(60f);
            gpu.GetFanSpeed(ref percent, ref userDefined, false);
            gpu.GetFanSpeed(ref rpm, ref userDefined, true);
            // The default is restored before any assertion runs, and the restored reading is taken
            // after it.
            gpu.SetFanSpeedToDefault();
            gpu.GetFanSpeed(ref restored, ref restoredUserDefined, false);

            Assert.Equal(60f, percent);
            Assert.Equal(rpmAt60, rpm);
            Assert.True(userDefined);
            Assert.Equal(defaultPercent, restored);
            Assert.False(restoredUserDefined);
        }

        [Theory]
        [InlineData(0, 35f, FanSpeedType.Percent)]
        [InlineData(1, 1170f, FanSpeedType.RPM)]
        public void GetFanSpeed_WithType_GivesTheUnitTheControllerReports(int card, float expected, FanSpeedType expectedType)
        {
            float speed = 0f;
            // type starts as UserDefined, so the assertion shows that the call overwrote it. Card
            // 0 reports its default as 35 percent. Card 1 reports RPM, and 1170 is its default of
            // 30 percent of 3900.
            var type = FanSpeedType.UserDefined;

            Cards()[card].GetFanSpeed(ref speed, ref type);

            Assert.Equal(expected, speed);
            Assert.Equal(expectedType, type);
        }

        [Fact]
        public void GetTitle_WithoutLanguageFile_GivesEnglish()
        {
            // With the working directory set to the temp folder and no language file present, the
            // built-in English labels are used.
            AmdRadeonGpu gpu = Cards()[0];
            string feature = null, monitor = null;

            gpu.GetTitle(AmdRadeonTunningFeatures.EngineClock, ref feature);
            gpu.GetTitle(AmdRadeonHardwareMonitorTypes.Temperature, ref monitor);

            Assert.Equal("GPU Clock(MHz)", feature);
            Assert.Equal("Temperature", monitor);
        }

        [Fact]
        public void GetTitle_WithLanguageFile_GivesItsText_AndEnglishForMissingElements()
        {
            string code;
            // The language code chosen by MultiLanguagePath names the subfolder that the library
            // reads.
            new MultiLanguagePath().GetLanguage(out code);
            // The Language folder is placed beside the library assembly, not under the working
            // directory.
            string languageFolder = Path.Combine(Path.GetDirectoryName(typeof(AmdRadeonGpu).Assembly.Location), "Language");
            string file = Path.Combine(languageFolder, code, "Norrano.EasyTune.GraphicsCard.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Labels are found under Multilanguage/vTuner, then an element named after the enum
            // type, then one named after the member.
            File.WriteAllText(file, "<Multilanguage><vTuner>"
                + "<AmdRadeonTunningFeatures><EngineClock>Kerntakt</EngineClock></AmdRadeonTunningFeatures>"
                + "<AmdRadeonHardwareMonitorTypes><Temperature>Temperatur</Temperature></AmdRadeonHardwareMonitorTypes>"
                + "</vTuner></Multilanguage>");
            string feature = null, monitor = null, missing = null;
            try
            {
                // The labels are loaded when the card object is made.
                AmdRadeonGpu gpu = Cards()[0];
                gpu.GetTitle(AmdRadeonTunningFeatures.EngineClock, ref feature);
                gpu.GetTitle(AmdRadeonHardwareMonitorTypes.Temperature, ref monitor);
                // MemoryClock has no element in the file, so its English label is expected.
                gpu.GetTitle(AmdRadeonTunningFeatures.MemoryClock, ref missing);
            }
            finally
            {
                File.Delete(file);
                Directory.Delete(Path.GetDirectoryName(file));
                // The Language folder is removed only if it is empty afterwards, so files that
                // were there before the test stay.
                if (!Directory.EnumerateFileSystemEntries(languageFolder).Any())
                {
                    Directory.Delete(languageFolder);
                }
            }

            Assert.Equal("Kerntakt", feature);
            Assert.Equal("Temperatur", monitor);
            Assert.Equal("Memory Clock(MHz)", missing);
        }
    }
}
