using System;

namespace Tvsu.Sdk.Event
{
    /// <summary>
    /// The state of an install run: which update is installing, how many are done, and the
    /// progress of the whole run in percent.
    /// </summary>
    public class InstallProcessEvent : IEvent
    {
        /// <summary>
        /// All fields start null or zero until a caller sets them.
        /// </summary>
        private string currentDescriptionInstalling;
        private int currentUpdateInstalled;
        /// <summary>
        /// CurrentUpdateInstalled counts up to TotalUpdatesToInstall; nothing here keeps the two
        /// consistent.
        /// </summary>
        private int totalUpdatesToInstall;
        private string processName;
        private string groupProcessName;
        private int progress;

        public InstallProcessEvent()
        {
        }

        public string CurrentDescriptionInstalling
        {
            get { return currentDescriptionInstalling; }
            set { currentDescriptionInstalling = value; }
        }
        public int CurrentUpdateInstalled
        {
            get { return currentUpdateInstalled; }
            set { currentUpdateInstalled = value; }
        }
        public int TotalUpdatesToInstall
        {
            get { return totalUpdatesToInstall; }
            set { totalUpdatesToInstall = value; }
        }
        public string ProcessName
        {
            get { return processName; }
            set { processName = value; }
        }
        public string GroupProcessName
        {
            get { return groupProcessName; }
            set { groupProcessName = value; }
        }
        /// <summary>
        /// Covers the whole run, unlike an installer's Progress, which covers one package; no range
        /// is enforced here.
        /// </summary>
        public int Progress
        {
            get { return progress; }
            set { progress = value; }
        }
    }
}
