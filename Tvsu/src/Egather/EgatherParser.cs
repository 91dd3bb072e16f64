using System;
using System.IO;
using System.Xml;

namespace Tvsu.Egather
{
    /// <summary>
    /// Reads the inventory tool's XML report: one element per section, holding one element per
    /// item.
    /// </summary>
    public class EgatherParser
    {
        private XmlDocument report = new XmlDocument();

        /// <summary>
        /// Throws when the report is missing or is not XML.
        /// </summary>
        public EgatherParser(string file)
        {
            using (FileStream stream = File.OpenRead(file))
            {
                report.Load(stream);
            }
        }

        /// <summary>
        /// The operating system's name; empty when the report has no system summary.
        /// </summary>
        public string GetOS()
        {
            return Text("/*/SYSTEM_SUMMARY/OS");
        }

        /// <summary>
        /// The BIOS version; empty when the report has none.
        /// </summary>
        public string GetBiosVersion()
        {
            return Text("/*/SMBIOS_INFORMATION/BiosVersion");
        }

        /// <summary>
        /// The hardware ids of the devices; empty when the report has no device manager section.
        /// </summary>
        public string[] GetPnPIDs()
        {
            XmlNodeList devices = report.SelectNodes("/*/DEVICE_MANAGER_SETTINGS/Device");
            string[] ids = new string[devices.Count];
            for (int i = 0; i < devices.Count; i++)
            {
                ids[i] = devices[i].InnerText;
            }
            return ids;
        }

        private string Text(string xpath)
        {
            XmlNode node = report.SelectSingleNode(xpath);
            return (node == null) ? "" : node.InnerText;
        }
    }
}
