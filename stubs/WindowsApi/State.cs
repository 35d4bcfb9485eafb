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
            return System.IO.Path.Combine(string.IsNullOrEmpty(dir) ? "/tmp/stub-state" : dir, name);
        }

        public static string Read(string name)
        {
            string text = Text(Path(name));
            return text == null ? null : text.Trim();
        }

        /// <summary>The file's text, or null when it is missing; it may be written meanwhile.</summary>
        private static string Text(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            using (StreamReader reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete)))
            {
                return reader.ReadToEnd();
            }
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
            Func<string> read = () => string.Join("\n", paths.Select(p => File.GetLastWriteTimeUtc(p).Ticks + Text(p)));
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
