/*
 * Runs the inventory tool through EgatherExecutor at three detail levels and checks what the
 * returned parser reads, then forces each failure path and checks the exception raised. The
 * failure test renames or blocks files in the tool folder and puts them back in finally blocks.
 * That way a failed assertion still leaves the tool working for the next run.
 */
using System;
using System.IO;
using Tvsu.Egather;
using Tvsu.Egather.Exceptions;
using Tvsu.Environment;
using Xunit;

namespace Tests
{
    public class EgatherTests
    {
        /// <summary>
        /// The path is built by concatenation, so InstallDirectory must end with a separator.
        /// </summary>
        private static readonly string Egather = EnvironmentManager.InstallDirectory + "egather/";

        [Fact]
        public void EachRunReturnsTheReportItAskedFor()
        {
            EgatherExecutor executor = new EgatherExecutor();

            // Only the complete run is expected to fill both the OS name and the device list.
            EgatherParser complete = executor.ExecuteEgatherComplete();
            Assert.NotEqual("", complete.GetOS());
            Assert.NotEmpty(complete.GetPnPIDs());

            // The medium run leaves out the device manager section.
            EgatherParser medium = executor.ExecuteEgatherMedium();
            Assert.NotEqual("", medium.GetOS());
            Assert.Empty(medium.GetPnPIDs());

            // Deleting the minimal report first means the File.Exists check proves this run wrote
            // it, rather than finding an old copy.
            File.Delete(Egather + "sysrecomin.XML");
            EgatherParser minimal = executor.ExecuteEgatherMinimal();
            Assert.NotEqual("", minimal.GetOS());
            Assert.True(File.Exists(Egather + "sysrecomin.XML"));
        }

        [Fact]
        public void ExitCodesRaiseTheirExceptions()
        {
            EgatherExecutor executor = new EgatherExecutor();
            // 1: the report cannot be written, here because a folder has its name.
            File.Delete(Egather + "sysrecomin.XML");
            // A directory that holds the report's file name makes writing the report impossible.
            Directory.CreateDirectory(Egather + "sysrecomin.XML");
            // The directory is removed in finally; left in place, it would make every later
            // minimal run fail the same way.
            try
            {
                Assert.Throws<EgatherIOException>(() => executor.ExecuteEgatherMinimal());
            }
            finally
            {
                Directory.Delete(Egather + "sysrecomin.XML");
            }
            // Another code: the launcher cannot start the tool.
            File.Move(Egather + "ia.exe", Egather + "ia.moved");
            // With ia.exe moved away the launcher still starts, but the tool does not, giving an
            // exit code other than 1 and -1.
            try
            {
                Assert.Throws<EgatherGeneralException>(() => executor.ExecuteEgatherMinimal());
            }
            finally
            {
                File.Move(Egather + "ia.moved", Egather + "ia.exe");
            }
            // -1: the launcher itself cannot be started.
            File.Move(EnvironmentManager.InstallDirectory + "TvsuCommandLauncher.exe", EnvironmentManager.InstallDirectory + "launcher.moved");
            // Renaming TvsuCommandLauncher.exe stops any process from starting, which the executor
            // reports as -1.
            try
            {
                Assert.Throws<EgatherRuntimeException>(() => executor.ExecuteEgatherMinimal());
            }
            finally
            {
                File.Move(EnvironmentManager.InstallDirectory + "launcher.moved", EnvironmentManager.InstallDirectory + "TvsuCommandLauncher.exe");
            }
        }
    }
}
