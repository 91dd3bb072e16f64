using System;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace Tvsu.Util
{
    public class RegistryUtil
    {
        private static readonly Regex OPERATION = new Regex(@"^\s*/(add|delete)\s+/path\s+(.+?)\s+/key\s+(.+?)\s+/value\s+(.*?)\s+/type\s+sz\s*$", RegexOptions.IgnoreCase);

        /// <summary>
        /// Applies "/add|/delete /path HIVE\key\ /key NAME /value V /type sz": /add writes the
        /// string value NAME = V, creating the key; /delete removes the value NAME. The hive is
        /// HKEY_LOCAL_MACHINE. Anything else throws ArgumentException.
        /// </summary>
        public static void ExecuteRegistryOperation(string operation)
        {
            Match match = OPERATION.Match(operation);
            if (!match.Success)
            {
                throw new ArgumentException("Unknown registry operation: " + operation);
            }
            // A trailing backslash would name one more, empty, key.
            string path = match.Groups[2].Value.TrimEnd('\\');
            string name = match.Groups[3].Value;
            int hiveEnd = path.IndexOf('\\');
            RegistryKey hive;
            switch (hiveEnd < 0 ? path : path.Substring(0, hiveEnd))
            {
                case "HKEY_LOCAL_MACHINE":
                    hive = Registry.LocalMachine;
                    break;
                default:
                    throw new ArgumentException("Unknown registry hive: " + path);
            }
            string subKey = (hiveEnd < 0) ? "" : path.Substring(hiveEnd + 1);
            if (match.Groups[1].Value.ToLower() == "add")
            {
                using (RegistryKey key = hive.CreateSubKey(subKey))
                {
                    key.SetValue(name, match.Groups[4].Value, RegistryValueKind.String);
                }
            }
            else
            {
                using (RegistryKey key = hive.OpenSubKey(subKey, true))
                {
                    if (key != null)
                    {
                        key.DeleteValue(name, false);
                    }
                }
            }
        }
    }
}
