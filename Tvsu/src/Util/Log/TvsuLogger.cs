using System;
using System.IO;
using Tvt.Util.Log;

namespace Tvsu.Util.Log
{
    /// <summary>
    /// The process-wide logger. Every entry is one line of Tvsu.log in the application data
    /// folder.
    /// </summary>
    public class TvsuLogger
    {
        /// <summary>
        /// Created on first use without a lock.
        /// </summary>
        private static TvsuLogger instance = null;
        private Logger logger;

        private TvsuLogger()
        {
            // The folder must exist before the Logger opens its file; CreateDirectory does nothing
            // when the folder is already there.
            Directory.CreateDirectory(Tvsu.Environment.EnvironmentManager.GetAppDataFolder());
            // GetAppDataFolder ends in a separator, so plain concatenation gives
            // ...\SystemUpdate\Tvsu.log.
            logger = new Logger(Tvsu.Environment.EnvironmentManager.GetAppDataFolder() + "Tvsu.log");
        }

        public static TvsuLogger Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TvsuLogger();
                }
                return instance;
            }
        }

        public Logger Logger
        {
            get { return logger; }
        }

        public void Info(string message)
        {
            logger.Log(Level.INFO, message);
        }

        public void Fine(string message)
        {
            logger.Log(Level.FINE, message);
        }

        public void Finer(string message)
        {
            logger.Log(Level.FINER, message);
        }

        public void Warning(string message)
        {
            logger.Log(Level.WARNING, message);
        }

        /// <summary>
        /// A single string resolves to Warning(string) above, so braces in a plain message are not
        /// parsed as a format.
        /// </summary>
        public void Warning(string format, params object[] args)
        {
            logger.Log(Level.WARNING, string.Format(format, args));
        }

        public void Severe(string message)
        {
            logger.Log(Level.SEVERE, message);
        }

        public void Severe(string message, Exception e)
        {
            logger.Log(Level.SEVERE, message, e);
        }
    }
}
