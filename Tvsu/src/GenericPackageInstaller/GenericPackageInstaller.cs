using System;
using System.Diagnostics;
using Tvsu.Beans;
using Tvsu.Environment;

namespace Tvsu.GenericPackageInstaller
{
    /// <summary>
    /// Installs one package: runs its extract command, when it has one, then its install command,
    /// each through the command launcher in the package folder. %PACKAGEPATH% in a command stands
    /// for that folder. A command succeeds when its exit code is one of the package's success
    /// codes.
    /// </summary>
    public abstract class GenericPackageInstaller
    {
        private const string windowsService = "TvsuCommandLauncher.exe";
        private const string ACTION_PARAM = " /execute ";
        private const string ARGS_PARAM = " /arguments ";
        private const string DIRECTORY_PARAM = " /directory ";
        private const string INSTALL_TYPE_PARAM = " /type ";
        private const string TIMEOUT = " /timeout 3600000";

        protected Update update;
        private int progress = 0;
        protected Tvsu.Util.Log.TvsuLogger logger = Tvsu.Util.Log.TvsuLogger.Instance;

        protected GenericPackageInstaller(Update update)
        {
            this.update = update;
        }

        /// <summary>
        /// Percent of this package's install done.
        /// </summary>
        public int Progress
        {
            get { return progress; }
        }

        /// <summary>
        /// The /type the launcher is given for the install command.
        /// </summary>
        protected abstract string LaunchType
        {
            get;
        }

        public bool InstallUpdate()
        {
            progress = 10;
            string extractCommand = update.Package.ExtractCommand;
            if (!string.IsNullOrEmpty(extractCommand) && !IsSuccess(RunAsWindowsService(extractCommand, "CMD")))
            {
                logger.Severe("The extract command of " + update.Id + " failed");
                return false;
            }
            progress = 50;
            int rc = RunInstallCommand();
            progress = 100;
            logger.Info("RC of " + update.Id + ": " + rc);
            return IsSuccess(rc);
        }

        protected virtual int RunInstallCommand()
        {
            return RunAsWindowsService(update.Package.Install.Cmdline, LaunchType);
        }

        /// <summary>
        /// The package folder without a trailing separator.
        /// </summary>
        protected string PackagePath
        {
            get
            {
                string path = (update.RepositoryType == RepositoryTypes.PRELOAD) ? update.ServerURL : update.LocalPath;
                return path.TrimEnd('\\', '/');
            }
        }

        /// <summary>
        /// Splits a command line into the command, quoted or up to the first blank, and its
        /// arguments, with %PACKAGEPATH% filled in.
        /// </summary>
        protected void SplitCommandLine(string commandLine, out string command, out string arguments)
        {
            commandLine = commandLine.Replace("%PACKAGEPATH%", PackagePath).Trim();
            int end = commandLine.StartsWith("\"") ? commandLine.IndexOf('"', 1) + 1 : commandLine.IndexOf(' ');
            if (end <= 0)
            {
                end = commandLine.Length;
            }
            command = commandLine.Substring(0, end).Trim('"');
            arguments = commandLine.Substring(end).Trim();
        }

        /// <summary>
        /// Returns the launcher's exit code, or -1 when it cannot be started.
        /// </summary>
        protected int RunAsWindowsService(string commandLine, string type)
        {
            string command;
            string arguments;
            SplitCommandLine(commandLine, out command, out arguments);
            // Quotes are escaped as tripled quotes, as EgatherExecutor does.
            string progArgs = ACTION_PARAM + Quote(command) + ARGS_PARAM + arguments.Replace("\"", "\"\"\"")
                + DIRECTORY_PARAM + Quote(PackagePath) + INSTALL_TYPE_PARAM + type + TIMEOUT;
            logger.Info(progArgs);
            ProcessStartInfo startInfo = new ProcessStartInfo(EnvironmentManager.InstallDirectory + windowsService, progArgs);
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            return Run(startInfo);
        }

        /// <summary>
        /// Runs a program and returns its exit code, or -1 when it cannot be started.
        /// </summary>
        protected int Run(ProcessStartInfo startInfo)
        {
            startInfo.UseShellExecute = false;
            try
            {
                using (Process process = Process.Start(startInfo))
                {
                    process.WaitForExit();
                    return process.ExitCode;
                }
            }
            catch (Exception ex)
            {
                logger.Severe("Error executing command.", ex);
                return -1;
            }
        }

        /// <summary>
        /// True when rc is one of the package's success codes.
        /// </summary>
        protected bool IsSuccess(int rc)
        {
            foreach (string code in update.Package.Install.Rc.Split(','))
            {
                if (code.Trim() == rc.ToString())
                {
                    return true;
                }
            }
            return false;
        }

        private static string Quote(string value)
        {
            return "\"\"\"" + value + "\"\"\"";
        }
    }
}
