using System;
using System.IO;
using System.Xml;
using Tvsu.Beans;
using Tvsu.Egather;
using Tvt.FileDownloader;

namespace Tvsu.Gur
{
    /// <summary>
    /// Evaluates a package descriptor's rules against the inventory report. The Dependencies
    /// element holds the rules that must all hold for the package to apply; DetectInstall holds
    /// the rules that tell it is already installed. Rules:
    ///   And, Or, Not  - all, any, none of the rules inside hold
    ///   _OS           - the report's OS name begins with the text of one of its OS elements
    ///   _Bios         - the BIOS version begins with the text of one of its Level elements
    ///   _PnPID        - a device id begins with its text
    /// Text is compared ignoring case. Any other rule throws.
    /// </summary>
    public class GUR2
    {
        private XmlDocument descriptor;
        private EgatherParser egatherParser;

        public GUR2()
        {
        }

        public EgatherParser EGatherParser
        {
            get { return egatherParser; }
            set { egatherParser = value; }
        }

        /// <summary>
        /// Reads the update's own descriptor file; throws when it is missing or not XML.
        /// </summary>
        public void SetXmlDescriptor(Update update)
        {
            FileToDownloadBean[] files = update.GetXmlDescriptorFile();
            descriptor = new XmlDocument();
            using (FileStream stream = File.OpenRead(files[files.Length - 1].LocalPath))
            {
                descriptor.Load(stream);
            }
        }

        /// <summary>
        /// True when the Dependencies hold (a descriptor without them applies); with checkInstalled,
        /// the DetectInstall rules must also not hold.
        /// </summary>
        public bool EvaluateDependencies(bool checkInstalled)
        {
            if (!All(descriptor.SelectSingleNode("//Dependencies")))
            {
                return false;
            }
            XmlNode detectInstall = descriptor.SelectSingleNode("//DetectInstall");
            return !checkInstalled || detectInstall == null || !All(detectInstall);
        }

        private bool All(XmlNode rules)
        {
            if (rules != null)
            {
                foreach (XmlNode rule in rules.ChildNodes)
                {
                    if (rule is XmlElement && !Evaluate((XmlElement)rule))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private bool Any(XmlNode rules)
        {
            foreach (XmlNode rule in rules.ChildNodes)
            {
                if (rule is XmlElement && Evaluate((XmlElement)rule))
                {
                    return true;
                }
            }
            return false;
        }

        private bool Evaluate(XmlElement rule)
        {
            switch (rule.Name)
            {
                case "And":
                    return All(rule);
                case "Or":
                    return Any(rule);
                case "Not":
                    return !Any(rule);
                case "_OS":
                    return BeginsWithOne(new string[] { egatherParser.GetOS() }, rule.SelectNodes("OS"));
                case "_Bios":
                    return BeginsWithOne(new string[] { egatherParser.GetBiosVersion() }, rule.SelectNodes("Level"));
                case "_PnPID":
                    return BeginsWithOne(egatherParser.GetPnPIDs(), rule.SelectNodes("."));
                default:
                    throw new NotSupportedException("Unknown dependency rule " + rule.Name);
            }
        }

        private bool BeginsWithOne(string[] values, XmlNodeList prefixes)
        {
            foreach (XmlNode prefix in prefixes)
            {
                string text = prefix.InnerText.Trim();
                foreach (string value in values)
                {
                    if (text != "" && value.StartsWith(text, StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
