using System;
using System.IO;
using ApeCommon;
using Rhino;
using Soltavex.Ape;
using Soltavex.Ape.CommonUtils;
using Xunit;

namespace Soltavex.Tests.Ape
{
    /// <summary>
    /// The licence-state rules the load and apeValidateLicense rest on. The state is set in the test alone, through
    /// the project's own members: the licence mode kept in the plug-in settings, licences put in Licensing's list,
    /// the install date and the registration flag.
    /// </summary>
    public class ApeLicenceStateTests
    {
        const string CreatorKey = "AP1C-TEST-0000-0000-0000-0001", DesignerKey = "AP1D-TEST-0000-0000-0000-0002";

        static SoltavexLicense Held(string key, int daysToExpiry)
        {
            var license = new SoltavexLicense
            {
                Key = key, ProductId = "15608752-1e6b-4673-a6ce-6eb2aff6e09f", Edition = "Test", Remark = "OK",
                LeaseExpiry = DateTime.Today.AddDays(30), Expiry = DateTime.Today.AddDays(daysToExpiry),
            };
            Licensing.GetAllLicenses().Add(license);
            return license;
        }

        static string Validate(ApeStart start, LicenseMode mode, params string[] answers)
        {
            SoltavexApePlugIn.Instance.Settings.SetEnumValue("LicenseMode", mode);
            int before = start.Output.ToString().Length;
            start.Command("apeValidateLicense", answers);
            return start.Output.ToString().Substring(before);
        }

        [Fact]
        public void LicensedModesRunOnlyOnAValidLicenceOfTheirKind()
        {
            using (var start = ApeStart.Accepted())
            {
                var plugIn = SoltavexApePlugIn.Instance;
                // no licence held: the licence-not-found dialog ("Run free") and no developer licence
                Assert.Contains("== No licence found ==", Validate(start, LicenseMode.Creator, "6"));
                Assert.False(plugIn.HasDeveloperLicense());
                var designer = Held(DesignerKey, 100);
                try
                {
                    // a designer key is no creator key
                    Assert.Contains("No licence found", Validate(start, LicenseMode.Creator, "6"));
                    Assert.Contains("with Basic license", Validate(start, LicenseMode.Designer));
                    Assert.False(plugIn.HasDeveloperLicense());
                    // nor does it run the modes of other licences: Internal needs a creator key, Corporate its edition
                    Assert.Contains("No licence found", Validate(start, LicenseMode.Internal, "6"));
                    Assert.False(plugIn.CanPermitFreeAccessElementBase());
                    Assert.Contains("No licence found", Validate(start, LicenseMode.Corporate, "6"));
                    Assert.Equal(FeatureBundle.NoLicense, plugIn.GetFeatureBundle());
                    designer.Edition = "Corporate";
                    Assert.Contains("with FullExtended license", Validate(start, LicenseMode.Corporate));
                    var creator = Held(CreatorKey, 100);
                    Assert.Contains("with Full license", Validate(start, LicenseMode.Creator));
                    Assert.True(plugIn.HasDeveloperLicense());
                    Assert.Equal(FeatureBundle.Full, plugIn.GetFeatureBundle());
                    Assert.Contains("internal licence", Validate(start, LicenseMode.Internal));
                    Assert.True(plugIn.CanPermitFreeAccessElementBase());
                    // a lease that ran out counts for nothing
                    creator.Remark = "Returned";
                    designer.Remark = "Returned";
                    Assert.Contains("No licence found", Validate(start, LicenseMode.Creator, "6"));
                    Assert.Equal(FeatureBundle.NoLicense, plugIn.GetFeatureBundle());
                }
                finally
                {
                    Licensing.GetAllLicenses().RemoveAll(l => l.Key.StartsWith("AP1"));
                }
            }
        }

        [Fact]
        public void LicencesAndTrialsThatEndSoonAreRemindedOnceADayAndEndedTrialsEnd()
        {
            using (var start = ApeStart.Accepted())
            {
                Held(DesignerKey, 5).Edition = "Trial";
                try
                {
                    // "OK" of the reminder: reminded again tomorrow, and run without licence as its Continue does
                    Assert.Contains("== Your licence is about to expire. ==", Validate(start, LicenseMode.Designer, "4"));
                    Assert.Contains("Licence expiration reminder skipped.", Validate(start, LicenseMode.Designer));
                    SoltavexApePlugIn.Instance.Settings.DeleteItem("ReminderDate");
                    Assert.Contains("trial licence", Validate(start, LicenseMode.Trial, "cancel"));
                    Licensing.GetAllLicenses()[Licensing.GetAllLicenses().Count - 1].Expiry = DateTime.Today.AddDays(-1);
                    var output = Validate(start, LicenseMode.Trial, "3");
                    Assert.Contains("viewer mode", output);
                    Assert.Equal(FeatureBundle.NoLicense, SoltavexApePlugIn.Instance.GetFeatureBundle());
                }
                finally
                {
                    Licensing.GetAllLicenses().RemoveAll(l => l.Key.StartsWith("AP1"));
                }
            }
        }

        [Fact]
        public void UnregisteredInstallsAreRemindedThenStopAfterTheGraceDays()
        {
            string folder;
            using (var first = ApeStart.Accepted())
            {
                folder = first.SettingsFolder;
                SoltavexApePlugIn.Instance.Settings.SetDate("apeInstallDate", DateTime.Today.AddDays(-26));
            }
            // from 25 days on the registration dialog comes, and can be skipped ("Skip 4 days remaining")
            using (var reminded = new ApeStart(folder).Load("17"))
            {
                Assert.True(reminded.Loaded);
                Assert.Contains("Skip 4 days remaining", reminded.Output.ToString());
                SoltavexApePlugIn.Instance.Settings.SetDate("apeInstallDate", DateTime.Today.AddDays(-31));
            }
            // after 30 days it can no longer be skipped: closed unregistered, the plug-in does not load
            using (var stopped = new ApeStart(folder).Load("cancel", ""))
            {
                Assert.False(stopped.Loaded);
                Assert.Contains("Skip last day\" (disabled)", stopped.Output.ToString());
                Assert.Contains("The plug-in is not registered.", stopped.Output.ToString());
            }
            ApeUserInfo.SetRegisteredStatus(true);
            using (var registered = new ApeStart(folder, keepRegistration: true).Load())
            {
                Assert.True(registered.Loaded);
                Assert.Contains("The plug-in is registered.", registered.Output.ToString());
            }
        }
    }
}
