using System;
using System.Runtime.InteropServices;
using Tvt.UNC_Authenticator;

namespace Tvsu.UNC_Authenticator
{
    /// <summary>
    /// Connects the \\server\share root of a path with the current user's credentials.
    /// </summary>
    public class TvsuUNCAuthenticator : IUncAuthenticator
    {
        private const int RESOURCETYPE_DISK = 1;

        /// <summary>
        /// Declared as a class so it is passed by reference, matching the pointer
        /// WNetAddConnection2 expects; Sequential keeps the native field order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private class NETRESOURCE
        {
            public int dwScope = 0;
            public int dwType = RESOURCETYPE_DISK;
            public int dwDisplayType = 0;
            public int dwUsage = 0;
            public string lpLocalName = null;
            public string lpRemoteName = null;
            public string lpComment = null;
            public string lpProvider = null;
        }

        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetAddConnection2(NETRESOURCE netResource, string password, string username, int flags);

        public void Connect(string path)
        {
            string[] parts = path.TrimStart('\\').Split('\\');
            NETRESOURCE resource = new NETRESOURCE();
            // Example: \\srv\share\pkg\a gives \\srv\share; \\srv alone gives \\srv.
            resource.lpRemoteName = @"\\" + parts[0] + (parts.Length > 1 ? @"\" + parts[1] : "");
            // A null password and user name use the current user's credentials, and flags 0 leaves
            // the connection non-persistent. A failure is only logged.
            int rc = WNetAddConnection2(resource, null, null, 0);
            if (rc != 0)
            {
                Tvsu.Util.Log.TvsuLogger.Instance.Warning("Connecting " + resource.lpRemoteName + " failed with " + rc);
            }
        }
    }
}
