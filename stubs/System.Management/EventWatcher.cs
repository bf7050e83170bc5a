// Stand-in for WMI's System.Management (Mono's throws NotImplementedException). Not strong-named,
// so Mono loads it from the program's folder. It has only what MainForm calls, and watches the
// system's device nodes (/dev) instead of Win32_PnPEntity instances.
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

namespace System.Management
{
    public class WqlEventQuery
    {
        public WqlEventQuery(string queryOrEventClassName)
        {
            QueryString = queryOrEventClassName;
        }

        public string QueryString { get; private set; }
    }

    public class EventArrivedEventArgs : EventArgs
    {
    }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    /// <summary>
    /// Every WITHIN n seconds of its query it lists /dev, and raises EventArrived for each node
    /// that appeared (__InstanceCreationEvent) or went (__InstanceDeletionEvent) since the last look.
    /// </summary>
    public class ManagementEventWatcher
    {
        private const string DeviceRoot = "/dev";

        private Timer mTimer;

        private HashSet<string> mDevices;

        public WqlEventQuery Query { get; set; }

        public event EventArrivedEventHandler EventArrived;

        public void Start()
        {
            string query = Query.QueryString;
            Match within = Regex.Match(query, @"\bWITHIN\s+(\d+(\.\d+)?)", RegexOptions.IgnoreCase);
            double seconds = within.Success ? double.Parse(within.Groups[1].Value, Globalization.CultureInfo.InvariantCulture) : 1.0;
            bool creation = query.IndexOf("__InstanceCreationEvent", StringComparison.OrdinalIgnoreCase) >= 0;

            mDevices = ListDevices();
            int period = (int)(seconds * 1000);
            mTimer = new Timer(state => Poll(creation), null, period, period);
        }

        public void Stop()
        {
            if (mTimer != null)
            {
                mTimer.Dispose();
                mTimer = null;
            }
        }

        private void Poll(bool creation)
        {
            HashSet<string> devices = ListDevices();
            HashSet<string> changed = new HashSet<string>(creation ? devices : mDevices);
            changed.ExceptWith(creation ? mDevices : devices);
            mDevices = devices;

            foreach (string device in changed)
            {
                EventArrivedEventHandler handler = EventArrived;
                try
                {
                    if (handler != null)
                    {
                        handler(this, new EventArrivedEventArgs());
                    }
                }
                catch (Exception)
                {
                    // as with WMI, a failing handler, such as one of a closed window, does not end
                    // the process
                }
            }
        }

        private static HashSet<string> ListDevices()
        {
            return new HashSet<string>(Directory.GetFileSystemEntries(DeviceRoot));
        }
    }
}
