using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace ControlCenterTray.Tests
{
    /// <summary>
    /// The tray started as Program.Main starts it, in this process or in its own with stubs/run, on
    /// a fresh stand-in machine (its own $STUB_STATE), with the service already running unless asked
    /// otherwise.
    /// </summary>
    public sealed class Tray : IDisposable
    {
        public const string JackKey = @"HKEY_CURRENT_USER\System\CurrentControlSet\Services\VIA HD Audio Codec Default\VDeckINI\VDeck\TEMP";
        public static readonly string Service = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PowerBiosServer.exe");
        public static readonly string Stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));
        public static readonly string OemIni = Path.Combine(Stubs, "../src/bin/Debug/net48/oem.ini");
        private readonly string shippedOemIni = File.ReadAllText(OemIni);
        public readonly string State = Path.Combine(Path.GetTempPath(), "cct-" + Guid.NewGuid().ToString("N"));
        public readonly Form1 Form;
        private readonly Thread ui;
        private readonly Process process;

        static Tray()
        {
            Environment.SetEnvironmentVariable("PATH", Path.Combine(Stubs, "bin") + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        public Tray(Action<Tray> arrange = null, bool startService = true, bool ownProcess = false)
        {
            Directory.CreateDirectory(State);
            Environment.SetEnvironmentVariable("STUB_STATE", State);
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + State + "/eventlog");
            Registry.SetValue(@"HKEY_CURRENT_USER\Software\ControlCenter", "FirstRun", "1");
            Registry.SetValue(JackKey, "HP_JACK_STATUS", "0");
            try
            {
                arrange?.Invoke(this);
                if (startService)
                {
                    Process.Start("mono", Service);
                    Assert.True(WaitFor(() => Read("PowerBiosServer.pid") != ""));
                }
                if (ownProcess)
                {
                    process = Start();
                }
                else
                {
                    ui = new Thread(() => typeof(Form1).Assembly.EntryPoint.Invoke(null, null));
                    ui.SetApartmentState(ApartmentState.STA);
                    ui.Start();
                }
                Assert.True(WaitFor(() => Read("PowerBiosServer.log").Contains("run FixMOF.exe"), 30));
                if (!ownProcess)
                {
                    Form = Application.OpenForms.OfType<Form1>().Single();
                    Invoke(() => 0); // The airplane repair has ended once the UI thread answers.
                }
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>stubs/run in a process group of its own, which Dispose ends.</summary>
        public static Process Start()
        {
            return Process.Start(new ProcessStartInfo("setsid", Path.Combine(Stubs, "run")) { UseShellExecute = false });
        }

        /// <summary>Runs a shell command on this display, e.g. xdotool, and gives what it printed.</summary>
        public static string Sh(string command)
        {
            Process sh = Process.Start(new ProcessStartInfo("sh", "-c '" + command + "'") { UseShellExecute = false, RedirectStandardOutput = true });
            string output = sh.StandardOutput.ReadToEnd();
            sh.WaitForExit();
            return output.Trim();
        }

        public string Read(string name)
        {
            string path = Path.Combine(State, name);
            return File.Exists(path) ? File.ReadAllText(path).Trim() : "";
        }

        public void Write(string name, object value)
        {
            File.WriteAllText(Path.Combine(State, name), value + "\n");
        }

        /// <summary>Entries such as Arg001^190, written to OutLog as the service writes a hotkey.</summary>
        public void Hotkey(params string[] entries)
        {
            Process.Start("mono", Service + " " + string.Join(" ", entries)).WaitForExit();
        }

        /// <summary>A hotkey entry, returned from once the tray has handled it: the volume step sent after it shows.</summary>
        public void Press(string entry)
        {
            string volume = Read("volume");
            Hotkey(entry, "Arg001^190");
            Assert.True(WaitFor(() => Read("volume") != volume));
        }

        public static bool WaitFor(Func<bool> condition, int seconds = 10)
        {
            for (DateTime end = DateTime.Now.AddSeconds(seconds); !condition(); Thread.Sleep(100))
            {
                if (DateTime.Now > end)
                {
                    return false;
                }
            }
            return true;
        }

        public T Invoke<T>(Func<T> action)
        {
            return (T)Form.Invoke(action);
        }

        public object Field(string name)
        {
            return typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Form);
        }

        /// <summary>Calls a method of Form1 that nothing here can reach, on the UI thread.</summary>
        public void Call(string name, params object[] args)
        {
            Invoke(() => typeof(Form1).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(Form, args));
        }

        public void Dispose()
        {
            if (process != null)
            {
                Sh("kill -TERM -" + process.Id);
            }
            foreach (Form1 form in Application.OpenForms.OfType<Form1>().ToArray())
            {
                form.BeginInvoke(new Action(form.Close));
                ui.Join(10000);
            }
            File.WriteAllText(OemIni, shippedOemIni);
            StopService();
            Directory.Delete(State, true);
        }

        public void StopService()
        {
            string service = Read("PowerBiosServer.pid");
            Process.Start("kill", service).WaitForExit();
            WaitFor(() => !Directory.Exists("/proc/" + service));
        }
    }
}
