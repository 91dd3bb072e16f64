/*
 * Checks GenericPackageInstallerFactory's choice of installer by install type, the manual
 * installer and its return code, and the extract command that runs before the install command.
 * Packages come from Packages.Make, whose setup.sh appends the package id to the order file. The
 * constructor deletes that file so each test starts with an empty install order.
 */
using System;
using System.IO;
using Tvsu.Beans;
using Tvsu.GenericPackageInstaller;
using Tvt.XmlPackageProcessor;
using Xunit;

namespace Tests
{
    public class InstallerTests
    {
        public InstallerTests()
        {
            File.Delete(Packages.OrderFile);
        }

        [Fact]
        public void FactoryPicksTheInstallerOfTheInstallType()
        {
            Update update = Packages.Make("factory");
            // Make leaves the install type at its default, which gives a CmdInstaller.
            Assert.IsType<CmdInstaller>(GenericPackageInstallerFactory.GetInstaller(update));
            update.Package.Install.Type = InstallType.EXE;
            Assert.IsType<ShellInstaller>(GenericPackageInstallerFactory.GetInstaller(update));
            update.Package.Install.Type = InstallType.INF;
            Assert.IsType<InfInstaller>(GenericPackageInstallerFactory.GetInstaller(update));
            update.Package.Install.Type = (InstallType)99;
            // Assert.Throws requires exactly Exception, not a subclass, for an undefined type.
            Assert.Throws<Exception>(() => GenericPackageInstallerFactory.GetInstaller(update));
        }

        [Fact]
        public void ManualInstallerRunsTheManualCommandAndRecordsItsCode()
        {
            Update update = Packages.Make("manual");
            Packages.Write(update, "manual.sh", "exit 4\n");
            update.Package.ManualInstall = new ManualInstall { Cmdline = "manual.sh", Type = ManualInstallType.CMD };
            ManualInstaller installer = (ManualInstaller)GenericPackageInstallerFactory.GetManualInstaller(update);

            // Exit code 4 is not accepted, so the install fails, yet RC still records 4.
            Assert.False(installer.InstallUpdate());
            Assert.Equal(4, installer.Commands.RC);

            // A user-context command runs directly, here /bin/sh in the package folder.
            update.Package.ManualInstall = new ManualInstall { Cmdline = "/bin/sh manual.sh", UserContext = true };
            // Accepting 4 turns the same exit code into success.
            update.Package.Install.Rc = "4";
            installer = (ManualInstaller)GenericPackageInstallerFactory.GetManualInstaller(update);
            Assert.True(installer.InstallUpdate());
            Assert.Equal(4, installer.Commands.RC);
        }

        [Fact]
        public void ExtractRunsFirstWithPackagePathFilledInAndItsFailureStopsTheInstall()
        {
            Update update = Packages.Make("extract");
            // A quoted argument that holds a blank arrives as one argument.
            Packages.Write(update, "extract.sh", "echo \"extracted $# ${1##*/}\" >> '" + Packages.OrderFile + "'\nexit 0\n");
            // %PACKAGEPATH% is replaced by the package folder. The script logs its argument count
            // and the last segment of its argument.
            update.Package.ExtractCommand = @"sh ""%PACKAGEPATH%\extract.sh"" ""%PACKAGEPATH%\out dir""";
            GenericPackageInstaller installer = GenericPackageInstallerFactory.GetInstaller(update);

            Assert.True(installer.InstallUpdate());
            // 'extracted 1 out dir' shows one argument ending in 'out dir', logged before setup.sh
            // wrote 'extract'.
            Assert.Equal(new[] { "extracted 1 out dir", "extract" }, Packages.InstallOrder());
            Assert.Equal(100, installer.Progress);

            File.Delete(Packages.OrderFile);
            Packages.Write(update, "extract.sh", "exit 1\n");
            // An extract exit code of 1 makes InstallUpdate return false before setup.sh runs, so
            // nothing is logged.
            Assert.False(installer.InstallUpdate());
            Assert.Empty(Packages.InstallOrder());
        }
    }
}
