/*
 * Checks how GUR2 decides whether a package applies to the machine, and how
 * OrderOfInstallProcessor places coreq updates. GUR2 evaluates a descriptor's Dependencies, and
 * optionally its DetectInstall block, against a fixed inventory report. Evaluate writes the report
 * and the descriptor into one temp folder, points GUR2 at both files and returns its verdict.
 * Every call overwrites the same two files, so the cases rely on running one after another.
 */
using System;
using System.IO;
using System.Xml;
using Tvsu.Beans;
using Tvsu.Coreq;
using Tvsu.Egather;
using Tvsu.Gur;
using Xunit;

namespace Tests
{
    public class DependencyTests
    {
        /// <summary>
        /// The report has only the three sections the rules read: the OS name, the BIOS version and
        /// one device id. The &amp;amp; entities become plain &amp; once parsed, so the device id
        /// compares as PCI\VEN_8086&amp;DEV_0D57&amp;SUBSYS_1.
        /// </summary>
        private const string REPORT = "<InventoryReport><SYSTEM_SUMMARY><OS>Debian GNU/Linux 12</OS></SYSTEM_SUMMARY>"
            + "<SMBIOS_INFORMATION><BiosVersion>N1CET65W</BiosVersion></SMBIOS_INFORMATION>"
            + @"<DEVICE_MANAGER_SETTINGS><Device>PCI\VEN_8086&amp;DEV_0D57&amp;SUBSYS_1</Device></DEVICE_MANAGER_SETTINGS></InventoryReport>";

        private static bool Evaluate(string descriptor, bool checkInstalled)
        {
            string folder = Path.Combine(Path.GetTempPath(), "tvsu-gur");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "report.xml"), REPORT);
            File.WriteAllText(Path.Combine(folder, "pkg.xml"), descriptor);
            GUR2 gur = new GUR2();
            // SetXmlDescriptor reads <Id>.xml from LocalPath, so the Id pkg must match the pkg.xml
            // file written above.
            gur.SetXmlDescriptor(new Update { Id = "pkg", LocalPath = folder });
            // The parser is set after the descriptor is loaded, so the rules are checked against
            // this fixed report.
            gur.EGatherParser = new EgatherParser(Path.Combine(folder, "report.xml"));
            // checkInstalled decides whether the DetectInstall block takes part in the result.
            return gur.EvaluateDependencies(checkInstalled);
        }

        /// <summary>
        /// The expected results fix the rule semantics. An empty block applies. An _OS list holds
        /// when any entry matches the OS name, ignoring case, while Windows alone fails. The _Bios
        /// level N1CET matches the report's N1CET65W. A _PnPID matches part of a device id,
        /// ignoring case. Sibling rules must all hold, Or needs one true child, and Not inverts its
        /// child.
        /// </summary>
        [Theory]
        [InlineData("<Dependencies/>", true)]
        [InlineData("<Dependencies><_OS><OS>windows</OS><OS>debian</OS></_OS></Dependencies>", true)]
        [InlineData("<Dependencies><_OS><OS>Windows</OS></_OS></Dependencies>", false)]
        [InlineData("<Dependencies><_Bios><Level>N1CET</Level></_Bios></Dependencies>", true)]
        [InlineData(@"<Dependencies><_PnPID>pci\ven_8086&amp;dev_0d57</_PnPID></Dependencies>", true)]
        [InlineData(@"<Dependencies><_OS><OS>Debian</OS></_OS><_PnPID>PCI\VEN_FFFF</_PnPID></Dependencies>", false)]
        [InlineData(@"<Dependencies><Or><_PnPID>PCI\VEN_FFFF</_PnPID><_Bios><Level>N1CET</Level></_Bios></Or></Dependencies>", true)]
        [InlineData(@"<Dependencies><Not><_PnPID>PCI\VEN_FFFF</_PnPID></Not><And><_OS><OS>Debian</OS></_OS></And></Dependencies>", true)]
        [InlineData("<Dependencies><Not><_OS><OS>Debian</OS></_OS></Not></Dependencies>", false)]
        public void DependenciesAreEvaluatedAgainstTheReport(string dependencies, bool applicable)
        {
            // checkInstalled is false here, so only the Dependencies block decides.
            Assert.Equal(applicable, Evaluate("<Package>" + dependencies + "</Package>", false));
        }

        [Fact]
        public void DetectInstallCountsOnlyWhenCheckingInstalled()
        {
            // The DetectInstall level matches the report's BIOS, so the result becomes false only
            // when checkInstalled is set.
            string descriptor = "<Package><Dependencies/><DetectInstall><_Bios><Level>N1CET65</Level></_Bios></DetectInstall></Package>";
            Assert.True(Evaluate(descriptor, false));
            Assert.False(Evaluate(descriptor, true));
        }

        [Fact]
        public void UnknownRuleAndUnreadableDescriptorThrow()
        {
            // An unknown rule such as _Registry throws NotSupportedException instead of counting
            // as false, and a descriptor that is not XML surfaces as XmlException.
            Assert.Throws<NotSupportedException>(() => Evaluate("<Package><Dependencies><_Registry/></Dependencies></Package>", false));
            Assert.Throws<XmlException>(() => Evaluate("not xml", false));
            // SetXmlDescriptor itself throws when LocalPath holds no <Id>.xml, here none.xml in
            // the temp folder.
            Assert.Throws<FileNotFoundException>(() => new GUR2().SetXmlDescriptor(new Update { Id = "none", LocalPath = Path.GetTempPath() }));
        }

        [Fact]
        public void CoreqsComeBeforeTheirUpdatesAndTheRestKeepOrder()
        {
            Update a = new Update { Id = "a" }, b = new Update { Id = "b" }, c = new Update { Id = "c" }, x = new Update { Id = "x" };
            // a needs b plus an update that is not in the request; b needs c and, closing a cycle,
            // a.
            a.Detector.CoreqUpdates = new[] { b, new Update { Id = "outside" } };
            b.Detector.CoreqUpdates = new[] { c, a };

            Update[] ordered = new OrderOfInstallProcessor().ProcessUpdates(new[] { x, a, c, b });

            // Expected x, c, b, a. x has no coreqs and keeps its place, b goes ahead of a, and c
            // goes ahead of b. Neither the cycle back to a nor the outside coreq adds or repeats
            // an entry.
            Assert.Equal(new[] { x, c, b, a }, ordered);
        }
    }
}
