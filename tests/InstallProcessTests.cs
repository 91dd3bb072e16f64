/*
 * Drives PackageInstallerProcess through PreProcess, Start and PostProcess on packages built by
 * Packages.Make. It checks the install order, each update's final status, the updates database,
 * folder cleanup, the resume entry in the Run key and the critical updates file. Each setup.sh
 * appends its id to the order file, so InstallOrder shows which installers ran and in what order.
 * xUnit creates a new instance per test. The constructor resets KeepInstallerFile and the order
 * file, and Dispose removes ContinueAfterReboot, because these are shared across tests.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Win32;
using Tvsu.Beans;
using Tvsu.Engine.Process;
using Tvsu.Environment;
using Tvsu.Sdk.Event;
using Tvt.XmlPackageProcessor;
using Xunit;

namespace Tests
{
    public class InstallProcessTests : IDisposable
    {
        /// <summary>
        /// The resume entry for a reboot is written to this machine-wide Run key.
        /// </summary>
        private const string RUN_KEY = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
        /// <summary>
        /// KeepInstallerFile under this key decides whether installer files stay after a successful
        /// install.
        /// </summary>
        private const string SETTINGS_KEY = @"HKEY_LOCAL_MACHINE\SOFTWARE\Evritra\System Update\Preferences\UserSettings\General";

        public InstallProcessTests()
        {
            Registry.SetValue(SETTINGS_KEY, "KeepInstallerFile", "NO");
            File.Delete(Packages.OrderFile);
        }

        public void Dispose()
        {
            using (RegistryKey run = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true))
            {
                if (run != null)
                {
                    // Passing false means no exception when the value is absent, which is the
                    // usual case.
                    run.DeleteValue("ContinueAfterReboot", false);
                }
            }
        }

        [Fact]
        public void InstallRunGivesEachUpdateItsStatus()
        {
            Update bios = Packages.Make("bios");
            // The expected order puts a BIOS update after every other installed package.
            bios.Package.Severity.Type = SeverityType.BIOS;
            Update app = Packages.Make("app", 3);
            // Rc lists the accepted exit codes, so app's exit code 3 counts as success; the space
            // after the comma is tolerated.
            app.Package.Install.Rc = "0, 3";
            // Sha1 yields upper-case hex, so the lower-cased checksum shows the comparison ignores
            // case.
            app.Package.Files.Installer[0].CRC = app.Package.Files.Installer[0].CRC.ToLower();
            // Only files declared as readme survive cleanup; unpacked.tmp and the unpacked folder
            // are expected to be removed.
            app.Package.Files.Readme = new[] { new FileElement { Name = "readme.txt" } };
            Packages.Write(app, "readme.txt", "read me");
            Packages.Write(app, "unpacked.tmp", "left by the install");
            Directory.CreateDirectory(Path.Combine(app.LocalPath, "unpacked"));
            Update baseUpdate = Packages.Make("base");
            // base is a coreq of app, so it must install first even though it follows app in the
            // request.
            app.Detector.CoreqUpdates = new[] { baseUpdate };
            Update badCrc = Packages.Make("badcrc");
            // A wrong checksum stops the installer from running, and the update ends as
            // DOWNLOAD_FAILED.
            badCrc.Package.Files.Installer[0].CRC = "0000";
            Update missing = Packages.Make("missing");
            // A missing installer file also ends as DOWNLOAD_FAILED, without running anything.
            File.Delete(Path.Combine(missing.LocalPath, "setup.sh"));
            // No device has this id, so the dependencies fail and the update ends as
            // INSTALL_FAILED without running.
            Update notApplicable = Packages.Make("notapplicable", 0, @"<Dependencies><_PnPID>PCI\VEN_FFFF&amp;DEV_FFFF</_PnPID></Dependencies>");
            // Exit code 5 is not accepted for this package, so failing runs but ends as
            // INSTALL_FAILED.
            Update failing = Packages.Make("failing", 5);
            // later is only passed as a deferred update; it never runs and comes back last as
            // DEFERRED.
            Update later = Packages.Make("later");

            PackageInstallerProcess process = new PackageInstallerProcess();
            // The progress value before the run is kept, to check afterwards that the run advanced
            // it.
            int before = ((InstallProcessEvent)process.progress).Progress;
            Update[] response = Packages.Run(process, new[] { bios, app, baseUpdate, badCrc, missing, notApplicable, failing }, new[] { later });

            // Coreqs come first and BIOS goes last; the response keeps the request order.
            Assert.Equal(new[] { "base", "app", "failing", "bios" }, Packages.InstallOrder());
            Assert.Equal(new[] { "bios", "app", "base", "badcrc", "missing", "notapplicable", "failing", "later" }, response.Select(u => u.Id));
            Assert.Equal(new[] { UpdateStatus.INSTALL_SUCCESSFUL, UpdateStatus.INSTALL_SUCCESSFUL, UpdateStatus.INSTALL_SUCCESSFUL,
                UpdateStatus.DOWNLOAD_FAILED, UpdateStatus.DOWNLOAD_FAILED, UpdateStatus.INSTALL_FAILED, UpdateStatus.INSTALL_FAILED,
                UpdateStatus.DEFERRED }, response.Select(u => u.Status).ToArray());
            XDocument database = XDocument.Load(EnvironmentManager.GetAppDataFolder().Replace('\\', '/') + "UpdatesDB.xml");
            // Only the first seven responses, the requested updates, are looked up in the
            // database; the deferred one is skipped.
            foreach (Update update in response.Take(7))
            {
                Assert.Equal(update.Status.ToString(), database.Root.Elements("Update").Single(e => (string)e.Attribute("Id") == update.Id).Attribute("Status").Value);
            }
            // The installed package's folder keeps its readme and descriptor only.
            Assert.Equal(new[] { "app.xml", "readme.txt" }, Directory.GetFileSystemEntries(app.LocalPath).Select(Path.GetFileName).OrderBy(n => n));
            Assert.True(((InstallProcessEvent)process.progress).Progress > before);
        }

        [Fact]
        public void RebootingPackageWritesResumeEntryAndLeavesTheRestForAfterReboot()
        {
            Update bios = Packages.Make("bios");
            bios.Package.Severity.Type = SeverityType.BIOS;
            Update first = Packages.Make("first");
            first.Package.Reboot = null;
            Update reboot = Packages.Make("reboot");
            // BOOT makes this a rebooting package, so packages after it are left for the next
            // start.
            reboot.Package.Reboot.Type = RebootType.BOOT;
            Update last = Packages.Make("last");

            Update[] response = Packages.Run(new PackageInstallerProcess(), new[] { bios, first, reboot, last });

            // BIOS moves to just before the rebooting package, also past a package with no reboot
            // information, and the run stops after it.
            Assert.Equal(new[] { "first", "bios", "reboot" }, Packages.InstallOrder());
            Assert.Equal(UpdateStatus.INSTALL_AFTER_REBOOT, last.Status);
            Assert.Equal(UpdateStatus.INSTALL_SUCCESSFUL, reboot.Status);
            // The Run value holds a command line that starts Tvsu.exe with CONTINUEINSTALL, so the
            // remaining updates resume after restart.
            Assert.Contains("Tvsu.exe\" CONTINUEINSTALL", (string)Registry.GetValue(RUN_KEY, "ContinueAfterReboot", ""));
        }

        [Fact]
        public void InstallerErrorFailsTheUpdateAndRemovesTheResumeEntry()
        {
            Update broken = Packages.Make("broken");
            broken.Package.Reboot.Type = RebootType.BOOT;
            // With no command line the installer fails with an error, not just an unaccepted exit
            // code.
            broken.Package.Install.Cmdline = null;
            Update last = Packages.Make("last");

            Packages.Run(new PackageInstallerProcess(), new[] { broken, last });

            Assert.Equal(UpdateStatus.INSTALL_FAILED, broken.Status);
            // After the failure the Run value is gone, so nothing resumes for an update that did
            // not install.
            Assert.Null(Registry.GetValue(RUN_KEY, "ContinueAfterReboot", null));
        }

        [Fact]
        public void RebootCheckCountsHiddenPackagesByListPosition()
        {
            Update hidden1 = Packages.Make("hidden1");
            Update hidden2 = Packages.Make("hidden2");
            // Both hidden packages stand before the rebooting one in the request list.
            hidden1.Package.Hide = hidden2.Package.Hide = true;
            Update reboot = Packages.Make("reboot");
            reboot.Package.Reboot.Type = RebootType.SHUTDOWN;

            // reboot is last in the list, so nothing after it needs a resume entry, whatever the
            // hidden packages ahead of it do.
            Packages.Run(new PackageInstallerProcess(), new[] { hidden1, hidden2, reboot });

            // Nothing follows the rebooting package, so nothing waits for the reboot.
            Assert.Equal(UpdateStatus.INSTALL_SUCCESSFUL, hidden2.Status);
            Assert.Null(Registry.GetValue(RUN_KEY, "ContinueAfterReboot", null));
        }

        [Fact]
        public void CancelFailsEveryUpdateNotYetInstalled()
        {
            Update one = Packages.Make("one");
            Update two = Packages.Make("two");
            PackageInstallerProcess process = new PackageInstallerProcess();
            // Cancel comes after PreProcess and before Start, so Start runs no installer.
            process.session.UpdateRequest = new[] { one, two };
            process.PreProcess();
            process.Cancel();
            process.Start();
            process.PostProcess();

            // No setup.sh ran, and every requested update ends as INSTALL_FAILED.
            Assert.Empty(Packages.InstallOrder());
            Assert.Equal(UpdateStatus.INSTALL_FAILED, one.Status);
            Assert.Equal(UpdateStatus.INSTALL_FAILED, two.Status);
        }

        [Fact]
        public void InstalledCriticalUpdateLeavesCriticalUpdatesFileAndKeepsItsInstallerWhenAsked()
        {
            // The lower-case yes is still expected to keep the installer file after install.
            Registry.SetValue(SETTINGS_KEY, "KeepInstallerFile", "yes");
            string file = EnvironmentManager.GetAppDataFolder() + @"session\criticalupdates.xml";
            // Two critical updates are listed by title; the one whose title matches the installed
            // update should be removed.
            File.WriteAllText(file, "<criticalupdates count=\"2\"><criticalupdate><title>Title critical</title></criticalupdate>"
                + "<criticalupdate><title>Other</title></criticalupdate></criticalupdates>");
            Update critical = Packages.Make("critical");
            critical.Package.Severity.Type = SeverityType.CRITICAL_UPDATES;
            try
            {
                Packages.Run(new PackageInstallerProcess(), new[] { critical });

                XElement root = XElement.Load(file.Replace('\\', '/'));
                // count is rewritten to match the entries left, here from 2 to 1.
                Assert.Equal("1", root.Attribute("count").Value);
                Assert.Equal(new[] { "Other" }, root.Elements("criticalupdate").Select(e => e.Element("title").Value));
                // setup.sh survives only because KeepInstallerFile is yes; the first test shows it
                // removed when the setting is NO.
                Assert.True(File.Exists(Path.Combine(critical.LocalPath, "setup.sh")));
            }
            finally
            {
                // The setting is restored in finally, so a failed assertion does not carry it into
                // later tests.
                Registry.SetValue(SETTINGS_KEY, "KeepInstallerFile", "NO");
                File.Delete(file);
            }
        }
    }
}
