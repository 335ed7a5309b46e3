using System;
using System.Collections.ObjectModel;
using System.Management;
using Microsoft.Win32;

namespace Norrano.WinRegistry
{
    /// <summary>
    /// Watches one registry key through WMI's RegistryKeyChangeEvent and raises
    /// RegistryKeyChangeEvent when a value of that key changes. The key path is given in WQL form,
    /// with doubled backslashes, for example "SOFTWARE\\\\NORRANO".
    /// </summary>
    public class RegistryWatcher : IDisposable
    {
        #region Constant

        const string WQL_KEY_CHANGE_QUERY = "SELECT * FROM RegistryKeyChangeEvent WHERE Hive='{0}' AND KeyPath='{1}'";

        #endregion

        #region Member

        /// <summary>
        /// WMI's registry events cover these hives only; the first is HKEY_LOCAL_MACHINE.
        /// </summary>
        public static readonly ReadOnlyCollection<RegistryKey> SupportedHives = new ReadOnlyCollection<RegistryKey>(
            new RegistryKey[] { Registry.LocalMachine, Registry.Users, Registry.CurrentConfig });

        private ManagementEventWatcher m_eventWatcher;

        #endregion

        #region Event

        public event EventHandler<RegistryKeyChangeEventArgs> RegistryKeyChangeEvent;

        #endregion

        #region Method(s)

        public RegistryWatcher(RegistryKey hive, string keyPath)
        {
            WqlEventQuery query = new WqlEventQuery(string.Format(WQL_KEY_CHANGE_QUERY, hive.Name, keyPath));

            this.m_eventWatcher = new ManagementEventWatcher(query);
            this.m_eventWatcher.EventArrived += HandleEventArrived;
        }

        public void Start()
        {
            m_eventWatcher.Start();
        }

        public void Stop()
        {
            m_eventWatcher.Stop();
        }

        public void Dispose()
        {
            m_eventWatcher.Stop();
            m_eventWatcher.Dispose();
        }

        #endregion

        #region Event Handle

        private void HandleEventArrived(object sender, EventArrivedEventArgs e)
        {
            EventHandler<RegistryKeyChangeEventArgs> handler = RegistryKeyChangeEvent;
            if (handler != null)
            {
                handler(this, new RegistryKeyChangeEventArgs(e.NewEvent));
            }
        }

        #endregion
    }
}
