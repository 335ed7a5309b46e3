/*
 * Runs gpuinit.exe under mono as its own process and checks two effects: it writes the path of
 * gpuro.exe under the RunOnce value V-Tuner, and it starts vTuner only when the overclocking
 * preference is on. Both registry keys are snapshotted when the class is built, and Dispose
 * restores them after each test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using Norrano.EasyTune.GraphicsCard.Preference;
using Xunit;

namespace Norrano.Tests
{
    public class GpuinitTests : IDisposable
    {
        const string RUN_ONCE = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\RunOnce";

        private readonly RegistryKeySnapshot m_runOnce = new RegistryKeySnapshot(RUN_ONCE);
        private readonly RegistryKeySnapshot m_setting = new RegistryKeySnapshot(RegistryTestKeys.SETTING);

        /// <summary>
        /// The keys are restored in the reverse order of their snapshots.
        /// </summary>
        public void Dispose()
        {
            m_setting.Dispose();
            m_runOnce.Dispose();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task Gpuinit_RegistersGpuroAndStartsVTunerOnlyWhenOverclockingIsOn(bool bOverclocking)
        {
            // gpuinit.exe and the vTuner stand-in are copied beside the tests.
            string folder = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            using (MainPreference preference = new MainPreference())
                preference.Enable(MainPreferenceFeature.Overclocking, bOverclocking);
            // The stale value shows that gpuinit overwrites the entry rather than leaving an
            // existing one.
            RegistryTestKeys.Write(RUN_ONCE, "V-Tuner", "stale");

            ProcessStartInfo startInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(folder, "gpuinit.exe") + "\"");
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            // The working directory is the temp folder, yet the expected paths are in the test
            // folder.
            startInfo.WorkingDirectory = Path.GetTempPath();

            using (Process gpuinit = Process.Start(startInfo))
            {
                // vTuner inherits gpuinit's output, so the stream ends when both have exited.
                Task<string> output = gpuinit.StandardOutput.ReadToEndAsync();
                // Fails if the output has not ended within 60 seconds. Assert.Same checks which
                // task finished first.
                Assert.Same(output, await Task.WhenAny(output, Task.Delay(TimeSpan.FromSeconds(60))));
                gpuinit.WaitForExit();

                Assert.Equal(0, gpuinit.ExitCode);
                Assert.Equal(Path.Combine(folder, "gpuro.exe"), RegistryTestKeys.Read(RUN_ONCE, "V-Tuner"));
                Assert.Equal(bOverclocking, (await output).Contains("vTuner started in " + folder));
            }
        }
    }
}
