using System;
using Tvsu.Beans;

namespace Tvsu.GenericPackageInstaller
{
    /// <summary>
    /// Installs a package whose install command is a driver's .inf file.
    /// </summary>
    public class InfInstaller : GenericPackageInstaller
    {
        public InfInstaller(Update update)
            : base(update)
        {
        }

        protected override string LaunchType
        {
            get { return "INF"; }
        }
    }
}
