using System;
using System.Diagnostics;
using Tvsu.Beans;

namespace Tvsu.GenericPackageInstaller
{
    /// <summary>
    /// Installs a package by its manual-install command. A user-context command runs directly as
    /// the current user; any other runs through the command launcher with its manual-install type.
    /// The return code is recorded in Commands.
    /// </summary>
    public class ManualInstaller : GenericPackageInstaller
    {
        private ManualInstallCommands commands = new ManualInstallCommands();

        public ManualInstaller(Update update)
            : base(update)
        {
            commands.ManualInstallCommand = update.Package.ManualInstall.Cmdline;
            commands.Type = update.Package.ManualInstall.Type;
            commands.UserContext = update.Package.ManualInstall.UserContext;
            commands.ExtractCommand = update.Package.ExtractCommand;
        }

        public ManualInstallCommands Commands
        {
            get { return commands; }
        }

        protected override string LaunchType
        {
            get { return commands.Type.ToString(); }
        }

        protected override int RunInstallCommand()
        {
            commands.RC = commands.UserContext ? RunAsUser() : RunAsWindowsService(commands.ManualInstallCommand, LaunchType);
            return commands.RC;
        }

        private int RunAsUser()
        {
            string command;
            string arguments;
            SplitCommandLine(commands.ManualInstallCommand, out command, out arguments);
            ProcessStartInfo startInfo = new ProcessStartInfo(command, arguments);
            startInfo.WorkingDirectory = PackagePath;
            return Run(startInfo);
        }
    }
}
