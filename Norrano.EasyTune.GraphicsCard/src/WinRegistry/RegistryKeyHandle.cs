using Microsoft.Win32;

namespace Norrano.WinRegistry
{
    /// <summary>
    /// Reads and writes values of one subkey of a hive. Each call opens the subkey and closes it
    /// again, so every write reaches the registry before the call returns. Registry errors (for
    /// example a hive that needs rights the process lacks) are thrown to the caller.
    /// </summary>
    public class RegistryKeyHandle
    {
        #region Method(s)

        public bool IsSubkeyExist(RegistryHive hive, string subkey)
        {
            using (RegistryKey key = OpenSubKey(hive, subkey, false))
            {
                return (key != null);
            }
        }

        public void CreateSubKey(RegistryHive hive, string subkey)
        {
            using (RegistryKey key = CreateOrOpenSubKey(hive, subkey))
            {
            }
        }

        /// <summary>
        /// False when the subkey or the value is missing.
        /// </summary>
        public bool IsValueNameExist(RegistryHive hive, string subkey, string valueName)
        {
            using (RegistryKey key = OpenSubKey(hive, subkey, false))
            {
                if (key == null)
                    return false;

                return (key.GetValue(valueName) != null);
            }
        }

        /// <summary>
        /// Returns false and gives 0 when the subkey or the value is missing.
        /// </summary>
        public bool ReadDwordValue(RegistryHive hive, string subkey, string valueName, out uint pValue)
        {
            pValue = 0;

            using (RegistryKey key = OpenSubKey(hive, subkey, false))
            {
                object value = (key == null) ? null : key.GetValue(valueName);
                if (value == null)
                    return false;

                // A DWORD comes back as an int; the bits are kept as they are.
                pValue = unchecked((uint)(int)value);
                return true;
            }
        }

        /// <summary>
        /// Creates the subkey when it is missing.
        /// </summary>
        public void WriteDwordValue(RegistryHive hive, string subkey, string valueName, uint value)
        {
            using (RegistryKey key = CreateOrOpenSubKey(hive, subkey))
            {
                key.SetValue(valueName, unchecked((int)value), RegistryValueKind.DWord);
            }
        }

        /// <summary>
        /// Returns false and gives an empty string when the subkey or the value is missing.
        /// </summary>
        public bool ReadStringValue(RegistryHive hive, string subkey, string valueName, out string pValue)
        {
            pValue = string.Empty;

            using (RegistryKey key = OpenSubKey(hive, subkey, false))
            {
                object value = (key == null) ? null : key.GetValue(valueName);
                if (value == null)
                    return false;

                pValue = value.ToString();
                return true;
            }
        }

        /// <summary>
        /// Creates the subkey when it is missing.
        /// </summary>
        public void WriteStringValue(RegistryHive hive, string subkey, string valueName, string value)
        {
            using (RegistryKey key = CreateOrOpenSubKey(hive, subkey))
            {
                key.SetValue(valueName, value, RegistryValueKind.String);
            }
        }

        #endregion

        #region Private Function

        private RegistryKey OpenSubKey(RegistryHive hive, string subkey, bool bWritable)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            {
                return baseKey.OpenSubKey(subkey, bWritable);
            }
        }

        private RegistryKey CreateOrOpenSubKey(RegistryHive hive, string subkey)
        {
            using (RegistryKey baseKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            {
                return baseKey.CreateSubKey(subkey);
            }
        }

        #endregion
    }
}
