/*
 * Describes one fan-mode button with a title, enable and visibility flags, and a selection that is
 * edited in IsSelceted and committed in ActiveValue. Only IsSelceted raises PropertyChanged, and
 * only when its value actually changes. For fan settings, ControlConfigData.Apply copies the
 * selection into ActiveValue.
 */
using System.ComponentModel;

namespace Norrano.EasyTune.GraphicsCard
{
    public class FanButtonInfo : INotifyPropertyChanged
    {
        private bool          m_selected;


        public FanButtonInfo()
        {
            this.Title         = "None";
            this.IsEnable      = false;
            this.IsVisible     = false;
            // A new button starts unselected with a false ActiveValue, so IsChanged starts out
            // false.
            this.m_selected    = false;
            this.ActiveValue   = false;
        }

        public string Title
        {
            get;
            set;
        }
        public bool IsEnable
        {
            get;
            set;
        }
        public bool IsVisible
        {
            get;
            set;
        }

        public bool IsSelceted
        {
            get
            {
                return this.m_selected;
            }
            set
            {
                if ( this.m_selected != value )
                {
                    this.m_selected = value;
                    this.onPropertyChanged(this , "IsSelceted");
                }
            }
        }

        public bool ActiveValue
        {
            get;
            set;
        }

        public bool IsChanged
        {
            get
            {
                bool bChanged  = false;

                // This is true only when the selection differs from the committed value; for
                // example, a selected button whose ActiveValue is false reports true.
                bChanged = (this.IsSelceted == this.ActiveValue)? false : true;

                return bChanged;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// With no handlers attached this does nothing.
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
