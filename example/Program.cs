using System;
using System.IO;
using System.Security.Cryptography;
using Tvsu.Beans;
using Tvsu.Engine.Process;
using Tvsu.Environment;
using Tvt.XmlPackageProcessor;

namespace Example
{
    /// <summary>
    /// Does a caller's part of an install run: makes a repository of three packages in the
    /// application data folder, asks PackageInstallerProcess to install them and prints where
    /// each update ends.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            string repository = EnvironmentManager.GetAppDataFolder() + @"session\Repository\";
            // "tool" needs "driver"; "legacy" needs a device this machine does not have.
            Update driver = MakePackage(repository, "driver", InstallType.INF, "driver.inf", "[Version]\nSignature=\"$Windows NT$\"\n", "<Dependencies/>");
            Update tool = MakePackage(repository, "tool", InstallType.CMD, "setup.sh", "echo installing tool\nexit 0\n", "<Dependencies/>");
            Update legacy = MakePackage(repository, "legacy", InstallType.CMD, "setup.sh", "exit 0\n",
                @"<Dependencies><_PnPID>PCI\VEN_FFFF&amp;DEV_FFFF</_PnPID></Dependencies>");
            tool.Detector.CoreqUpdates = new Update[] { driver };

            PackageInstallerProcess process = new PackageInstallerProcess();
            process.session.UpdateRequest = new Update[] { tool, driver, legacy };
            process.PreProcess();
            process.Start();
            process.PostProcess();

            foreach (Update update in process.session.UpdateResponse)
            {
                Console.WriteLine(update.Id + ": " + update.Status);
            }
        }

        private static Update MakePackage(string repository, string id, InstallType type, string installer, string content, string dependencies)
        {
            Update update = new Update();
            update.Id = id;
            update.Title = "Example " + id;
            update.LocalPath = repository + id;
            Directory.CreateDirectory(update.LocalPath);
            File.WriteAllText(Path.Combine(update.LocalPath, installer), content);
            File.WriteAllText(Path.Combine(update.LocalPath, id + ".xml"), "<Package id=\"" + id + "\">" + dependencies + "</Package>");

            FileElement file = new FileElement();
            file.Name = installer;
            using (SHA1 sha1 = SHA1.Create())
            {
                file.CRC = BitConverter.ToString(sha1.ComputeHash(File.ReadAllBytes(Path.Combine(update.LocalPath, installer)))).Replace("-", "");
            }
            update.Package = new Package();
            update.Package.Install.Type = type;
            update.Package.Install.Cmdline = installer;
            update.Package.Files.Installer = new FileElement[] { file };
            return update;
        }
    }
}
