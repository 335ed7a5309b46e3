// Stand-in for System.Management's WqlEventQuery (WMI), which does not run here. It only keeps
// the query text for ManagementEventWatcher.
namespace System.Management
{
    public class WqlEventQuery
    {
        public WqlEventQuery(string queryOrEventClassName)
        {
            this.QueryString = queryOrEventClassName;
        }

        public string QueryString
        {
            get;
            private set;
        }
    }
}
