using System;
using System.Management;
using Microsoft.Win32;

using Norrano.WinRegistry;

namespace Norrano.EasyTune.GraphicsCard.Preference
{
    /// <summary>
    /// Keeps feature on/off flags as DWORDs under HKLM\SOFTWARE\NORRANO\V-TUNER\Setting and raises
    /// an event when the temperature unit value changes.
    /// </summary>
    public class MainPreference : IDisposable
    {
        #region --Constant--

        const string REG_SUBKEY_ROOT_COMPANY = "SOFTWARE\\NORRANO";
        const string REG_SUBKEY_DEFAULT_ROOT_FOLDER = "V-TUNER";
        const string REG_SUBKEY_FOLDER = "Setting";

        /// <summary>
        /// The WQL forms carry escaped backslashes and a trailing separator, ready to be followed
        /// by the product folder.
        /// </summary>
        const string REG_WQL_HIV = "HKEY_LOCAL_MACHINE";
        const string REG_WQL_ROOT_KEY = "SOFTWARE\\\\NORRANO\\\\";
        const string REG_WQL_ROOT_KEY_WOW64 = "SOFTWARE\\\\Wow6432Node\\\\NORRANO\\\\";

        const int DISABLE_FLAG = 0;
        const int ENABLE_FLAG = 1;

        #endregion

        #region --Member--

        private RegistryKeyHandle m_regKeyMgr;

        private ManagementEventWatcher m_temperatureUnitWatcher;

        #endregion

        #region --Event--

        public event TemperatureUnitChangedEventHandler TemperatureUnitChanged
        {
            add
            {
                // Only the first handler is kept, so a second subscriber is ignored while one is
                // attached.
                if ((m_temperatureUnitChanged != null) && 
                    (m_temperatureUnitChanged.GetInvocationList().Length > 0))
                {
                    return;
                }

                // A watcher that can't be created or started throws here, before the handler is kept.
                BeginNotification();
                this.m_temperatureUnitChanged += value;
            }
            remove
            {
                if (this.m_temperatureUnitChanged == null)
                    return;

                if (m_temperatureUnitChanged.GetInvocationList().Length == 0)
                {
                    return;
                }

                this.m_temperatureUnitChanged -= value;

                // The watcher is stopped once no handler is left, but kept, so a later add restarts
                // the same instance.
                if (this.m_temperatureUnitChanged == null)
                {
                    TerminateNotification();
                }
            }
        }

        private event TemperatureUnitChangedEventHandler m_temperatureUnitChanged;
        public delegate void TemperatureUnitChangedEventHandler(object sender, TemperatureUnitChangedEventArg e);
       
        
        #endregion

        #region --Property--

        public string ProductName
        {
            get;
            protected set;
        }

        public RegistryHive HiveMemberName
        {
            get;
            protected set;
        }

        public string Subkey
        {
            get;
            protected set;
        }

        #endregion

        #region --Global Function--

        public MainPreference()
        {
           InitObjects(REG_SUBKEY_DEFAULT_ROOT_FOLDER);
        }

        /** 
		 * \brief Enable or Disable
		 * \param[in] option 
		 * \param[in] bEnable : true - Enable, or false - Disable  
		 * \retval void	
		 * \remarks N/A 
		 */
        public void Enable(MainPreferenceFeature option, bool bEnable)
        {
            EnableFeature(option, bEnable);
        }

        /** 
		 * \brief Check whether a feature is enabled or disabled.
		 * \param[in] option 
		 * \retval true The feature is enable
		 * \retval false The feature is disable
		 * \remarks N/A 
		 */
        public bool IsEnable(MainPreferenceFeature option)
        {
            return CheckEnableFeature(option);
        }

        #endregion

        #region --IDisposable--

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                TerminateNotification();

                if (m_temperatureUnitWatcher != null)
                {
                    m_temperatureUnitWatcher.EventArrived -= HandleTemperatureUnitChangeEvent;
                    m_temperatureUnitWatcher.Dispose();
                    m_temperatureUnitWatcher = null;
                }
            }
        }

        #endregion

        #region --Private Function--

        /** 
		 * \brief Initialize objects
		 * \retval void	
		 * \remarks N/A 
		 */
        private void InitObjects(string productName)
        {
            try
            {
                if (m_regKeyMgr == null)
                {
                    this.m_regKeyMgr = new RegistryKeyHandle();
                }

                this.ProductName = productName;

                this.HiveMemberName = RegistryHive.LocalMachine;
                // For example "SOFTWARE\NORRANO\V-TUNER\Setting" under LocalMachine.
                this.Subkey = string.Format("{0}\\{1}\\{2}", REG_SUBKEY_ROOT_COMPANY, productName, REG_SUBKEY_FOLDER);

                if (!m_regKeyMgr.IsSubkeyExist(this.HiveMemberName, this.Subkey))
                {
                    CreateSetting();
                }
            }
            catch
            {
                throw;
            }
        }

        /** 
		 * \brief Create setting
		 * \retval void	
		 * \remarks N/A 
		 */
        private void CreateSetting()
        {
            // Writes defaults for every listed feature, overwriting existing values. Only the
            // temperature unit starts on, which reads as Celsius.
            if (m_regKeyMgr == null)
                return;

            try
            {
                //Registry setting not exist, so creat it
                if (!m_regKeyMgr.IsSubkeyExist(this.HiveMemberName, this.Subkey))
                {
                    m_regKeyMgr.CreateSubKey(this.HiveMemberName, this.Subkey);
                }
                //V-Tuner feature
                Enable(MainPreferenceFeature.vTunerAutoStart, false);
                Enable(MainPreferenceFeature.vTunerMinimize, false);
                Enable(MainPreferenceFeature.vTunerSyncAll, false);
                Enable(MainPreferenceFeature.vTunerTemperatureUnit, true);
                //HW Monitor feature
                Enable(MainPreferenceFeature.hwMonitorAutoStart, false);
                Enable(MainPreferenceFeature.hwMonitorMinimize, false);
            }
            catch
            {
                throw;
            }
        }

        /** 
		 * \brief Enable or disable.
		 * \param[in] option 
		 * \param[in] bEnable 
		 * \retval void	
		 * \remarks N/A 
		 */
        private void EnableFeature(MainPreferenceFeature option, bool bEnable)
        {
            uint uValue = DISABLE_FLAG;

            if (m_regKeyMgr == null)
                return;

            try
            {
                if (bEnable)
                {
                    uValue = ENABLE_FLAG;
                }

                // The enum member name is the registry value name, e.g. "vTunerAutoStart", so
                // renaming a member orphans its stored value.
                string valueName = option.ToString();
                m_regKeyMgr.WriteDwordValue(this.HiveMemberName, this.Subkey, valueName, uValue);
            }
            catch 
            {
                throw;
            }
        }

        /** 
		 * \brief 
		 * \param[in] option 
		 * \retval ture - enable
		 * \retval false - disable
		 * \remarks N/A 
		 */
        private bool CheckEnableFeature(MainPreferenceFeature option)
        {
            bool bEnable = false;
            uint uValue = DISABLE_FLAG;
            string valueName = string.Empty;

            if (m_regKeyMgr == null)
                return bEnable;

            try
            {
                valueName = option.ToString();

                // A missing key or value reads as off and, unlike the hotkey class, creates
                // nothing.
                if (!m_regKeyMgr.IsSubkeyExist(this.HiveMemberName, this.Subkey))
                {
                    return bEnable;
                }
                if (!m_regKeyMgr.IsValueNameExist(this.HiveMemberName, this.Subkey, valueName))
                {
                    return bEnable;
                }

                m_regKeyMgr.ReadDwordValue(this.HiveMemberName, this.Subkey, valueName, out uValue);
                // Only exactly 1 counts as enabled.
                bEnable = (uValue == ENABLE_FLAG) ? true : false;
            }
            catch 
            {
                bEnable = false;
            }

            return bEnable;
        }

        /// <summary>
        /// Builds the query for one value. For example, the temperature unit on a 32-bit OS gives
        /// KeyPath='SOFTWARE\\NORRANO\\V-TUNER\\Setting' AND ValueName='vTunerTemperatureUnit'.
        /// </summary>
        private void RetrieveWqlSyntaxForRegisterKeyPath(MainPreferenceFeature preferenceFeature, ref string pWqlSyntax)
        {
            // SELECT * FROM RegistryValueChangeEvent WHERE Hive='HKEY_LOCAL_MACHINE' AND
            // KeyPath='SOFTWARE\\NORRANO\\V-TUNER\\Setting' AND ValueName='vTunerLogicVoltageValue'

            string subkey = string.Format("{0}{1}\\\\{2}", REG_WQL_ROOT_KEY, REG_SUBKEY_DEFAULT_ROOT_FOLDER, REG_SUBKEY_FOLDER);

            if (!System.Environment.Is64BitOperatingSystem)
            {
                pWqlSyntax = string.Format("SELECT * FROM RegistryValueChangeEvent WHERE Hive='{0}' AND KeyPath='{1}' AND ValueName='{2}'", REG_WQL_HIV, subkey, preferenceFeature.ToString());
            }
            else
            {
                // A 32-bit process on a 64-bit OS has its HKLM\SOFTWARE writes redirected to
                // Wow6432Node, so the watched path must follow them there.
                if (!System.Environment.Is64BitProcess)
                {
                    subkey = string.Format("{0}{1}\\\\{2}", REG_WQL_ROOT_KEY_WOW64, REG_SUBKEY_DEFAULT_ROOT_FOLDER, REG_SUBKEY_FOLDER);
                    pWqlSyntax = string.Format("SELECT * FROM RegistryValueChangeEvent WHERE Hive='{0}' AND KeyPath='{1}' AND ValueName='{2}'", REG_WQL_HIV, subkey, preferenceFeature.ToString());
                }
                else
                {
                    pWqlSyntax = string.Format("SELECT * FROM RegistryValueChangeEvent WHERE Hive='{0}' AND KeyPath='{1}' AND ValueName='{2}'", REG_WQL_HIV, subkey, preferenceFeature.ToString());
                }
            }
        }

        /// <summary>
        /// Returns false and starts nothing when the temperature unit value is absent. The event
        /// add ignores the result; an error creating or starting the watcher is rethrown.
        /// </summary>
        private bool BeginNotification()
        {
            bool bRet = false;
            bool bExist = false;

            if (m_regKeyMgr == null)
                return bRet;

            if (string.IsNullOrEmpty(Subkey))
                return bRet;

            // if watcher is already running.
            if (m_temperatureUnitWatcher != null)
            {
                // A watcher left over from an earlier remove is restarted rather than rebuilt.
                m_temperatureUnitWatcher.Start();
                bRet = true;
                return bRet;
            }

            try
            {
                string wqlSyntax = string.Empty;

                // Requires the value to exist already, so CreateSetting must have run first.
                bExist = m_regKeyMgr.IsValueNameExist(RegistryHive.LocalMachine, this.Subkey, MainPreferenceFeature.vTunerTemperatureUnit.ToString());
                if (!bExist)
                {
                    return bRet;
                }

                RetrieveWqlSyntaxForRegisterKeyPath(MainPreferenceFeature.vTunerTemperatureUnit, ref wqlSyntax);

                WqlEventQuery query = new WqlEventQuery(wqlSyntax);

                m_temperatureUnitWatcher = new ManagementEventWatcher(query);
                Console.WriteLine("Waiting for an event...");

                // Set up the delegate that will handle the change event.
                m_temperatureUnitWatcher.EventArrived += new EventArrivedEventHandler(HandleTemperatureUnitChangeEvent);

                m_temperatureUnitWatcher.Start();
                bRet = true;
            }
            catch
            {
                throw;
            }

            return bRet;
        }

        /// <summary>
        /// Stops the watcher but does not release it, so the same instance can be started again.
        /// </summary>
        private void TerminateNotification()
        {
            if (m_temperatureUnitWatcher != null)
            {
                m_temperatureUnitWatcher.Stop();
            }
        }

        /** 
		 * \brief Handle temperature unit change event.
		 * \param[in] sender 
		 * \param[in] e 
		 * \retval void	
		 * \remarks N/A 
		 */
        private void HandleTemperatureUnitChangeEvent(object sender, EventArrivedEventArgs e)
        {
            // With no handler attached the event is dropped without reading the registry. The
            // handler is read once, so a remove on another thread can't empty it before the call.
            TemperatureUnitChangedEventHandler handler = m_temperatureUnitChanged;
            if (handler == null)
                return;

            TemperatureUnitChangedEventArg eventArg = new TemperatureUnitChangedEventArg();

            // Re-reads the stored flag instead of using the event payload: 1 gives "℃", anything
            // else, a missing value or a read failure gives "℉".
            if (CheckEnableFeature(MainPreferenceFeature.vTunerTemperatureUnit))
            {
                eventArg.TemperatureUnit = "℃";
            }
            else
            {
                eventArg.TemperatureUnit = "℉";
            }
            handler(sender, eventArg);
        }
        
        #endregion
    }
}
