// Stand-in for System.Management's ManagementBaseObject, EventArrivedEventArgs and
// EventArrivedEventHandler (WMI): the event object carries its properties by name.
using System.Collections.Generic;

namespace System.Management
{
    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class ManagementBaseObject
    {
        private Dictionary<string, object> m_properties;

        internal ManagementBaseObject(Dictionary<string, object> properties)
        {
            this.m_properties = properties;
        }

        /// <summary>
        /// An unknown name throws KeyNotFoundException here; System.Management throws
        /// ManagementException.
        /// </summary>
        public object this[string propertyName]
        {
            get { return m_properties[propertyName]; }
        }
    }

    public class EventArrivedEventArgs : EventArgs
    {
        internal EventArrivedEventArgs(ManagementBaseObject newEvent)
        {
            this.NewEvent = newEvent;
        }

        public ManagementBaseObject NewEvent
        {
            get;
            private set;
        }
    }
}
