using System;

namespace Tvsu.Util
{
    public class Tools
    {
        /// <summary>
        /// True on Windows NT 6.2 (Windows 8) or later.
        /// </summary>
        public static bool IsWin8()
        {
            return System.Environment.OSVersion.Platform == PlatformID.Win32NT
                && System.Environment.OSVersion.Version >= new Version(6, 2);
        }
    }
}
