using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Tvsu.Beans;
using Tvsu.Engine.Process;
using Tvsu.Environment;
using Tvt.XmlPackageProcessor;
using Xunit;

// The tests share the registry, the application data folder and the output folder.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Makes packages in the repository of the application data folder, the way a download
    /// leaves them, and runs the install process on them.
    /// </summary>
    internal static class Packages
    {
        public static readonly string Repository = EnvironmentManager.GetAppDataFolder() + @"session\Repository\";
        public static readonly string OrderFile = Path.Combine(Path.GetTempPath(), "tvsu-tests-order.txt");

        /// <summary>
        /// A CMD package whose setup.sh appends its id to OrderFile and exits with exitCode.
        /// </summary>
        public static Update Make(string id, int exitCode = 0, string dependencies = "<Dependencies/>")
        {
            Update update = new Update();
            update.Id = id;
            update.Title = "Title " + id;
            update.LocalPath = Repository + id;
            if (Directory.Exists(update.LocalPath))
            {
                Directory.Delete(update.LocalPath, true);
            }
            Directory.CreateDirectory(update.LocalPath);
            Write(update, "setup.sh", "echo " + id + " >> '" + OrderFile + "'\nexit " + exitCode + "\n");
            Write(update, id + ".xml", "<Package>" + dependencies + "</Package>");
            update.Package = new Package();
            update.Package.Install.Cmdline = "setup.sh";
            update.Package.Files.Installer = new[] { new FileElement { Name = "setup.sh", CRC = Sha1(update, "setup.sh") } };
            return update;
        }

        public static void Write(Update update, string name, string content)
        {
            File.WriteAllText(Path.Combine(update.LocalPath, name), content);
        }

        public static string Sha1(Update update, string name)
        {
            using (SHA1 sha1 = SHA1.Create())
            {
                return BitConverter.ToString(sha1.ComputeHash(File.ReadAllBytes(Path.Combine(update.LocalPath, name)))).Replace("-", "");
            }
        }

        public static Update[] Run(PackageInstallerProcess process, Update[] request, Update[] deferred = null)
        {
            process.session.UpdateRequest = request;
            process.session.DeferredUpdates = deferred;
            process.PreProcess();
            process.Start();
            process.PostProcess();
            return process.session.UpdateResponse.Cast<Update>().ToArray();
        }

        /// <summary>
        /// The ids of the packages whose install script ran, in order.
        /// </summary>
        public static string[] InstallOrder()
        {
            return File.Exists(OrderFile) ? File.ReadAllLines(OrderFile) : new string[0];
        }
    }
}
