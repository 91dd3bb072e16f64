/*
 * Opens help by starting tvsuShim.exe from the install directory with a comma-separated argument.
 * That argument holds the tvsushowhelp keyword and the active language. The screen-specific
 * overload also adds a help page chosen by GetHelpShortcut. All members are static and the
 * constructor is private, so no instance is created from outside. Starting the process is the only
 * work, and a failure is logged rather than passed to the caller.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using Tvsu.Environment;
using Tvsu.Nls;
using Tvsu.Util.Log;

namespace Tvsukernel.Logic
{
    /**
     *  Project : System Update
     *  Class Name : HelpManager
     *  Description : This class is used to launch a process
     *                which will display context sensitive help for the
     *                current screen being presented by the kernel.
     */
    public class HelpManager
    {
        // Local Variable Declarations
        private static Tvsu.Util.Log.TvsuLogger logger = Tvsu.Util.Log.TvsuLogger.Instance;
        #region Constructor

        private HelpManager()
        {
        }

        #endregion

        #region Private Methods

        private static string GetHelpShortcut(string screen)
        {
            // Maps a screen name to a page inside the help file, and several screens share one
            // page. For example, SEARCH_PROGRESS, USER_INFORMATION, PICK_LIST and UP_TO_DATE all
            // give getnew.htm. An unknown screen gives an empty string, and a null screen throws
            // because Equals is called on it.
            string shortcutname = "";

            if (screen.Equals(ScreenNames.WELCOME))
            {
                shortcutname = "::/welcome.htm";
            }
            else if (screen.Equals(ScreenNames.SEARCH_PROGRESS))
            {
                shortcutname = "::/getnew.htm";
            }
            else if (screen.Equals(ScreenNames.USER_INFORMATION))
            {
                shortcutname = "::/getnew.htm";
            }
            else if (screen.Equals(ScreenNames.PICK_LIST))
            {
                shortcutname = "::/getnew.htm";
            }
            else if (screen.Equals(ScreenNames.REVIEW_UPDATES))
            {
                shortcutname = "::/install.htm";
            }
            else if (screen.Equals(ScreenNames.INSTALL_PROGRESS))
            {
                shortcutname = "::/install.htm";
            }
            else if (screen.Equals(ScreenNames.RESULTS))
            {
                shortcutname = "::/install.htm";
            }
            else if (screen.Equals(ScreenNames.UP_TO_DATE))
            {
                shortcutname = "::/getnew.htm";
            }
            else if (screen.Equals(ScreenNames.DEFERRED))
            {
                shortcutname = "::/instdef.htm";
            }
            else if (screen.Equals(ScreenNames.HISTORY))
            {
                shortcutname = "::/viewhist.htm";
            }
            else if (screen.Equals(ScreenNames.SCHEDULE_UPDATES))
            {
                shortcutname = "::/schedule.htm";
            }
            else if (screen.Equals(ScreenNames.HIDDEN))
            {
                shortcutname = "::/resthid.htm";
            }

            return shortcutname;

        }

        #endregion

        #region Public Methods/Events
        // This function will launch the process tvsuShim.exe with arguement
        // tvsushowhelp.
        public static void ShowHelp()
        {
            Process helpProcess = null;
            try
            {
                helpProcess = new Process();
                // The file name is relative and is looked up from this working directory, so the
                // shim must sit in the install directory.
                helpProcess.StartInfo.WorkingDirectory = EnvironmentManager.InstallDirectory;
                helpProcess.StartInfo.FileName = "tvsuShim.exe";
                // For language en this builds "tvsushowhelp,en". No page name is added in this
                // overload.
                helpProcess.StartInfo.Arguments = "tvsushowhelp," +  NlsResources.Instance.ActiveLanguage;
                helpProcess.StartInfo.CreateNoWindow = false;
                helpProcess.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                helpProcess.Start();
            }
            catch (Exception ex)
            {
                // If the start fails, the exception is logged. The caller is not told, and no
                // help appears.
                logger.Severe("The help could not be opened.", ex);

            }
            finally
            {
                if (helpProcess != null)
                {
                    // Dispose frees only this Process object's handle; the help process it started
                    // keeps running.
                    helpProcess.Dispose();
                }
            }
        }

        public static void ShowHelp(string currentscreen)
        {
            Process helpProcess = null;
            try
            {
                helpProcess = new Process();
                helpProcess.StartInfo.WorkingDirectory = EnvironmentManager.InstallDirectory;
                helpProcess.StartInfo.FileName = "tvsuShim.exe";
                // For WELCOME with language en the argument is "tvsushowhelp,en,::/welcome.htm".
                // For an unmapped screen it ends in a bare trailing comma.
                helpProcess.StartInfo.Arguments = "tvsushowhelp," +  NlsResources.Instance.ActiveLanguage + "," + GetHelpShortcut(currentscreen);
                helpProcess.StartInfo.CreateNoWindow = false;
                helpProcess.StartInfo.WindowStyle = ProcessWindowStyle.Normal;
                helpProcess.Start();
            }
            catch (Exception ex)
            {
                logger.Severe("The help could not be opened.", ex);

            }
            finally
            {
                if (helpProcess != null)
                {
                    helpProcess.Dispose();
                }
            }
        }
        #endregion
    }
}
