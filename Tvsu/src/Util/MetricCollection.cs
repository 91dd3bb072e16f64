/*
 * Sends usage events to a metrics SDK agent. MetricCollectionSub holds one agent, created on first
 * use from WMI system data and the current culture. Each event method checks that metrics are
 * enabled, creates the agent if needed, packs its arguments as numbered variables and logs one
 * numbered event. Displayed and declined offers are logged at most once per update name while the
 * process runs. MetricCollection forwards every call to MetricCollectionSub inside a try/catch,
 * and the event methods in MetricCollectionSub also swallow every exception, so reporting failures
 * never reach callers.
 */
using System;
using Evritra.MetricCollectionSDK;
using System.Management;
using System.Reflection;
using System.Collections.Generic;
using System.Globalization;

namespace Tvsu.Util
{
    public class MetricCollectionSub
    {
        /// <summary>
        /// Shared by all event methods and created only when still null, so the system data and
        /// culture captured on the first call are used for the rest of the process.
        /// </summary>
        private static EvritraMetricCollectionCSharp m_MetricCollectionAgent = null;

        /// <summary>
        /// Cast to int and sent as the event id, so these numeric values, not the names, are what
        /// gets logged.
        /// </summary>
        public enum EventType { AppOpenedEvent = 1, CheckForUpdatesEvent = 2, ScheduledUpdatesEvent = 3, InstallUpdateEvent = 4, ViewHistoryEvent = 5, OfferDisplayedEvent = 11, OfferAcceptedEvent = 12, OfferDeclinedEvent = 13, InstallOfferEvent = 14, UpdateMetricsStatusEvent = 15 };
        /// <summary>
        /// Cast to int and sent as the variable id paired with each string value.
        /// </summary>
        public enum VarType { AppStatus = 20, MetricsStatus = 21, LaunchMode = 30, AutoUpdateState = 31, AutoUpdateType = 32, AutoUpdateNotification = 33, UpdateName = 34, UpdateSeverity = 35, InstallResult = 36 };

        /// <summary>
        /// Record of update names already logged as displayed. The values are always true; only the
        /// keys are consulted.
        /// </summary>
        private static Dictionary<string, bool> displaylogrecord = new Dictionary<string, bool>();
        /// <summary>
        /// Record of update names already logged as declined, kept apart from the displayed record.
        /// </summary>
        private static Dictionary<string, bool> declinedlogrecord = new Dictionary<string, bool>();

        /// <summary>
        /// Only stored and returned. CheckForUpdates and InstallUpdate take the launch mode as a
        /// parameter instead of reading this field.
        /// </summary>
        private static string launchmode = "";
        public static string LaunchMode
        {
            get { return launchmode; }
            set { launchmode = value; }
        }

        /// <summary>
        /// Does nothing once the agent exists. An exception from WMI is swallowed inside
        /// GetSystemInformation, but one from the agent constructor propagates to the caller.
        /// </summary>
        public static void InitMetricCollectionAgent()
        {
            string mtm = "";
            string systemBrand = "";
            string systemSubBrand = "";
            string systemFamily = "";
            string countryCode = "unknown";
            string languageCode = "unknown";
            bool debugMode = false;
            if (m_MetricCollectionAgent == null)
            {
                GetSystemInformation(ref mtm, ref systemBrand, ref systemSubBrand, ref systemFamily);

                // A two-part culture name such as "en-US" gives language "en" and country "US". A
                // name with three parts, such as "zh-Hans-CN", or the invariant culture's empty
                // name leaves both as "unknown".
                if (CultureInfo.CurrentCulture.Name.Split('-').Length == 2)
                {
                    languageCode = CultureInfo.CurrentCulture.Name.Split('-')[0];
                    countryCode = CultureInfo.CurrentCulture.Name.Split('-')[1];
                }

                m_MetricCollectionAgent = new EvritraMetricCollectionCSharp("System Update", Assembly.GetExecutingAssembly().GetName().Version.ToString(), mtm, systemBrand, systemSubBrand, systemFamily, countryCode, languageCode, "METRICS_APP_ID_PLACEHOLDER", debugMode);
            }
        }
        /// <summary>
        /// Fills the ref outputs from the first Win32_ComputerSystemProduct row. Name becomes mtm,
        /// and Version becomes the brand, sub-brand and family. Any exception is swallowed, so
        /// outputs not yet written keep the caller's values.
        /// </summary>
        public static void GetSystemInformation(ref string mtm, ref string systemBrand, ref string systemSubBrand, ref string systemFamily) {
            try
            {
                string systemVersion = "";

                using (ManagementObjectSearcher managementObjSearch = new ManagementObjectSearcher(@"root\CIMV2", @"SELECT * FROM Win32_ComputerSystemProduct"))
                using (ManagementObjectCollection wmiResults = managementObjSearch.Get())
                foreach (ManagementObject wmi in wmiResults)
                {
                    // The as-casts give null instead of throwing when a property is missing or not
                    // a string.
                    mtm = (wmi["Name"] as string);
                    systemVersion = (wmi["Version"] as string);
                    // Only the first returned instance is used.
                    break;
                }


                // A null Version makes ToLower throw, which the catch swallows, leaving brand,
                // sub-brand and family unchanged. With no rows at all, systemVersion stays "", so
                // the brand becomes "Idea" and the sub-brand "".
                if (systemVersion.ToLower().Contains("think"))
                {
                    systemBrand = "Think";
                }
                else
                {
                    systemBrand = "Idea";
                }

                // Splits at the first space only. For example, "ThinkPad T480 Slim" gives
                // sub-brand "ThinkPad" and family "T480 Slim".
                if (systemVersion.Contains(" "))
                {
                    systemSubBrand = systemVersion.Substring(0, systemVersion.IndexOf(" "));
                    systemFamily = systemVersion.Substring(systemVersion.IndexOf(" ") + 1);
                }
                else
                {
                    systemSubBrand = systemVersion;
                    systemFamily = "";
                }
            }
            catch (Exception)
            {
            };
        }
        public static void AppOpened(string appstatus)
        {
            try
            {
                // The setting is checked on every call, before the agent is touched. With metrics
                // disabled, no agent is created and no WMI query runs.
                if (!Tvsu.Environment.EnvironmentManager.IsMetricsEnabled())
                {
                    return;
                }

                InitMetricCollectionAgent();

                if (m_MetricCollectionAgent != null)
                {
                    List<eVarElement> varlist = new List<eVarElement>();
                    varlist.Add(new eVarElement((int)VarType.AppStatus, appstatus));
                    // Logs event 1 with one variable: id 20 set to appstatus.
                    m_MetricCollectionAgent.LogEvent((int)EventType.AppOpenedEvent, varlist.ToArray());
                }

            }
            catch (Exception) { };
        }
        /// <summary>
        /// The launchmode parameter hides the static field of the same name, so this logs the
        /// argument passed in, not the LaunchMode property.
        /// </summary>
        public static void CheckForUpdates(string launchmode)
        {
            try
            {
                if (!Tvsu.Environment.EnvironmentManager.IsMetricsEnabled())
                {
                    return;
                }

                InitMetricCollectionAgent();

                if (m_MetricCollectionAgent != null)
                {
                    List<eVarElement> varlist = new List<eVarElement>();
                    varlist.Add(new eVarElement((int)VarType.LaunchMode, launchmode));
                    m_MetricCollectionAgent.LogEvent((int)EventType.CheckForUpdatesEvent, varlist.ToArray());
                }

            }
            catch (Exception) { };
        }
        public static void ScheduledUpdates(string autoupdatestate, string autoupdatetype, string autoupdatenotification)
        {
            try
            {
                if (!Tvsu.Environment.EnvironmentManager.IsMetricsEnabled())
                {
                    return;
                }

                InitMetricCollectionAgent();

                if (m_MetricCollectionAgent != null)
                {
                    List<eVarElement> varlist = new List<eVarElement>();
                    varlist.Add(new eVarElement((int)VarType.AutoUpdateState, autoupdatestate));
                    varlist.Add(new eVarElement((int)VarType.AutoUpdateType, autoupdatetype));
                    varlist.Add(new eVarElement((int)VarType.AutoUpdateNotification, autoupdatenotification));
                    // Logs event 3 with variables 31, 32 and 33, in that order.
                    m_MetricCollectionAgent.LogEvent((int)EventType.ScheduledUpdatesEvent, varlist.ToArray());
                }

            }
            catch (Exception) { };
        }
        public static void InstallUpdate(string launchmode, string updatename, string updateseverity, string installresult)
        {
            try
            {
                if (!Tvsu.Environment.EnvironmentManager.IsMetricsEnabled())
                {
                    return;
                }

                InitMetricCollectionAgent();

                if (m_MetricCollectionAgent != null)
                {
                    List<eVarElement> varlist = new List<eVarElement>();
                    varlist.Add(new eVarElement((int)VarType.LaunchMode, launchmode));
                    varlist.Add(new eVarElement((int)VarType.UpdateName, updatename));
                    varlist.Add(new eVarElement((int)VarType.UpdateSeverity, updateseverity));
                    varlist.Add(new eVarElement((int)VarType.InstallResult, installresult));
                    // Logs event 4 with launch mode, name, severity and result as variables 30,
                    // 34, 35 and 36.
                    m_MetricCollectionAgent.LogEvent((int)EventType.InstallUpdateEvent, varlist.ToArray());
                }

            }
            catch (Exception) { };
        }
        public static void ViewHistory()
        {
            try
            {
                if (!Tvsu.Environment.EnvironmentManager.IsMetricsEnabled())
                {
                    return;
                }

                InitMetricCollectionAgent();

                if (m_MetricCollectionAgent != null)
                {
                    List<eVarElement> varlist = new List<eVarElement>();
                    // Logs event 5 with an empty variable array.
                    m_MetricCollectionAgent.LogEvent((int)EventType.ViewHistoryEvent, varlist.ToArray());
                }

            }
            catch (Exception) { };
        }
        public static void OfferDisplayed(string updatename)
        {
            try
            {
                if (!Tvsu.Environment.EnvironmentManager.IsMetricsEnabled())
                {
                    return;
                }

                // Only the first time the updatename is updated
                if (displaylogrecord.ContainsKey(updatename))
                {
                    return;
                }

                InitMetricCollectionAgent();

                if (m_MetricCollectionAgent != null)
                {
                    List<eVarElement> varlist = new List<eVarElement>();
                    varlist.Add(new eVarElement((int)VarType.UpdateName, updatename));
                    m_MetricCollectionAgent.LogEvent((int)EventType.OfferDisplayedEvent, varlist.ToArray());
                    // Recorded only after LogEvent returns. If logging throws, the name stays
                    // unrecorded and the next call tries again.
                    displaylogrecord.Add(updatename, true);
                }

            }
            catch (Exception) { };
        }
        /// <summary>
        /// Not deduplicated, so every call logs an event.
        /// </summary>
        public static void OfferAccepted(string updatename)
        {
            try
            {
                if (!Tvsu.Environment.EnvironmentManager.IsMetricsEnabled())
                {
                    return;
                }

                InitMetricCollectionAgent();

                if (m_MetricCollectionAgent != null)
                {
                    List<eVarElement> varlist = new List<eVarElement>();
                    varlist.Add(new eVarElement((int)VarType.UpdateName, updatename));
                    m_MetricCollectionAgent.LogEvent((int)EventType.OfferAcceptedEvent, varlist.ToArray());
                }

            }
            catch (Exception) { };
        }
        public static void OfferDeclined(string updatename)
        {
            try
            {
                if (!Tvsu.Environment.EnvironmentManager.IsMetricsEnabled())
                {
                    return;
                }

                // Only the first time the updatename is turned down
                if (declinedlogrecord.ContainsKey(updatename))
                {
                    return;
                }

                InitMetricCollectionAgent();

                if (m_MetricCollectionAgent != null)
                {
                    List<eVarElement> varlist = new List<eVarElement>();
                    varlist.Add(new eVarElement((int)VarType.UpdateName, updatename));
                    m_MetricCollectionAgent.LogEvent((int)EventType.OfferDeclinedEvent, varlist.ToArray());
                    declinedlogrecord.Add(updatename, true);
                }

            }
            catch (Exception) { };
        }
        /// <summary>
        /// The parameters come as result then name, but the variables are added as name (34) then
        /// result (36).
        /// </summary>
        public static void InstallOffer(string installresult, string updatename)
        {
            try
            {
                if (!Tvsu.Environment.EnvironmentManager.IsMetricsEnabled())
                {
                    return;
                }

                InitMetricCollectionAgent();

                if (m_MetricCollectionAgent != null)
                {
                    List<eVarElement> varlist = new List<eVarElement>();
                    varlist.Add(new eVarElement((int)VarType.UpdateName, updatename));
                    varlist.Add(new eVarElement((int)VarType.InstallResult, installresult));
                    m_MetricCollectionAgent.LogEvent((int)EventType.InstallOfferEvent, varlist.ToArray());
                }

            }
            catch (Exception) { };
        }
        /// <summary>
        /// Skips the IsMetricsEnabled check that the other event methods make, so the status event
        /// is logged whatever the current setting.
        /// </summary>
        public static void UpdateMetricsStatus(string metricsstatus)
        {
            try
            {
                InitMetricCollectionAgent();

                if (m_MetricCollectionAgent != null)
                {
                    List<eVarElement> varlist = new List<eVarElement>();
                    varlist.Add(new eVarElement((int)VarType.MetricsStatus, metricsstatus));
                    m_MetricCollectionAgent.LogEvent((int)EventType.UpdateMetricsStatusEvent, varlist.ToArray());
                }

            }
            catch (Exception) { };
        }
    }

    /// <summary>
    /// Wraps each MetricCollectionSub member in a try/catch. A failure raised while
    /// MetricCollectionSub is loaded or its static fields are set up, such as a
    /// TypeInitializationException, is thrown at the call inside these blocks and does not reach
    /// callers.
    /// </summary>
    public class MetricCollection
    {
        public static string LaunchMode
        {
            // Returns "" if reading the underlying property throws.
            get { try { return MetricCollectionSub.LaunchMode; } catch (Exception) { return ""; } }
            set { try { MetricCollectionSub.LaunchMode = value; } catch (Exception) { } }
        }
        public static void InitMetricCollectionAgent()
        {
            try { MetricCollectionSub.InitMetricCollectionAgent(); } catch (Exception) { }
        }
        public static void GetSystemInformation(ref string mtm, ref string systemBrand, ref string systemSubBrand, ref string systemFamily) {
            // If the call throws before setting them, the ref arguments keep the values the caller
            // passed in.
            try { MetricCollectionSub.GetSystemInformation(ref mtm, ref systemBrand, ref systemSubBrand, ref systemFamily); } catch (Exception) { }
        }
        public static void AppOpened(string appstatus)
        {
            try { MetricCollectionSub.AppOpened(appstatus); } catch (Exception) { };
        }
        public static void CheckForUpdates(string launchmode)
        {
            try { MetricCollectionSub.CheckForUpdates(launchmode); } catch (Exception) { }
        }
        public static void ScheduledUpdates(string autoupdatestate, string autoupdatetype, string autoupdatenotification)
        {
            try { MetricCollectionSub.ScheduledUpdates(autoupdatestate, autoupdatetype, autoupdatenotification); } catch (Exception) { }
        }
        public static void InstallUpdate(string launchmode, string updatename, string updateseverity, string installresult)
        {
            try { MetricCollectionSub.InstallUpdate(launchmode, updatename, updateseverity, installresult); } catch (Exception) { }
        }
        public static void ViewHistory()
        {
            try { MetricCollectionSub.ViewHistory(); } catch (Exception) { }
        }
        public static void OfferDisplayed(string updatename)
        {
            try { MetricCollectionSub.OfferDisplayed(updatename); } catch (Exception) { }
        }
        public static void OfferAccepted(string updatename)
        {
            try { MetricCollectionSub.OfferAccepted(updatename); } catch (Exception) { }
        }
        public static void OfferDeclined(string updatename)
        {
            try { MetricCollectionSub.OfferDeclined(updatename); } catch (Exception) { }
        }
        public static void InstallOffer(string installresult, string updatename)
        {
            try { MetricCollectionSub.InstallOffer(installresult, updatename); } catch (Exception) { }
        }
        public static void UpdateMetricsStatus(string metricsstatus)
        {
            try { MetricCollectionSub.UpdateMetricsStatus(metricsstatus); } catch (Exception) { }
        }
    }
}
