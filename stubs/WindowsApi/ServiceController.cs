using System.Diagnostics;
using System.IO;
using WindowsApi;

// Stand-in for the Windows service manager: a service is running while the process whose id is in
// $STUB_STATE/<ServiceName>.pid lives, Start() runs <ServiceName>.exe from the program's folder, and
// a custom command is appended to $STUB_STATE/<ServiceName>.commands for the service to handle.
namespace System.ServiceProcess
{
    public enum ServiceControllerStatus { Stopped = 1, Running = 4 }

    public class ServiceController
    {
        public string ServiceName { get; set; }

        public ServiceControllerStatus Status
        {
            get
            {
                string pid = State.Read(ServiceName + ".pid");
                return pid != null && Directory.Exists("/proc/" + pid) ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped;
            }
        }

        public void Start()
        {
            Process.Start("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ServiceName + ".exe") + "\"");
        }

        public void Refresh()
        {
        }

        public void ExecuteCommand(int command)
        {
            if (Status != ServiceControllerStatus.Running)
            {
                throw new InvalidOperationException("Cannot control the " + ServiceName + " service: it is not running.");
            }
            File.AppendAllText(State.Path(ServiceName + ".commands"), command + "\n");
        }
    }
}
