/*
 * Models one tunable graphics setting for data binding: CurrentValue holds the value being edited
 * and ActiveValue holds the last committed one, alongside adapter, vendor, range and fan-mode
 * button state. Title, CurrentValue and IsEditable raise PropertyChanged only when the assigned
 * value differs from the stored one. IsChanged compares the edited value to the committed value.
 * Apply commits the edited value, and for fan settings each fan button's selection too. Undo
 * copies the committed value back into CurrentValue through its setter, so a bound view is
 * notified when they had differed.
 */
using System;
using System.ComponentModel;
using Norrano.EasyTune.GraphicsCard.Collections;

namespace Norrano.EasyTune.GraphicsCard
{
    public class ControlConfigData : INotifyPropertyChanged
    {
        private string       m_title;
        private float        m_currentValue;
        private bool         m_bEditable;

        public ControlConfigData()
        {
            this.AdapterIndex          = -1;
            this.Vendor                = GraphicsHardwareVendor.Unknown;
            this.Type                  = TuningConfigDataType.None;
            this.Parameters            = new SingleCollection();
            this.TunningFeature        = 0;
            // FanButtons is created here because Apply reads its buttons whenever Type is Fan.
            this.FanButtons            = new ControlConfigDataFanButtons();


            // The range starts as an empty span at zero with a tick frequency of 1, so it has to
            // be configured before it can describe usable values.
            this.Range                 = new ControlConfigDataRange();
            this.Range.Maximum         = 0.0f;
            this.Range.Minimum         = 0.0f;
            this.Range.Step            = 0.0f;
            this.Range.TickFrequency   = 1.0;

            this.m_title               = "Unknown";

            this.m_currentValue        = 0.0f;
            this.DefaultValue          = 0.0f;
            this.ActiveValue           = 0.0f;
            this.m_bEditable           = true;
        }

        public int AdapterIndex
        {
            get;
            set;
        }
        public string Title
        {
            get
            {
                return this.m_title;
            }
            set
            {
                // Skipping equal assignments keeps bindings from getting redundant change events.
                if ( this.m_title != value )
                {
                    this.m_title = value;
                    onPropertyChanged(this , "Title");
                }
            }
        }
        public string Hint
        {
            get;
            set;
        }
        public GraphicsHardwareVendor Vendor
        {
            get;
            set;
        }
        public TuningConfigDataType Type
        {
            get;
            set;
        }
        public SingleCollection Parameters
        {
            get;
            set;
        }
        public int TunningFeature
        {
            get;
            set;
        }

        public ControlConfigDataFanButtons FanButtons
        {
            get;
            set;
        }

        public ControlConfigDataRange Range
        {
            get;
            set;
        }

        public float CurrentValue
        {
            get
            {
                return this.m_currentValue;
            }
            set
            {
                // The float comparison is exact, so any difference raises the event; assigning NaN
                // raises it every time, because NaN never equals itself.
                if ( this.m_currentValue != value )
                {
                    this.m_currentValue = value;
                    onPropertyChanged(this , "CurrentValue");
                }
            }
        }

        public float DefaultValue
        {
            get;
            set;
        }

        public float ActiveValue
        {
            get;
            set;
        }

        public bool IsEditable
        {
            get
            {
                return this.m_bEditable;
            }
            set
            {
                if ( this.m_bEditable != value )
                {
                    this.m_bEditable = value;
                    this.onPropertyChanged(this , "IsEditable" );
                }
            }
        }

        public bool IsChanged
        {
            get
            {
                bool bChanged = false;

                // This uses an exact float comparison: CurrentValue 1.5 with ActiveValue 1.0 gives
                // true, and right after Apply both match and it gives false, unless the value is
                // NaN.
                bChanged = (this.CurrentValue == this.ActiveValue)? false : true;

                return bChanged;
            }
        }

        /// <summary>
        /// ActiveValue has no change notification, so committing raises no PropertyChanged event.
        /// </summary>
        public void Apply()
        {
            this.ActiveValue = this.CurrentValue;

            // Only fan settings also commit the four buttons' selections, which makes each
            // FanButtonInfo.IsChanged return false afterwards.
            if (this.Type == TuningConfigDataType.Fan)
            {
                this.FanButtons.AutomaticButton.ActiveValue        = this.FanButtons.AutomaticButton.IsSelceted;
                this.FanButtons.ManualButton.ActiveValue           = this.FanButtons.ManualButton.IsSelceted;
                this.FanButtons.UserDefineButton.ActiveValue       = this.FanButtons.UserDefineButton.IsSelceted;
                this.FanButtons.ShowUserDefineWindowButton.ActiveValue = this.FanButtons.ShowUserDefineWindowButton.IsSelceted;
            }
        }

        /// <summary>
        /// Only the numeric value is reverted; the fan button selections are left as they are.
        /// </summary>
        public void Undo()
        {
            this.CurrentValue = this.ActiveValue;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no handlers attached this does nothing; otherwise it passes the given sender and
        /// property name to the handlers.
        /// </summary>
        private void onPropertyChanged(object sender , string propertyName)
        {
            if ( this.PropertyChanged != null )
            {
                this.PropertyChanged(sender , new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
