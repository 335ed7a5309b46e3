/*
 * Resolves paths next to its own executable and hands gpuro.exe's path to AppRunOnce under the
 * name V-Tuner. It then starts vTuner.exe only if the Overclocking preference is enabled.
 */
using Norrano.SystemManagement;
using Norrano.EasyTune.GraphicsCard.Preference;
using System.IO;
using System.Diagnostics;


namespace gpuinit
{
    class Program
    {
        static void Main(string[] args)
        {
            string processPath = System.Reflection.Assembly.GetEntryAssembly().Location;
            string currentRunPath = System.IO.Path.GetDirectoryName(processPath);
            // Relative paths used later resolve in the executable's folder, not the caller's
            // folder.
            System.IO.Directory.SetCurrentDirectory(currentRunPath);

            string gpuroPath = Path.Combine(currentRunPath, "gpuro.exe");

            AppRunOnce appRunOnce = new AppRunOnce();
            appRunOnce.Write("V-Tuner", gpuroPath);

            MainPreference mainPreference = new MainPreference();
            // The AppRunOnce write above happens either way; only the launch depends on this
            // check.
            if (false == mainPreference.IsEnable(MainPreferenceFeature.Overclocking))
            {
                return;
            }

            string vTunerPath = Path.Combine(currentRunPath, "vTuner.exe");
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = vTunerPath;
            startInfo.CreateNoWindow = true;
            startInfo.UseShellExecute = true;
            startInfo.WindowStyle = ProcessWindowStyle.Normal;
            Process proc = new Process();
            proc.StartInfo = startInfo;
            // Main returns without waiting for vTuner.exe to exit.
            proc.Start();
        }
    }
}
