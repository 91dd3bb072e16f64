using System;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Tvsu.Engine.Process;
using Tvsu.Environment;
using Tvsu.Util;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        private const string TEST_KEY = @"HKEY_CURRENT_USER\Software\TvsuTests";

        [Fact]
        public void StartWritesAndRemovesTheResumeEntryTwice()
        {
            string log = EnvironmentManager.GetAppDataFolder() + "Tvsu.log";
            int before = File.Exists(log) ? File.ReadAllLines(log).Length : 0;

            PackageInstallerProcess.Main();

            string[] steps = File.ReadAllLines(log).Skip(before).ToArray();
            Assert.Equal(2, steps.Count(l => l.Contains("Writing in the registry")));
            Assert.Equal(2, steps.Count(l => l.Contains("Cleaning the registry")));
            Assert.Null(Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Run", "ContinueAfterReboot", null));
        }

        [Fact]
        public void RegistryOperationAddsAndDeletesTheNamedValue()
        {
            RegistryUtil.ExecuteRegistryOperation(@"/add /path " + TEST_KEY + @"\ /key Resume /value ""C:\Program Files\Tvsu.exe"" CONTINUEINSTALL /type sz");
            Assert.Equal(@"""C:\Program Files\Tvsu.exe"" CONTINUEINSTALL", Registry.GetValue(TEST_KEY, "Resume", null));

            RegistryUtil.ExecuteRegistryOperation(@"/delete /path " + TEST_KEY + @"\ /key Resume /value x /type sz");
            Assert.Null(Registry.GetValue(TEST_KEY, "Resume", null));
            Assert.Throws<ArgumentException>(() => RegistryUtil.ExecuteRegistryOperation(@"/rename /path " + TEST_KEY + " /key a /value b /type sz"));
            Assert.Throws<ArgumentException>(() => RegistryUtil.ExecuteRegistryOperation(@"/add /path HKEY_NOWHERE\Key /key a /value b /type sz"));
        }
    }
}
