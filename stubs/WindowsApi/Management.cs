using System.Collections.Generic;
using System.Linq;
using WindowsApi;

// Stand-in for WMI: a query's instances come from the file in $STUB_STATE named after the queried
// class, one a line as Name=Value pairs split by ';'. A WmiMonitorBrightnessEvent is raised each time
// $STUB_STATE/brightness changes, with the new value.
namespace System.Management
{
    public class PropertyData
    {
        public object Value { get; internal set; }
    }

    public class ManagementBaseObject
    {
        public Dictionary<string, PropertyData> Properties { get; } = new Dictionary<string, PropertyData>();

        public object this[string name]
        {
            get { return Properties.ContainsKey(name) ? Properties[name].Value : null; }
        }
    }

    public class ManagementObject : ManagementBaseObject
    {
    }

    public class ManagementObjectSearcher
    {
        private readonly string className;

        public ManagementObjectSearcher(string scope, string query)
        {
            className = query.Split(' ').Last();
        }

        public List<ManagementObject> Get()
        {
            List<ManagementObject> found = new List<ManagementObject>();
            foreach (string line in (State.Read(className) ?? "").Split('\n').Where(l => l.Trim() != ""))
            {
                ManagementObject mo = new ManagementObject();
                foreach (string[] pair in line.Split(';').Select(p => p.Split(new[] { '=' }, 2)).Where(p => p.Length == 2))
                {
                    mo.Properties[pair[0].Trim()] = new PropertyData { Value = pair[1].Trim() };
                }
                found.Add(mo);
            }
            return found;
        }
    }

    public class EventWatcherOptions
    {
        public EventWatcherOptions(object context, TimeSpan timeout, int blockSize)
        {
        }
    }

    public class EventArrivedEventArgs : EventArgs
    {
        public ManagementBaseObject NewEvent { get; internal set; }
    }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class ManagementEventWatcher
    {
        private readonly string className;

        public event EventArrivedEventHandler EventArrived;

        public ManagementEventWatcher(string scope, string query, EventWatcherOptions options)
        {
            className = query.Split(' ').Last();
        }

        public void Start()
        {
            if (className != "WmiMonitorBrightnessEvent")
            {
                return;
            }
            State.Watch(new[] { "brightness" }, () =>
            {
                ManagementBaseObject brightnessEvent = new ManagementBaseObject();
                brightnessEvent.Properties["Brightness"] = new PropertyData { Value = State.ReadInt("brightness", 100) };
                EventArrived?.Invoke(this, new EventArrivedEventArgs { NewEvent = brightnessEvent });
            });
        }
    }
}
