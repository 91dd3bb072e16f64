/*
 * Checks that HelpManager starts the help shim with language en and a topic chosen by screen name.
 * The shim appends one line per call to tvsuShim.log in the install directory. Also checks that
 * ResourceManager fills text templates and formats byte sizes.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Tvsu.Environment;
using Tvsukernel.Logic;
using Xunit;

namespace Tests
{
    public class KernelTests
    {
        private static readonly string ShimLog = EnvironmentManager.InstallDirectory + "tvsuShim.log";

        private static string[] ShimLines(int count)
        {
            // Polls every 50 ms, at most 200 times or about ten seconds, until the log holds count
            // lines, then returns whatever it holds.
            for (int wait = 0; wait < 200 && (!File.Exists(ShimLog) || File.ReadAllLines(ShimLog).Length < count); wait++)
            {
                Thread.Sleep(50);
            }
            return File.ReadAllLines(ShimLog);
        }

        [Fact]
        public void HelpStartsTheShimWithLanguageAndTheScreensTopic()
        {
            File.Delete(ShimLog);
            System.Environment.CurrentDirectory = EnvironmentManager.InstallDirectory;

            // Waiting for each line before the next call keeps the log in call order.
            HelpManager.ShowHelp();
            ShimLines(1);
            HelpManager.ShowHelp(ScreenNames.HISTORY);
            ShimLines(2);
            HelpManager.ShowHelp(ScreenNames.UP_TO_DATE);
            ShimLines(3);
            HelpManager.ShowHelp("Offer");
            string[] lines = ShimLines(4);

            Assert.All(lines, l => Assert.Contains("help/en/tvsu.chm", l));
            // The text from the first quote on is the topic: none without a screen or for the
            // unknown name Offer, viewhist.htm for HISTORY and getnew.htm for UP_TO_DATE.
            Assert.Equal(new[] { "''", "'::/viewhist.htm'", "'::/getnew.htm'", "''" }, lines.Select(l => l.Substring(l.IndexOf('\''))));
        }

        [Fact]
        public void ResourceManagerFormatsTextsAndByteSizes()
        {
            Assert.Equal("Version: 1.2", ResourceManager.GetString("VERSION_TEXT", "1.2"));
            // An unknown key comes back as the key itself.
            Assert.Equal("NO_SUCH_KEY", ResourceManager.GetString("NO_SUCH_KEY"));
            Assert.Equal("512 bytes", ResourceManager.GetByteSize(512));
            // Sizes step by 1024 and stop at GB. 1536 bytes gives 1.5 KB in the current culture's
            // decimal format, and 3 × 1024⁴ bytes gives 3072 GB.
            Assert.Equal(1.5.ToString("0.##") + " KB", ResourceManager.GetByteSize(1536));
            Assert.Equal("5 MB", ResourceManager.GetByteSize(5L * 1024 * 1024));
            Assert.Equal("3072 GB", ResourceManager.GetByteSize(3L * 1024 * 1024 * 1024 * 1024));
        }
    }
}
