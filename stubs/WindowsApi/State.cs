using System;
using System.IO;
using System.Linq;
using System.Threading;

namespace WindowsApi
{
    /// <summary>
    /// Shared by the stand-ins: the machine's state lives in the folder $STUB_STATE (default
    /// /tmp/stub-state), one value a file as decimal text.
    /// </summary>
    static class State
    {
        public static string Path(string name)
        {
            string dir = Environment.GetEnvironmentVariable("STUB_STATE");
            dir = string.IsNullOrEmpty(dir) ? "/tmp/stub-state" : dir;
            Directory.CreateDirectory(dir);
            return System.IO.Path.Combine(dir, name);
        }

        public static string Read(string name)
        {
            return File.Exists(Path(name)) ? File.ReadAllText(Path(name)).Trim() : null;
        }

        public static int ReadInt(string name, int missing)
        {
            int value;
            return int.TryParse(Read(name), out value) ? value : missing;
        }

        /// <summary>Calls changed on a background thread each time one of the files is written.</summary>
        public static void Watch(string[] names, Action changed)
        {
            string[] paths = names.Select(Path).ToArray();
            Func<string> read = () => string.Join("\n", paths.Select(p => File.Exists(p) ? File.GetLastWriteTimeUtc(p).Ticks + File.ReadAllText(p) : null));
            string last = read();
            Thread watcher = new Thread(() =>
            {
                while (true)
                {
                    Thread.Sleep(100);
                    string now = read();
                    if (now != last)
                    {
                        last = now;
                        changed();
                    }
                }
            });
            watcher.IsBackground = true;
            watcher.Start();
        }
    }
}
