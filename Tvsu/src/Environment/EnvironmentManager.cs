using System;
using System.IO;
using Microsoft.Win32;
using Tvsu.Beans;

namespace Tvsu.Environment
{
    /// <summary>
    /// Where the program lives and keeps its data, and the user settings. The settings are values
    /// under HKLM\SOFTWARE\Evritra\System Update\Preferences\UserSettings\General; the metrics
    /// policy is the MetricsEnabled value ("YES" or "NO") under
    /// HKLM\SOFTWARE\Policies\Evritra\System Update.
    /// </summary>
    public class EnvironmentManager
    {
        private const string SETTINGS_KEY = @"SOFTWARE\Evritra\System Update\Preferences\UserSettings\General";
        private const string POLICY_KEY = @"SOFTWARE\Policies\Evritra\System Update";

        private static EnvironmentManager instance = null;
        private static bool packageFromUser = false;
        private static bool bDefaultUpdate = false;
        private static Update offerPackage = null;

        private EnvironmentManager()
        {
        }

        public static EnvironmentManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new EnvironmentManager();
                }
                return instance;
            }
        }

        /// <summary>
        /// The folder of the Tvsu assembly, ending in a separator.
        /// </summary>
        public static string InstallDirectory
        {
            get { return Path.GetDirectoryName(typeof(EnvironmentManager).Assembly.Location) + Path.DirectorySeparatorChar; }
        }

        /// <summary>
        /// The common application data folder of the program, ending in a separator.
        /// </summary>
        public static string GetAppDataFolder()
        {
            return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonApplicationData), @"Evritra\SystemUpdate\");
        }

        /// <summary>
        /// True when the user picked the packages to install.
        /// </summary>
        public static bool PackageFromUser
        {
            get { return packageFromUser; }
            set { packageFromUser = value; }
        }

        /// <summary>
        /// True when the run installs the default updates.
        /// </summary>
        public static bool BDefaultUpdate
        {
            get { return bDefaultUpdate; }
            set { bDefaultUpdate = value; }
        }

        /// <summary>
        /// The offer shown on the offer screen.
        /// </summary>
        public static Update OfferPackage
        {
            get { return offerPackage; }
            set { offerPackage = value; }
        }

        /// <summary>
        /// The policy decides when it is set; otherwise the user's MetricsEnabled setting.
        /// </summary>
        public static bool IsMetricsEnabled()
        {
            bool? policy = IsMetricsEnabledByPolicy();
            if (policy.HasValue)
            {
                return policy.Value;
            }
            return Instance.MetricsEnabled == "YES";
        }

        /// <summary>
        /// Null when no policy value is set.
        /// </summary>
        public static bool? IsMetricsEnabledByPolicy()
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(POLICY_KEY))
            {
                string value = (key == null) ? null : key.GetValue("MetricsEnabled") as string;
                if (value == null)
                {
                    return null;
                }
                return value.ToUpper() == "YES";
            }
        }

        /// <summary>
        /// "YES" or "NO"; "NO" when not set.
        /// </summary>
        public string MetricsEnabled
        {
            get { return GetSetting("MetricsEnabled", "NO"); }
            set { SetSetting("MetricsEnabled", value); }
        }

        /// <summary>
        /// The ids of the declined offers, each followed by a comma; empty when not set.
        /// </summary>
        public string DeclinedOffer
        {
            get { return GetSetting("DeclinedOffer", ""); }
            set { SetSetting("DeclinedOffer", value); }
        }

        /// <summary>
        /// "YES" keeps the installer files after an install; "NO" when not set.
        /// </summary>
        public string KeepInstallerFile
        {
            get { return GetSetting("KeepInstallerFile", "NO"); }
        }

        /// <summary>
        /// The language code of the user interface; "en" when not set.
        /// </summary>
        public string ActiveLanguage
        {
            get { return GetSetting("ActiveLanguage", "en"); }
        }

        private static string GetSetting(string name, string defaultValue)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SETTINGS_KEY))
            {
                string value = (key == null) ? null : key.GetValue(name) as string;
                return value ?? defaultValue;
            }
        }

        private static void SetSetting(string name, string value)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(SETTINGS_KEY))
            {
                key.SetValue(name, value);
            }
        }
    }
}
