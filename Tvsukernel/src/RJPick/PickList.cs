using System;

namespace RJPick
{
    /**
     *  Project : System Update
     *  Class Name : PickList
     *  Description : The pick list of updates and the modes it is shown in.
     */
    public class PickList
    {
        // NEW lists the updates found, HIDDEN the hidden ones to restore, DEFERRED the deferred
        // ones to install.
        public enum PickListMode
        {
            NEW,
            HIDDEN,
            DEFERRED
        }
    }
}
