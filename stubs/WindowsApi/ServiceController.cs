using System.Diagnostics;
using System.IO;
using WindowsApi;

// Stand-in for the Windows service manager: a service is running while the process whose id is in
// $STUB_STATE/<ServiceName>.pid lives, Start() runs <ServiceName>.exe from the program's folder, and
// a custom command is appended to $STUB_STATE/<ServiceName>.commands for the service to handle, which
// notes each one it handles in <ServiceName>.log.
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
            // Returns once the service has handled it, as its line in <ServiceName>.log shows.
            Func<int> handled = () => File.Exists(State.Path(ServiceName + ".log")) ? File.ReadAllLines(State.Path(ServiceName + ".log")).Length : 0;
            int before = handled();
            File.AppendAllText(State.Path(ServiceName + ".commands"), command + "\n");
            for (int wait = 0; wait < 100 && handled() == before; wait++)
            {
                Threading.Thread.Sleep(50);
            }
        }
    }
}
