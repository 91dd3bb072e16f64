/*
 * Picks a GenericPackageInstaller subclass for an update: by the package's install type for normal
 * installs, or a ManualInstaller whatever that type is.
 */
using System;
using Tvsu.Util;
using Tvt.XmlPackageProcessor;

namespace Tvsu.GenericPackageInstaller
{
    public class GenericPackageInstallerFactory
    {
        public static GenericPackageInstaller GetInstaller(Tvsu.Beans.Update update)
        {
            // Reads update.Package.Install, so update, its Package and its Install must all be
            // non-null.
            switch (update.Package.Install.Type)
            {
                case InstallType.CMD:
                    return new CmdInstaller(update);
                case InstallType.EXE:
                    return new ShellInstaller(update);
                case InstallType.INF:
                    return new InfInstaller(update);
                default:
                    // Any type other than CMD, EXE or INF throws a plain Exception whose message
                    // names that type.
                    throw new Exception(string.Format("Intallation {0} type is not supported", update.Package.Install.Type));
            }
        }

        public static GenericPackageInstaller GetManualInstaller(Tvsu.Beans.Update update)
        {
            return new ManualInstaller(update);
        }
    }
}
