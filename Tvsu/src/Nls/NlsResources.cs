using System;
using System.Collections.Generic;
using System.IO;
using Tvsu.Environment;

namespace Tvsu.Nls
{
    /// <summary>
    /// The user interface's strings, from the shipped English table Strings_en.txt: one
    /// KEY=text line each, {0} and on for the values filled in. A key not in the table is
    /// returned as it is.
    /// </summary>
    public class NlsResources
    {
        private static NlsResources instance = null;
        private Dictionary<string, string> strings = new Dictionary<string, string>();

        private NlsResources()
        {
            using (Stream stream = typeof(NlsResources).Assembly.GetManifestResourceStream("Tvsu.Nls.Strings_en.txt"))
            using (StreamReader reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    int equals = line.IndexOf('=');
                    if (equals > 0)
                    {
                        strings[line.Substring(0, equals).Trim()] = line.Substring(equals + 1);
                    }
                }
            }
        }

        public static NlsResources Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new NlsResources();
                }
                return instance;
            }
        }

        public string ActiveLanguage
        {
            get { return EnvironmentManager.Instance.ActiveLanguage; }
        }

        public string GetString(string key)
        {
            string value;
            return strings.TryGetValue(key, out value) ? value : key;
        }
    }
}
