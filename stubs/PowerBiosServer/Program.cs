using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

/// <summary>
/// Stand-in for the vendor's PowerBiosServer service (not rebuilt). With no arguments it is the
/// service: it writes its pid to $STUB_STATE/PowerBiosServer.pid and a first entry to the event log
/// PowerBiosServerLog, then handles each new line of PowerBiosServer.commands once, noting in
/// PowerBiosServer.log what it did: 255 runs the helper program named by the newest entry of
/// PowerBiosServerLog, 249 sets the link id that entry holds, any other number is a plain command.
/// With arguments, e.g. Arg001^190, it writes each one to the event log OutLog, as the service does
/// for a hotkey, and exits.
/// </summary>
static class PowerBiosServer
{
    static string State(string name)
    {
        string dir = Environment.GetEnvironmentVariable("STUB_STATE");
        dir = string.IsNullOrEmpty(dir) ? "/tmp/stub-state" : dir;
        Directory.CreateDirectory(dir);
        return Path.Combine(dir, name);
    }

    static string[] Commands()
    {
        return File.Exists(State("PowerBiosServer.commands")) ? File.ReadAllLines(State("PowerBiosServer.commands")) : new string[0];
    }

    static void Main(string[] args)
    {
        if (args.Length > 0)
        {
            EventLog outLog = new EventLog("OutLog", ".", "PowerBIOSServer_Out");
            foreach (string arg in args)
            {
                outLog.WriteEntry(arg);
            }
            return;
        }
        EventLog log = new EventLog("PowerBiosServerLog", ".", "PowerBiosServerSource");
        log.WriteEntry("PowerBiosServer started");
        int done = Commands().Length;
        File.WriteAllText(State("PowerBiosServer.pid"), Process.GetCurrentProcess().Id.ToString());
        while (true)
        {
            Thread.Sleep(50);
            string[] commands = Commands();
            for (; done < commands.Length; done++)
            {
                string command = commands[done].Trim();
                string newest = log.Entries[log.Entries.Count - 1].Message;
                string line = command == "255" ? "run " + newest : command == "249" ? "link " + newest : "command " + command;
                File.AppendAllText(State("PowerBiosServer.log"), line + "\n");
            }
        }
    }
}
