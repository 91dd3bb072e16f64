// Stand-in for the command-launcher service (TvsuCommandLauncher.exe). Usage:
//   /execute C /arguments A /directory D /type T /timeout MS
// It runs C with A in D, an argument quoted in A staying one argument, waits at most MS
// milliseconds and exits with C's exit code; a start failure or a time-out exits -1. The Windows command is turned into one this host runs:
// backslashes become slashes, a .exe starts directly (Mono runs managed ones), a script file in D
// runs as a /bin/sh script, and any other command through /bin/sh. /type INF stands in for a
// driver install: the .inf is copied into the DriverStore folder beside this program, and a
// missing file exits 2.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace TvsuCommandLauncher
{
    public static class Program
    {
        private static readonly Regex Switch = new Regex(@"/(execute|arguments|directory|type|timeout)(?=\s|$)", RegexOptions.IgnoreCase);

        public static int Main(string[] args)
        {
            // Values may hold blanks and quotes, so the line is split on the switch names only.
            // Mono has taken the caller's quotes away: an argument that holds a blank is quoted
            // again, so that its grouping reaches the command, unless it holds a switch name.
            string line = string.Join(" ", Array.ConvertAll(args, a => (a.Contains(" ") && !Switch.IsMatch(a)) ? "\"" + a + "\"" : a));
            Dictionary<string, string> values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            MatchCollection matches = Switch.Matches(line);
            for (int i = 0; i < matches.Count; i++)
            {
                int start = matches[i].Index + matches[i].Length;
                int end = (i + 1 < matches.Count) ? matches[i + 1].Index : line.Length;
                values[matches[i].Groups[1].Value] = line.Substring(start, end - start).Trim();
            }
            string command = ToHost(Value(values, "execute")).Trim('"');
            string arguments = ToHost(Value(values, "arguments"));
            string directory = ToHost(Value(values, "directory")).Trim('"');
            int timeout;
            if (!int.TryParse(Value(values, "timeout"), out timeout))
            {
                timeout = -1;
            }
            if (directory == "")
            {
                directory = System.Environment.CurrentDirectory;
            }
            string local = Path.Combine(directory, command);

            if (Value(values, "type").Equals("INF", StringComparison.OrdinalIgnoreCase))
            {
                if (!File.Exists(local))
                {
                    Console.Error.WriteLine("INF file not found: " + local);
                    return 2;
                }
                string store = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DriverStore");
                Directory.CreateDirectory(store);
                File.Copy(local, Path.Combine(store, Path.GetFileName(local)), true);
                return 0;
            }

            ProcessStartInfo startInfo;
            if (command.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
            {
                startInfo = new ProcessStartInfo(File.Exists(local) ? local : command, arguments);
            }
            else
            {
                // A script in D runs as a /bin/sh script; any other command as a /bin/sh command.
                string script = (File.Exists(local) ? "/bin/sh '" + local + "'" : command) + " " + arguments;
                startInfo = new ProcessStartInfo("/bin/sh", "-c '" + script.Replace("'", "'\\''") + "'");
            }
            startInfo.WorkingDirectory = directory;
            startInfo.UseShellExecute = false;
            try
            {
                using (Process process = Process.Start(startInfo))
                {
                    if (!process.WaitForExit(timeout))
                    {
                        process.Kill();
                        Console.Error.WriteLine("Timed out after " + timeout + " ms: " + command);
                        return -1;
                    }
                    return process.ExitCode;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Cannot start " + command + ": " + e.Message);
                return -1;
            }
        }

        private static string Value(Dictionary<string, string> values, string name)
        {
            string value;
            return values.TryGetValue(name, out value) ? value : "";
        }

        private static string ToHost(string windows)
        {
            return windows.Replace('\\', '/');
        }
    }
}
