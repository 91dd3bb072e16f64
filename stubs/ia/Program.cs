// Stand-in for the inventory tool (ia.exe). Usage:
//   -filename"P" [-silent] [-local] -section S... | -probes S... [-p ...]
// It writes P + ".XML" holding the requested sections, read from this machine: SYSTEM_SUMMARY (OS,
// its version, machine name), SMBIOS_INFORMATION (BIOS and product from /sys/class/dmi/id where
// readable), DEVICE_MANAGER_SETTINGS (device ids from /sys/bus/*/devices) and REGIONAL_SETTINGS;
// any other section is written empty. Exit code 0, or 1 when it cannot write the file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Ia
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string line = string.Join(" ", args);
            Match file = Regex.Match(line, @"-filename\s*(.*?)\s*(?=\s-[A-Za-z]|$)");
            Match sections = Regex.Match(line, @"-(?:section|probes)\s+((?:[^-\s]\S*\s*)+)");
            string fileName = file.Groups[1].Value.Trim('"').Replace('\\', '/') + ".XML";
            XElement report = new XElement("InventoryReport");
            foreach (string section in sections.Groups[1].Value.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Distinct())
            {
                report.Add(new XElement(section, Read(section)));
            }
            try
            {
                report.Save(fileName);
                return 0;
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("Cannot write " + fileName + ": " + e.Message);
                return 1;
            }
        }

        private static IEnumerable<XElement> Read(string section)
        {
            switch (section.ToUpperInvariant())
            {
                case "SYSTEM_SUMMARY":
                    string os = Regex.Match(ReadFile("/etc/os-release"), "PRETTY_NAME=\"?([^\"\n]*)").Groups[1].Value;
                    return new[] {
                        new XElement("OS", os == "" ? "Linux" : os),
                        new XElement("OSVersion", System.Environment.OSVersion.Version.ToString()),
                        new XElement("MachineName", System.Environment.MachineName) };
                case "SMBIOS_INFORMATION":
                    return new[] {
                        new XElement("BiosVendor", ReadFile("/sys/class/dmi/id/bios_vendor")),
                        new XElement("BiosVersion", ReadFile("/sys/class/dmi/id/bios_version")),
                        new XElement("BiosDate", ReadFile("/sys/class/dmi/id/bios_date")),
                        new XElement("Manufacturer", ReadFile("/sys/class/dmi/id/sys_vendor")),
                        new XElement("Product", ReadFile("/sys/class/dmi/id/product_name")),
                        new XElement("ProductVersion", ReadFile("/sys/class/dmi/id/product_version")) };
                case "DEVICE_MANAGER_SETTINGS":
                    return DeviceIds().Distinct().Select(id => new XElement("Device", id));
                case "REGIONAL_SETTINGS":
                    return new[] {
                        new XElement("Locale", CultureInfo.CurrentCulture.Name),
                        new XElement("TimeZone", TimeZone.CurrentTimeZone.StandardName) };
                default:
                    return new XElement[0];
            }
        }

        private static IEnumerable<string> DeviceIds()
        {
            if (!Directory.Exists("/sys/bus"))
            {
                yield break;
            }
            foreach (string bus in Directory.GetDirectories("/sys/bus"))
            {
                string devices = Path.Combine(bus, "devices");
                if (!Directory.Exists(devices))
                {
                    continue;
                }
                foreach (string device in Directory.GetDirectories(devices))
                {
                    string vendor = Hex(ReadFile(Path.Combine(device, "vendor")));
                    string usbVendor = ReadFile(Path.Combine(device, "idVendor")).ToUpperInvariant();
                    if (vendor != "")
                    {
                        yield return @"PCI\VEN_" + vendor + "&DEV_" + Hex(ReadFile(Path.Combine(device, "device")));
                    }
                    else if (usbVendor != "")
                    {
                        yield return @"USB\VID_" + usbVendor + "&PID_" + ReadFile(Path.Combine(device, "idProduct")).ToUpperInvariant();
                    }
                    else if (ReadFile(Path.Combine(device, "modalias")) != "")
                    {
                        yield return ReadFile(Path.Combine(device, "modalias"));
                    }
                }
            }
        }

        private static string Hex(string value)
        {
            return value.StartsWith("0x") ? value.Substring(2).ToUpperInvariant() : value.ToUpperInvariant();
        }

        private static string ReadFile(string path)
        {
            try
            {
                return File.ReadAllText(path).Trim();
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
