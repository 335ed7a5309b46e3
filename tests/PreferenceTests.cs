/*
 * Tests the registry-backed main and hotkey preferences against HKEY_LOCAL_MACHINE itself, so the
 * tests need rights to write there. Each PreferenceTests instance snapshots the Setting and
 * HotkeySetting keys in its field initialisers and restores them in Dispose, which xUnit calls
 * after every test. RegistryKeySnapshot records a key's values or, for a missing key, the highest
 * ancestor that would have to be deleted. RegistryTestKeys reads and writes the same keys
 * directly, so assertions check what was stored rather than what the preference classes report.
 * Event tests pass handler calls through a BlockingCollection and wait a bounded time.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using Microsoft.Win32;
using Norrano.EasyTune.GraphicsCard.Preference;
using Norrano.WinRegistry;
using Xunit;

namespace Norrano.Tests
{
    /// <summary>
    /// Puts an HKLM key back as it was: its values, or, when it was missing, its absence (the
    /// topmost key created since is deleted).
    /// </summary>
    internal sealed class RegistryKeySnapshot : IDisposable
    {
        private readonly string m_subkey;
        /// <summary>
        /// Highest ancestor of m_subkey that was missing when the snapshot was taken, or null when
        /// the key existed; Dispose deletes this whole tree.
        /// </summary>
        private readonly string m_createdRoot;
        /// <summary>
        /// One entry per value as {name, raw data, RegistryValueKind}; null when the key was
        /// missing.
        /// </summary>
        private readonly object[][] m_values;

        public RegistryKeySnapshot(string subkey)
        {
            m_subkey = subkey;
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subkey))
            {
                if (key != null)
                {
                    // DoNotExpandEnvironmentNames keeps ExpandString data unexpanded, so writing
                    // it back with its recorded kind reproduces the original text.
                    m_values = key.GetValueNames().Select(name => new object[] { name, key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames), key.GetValueKind(name) }).ToArray();
                    return;
                }
            }
            m_createdRoot = subkey;
            // Walks up the path while each parent is missing. For A\B\C with only A present, i
            // first points before C; A\B is missing, so the root becomes A\B. Then i points before
            // B; A exists and the loop stops. Deleting A\B later removes everything created below
            // A.
            for (int i = subkey.LastIndexOf('\\'); i > 0 && !RegistryTestKeys.Exists(subkey.Substring(0, i)); i = subkey.LastIndexOf('\\', i - 1))
                m_createdRoot = subkey.Substring(0, i);
        }

        public void Dispose()
        {
            if (m_createdRoot != null)
            {
                // Passing false lets this succeed when no test created the key, and also when
                // another snapshot with the same created ancestor has already deleted it.
                Registry.LocalMachine.DeleteSubKeyTree(m_createdRoot, false);
                return;
            }
            // CreateSubKey recreates the key if a test deleted it. Current values are cleared
            // first so values a test added do not survive; only values are put back, and subkeys
            // are left as they are.
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(m_subkey))
            {
                foreach (string name in key.GetValueNames())
                    key.DeleteValue(name);
                foreach (object[] value in m_values)
                    key.SetValue((string)value[0], value[1], (RegistryValueKind)value[2]);
            }
        }
    }

    /// <summary>
    /// Direct HKLM helpers the tests use to seed and check stored values without going through the
    /// preference classes.
    /// </summary>
    internal static class RegistryTestKeys
    {
        public const string SETTING = "SOFTWARE\\NORRANO\\V-TUNER\\Setting";
        public const string HOTKEY = "SOFTWARE\\NORRANO\\V-TUNER\\HotkeySetting";
        /// <summary>
        /// Upper bound on how long an event test blocks waiting for a handler before failing.
        /// </summary>
        public static readonly TimeSpan EVENT_WAIT = TimeSpan.FromSeconds(10);

        public static bool Exists(string subkey)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subkey))
                return key != null;
        }

        /// <summary>
        /// Returns null for a missing key or a missing value, so absence can be asserted with
        /// Assert.Null.
        /// </summary>
        public static object Read(string subkey, string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subkey))
                return (key == null) ? null : key.GetValue(name);
        }

        /// <summary>
        /// CreateSubKey builds any missing path, and an int is stored as a DWORD, the same kind the
        /// default flags read back as.
        /// </summary>
        public static void Write(string subkey, string name, object value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(subkey))
                key.SetValue(name, value);
        }

        public static void DeleteValue(string subkey, string name)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(subkey, true))
                key.DeleteValue(name, false);
        }
    }

    public class PreferenceTests : IDisposable
    {
        const string SETTING = RegistryTestKeys.SETTING;
        const string HOTKEY = RegistryTestKeys.HOTKEY;

        /// <summary>
        /// xUnit builds a fresh instance for each test, so these initialisers snapshot both keys
        /// before every test.
        /// </summary>
        private readonly RegistryKeySnapshot m_setting = new RegistryKeySnapshot(SETTING);
        private readonly RegistryKeySnapshot m_hotkey = new RegistryKeySnapshot(HOTKEY);

        public void Dispose()
        {
            // Restores in the reverse order of the snapshots.
            m_hotkey.Dispose();
            m_setting.Dispose();
        }

        /// <summary>
        /// A missing value yields null in its position, which keeps the results aligned with the
        /// names for the expected arrays.
        /// </summary>
        private static object[] ReadAll(string subkey, params string[] names)
        {
            return names.Select(name => RegistryTestKeys.Read(subkey, name)).ToArray();
        }

        #region MainPreference

        [Fact]
        public void MainPreference_FirstUse_WritesDefaultsAndLaterUseKeepsStoredFlags()
        {
            // Removes the key, ignoring its absence, so construction meets first use; the empty
            // using block constructs and disposes at once.
            Registry.LocalMachine.DeleteSubKeyTree(SETTING, false);
            using (new MainPreference()) { }

            // First use sets every flag to 0 except the temperature unit, which is set to 1, and
            // leaves Overclocking unwritten.
            Assert.Equal(new object[] { 0, 0, 0, 1, 0, 0, null },
                ReadAll(SETTING, "vTunerAutoStart", "vTunerMinimize", "vTunerSyncAll", "vTunerTemperatureUnit", "hwMonitorAutoStart", "hwMonitorMinimize", "Overclocking"));

            // A stored 1 must survive a new construction, so an existing key's flags are not reset
            // to defaults.
            RegistryTestKeys.Write(SETTING, "vTunerAutoStart", 1);
            using (MainPreference preference = new MainPreference())
                Assert.True(preference.IsEnable(MainPreferenceFeature.vTunerAutoStart));
        }

        [Fact]
        public void MainPreference_Enable_StoresEachFeatureUnderItsNameAndOnlyOneReadsAsOn()
        {
            using (MainPreference preference = new MainPreference())
            {
                // Every enum member is stored as DWORD 1 under its own name when enabled, then
                // reads as off after Enable false.
                foreach (MainPreferenceFeature feature in Enum.GetValues(typeof(MainPreferenceFeature)))
                {
                    preference.Enable(feature, true);
                    Assert.Equal(1, RegistryTestKeys.Read(SETTING, feature.ToString()));
                    Assert.True(preference.IsEnable(feature));
                    preference.Enable(feature, false);
                    Assert.False(preference.IsEnable(feature));
                }

                // A stored 2 reads as off, so any nonzero value does not count as on.
                RegistryTestKeys.Write(SETTING, "Overclocking", 2);
                Assert.False(preference.IsEnable(MainPreferenceFeature.Overclocking));
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void MainPreference_IsEnableOfMissingKeyOrValue_IsFalseAndWritesNothing(bool bDeleteKey)
        {
            // The true case removes the whole key and the false case removes one value. The check
            // at the end shows that IsEnable neither recreates the key nor writes a value.
            using (MainPreference preference = new MainPreference())
            {
                // The temperature unit defaults to on, so false here comes from the missing entry.
                if (bDeleteKey)
                    Registry.LocalMachine.DeleteSubKeyTree(SETTING);
                else
                    RegistryTestKeys.DeleteValue(SETTING, "vTunerTemperatureUnit");

                Assert.False(preference.IsEnable(MainPreferenceFeature.vTunerTemperatureUnit));
                Assert.Equal(!bDeleteKey, RegistryTestKeys.Exists(SETTING));
                Assert.Null(RegistryTestKeys.Read(SETTING, "vTunerTemperatureUnit"));
            }
        }

        [Fact]
        public void MainPreference_TemperatureUnitTurnedOffAndOn_RaisesFahrenheitThenCelsius()
        {
            // The handler adds to a BlockingCollection, so the test blocks until the handler has
            // run, on whatever thread raises it, or until EVENT_WAIT passes.
            BlockingCollection<string> units = new BlockingCollection<string>();
            string unit;

            using (MainPreference preference = new MainPreference())
            {
                preference.TemperatureUnitChanged += (sender, e) => units.Add(e.TemperatureUnit);

                // Turning the unit off raises ℉, and turning it back on raises ℃.
                preference.Enable(MainPreferenceFeature.vTunerTemperatureUnit, false);
                Assert.True(units.TryTake(out unit, RegistryTestKeys.EVENT_WAIT));
                Assert.Equal("℉", unit);

                preference.Enable(MainPreferenceFeature.vTunerTemperatureUnit, true);
                Assert.True(units.TryTake(out unit, RegistryTestKeys.EVENT_WAIT));
                Assert.Equal("℃", unit);
            }
        }

        #endregion

        #region HotkeyPreference

        [Fact]
        public void HotkeyPreference_FirstUse_WritesDefaults()
        {
            // Forces first use for the hotkey key, as the main-preference test does for Setting.
            Registry.LocalMachine.DeleteSubKeyTree(HOTKEY, false);
            using (new HotkeyPreference()) { }

            // Enable and ConfigNow default to 0, slots 1 to 4 get Control + Alt + D1 to D4, and no
            // slot 5 is written.
            Assert.Equal(new object[] { 0, 0, "Control + Alt + D1", "Control + Alt + D2", "Control + Alt + D3", "Control + Alt + D4", null },
                ReadAll(HOTKEY, "Enable", "ConfigNow", "1", "2", "3", "4", "5"));
        }

        [Fact]
        public void HotkeyPreference_Settings_RoundTripAndToDefaultKeepsConfigNow()
        {
            string text = null;

            using (HotkeyPreference preference = new HotkeyPreference())
            {
                preference.Enable(true);
                preference.EnableConfigNow(true);
                preference.Write(4, "Shift + F4");

                Assert.True(preference.IsEnable());
                Assert.True(preference.IsEnableConfigNow());
                preference.Read(4, ref text);
                Assert.Equal("Shift + F4", text);

                // ToDefault resets Enable and the slot text but keeps ConfigNow on.
                preference.ToDefault();

                Assert.False(preference.IsEnable());
                Assert.True(preference.IsEnableConfigNow());
                preference.Read(4, ref text);
                Assert.Equal("Control + Alt + D4", text);
            }
        }

        [Theory]
        [InlineData(0)]
        [InlineData(5)]
        public void HotkeyPreference_IndexOutsideOneToFour_IsIgnored(int index)
        {
            // Preset so the test can see that an out-of-range Read still overwrites it, with an
            // empty string.
            string text = "unchanged";

            using (HotkeyPreference preference = new HotkeyPreference())
            {
                preference.Write(index, "Shift + F9");
                preference.Read(index, ref text);
            }

            Assert.Equal(string.Empty, text);
            // Neither index 0 nor index 5 creates a value named after the index.
            Assert.Null(RegistryTestKeys.Read(HOTKEY, index.ToString()));
        }

        [Fact]
        public void HotkeyPreference_DeletedKey_IsRebuiltWithDefaults()
        {
            using (HotkeyPreference preference = new HotkeyPreference())
            {
                preference.Enable(true);
                preference.Write(1, "Shift + F1");
                // Deletes the key while the preference is still open; the reads that follow must
                // cope with the key being missing.
                Registry.LocalMachine.DeleteSubKeyTree(HOTKEY);

                Assert.False(preference.IsEnable());
            }

            // By the time the preference is disposed, the key holds defaults again, and the
            // earlier Shift + F1 is gone.
            Assert.Equal(new object[] { 0, 0, "Control + Alt + D1" }, ReadAll(HOTKEY, "Enable", "ConfigNow", "1"));
        }

        [Fact]
        public void HotkeyPreference_Write_RaisesHotKeySettingChangeEvent()
        {
            // Captures the event args themselves so their fields can be checked after the
            // preference is disposed.
            BlockingCollection<RegistryKeyChangeEventArgs> changes = new BlockingCollection<RegistryKeyChangeEventArgs>();
            RegistryKeyChangeEventArgs change;

            using (HotkeyPreference preference = new HotkeyPreference())
            {
                preference.HotKeySettingChangeEvent += (sender, e) => changes.Add(e);
                preference.Write(2, "Shift + F2");

                Assert.True(changes.TryTake(out change, RegistryTestKeys.EVENT_WAIT));
            }

            Assert.Equal("HKEY_LOCAL_MACHINE", change.Hive);
            Assert.Equal(HOTKEY, change.KeyPath);
            // TIME_CREATED is in UTC and within the last minute, which allows for the event's
            // delivery delay.
            Assert.InRange(change.TIME_CREATED, DateTime.UtcNow.AddMinutes(-1), DateTime.UtcNow);
        }

        #endregion
    }
}
