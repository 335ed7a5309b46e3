using System;
using System.Linq;
using System.Management;
using Microsoft.Win32;

using Norrano.WinRegistry;

namespace Norrano.EasyTune.GraphicsCard.Preference
{
    /// <summary>
    /// Keeps the hotkey settings under HKLM\SOFTWARE\NORRANO\V-TUNER\HotkeySetting, creating
    /// defaults when the key is missing, and can watch that key for changes.
    /// </summary>
    public class HotkeyPreference : IDisposable
    {
        #region --Constant--

        const string REG_SUBKEY_ROOT_COMPANY = "SOFTWARE\\NORRANO";
        const string REG_SUBKEY_DEFAULT_ROOT_FOLDER = "V-TUNER";
        const string REG_SUBKEY_FOLDER = "HotkeySetting";

        const string REG_NAME_ENABLE = "Enable";
        const string REG_NAME_CONFIG_NOW = "ConfigNow";

        /// <summary>
        /// Backslashes are doubled because a WQL string literal needs them escaped, so these go
        /// into watcher queries and not into registry calls.
        /// </summary>
        const string WQL_REG_SUBKEY_ROOT_COMPANY = "SOFTWARE\\\\NORRANO";
        const string WQL_REG_SUBKEY_ROOT_COMPANY_WOW64 = "SOFTWARE\\\\Wow6432Node\\\\NORRANO";

        /// <summary>
        /// Profile indexes run from 1 to this value, and each index is stored as a value named "1"
        /// to "4".
        /// </summary>
        const int VAL_MAX_HOTKEY_COUNT = 4;

        #endregion

        #region --Member--

        private RegistryKeyHandle m_regKeyMgr;

        private RegistryWatcher m_regWatcher;

        #endregion

        #region --Event--

        public event HotKeySettingChangedEventHandler HotKeySettingChangeEvent
        {
            add
            {
                // Only one handler is kept: an add while a handler is attached is ignored, so the
                // watcher is never started twice.
                if ((m_hotKeySettingChangeEvent != null) && 
                    (m_hotKeySettingChangeEvent.GetInvocationList().Length > 0))
                {
                    return;
                }

                // A watcher that can't be created or started throws here, before the handler is kept.
                BeginNotification();
                this.m_hotKeySettingChangeEvent += value;
            }
            remove
            {
                if (this.m_hotKeySettingChangeEvent == null)
                    return;

                if (m_hotKeySettingChangeEvent.GetInvocationList().Length == 0)
                {
                    return;
                }

                // The watcher is stopped once no handler is left.
                this.m_hotKeySettingChangeEvent -= value;
                if (this.m_hotKeySettingChangeEvent == null)
                {
                    TerminateNotification();
                }
            }
        }

        private event HotKeySettingChangedEventHandler m_hotKeySettingChangeEvent;
        public delegate void HotKeySettingChangedEventHandler(object sender, RegistryKeyChangeEventArgs e);

        #endregion

        #region --Delegate--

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

        public int MaxCount
        {
            get;
            protected set;
        }

        #endregion

        #region --Global Function--

        public HotkeyPreference()
        {
            InitObjects(REG_SUBKEY_DEFAULT_ROOT_FOLDER);
        }

        /// <summary>
        /// Passes false so the watcher is not touched from the finalizer thread.
        /// </summary>
        ~HotkeyPreference()
        {
           Dispose(false);
        }

        public bool IsEnable()
        {
            return CheckEnableHotkey();
        }

        /** 
		 * \brief Enable or Disable,For AET Report Message
		 * \param[in] bEnable : true - Enable, or false - Disable  
		 * \retval void	
		 * \remarks N/A 
		 */
        public void Enable(bool bEnable)
        {
            uint uValue = 0;

            if (m_regKeyMgr == null)
                return;

            try
            {
                if (bEnable)
                {
                    uValue = 1;
                }

                // Stored as a DWORD of 1 or 0, and only 1 reads back as enabled.
                m_regKeyMgr.WriteDwordValue(this.HiveMemberName, this.Subkey, REG_NAME_ENABLE, uValue);
            }
            catch
            {
                throw;
            }
        }

        public void Write(int profileIndex, string combinationText)
        {
            try
            {
                UpdateHotkeyConfig(profileIndex, combinationText);
            }
            catch
            {
                throw;
            }
            
        }

        /// <summary>
        /// Gives an empty string when the index is out of range or the stored text is empty, and
        /// rethrows registry errors.
        /// </summary>
        public void Read(int profileIndex, ref string combinationText)
        {
            try
            {
                RetrieveHotkeyConfig(profileIndex, ref combinationText);
            }
            catch
            {
                throw;
            }
        }

        /** 
		 * \brief Set default value
		 * \retval void	
		 * \remarks N/A 
		 */
        public void ToDefault()
        {
            // Resets the switch and all combinations but leaves ConfigNow as it is.
            CreateSetting(false);
        }

        /** 
		 * \brief Check enable config now function
		 * \retval void	
		 * \remarks N/A 
		 */
        public bool IsEnableConfigNow()
        {
            bool bEnable = false;
            uint uValue = 0;

            if (m_regKeyMgr == null)
                return bEnable;

            try
            {
                // 還沒安裝AFL64.exe前就呼叫IsEnableConfigNow();
                if (!m_regKeyMgr.IsSubkeyExist(this.HiveMemberName, this.Subkey))
                {
                    // Writes the full default set, with ConfigNow off, and reports false.
                    CreateSetting(true);
                    return bEnable;
                }

                m_regKeyMgr.ReadDwordValue(this.HiveMemberName, this.Subkey, REG_NAME_CONFIG_NOW, out uValue);

                // Any stored value other than 1 counts as off.
                bEnable = (uValue == 1) ? true : false;
            }
            catch
            {
                // A failed read is reported as disabled and does not throw.
                bEnable = false;
            }

            return bEnable;
        }

        /** 
		 * \brief Enable or Disable
		 * \param[in] bEnable : true - Enable, or false - Disable  
		 * \retval void	
		 * \remarks N/A 
		 */
        public void EnableConfigNow(bool bEnable)
        {
            uint uValue = 0;

            if (m_regKeyMgr == null)
                return;

            try
            {
                if (bEnable)
                {
                    uValue = 1;
                }

                m_regKeyMgr.WriteDwordValue(this.HiveMemberName, this.Subkey, REG_NAME_CONFIG_NOW, uValue);
            }
            catch
            {
                throw;
            }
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
            // Only an explicit Dispose stops the watcher.
            if (disposing)
            {
                TerminateNotification();
            }
        }

        #endregion

        #region --PrivateFunction--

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

                // Must be set before CreateSetting below, whose loop and index checks are bounded
                // by MaxCount; while it is still 0 no combination would be written.
                this.MaxCount = VAL_MAX_HOTKEY_COUNT;
                this.ProductName = productName;

                this.HiveMemberName = RegistryHive.LocalMachine;
                // For example "SOFTWARE\NORRANO\V-TUNER\HotkeySetting" under LocalMachine.
                this.Subkey = string.Format("{0}\\{1}\\{2}", REG_SUBKEY_ROOT_COMPANY, productName, REG_SUBKEY_FOLDER);

                if (!m_regKeyMgr.IsSubkeyExist(this.HiveMemberName, this.Subkey))
                {
                    CreateSetting(true);
                }
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// bCreateAll adds ConfigNow=0 on top of Enable=0 and the four default combinations.
        /// Existing values are overwritten.
        /// </summary>
        private void CreateSetting(bool bCreateAll)
        {
            if (m_regKeyMgr == null)
                return;

            try
            {
                //Registry setting not exist, so creat it
                if (!m_regKeyMgr.IsSubkeyExist(this.HiveMemberName, this.Subkey))
                {
                    m_regKeyMgr.CreateSubKey(this.HiveMemberName, this.Subkey);
                }

                // HotkeyPreference feature
                Enable(false);

                // "ConfigNow" value handle by customer service, not initialize registry as Enabled since v5.2.2.43
                if (bCreateAll)
                    EnableConfigNow(false);

                //Default combination setting
                for (int i = 1; i <= MaxCount; i++)
                {
                    // For example i=1 gives "Control + Alt + D1", and i=4 gives "Control + Alt +
                    // D4".
                    string combinationText = string.Format("Control + Alt + D{0}", i);
                    this.UpdateHotkeyConfig(i, combinationText);
                }
            }
            catch
            {
                throw;
            }
        }

        /** 
		 * \brief Check Hotkey is enable or not
		 * \retval ture - enable
		 * \retval false - disable
		 * \remarks N/A 
		 */
        private bool CheckEnableHotkey()
        {
            bool bEnable = false;
            uint uValue = 0;

            if (m_regKeyMgr == null)
                return bEnable;

            try
            {
                if (!m_regKeyMgr.IsSubkeyExist(this.HiveMemberName, this.Subkey))
                {
                    // A missing key is rebuilt with every default, so the result is the default
                    // "off".
                    CreateSetting(true);
                    return bEnable;
                }

                m_regKeyMgr.ReadDwordValue(this.HiveMemberName, this.Subkey, REG_NAME_ENABLE, out uValue);
                bEnable = (uValue == 1) ? true : false;
            }
            catch
            {
                bEnable = false;
            }

            return bEnable;
        }

        /** 
		 * \brief Retrieve current hotkey setting
		 * \param[in] nProfileIndex Hotkey profile index.
		 * \param[out] pCombinationText 
		 * \retval void	
		 * \remarks N/A 
		 */
        private void RetrieveHotkeyConfig(int profileIndex, ref string pCombinationText)
        {
            // Cleared first so every early return leaves an empty string.
            pCombinationText = string.Empty;

            if (m_regKeyMgr == null)
                return;

            // Indexes below 1 and above MaxCount are ignored, both here and on write.
            if (profileIndex <= 0)
                return;

            if (profileIndex > this.MaxCount)
                return;

            try
            {
                string regValueName = string.Empty;

                // Read from register
                m_regKeyMgr.ReadStringValue(this.HiveMemberName, this.Subkey, profileIndex.ToString(), out regValueName);

                // An empty stored value leaves the result empty.
                if (!string.IsNullOrEmpty(regValueName))
                {
                    pCombinationText = regValueName;
                }
            }
            catch
            {
                //Exception handle by Customer Service.
                throw;
            }
        }

        /** 
		 * \brief Update hotkey config.
		 * \param[in] profileIndex 
		 * \param[in] combinationText 
		 * \retval void	
		 * \remarks N/A 
		 */
        private void UpdateHotkeyConfig(int profileIndex, string combinationText)
        {
            if (m_regKeyMgr == null)
                return;

            // Indexes outside 1..MaxCount write nothing and raise no error.
            if (profileIndex <= 0)
                return;

            if (profileIndex > this.MaxCount)
                return;

            try
            {
                // Write to register
                m_regKeyMgr.WriteStringValue(this.HiveMemberName, this.Subkey, profileIndex.ToString(), combinationText);
            }
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Builds the WQL key path. Only a 32-bit process on a 64-bit OS, whose HKLM\SOFTWARE writes
        /// are redirected, watches under Wow6432Node, e.g.
        /// "SOFTWARE\\Wow6432Node\\NORRANO\\V-TUNER\\HotkeySetting" in the query text.
        /// </summary>
        private void RetrieveRegistrySubkeyPath(out string pSubkeyPath)
        {
            pSubkeyPath = string.Empty;

            string subkey = string.Empty;
            if (!System.Environment.Is64BitOperatingSystem || System.Environment.Is64BitProcess)
            {
                subkey = string.Format("{0}\\\\{1}\\\\{2}", WQL_REG_SUBKEY_ROOT_COMPANY, REG_SUBKEY_DEFAULT_ROOT_FOLDER, REG_SUBKEY_FOLDER);
            }
            else
            {
                subkey = string.Format("{0}\\\\{1}\\\\{2}", WQL_REG_SUBKEY_ROOT_COMPANY_WOW64, REG_SUBKEY_DEFAULT_ROOT_FOLDER, REG_SUBKEY_FOLDER);
            }
            pSubkeyPath = subkey;
        }

        #endregion

        #region --Event Handle--

        /** 
		 * \brief Handle hotkey setting change event.
		 * \param[in] sender 
		 * \param[in] e 
		 * \retval void	
		 * \remarks N/A 
		 */
        private void watcher_RegistryKeyChangeEvent(object sender, RegistryKeyChangeEventArgs e)
        {
            // Writes the change time in local time to the console before forwarding the event.
            string eventTime = string.Format("{0} The key {1}\\{2} changed", e.TIME_CREATED.ToLocalTime(), e.Hive, e.KeyPath);
            Console.WriteLine(eventTime);

            // The handler is read once, so a remove on another thread can't empty it before the call.
            HotKeySettingChangedEventHandler handler = this.m_hotKeySettingChangeEvent;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        private void BeginNotification()
        {
            try
            {
                string subkeyPath = string.Empty;
                RetrieveRegistrySubkeyPath(out subkeyPath);
                if (string.IsNullOrEmpty(subkeyPath))
                    return;

                // A failure while building or starting the watcher is rethrown to the subscriber.
                m_regWatcher = new RegistryWatcher(RegistryWatcher.SupportedHives[0], subkeyPath);
                m_regWatcher.RegistryKeyChangeEvent += watcher_RegistryKeyChangeEvent;
                m_regWatcher.Start();
            }
            catch
            {
                throw;
            }
        }

        private void TerminateNotification()
        {
            if (m_regWatcher == null)
                return;

            try
            {
                // A failure to stop is swallowed. The watcher is disposed either way.
                m_regWatcher.Stop();
            }
            catch
            {
                //Exception handle by Customer Service.
            }
            finally
            {
                m_regWatcher.Dispose();
            }
        }
        #endregion
    }
}
