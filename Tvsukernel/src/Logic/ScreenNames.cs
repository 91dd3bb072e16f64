using System;

namespace Tvsukernel.Logic
{
    /**
     *  Project : System Update
     *  Class Name : ScreenNames
     *  Description : The names of the kernel's screens, as HelpManager receives them.
     */
    public class ScreenNames
    {
        public const string WELCOME = "Welcome";
        public const string SEARCH_PROGRESS = "SearchProgress";
        public const string USER_INFORMATION = "UserInformation";
        public const string PICK_LIST = "PickList";
        public const string REVIEW_UPDATES = "ReviewUpdates";
        public const string INSTALL_PROGRESS = "InstallProgress";
        public const string RESULTS = "Results";
        public const string UP_TO_DATE = "UpToDate";
        public const string DEFERRED = "Deferred";
        public const string HISTORY = "History";
        public const string SCHEDULE_UPDATES = "ScheduleUpdates";
        public const string HIDDEN = "Hidden";
    }
}
