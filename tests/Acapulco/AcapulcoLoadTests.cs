using System.Linq;
using Rhino.UI;
using Soltavex.Acapulco;
using Soltavex.Acapulco.EtoForms;
using Xunit;

namespace Soltavex.Tests.Acapulco
{
    /// <summary>Loading AcapulcoPlugIn in the host: the agreement dialog on first start, accepted or declined.</summary>
    public class AcapulcoLoadTests
    {
        // The agreement dialog's controls as the text platform numbers them.
        const string AcceptLicenseBox = "4", IDisagree = "5", IAgree = "6";

        [Fact]
        public void AcceptedAgreementLoadsThePlugIn()
        {
            using (var start = new AcapulcoStart().Load(AcceptLicenseBox, IAgree, "Exit"))
            {
                Assert.True(start.Loaded);
                Assert.Same(AcapulcoPlugIn.Instance, start.Host.PlugIns.Single());
                Assert.Contains("Loaded Acapulco plug-in", start.Output.ToString());
                Assert.True(AcapulcoPlugIn.Instance.Settings.GetBool("AcceptPlugin"));
                Assert.IsType<NameObjectsPanel>(Panels.GetPanel(NameObjectsPanel.PanelId, start.Host.Document));
                start.Run();
            }
        }

        [Theory]
        [InlineData(IDisagree)]
        [InlineData("cancel")] // the window closed without a button
        public void DeclinedAgreementStopsTheLoad(string answer)
        {
            using (var start = new AcapulcoStart().Load(answer, "Exit").Run())
            {
                Assert.False(start.Loaded);
                Assert.Empty(start.Host.PlugIns);
                Assert.Contains("Plugin will not load. Restart Rhino to try again.", start.Output.ToString());
                Assert.False(AcapulcoPlugIn.Instance.Settings.GetBool("AcceptPlugin", false));
            }
        }

        [Fact]
        public void AcceptanceIsKeptForTheNextStart()
        {
            string folder;
            using (var first = new AcapulcoStart().Load(AcceptLicenseBox, IAgree, "Exit").Run())
                folder = first.SettingsFolder;
            // The version is long expired, so the next start shows the expired-version notice instead ("Not now").
            using (var second = new AcapulcoStart(folder).Load("2", "Exit").Run())
            {
                Assert.True(second.Loaded);
                Assert.DoesNotContain("License Agreement", second.Output.ToString());
                Assert.Contains("Expired Acapulco Version", second.Output.ToString());
            }
        }
    }
}
