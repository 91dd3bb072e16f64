// Stand-in for the logging library (Tvt.Util.Log): appends one line per entry to the file it is
// given.
using System;
using System.IO;

namespace Tvt.Util.Log
{
    public enum Level { FINER, FINE, INFO, WARNING, ERROR, SEVERE }

    public class Logger
    {
        private readonly string fileName;

        public Logger(string fileName)
        {
            this.fileName = fileName;
        }

        public void Log(Level level, string message)
        {
            Log(level, message, null);
        }

        public void Log(Level level, string message, Exception exception)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + level + " " + message;
            if (exception != null)
            {
                line += " | " + exception.GetType().Name + ": " + exception.Message;
            }
            lock (this)
            {
                File.AppendAllText(fileName, line.Replace("\r", " ").Replace("\n", " ") + System.Environment.NewLine);
            }
        }
    }
}
