// Stand-in for System.Management's ManagementEventWatcher (WMI), for the registry event queries
// RegistryValueChangeEvent and RegistryKeyChangeEvent only. It reads the event class and the
// Hive, KeyPath and ValueName of the query, polls that value (or all values of that key) through
// Microsoft.Win32.Registry, and raises EventArrived when it changes.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;

namespace System.Management
{
    public class ManagementEventWatcher : IDisposable
    {
        #region Constant
        const int POLL_INTERVAL_MS = 100;
        const string CLASS_VALUE_CHANGE = "RegistryValueChangeEvent";
        const string CLASS_KEY_CHANGE = "RegistryKeyChangeEvent";
        #endregion

        #region Member
        private string m_eventClass;
        private string m_hive;
        private string m_keyPath;
        private string m_valueName;
        private string m_lastState;
        private Timer m_timer;
        private readonly object m_lock = new object();
        #endregion

        public event EventArrivedEventHandler EventArrived;

        public ManagementEventWatcher(WqlEventQuery query)
        {
            Match match = Regex.Match(query.QueryString, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase);
            m_eventClass = match.Groups[1].Value;
            // Any other event class throws here in this stub, unlike System.Management, whose
            // constructor keeps any query and reports errors only when the watcher starts.
            if (m_eventClass != CLASS_VALUE_CHANGE && m_eventClass != CLASS_KEY_CHANGE)
            {
                throw new NotSupportedException("Only registry value and key change events are watched: " + query.QueryString);
            }

            // WQL string literals escape a backslash with a backslash.
            foreach (Match condition in Regex.Matches(query.QueryString, @"(\w+)\s*=\s*'((?:[^'\\]|\\.)*)'"))
            {
                string value = Regex.Replace(condition.Groups[2].Value, @"\\(.)", "$1");
                // Conditions are read as separate name='value' pairs, and whatever joins them
                // (AND, OR, NOT) is ignored, unlike WMI, which evaluates the whole WHERE clause.
                switch (condition.Groups[1].Value.ToUpperInvariant())
                {
                    case "HIVE": m_hive = value; break;
                    case "KEYPATH": m_keyPath = value; break;
                    case "VALUENAME": m_valueName = value; break;
                }
            }
        }

        public void Start()
        {
            lock (m_lock)
            {
                Stop();
                m_lastState = ReadState();
                m_timer = new Timer(Poll, null, POLL_INTERVAL_MS, POLL_INTERVAL_MS);
            }
        }

        public void Stop()
        {
            lock (m_lock)
            {
                if (m_timer != null)
                {
                    m_timer.Dispose();
                    m_timer = null;
                }
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void Poll(object state)
        {
            Dictionary<string, object> properties;

            lock (m_lock)
            {
                if (m_timer == null)
                    return;

                string current = ReadState();
                // The stub finds changes by comparing a text snapshot of the key every 100 ms. A
                // change that is undone between two polls raises nothing, and several changes
                // within one interval raise a single event.
                if (current == m_lastState)
                    return;
                m_lastState = current;

                properties = new Dictionary<string, object>();
                properties["Hive"] = m_hive;
                properties["KeyPath"] = m_keyPath;
                if (m_eventClass == CLASS_VALUE_CHANGE)
                    properties["ValueName"] = m_valueName;
                // WMI gives the event time as a FILETIME in UTC.
                properties["TIME_CREATED"] = (ulong)DateTime.UtcNow.ToFileTimeUtc();
            }

            EventArrivedEventHandler handler = EventArrived;
            if (handler != null)
            {
                handler(this, new EventArrivedEventArgs(new ManagementBaseObject(properties)));
            }
        }

        /// <summary>
        /// The watched value, or every value of the watched key, as text; null when the key is
        /// missing.
        /// </summary>
        private string ReadState()
        {
            using (RegistryKey key = OpenHive().OpenSubKey(m_keyPath))
            {
                if (key == null)
                    return null;

                StringBuilder state = new StringBuilder();
                string[] names = (m_eventClass == CLASS_VALUE_CHANGE) ? new string[] { m_valueName } : key.GetValueNames();
                Array.Sort(names, StringComparer.OrdinalIgnoreCase);
                foreach (string name in names)
                {
                    object value = key.GetValue(name, null, RegistryValueOptions.DoNotExpandEnvironmentNames);
                    if (value == null)
                        continue;
                    if (value is byte[])
                        value = BitConverter.ToString((byte[])value);
                    else if (value is string[])
                        value = string.Join("\n", (string[])value);
                    state.AppendFormat(CultureInfo.InvariantCulture, "{0}={1}:{2}\n", name, key.GetValueKind(name), value);
                }
                return state.ToString();
            }
        }

        /// <summary>
        /// WMI's registry events cover these three hives only.
        /// </summary>
        private RegistryKey OpenHive()
        {
            switch (m_hive)
            {
                case "HKEY_LOCAL_MACHINE": return Registry.LocalMachine;
                case "HKEY_USERS": return Registry.Users;
                case "HKEY_CURRENT_CONFIG": return Registry.CurrentConfig;
            }
            throw new NotSupportedException("Hive not watched: " + m_hive);
        }
    }
}
