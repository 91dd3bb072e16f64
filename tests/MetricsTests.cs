/*
 * Checks which metric events reach the agent's event file under the MetricsEnabled setting and the
 * machine policy. The constructor counts the lines the file already holds, and NewEvents returns
 * only the lines added since its last call. Each assertion therefore sees just the events from the
 * calls before it. Dispose deletes the policy key and turns metrics off again.
 */
using System;
using System.IO;
using System.Linq;
using Evritra.MetricCollectionSDK;
using Microsoft.Win32;
using Tvsu.Environment;
using Tvsu.Util;
using Xunit;

namespace Tests
{
    public class MetricsTests : IDisposable
    {
        private const string POLICY_KEY = @"SOFTWARE\Policies\Evritra\System Update";
        /// <summary>
        /// Number of event lines already seen; NewEvents advances it.
        /// </summary>
        private int sent;

        public MetricsTests()
        {
            sent = Events().Length;
        }

        public void Dispose()
        {
            // Passing false means no exception when the key was never created.
            Registry.LocalMachine.DeleteSubKeyTree(POLICY_KEY, false);
            EnvironmentManager.Instance.MetricsEnabled = "NO";
        }

        private static string[] Events()
        {
            return File.Exists(EvritraMetricCollectionCSharp.EventFile) ? File.ReadAllLines(EvritraMetricCollectionCSharp.EventFile) : new string[0];
        }

        private string[] NewEvents()
        {
            string[] events = Events().Skip(sent).ToArray();
            sent += events.Length;
            return events;
        }

        [Fact]
        public void EnabledMetricsReachTheAgentWithEventIdAndVariables()
        {
            EnvironmentManager.Instance.MetricsEnabled = "YES";
            MetricCollection.InstallUpdate("Manual", "app", "Critical", "Success");
            // Event 4 carries the variables 30, 34, 35 and 36 in argument order.
            Assert.EndsWith("event=4 30=Manual 34=app 35=Critical 36=Success", Assert.Single(NewEvents()));

            // An offer is reported displayed once per name.
            string offer = "offer-" + Guid.NewGuid();
            // A new GUID name has never been reported, so the first call sends event 11 and the
            // second sends nothing.
            MetricCollection.OfferDisplayed(offer);
            MetricCollection.OfferDisplayed(offer);
            Assert.EndsWith("event=11 34=" + offer, Assert.Single(NewEvents()));
        }

        [Fact]
        public void DisabledMetricsSendOnlyTheStatusChangeAndPolicyOverridesTheSetting()
        {
            EnvironmentManager.Instance.MetricsEnabled = "NO";
            MetricCollection.AppOpened("Running");
            Assert.Empty(NewEvents());
            MetricCollection.UpdateMetricsStatus("Disabled");
            // With metrics off, AppOpened is dropped, but the status change itself is still sent
            // as event 15.
            Assert.EndsWith("event=15 21=Disabled", Assert.Single(NewEvents()));

            using (RegistryKey policy = Registry.LocalMachine.CreateSubKey(POLICY_KEY))
            {
                policy.SetValue("MetricsEnabled", "YES");
            }
            // The policy value YES enables metrics even though the setting stays NO, so
            // CheckForUpdates sends event 2.
            Assert.True(EnvironmentManager.IsMetricsEnabledByPolicy());
            MetricCollection.CheckForUpdates("Scheduled");
            Assert.EndsWith("event=2 30=Scheduled", Assert.Single(NewEvents()));
        }
    }
}
