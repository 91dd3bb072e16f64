/*
 * Mutable holder for one manual install step: the command to run, its install type, whether it
 * runs in the user's context, an optional extract command, and the return code. Each property
 * reads and writes its backing field directly, with no checks or conversions.
 */
using System;
using System.Windows.Forms;
using Tvt.XmlPackageProcessor;

namespace Tvsu.Beans
{
    public class ManualInstallCommands
    {
        private string manualInstallCommand;
        private ManualInstallType type;
        private bool userContext;
        private string extractCommand;
        /// <summary>
        /// Stays -1 until RC is assigned, so a fresh instance never reports the 0 that a process
        /// exit code would give.
        /// </summary>
        private int rc = -1;
       
        public ManualInstallCommands()
        {
        }

        public string ManualInstallCommand
        {
            get { return manualInstallCommand; }
            set { manualInstallCommand = value; }
        }
        public ManualInstallType Type
        {
            get { return this.type; }
            set { type = value; }
        }
        public int RC
        {
            get { return rc; }
            set { rc = value; }
        }
        public bool UserContext
        {
            get { return userContext; }
            set { userContext = value; }
        }
        public string ExtractCommand
        {
            get { return extractCommand; }
            set { extractCommand = value; }
        }
    }
}
