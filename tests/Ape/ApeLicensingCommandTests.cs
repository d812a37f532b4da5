/*
 * Runs A.P.E. commands on a host started with the agreement accepted and free mode chosen, feeding
 * each its typed answers and checking only the text it prints after that point. With no reachable
 * licence server, every licence request ends in a refusal, and each case also checks that the
 * plug-in still has no licence afterwards. A second case registers a user and reads it back
 * through another command, and LicenseModeOf pulls the last reported mode from the whole output.
 */
using System.Text.RegularExpressions;
using Rhino.Commands;
using Soltavex.Ape;
using Xunit;

namespace Soltavex.Tests.Ape
{
    /// <summary>
    /// Each licensing and dialog command run by its name on typed answers (separated by |) to its own result:
    /// the licence server is not reachable, so every request is refused with the code's message.
    /// </summary>
    public class ApeLicensingCommandTests
    {
        /// <summary>
        /// These are constants so the InlineData attributes below can use them, since attribute
        /// arguments must be compile-time values.
        /// </summary>
        const string Key = "AB12-CD34-EF56-GH78-IJ90-KL12", Product = "15608752-1e6b-4673-a6ce-6eb2aff6e09f";
        /// <summary>
        /// This is a top-level alternation: the output matches if it holds either the server-error
        /// prefix or the fetch or init failure line.
        /// </summary>
        const string Refused = "Server error - |Could not (fetch|init) the license";

        /// <summary>
        /// Patterns that span lines use (.|\n)* because . does not match a newline without
        /// RegexOptions.Singleline.
        /// </summary>
        [Theory]
        [InlineData("apeLicenseInfo", "", "License Mode - NoLicense\\s+.*Feature Bundle - NoLicense")]
        [InlineData("apeLicenses", "", "No licenses found!")]
        [InlineData("apeFetch", Product, "No license found for the given product!")]
        [InlineData("apeDetails", Key, "Managed through - UNKNOWN")]
        [InlineData("apeAdd", Key, Refused)]
        [InlineData("apeDelete", Product, "Enter product ID")]
        [InlineData("apeReturn", Product, "Enter product ID")]
        [InlineData("apeLogout", "", "")]
        [InlineData("apeRequestLicense", "cancel", "Testing Update dialog(.|\\n)*== Request trial ==")]
        [InlineData("apeValidateLicense", "", "running in viewer mode")]
        [InlineData("apeLicenseMode", "11", "== Select mode ==")]
        [InlineData("apeGetLicense", "cancel", "== Select mode ==")]
        [InlineData("apeRunningMode", "cancel", "== Select mode ==")]
        [InlineData("apeUpdateInfo", "cancel", "== Update registration ==")]
        [InlineData("apeNotFound", "6", "== No licence found ==")]
        [InlineData("apeTestLicenseMode", "7|6", "Fetch licence(.|\\n)*== No licence found ==")]
        [InlineData("apeRegisterTest", "cancel", "== Beta License ==")]
        [InlineData("apeNewGenericPopup", "2", "Please check your e-mail")]
        [InlineData("apeSetExpiryDate", "cancel", "Select block")]
        [InlineData("Test_InfoDialog", "2", "This Info Dialog is Working Yay")]
        [InlineData("Test_LicenseAdmin", "3|5|2", "administered through the McNeel CloudZoo")]
        [InlineData("Test_LicenseEntry", "3=" + Key + "|8|2", Refused)]
        [InlineData("Test_LicenseMode", "4", "Please Choose a Licensing Option")]
        [InlineData("Test_RequestTrial", "4=Ann|5=Lee|7=ann@example.org|9|6|cancel", "No licence found(.|\\n)*A license was sent to: ann@example.org")]
        [InlineData("apetoShowAgreement", "6", "Testing Agreement dialog(.|\\n)*Accept license agreement")]
        [InlineData("apetoBetaLicenseRegisterDialog", "cancel", "receive a free Beta License")]
        [InlineData("apetoExpiredDialog", "2", "Version test is outdated")]
        [InlineData("apetoRegistrationDialog", "3", "== PlugIn Registration ==")]
        [InlineData("apetoRegistrationDialog_Remaining", "2", "Version test is about to expire in 20 days")]
        [InlineData("apetoUpdateDialog", "2", "A newer version of Adaptive Parts Environment")]
        public void CommandRunsToItsOwnResult(string command, string answers, string expected)
        {
            using (var start = ApeStart.Accepted())
            {
                // Output keeps everything since the host started, including the load dialogs, so
                // only the text after this length belongs to the command.
                int before = start.Output.ToString().Length;
                // Each |-separated answer becomes its own typed line; an empty string still gives
                // one empty line.
                var result = start.Command(command, answers.Split('|'));
                var output = start.Output.ToString().Substring(before);
                Assert.DoesNotContain("failed", output);
                Assert.Matches(new Regex(expected), output);
                Assert.NotEqual(Result.UnknownCommand, result);
                // no licence is granted on the way
                Assert.Equal(LicenseModeOf(start), "NoLicense");
            }
        }

        [Fact]
        public void RegisteringStoresTheUserWhomUserInfoTestPrints()
        {
            using (var start = ApeStart.Accepted())
            {
                start.Command("apeRegister", "5=Ann", "5 key End", "6=Lee", "6 key End", "8=ann@example.org", "8 key End", "18");
                Assert.True(ApeUserInfo.Instance.IsRegistered);
                start.Command("apeUserInfoTest");
                // This searches the full output, so the print from apeUserInfoTest is matched
                // wherever it lands; \s+ lets the three values sit on separate lines.
                Assert.Matches("Ann\\s+Lee\\s+ann@example.org", start.Output.ToString());
            }
        }

        static string LicenseModeOf(ApeStart start)
        {
            start.Command("apeLicenseInfo");
            // RightToLeft returns the last match, so the mode printed by this call wins over
            // earlier apeLicenseInfo output; Multiline lets $ end each line, and no match yields
            // an empty string.
            return Regex.Match(start.Output.ToString(), "License Mode - (\\w+)\\s*$", RegexOptions.Multiline | RegexOptions.RightToLeft).Groups[1].Value;
        }
    }
}
