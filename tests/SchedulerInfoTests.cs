/*
 * Checks that SchedulerInfo's Validate rewrites its six string keys into upper-case form, fills
 * the typed getters and replaces unrecognised keys with defaults. Each test builds its instance
 * through Validated, so assertions see the state after one Validate call unless the test validates
 * again.
 */
using System;
using Tvsu.Util;
using Xunit;

namespace Tests
{
    public class SchedulerInfoTests
    {
        /// <summary>
        /// All six keys are set before the single Validate call, because the getters are only
        /// meaningful after validation.
        /// </summary>
        private static SchedulerInfo Validated(string enabled, string type, string frequency, string runOn, string runAt, string notify)
        {
            SchedulerInfo info = new SchedulerInfo();
            info.EnabledKey = enabled;
            info.TypeOfUpdatesKey = type;
            info.FrequencyKey = frequency;
            info.RunOnKey = runOn;
            info.RunAtKey = runAt;
            info.NotifyOptionsKey = notify;
            info.Validate();
            return info;
        }

        [Fact]
        public void ValidateTurnsKeysIntoValuesAndGettersTurnThemBack()
        {
            SchedulerInfo info = Validated("yes", "recommended", "MONTHLY", "15", "7", "download -INCLUDEREBOOT");

            Assert.True(info.Enabled);
            Assert.Equal((int)SchedulerInfo.UpdateTypeEnum.RECOMMENDED, info.TypeOfUpdates);
            // The day key "15" is expected to give RunOn 14, one below the day given.
            Assert.Equal(14, info.RunOn);
            // A bare hour "7" is expected to come back as "7:00".
            Assert.Equal("7:00", info.RunAt);
            Assert.True(info.IncludReboot);
            Assert.Equal(new[] { "YES", "RECOMMENDED", "MONTHLY", "15", "7:00", "DOWNLOAD -INCLUDEREBOOT" },
                new[] { info.EnabledKey, info.TypeOfUpdatesKey, info.FrequencyKey, info.RunOnKey, info.RunAtKey, info.NotifyOptionsKey });
        }

        [Fact]
        public void BadKeysFallBackToTheDefaults()
        {
            SchedulerInfo info = Validated("maybe", "none", "yearly", "someday", "25:00", "shout");
            Assert.Equal(new[] { "NO", "CRITICAL", "WEEKLY", "MONDAY", "0:00", "NOTIFY" },
                new[] { info.EnabledKey, info.TypeOfUpdatesKey, info.FrequencyKey, info.RunOnKey, info.RunAtKey, info.NotifyOptionsKey });

            // With every other key valid, a monthly day of "29" is expected to fall back to "1".
            info = Validated("NO", "ALL", "MONTHLY", "29", "12:30", "NOTIFY");
            Assert.Equal("1", info.RunOnKey);
        }

        [Fact]
        public void WeeklyDayIgnoresCaseAndIncludeRebootFollowsEachKey()
        {
            SchedulerInfo info = Validated("YES", "ALL", "WEEKLY", "friday", "23:59", "NOTIFY -INCLUDEREBOOT");
            Assert.Equal("FRIDAY", info.RunOnKey);
            Assert.True(info.IncludReboot);

            // Changing only the notify key and validating again checks that IncludReboot is
            // recomputed rather than kept from before.
            info.NotifyOptionsKey = "NOTIFY";
            info.Validate();
            Assert.False(info.IncludReboot);
        }
    }
}
