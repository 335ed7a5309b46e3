using Microsoft.Win32;

using Norrano.WinRegistry;

namespace Norrano.SystemManagement
{
    /// <summary>
    /// Registers a program to run once at the next start-up, as a string value under
    /// HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\RunOnce.
    /// </summary>
    public class AppRunOnce
    {
        #region Constant
        const string REG_SUBKEY_RUN_ONCE = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\RunOnce";
        #endregion

        #region Member
        private RegistryKeyHandle m_regKeyMgr = new RegistryKeyHandle();
        #endregion

        #region Method(s)
        /// <summary>
        /// Writes the value name with the program's path, replacing any earlier path under that
        /// name. Registry errors are thrown to the caller.
        /// </summary>
        public void Write(string name, string path)
        {
            m_regKeyMgr.WriteStringValue(RegistryHive.LocalMachine, REG_SUBKEY_RUN_ONCE, name, path);
        }
        #endregion
    }
}
