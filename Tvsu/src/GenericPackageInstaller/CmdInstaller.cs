using System;
using Tvsu.Beans;

namespace Tvsu.GenericPackageInstaller
{
    /// <summary>
    /// Installs a package whose install command is a command or batch file.
    /// </summary>
    public class CmdInstaller : GenericPackageInstaller
    {
        public CmdInstaller(Update update)
            : base(update)
        {
        }

        protected override string LaunchType
        {
            get { return "CMD"; }
        }
    }
}
