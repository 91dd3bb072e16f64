using System;

namespace Tvsu.Util
{
    public class ExitWindows
    {
        private static bool bNeedReboot = false;

        /// <summary>
        /// Set when the installs ask for a restart.
        /// </summary>
        public static bool BNeedReboot
        {
            get { return bNeedReboot; }
            set { bNeedReboot = value; }
        }
    }
}
