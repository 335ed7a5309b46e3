using System;
using System.Management;

namespace Norrano.WinRegistry
{
    /// <summary>
    /// Event data for a change of a watched key, taken from the WMI event: the hive name (for
    /// example "HKEY_LOCAL_MACHINE"), the key path and the time the event was created, in UTC.
    /// </summary>
    public class RegistryKeyChangeEventArgs : EventArgs
    {
        public string Hive
        {
            get;
            private set;
        }

        public string KeyPath
        {
            get;
            private set;
        }

        public DateTime TIME_CREATED
        {
            get;
            private set;
        }

        internal RegistryKeyChangeEventArgs(ManagementBaseObject newEvent)
        {
            this.Hive = (string)newEvent["Hive"];
            this.KeyPath = (string)newEvent["KeyPath"];
            // WMI gives TIME_CREATED as a FILETIME (100-nanosecond intervals since 1601, UTC).
            this.TIME_CREATED = DateTime.FromFileTimeUtc((long)(ulong)newEvent["TIME_CREATED"]);
        }
    }
}
