using System;
using Tvsu.Beans;

namespace Tvsu.GenericPackageInstaller
{
    /// <summary>
    /// Installs a package whose install command is an executable.
    /// </summary>
    public class ShellInstaller : GenericPackageInstaller
    {
        public ShellInstaller(Update update)
            : base(update)
        {
        }

        protected override string LaunchType
        {
            get { return "EXE"; }
        }
    }
}
