/*
 * Runs the package installer entry point once, then checks its log and the registry: the
 * reboot-resume entry must be written and cleaned twice and be gone at the end.
 */
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Tvsu.Engine.Process;
using Tvsu.Environment;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void StartWritesAndRemovesTheResumeEntryTwice()
        {
            string log = EnvironmentManager.GetAppDataFolder() + "Tvsu.log";
            // Counting the lines already there, or zero when the log is missing, lets the
            // assertions read only what this run appended.
            int before = File.Exists(log) ? File.ReadAllLines(log).Length : 0;

            PackageInstallerProcess.Main();

            string[] steps = File.ReadAllLines(log).Skip(before).ToArray();
            Assert.Equal(2, steps.Count(l => l.Contains("Writing in the registry")));
            Assert.Equal(2, steps.Count(l => l.Contains("Cleaning the registry")));
            // Null means the ContinueAfterReboot value no longer exists under the machine-wide Run
            // key.
            Assert.Null(Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\Run", "ContinueAfterReboot", null));
        }
    }
}
