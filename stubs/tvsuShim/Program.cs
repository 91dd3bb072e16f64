// Stand-in for the help viewer shim (tvsuShim.exe). Usage: tvsushowhelp,LANG[,TOPIC]
// It prints which help file and topic it would open, and appends the same line to tvsuShim.log
// beside itself.
using System;
using System.IO;

namespace TvsuShim
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string[] parts = string.Join(" ", args).Split(',');
            if (parts.Length < 2 || parts[0] != "tvsushowhelp")
            {
                Console.Error.WriteLine("usage: tvsushowhelp,LANG[,TOPIC]");
                return 1;
            }
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            string helpFile = Path.Combine(folder, "help", parts[1], "tvsu.chm");
            string topic = parts.Length > 2 ? parts[2] : "";
            string line = "Opening help file " + helpFile + " at topic '" + topic + "'";
            Console.WriteLine(line);
            File.AppendAllText(Path.Combine(folder, "tvsuShim.log"), line + System.Environment.NewLine);
            return 0;
        }
    }
}
