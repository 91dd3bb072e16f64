// Stand-in for the metrics agent SDK (Evritra.MetricCollectionSDK). It sends nothing: each event
// is appended, with its variables, as one line to CommonApplicationData/Evritra/Metrics/events.log.
using System;
using System.IO;
using System.Text;

namespace Evritra.MetricCollectionSDK
{
    public class eVarElement
    {
        public eVarElement(int id, string value)
        {
            Id = id;
            Value = value;
        }

        public int Id { get; private set; }
        public string Value { get; private set; }
    }

    public class EvritraMetricCollectionCSharp
    {
        public static readonly string EventFile = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), "Evritra", "Metrics", "events.log");

        private readonly string application;

        public EvritraMetricCollectionCSharp(string appName, string appVersion, string mtm, string systemBrand, string systemSubBrand,
            string systemFamily, string countryCode, string languageCode, string appId, bool debugMode)
        {
            application = appName + " " + appVersion;
        }

        public void LogEvent(int eventId, eVarElement[] variables)
        {
            StringBuilder line = new StringBuilder(DateTime.Now.ToString("s") + " " + application + " event=" + eventId);
            foreach (eVarElement variable in variables)
            {
                line.Append(" " + variable.Id + "=" + variable.Value);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(EventFile));
            File.AppendAllText(EventFile, line + System.Environment.NewLine);
        }
    }
}
