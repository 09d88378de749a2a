/*
 * Checks VLAConfigUpdater. With the default licensing it reports NotUnderVLA, stores that status
 * and leaves Ceip enabled. With FakeLicensingHelper the test changes the result and status between
 * calls to see when the updater asks the helper, when it changes the Ceip setting and when it
 * keeps the stored status.
 */
using NationalInstruments.UDC.Core.Configuration;
using NationalInstruments.UDC.Core.Configuration.VLA;
using NationalInstruments.UDC.Core.Licensing;
using Xunit;

namespace NationalInstruments.UDC.Tests
{
    public class VlaTests
    {
        [Fact]
        public void RefusingLicenceServiceGivesNotUnderVlaAndLeavesCeipAsItWas()
        {
            using (new TestSettings("[common]\nUDCCoreEnabled=1\n"))
            {
                var config = new Config(UdcApplicationType.Ceip);

                // A forced update and a direct GetVLASetting both use the default licensing helper
                // and agree on NotUnderVLA with an Unknown result.
                Assert.Equal(VLAStatus.NotUnderVLA, new VLAConfigUpdater().UpdateStatusBasedOnVLA(config, true));
                Assert.Equal(VLAStatus.NotUnderVLA, new LicensingHelper().GetVLASetting(out var result));
                Assert.Equal(VLAResult.Unknown, result);
                // Ceip stays enabled as the settings left it, and the status is written as the
                // string NotUnderVLA.
                Assert.True(config.IsCeipEnabled());
                Assert.Equal("NotUnderVLA", config.ReadCommonSetting("VLAStatus"));
            }
        }

        [Fact]
        public void AgreementTurnsCeipOnAndOffAndAStoredStatusIsKeptUnlessForced()
        {
            using (new TestSettings())
            {
                var config = new Config(UdcApplicationType.Ceip);
                var licensing = new FakeLicensingHelper { Status = VLAStatus.VLADecidesSettings, Result = VLAResult.AllowUDC };
                var updater = new VLAConfigUpdater(licensing);

                // With VLADecidesSettings, AllowUDC turns Ceip on, and DenyUDC on a forced update
                // turns it off.
                Assert.Equal(VLAStatus.VLADecidesSettings, updater.UpdateStatusBasedOnVLA(config, false));
                Assert.True(config.IsCeipEnabled());
                licensing.Result = VLAResult.DenyUDC;
                updater.UpdateStatusBasedOnVLA(config, true);
                Assert.False(config.IsCeipEnabled());

                licensing.Status = VLAStatus.UserDecidesSettings;
                // On an update that is not forced, the stored VLADecidesSettings is returned
                // although the helper now says UserDecidesSettings. Calls stays at 2, so the
                // helper was not asked.
                Assert.Equal(VLAStatus.VLADecidesSettings, updater.UpdateStatusBasedOnVLA(config, false));
                Assert.Equal(2, licensing.Calls);
                config.EnableCeip(true);
                // Under UserDecidesSettings, a forced update keeps the choice made by EnableCeip.
                Assert.Equal(VLAStatus.UserDecidesSettings, updater.UpdateStatusBasedOnVLA(config, true));
                Assert.True(config.IsCeipEnabled());
            }
        }

        /// <summary>
        /// Returns whatever the test set and counts how often it was asked.
        /// </summary>
        private sealed class FakeLicensingHelper : ILicensingHelper
        {
            public VLAStatus Status { get; set; }
            public VLAResult Result { get; set; }
            public int Calls { get; private set; }

            public VLAStatus GetVLASetting(out VLAResult vlaResult)
            {
                Calls++;
                vlaResult = Result;
                return Status;
            }
        }
    }
}
