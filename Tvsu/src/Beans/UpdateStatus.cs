using System;

namespace Tvsu.Beans
{
    /// <summary>
    /// Where an update stands; DataBase records it by name.
    /// </summary>
    public enum UpdateStatus
    {
        PICK_LIST,
        INSTALL_PENDING,
        INSTALL_SUCCESSFUL,
        INSTALL_FAILED,
        INSTALL_AFTER_REBOOT,
        DOWNLOAD_FAILED,
        DEFERRED,
        DECLINED,
        S_EXCLUDED,
        IGNORE
    }
}
