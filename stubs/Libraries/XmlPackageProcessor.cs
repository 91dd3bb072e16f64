// Stand-in for the package descriptor library (Tvt.XmlPackageProcessor): the descriptor model as
// plain settable data, with only the members the code reads. Facts of the descriptor format kept
// here: a file's CRC is its SHA-1 in hex, a command line may hold %PACKAGEPATH% for the package
// folder, and Rc lists the success return codes separated by commas.
namespace Tvt.XmlPackageProcessor
{
    public enum SeverityType { CRITICAL_UPDATES, RECOMMENDED_UPDATES, OPTIONAL_UPDATES, BIOS }

    public enum RebootType { NO_REBOOT, BOOT, SHUTDOWN }

    public enum InstallType { CMD, EXE, INF }

    public enum ManualInstallType { CMD, EXE, INF }

    public enum Language { en, ko, da, pt, sv, chs, cht }

    public class Package
    {
        public Severity Severity { get; set; } = new Severity();
        public Reboot Reboot { get; set; } = new Reboot();
        public bool Hide { get; set; }
        public Install Install { get; set; } = new Install();
        public string ExtractCommand { get; set; }
        public ManualInstall ManualInstall { get; set; }
        public string Version { get; set; }
        public DiskSpaceNeeded DiskSpaceNeeded { get; set; } = new DiskSpaceNeeded();
        public Files Files { get; set; } = new Files();
        public Descriptions Summary { get; set; } = new Descriptions();
        public Title Title { get; set; } = new Title();
        public Descriptions OfferRadio1 { get; set; }
        public Descriptions OfferRadio2 { get; set; }
    }

    public class Severity
    {
        public SeverityType Type { get; set; }
    }

    public class Reboot
    {
        public RebootType Type { get; set; }
    }

    public class Install
    {
        public InstallType Type { get; set; }
        public string Cmdline { get; set; }
        public string Rc { get; set; } = "0";
    }

    public class ManualInstall
    {
        public string Cmdline { get; set; }
        public ManualInstallType Type { get; set; }
        public bool UserContext { get; set; }
    }

    public class DiskSpaceNeeded
    {
        public long Space { get; set; }
    }

    public class Files
    {
        public FileElement[] Installer { get; set; } = new FileElement[0];
        public FileElement[] Readme { get; set; } = new FileElement[0];
        public FileElement[] License { get; set; } = new FileElement[0];
        public FileElement[] Externals { get; set; } = new FileElement[0];
    }

    public class FileElement
    {
        public string Name { get; set; }
        public string CRC { get; set; }
    }

    public class Descriptions
    {
        public TextElement[] Descs { get; set; } = new TextElement[0];
    }

    public class TextElement
    {
        public Language Id { get; set; }
        public string Desc { get; set; }
    }

    public class Title
    {
        public TitleElement[] Descs { get; set; } = new TitleElement[0];
    }

    public class TitleElement
    {
        public Language Id { get; set; }
        public string Value { get; set; }
    }
}
